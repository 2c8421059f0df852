/*
 * Checks how the opening-range bar is built from two sources: PolygonManager.GetFirstBar folding
 * minute bars read from JSON, and IBDataManager folding TWS historical bars fed to its handler.
 * Types are found by name and driven by helpers that match methods by name and parameter count.
 * Two failure paths must end rather than hang: a previous-close read whose web request throws, and
 * a historical request answered with a TWS error.
 */
using CyneVex.backend;
using CyneVex.messages;
using IBApi;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using Xunit;

namespace QXAutotrader.Tests
{
    /// <summary>
    /// The opening-range (ORB) bar of QXAutotrader, from the market-data service's minute bars and from TWS's
    /// historical bars. The classes are internal and are reached by reflection.
    /// </summary>
    public class OrbDataTests
    {
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        private static readonly Assembly QX = typeof(MainForm).Assembly;

        /// <summary>
        /// CreateInstance chooses the constructor that fits the argument types, so the args must
        /// match one.
        /// </summary>
        private static object New(Assembly assembly, string type, params object[] args) => Activator.CreateInstance(assembly.GetType(type), args);

        private static object Call(object target, string method, params object[] args) =>
            target.GetType().GetMethods(Any).First(m => m.Name == method && m.GetParameters().Length == args.Length).Invoke(target, args);

        private static object Get(object target, string property) => target.GetType().GetProperty(property).GetValue(target);

        private static object NewPolygonManager() => New(QX, "QXAutotrader.backend.PolygonManager");

        /// <summary>
        /// The order manager gets the client before it is passed, with a new PolygonManager, to the
        /// IBDataManager constructor.
        /// </summary>
        private static object NewDataManager(IBClient client)
        {
            object orderManager = New(QX, "QXAutotrader.backend.OrderManagerClient");
            orderManager.GetType().GetProperty("IBClient").SetValue(orderManager, client);
            return New(QX, "QXAutotrader.IBDataManager", orderManager, NewPolygonManager());
        }

        /// <summary>
        /// SPY opening at 09:30 on 2024-07-10 with realtime processing; only the ORB type differs
        /// between callers.
        /// </summary>
        private static object Orb(ORBType type)
        {
            object orb = New(typeof(ORBType).Assembly, "CyneVex.backend.IntradayORB");
            orb.GetType().GetProperty("Symbol").SetValue(orb, "SPY");
            orb.GetType().GetProperty("StartORBTime").SetValue(orb, new DateTime(2024, 7, 10, 9, 30, 0));
            orb.GetType().GetProperty("ORBType").SetValue(orb, type);
            orb.GetType().GetProperty("ORBTypeProcessing").SetValue(orb, ORBTypeProcessing.Realtime);
            return orb;
        }

        /// <summary>
        /// The service's answer with the given bars; their times are Eastern and each bar's VWAP is its close.
        /// </summary>
        private static object Bars(params (DateTime eastern, double o, double h, double l, double c, double v)[] bars)
        {
            // Each Eastern time becomes UTC and then Unix milliseconds in t; the anonymous object
            // is serialized and read back as AggregateBarsCollection, so its member names must
            // match that type's JSON names.
            TimeZoneInfo easternZone = TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time");
            var results = bars.Select(b => new { t = new DateTimeOffset(TimeZoneInfo.ConvertTimeToUtc(b.eastern, easternZone)).ToUnixTimeMilliseconds(), b.o, b.h, b.l, b.c, b.v, vw = b.c });
            return JsonConvert.DeserializeObject(JsonConvert.SerializeObject(new { resultsCount = bars.Length, results }), QX.GetType("QXAutotrader.backend.AggregateBarsCollection"));
        }

        /// <summary>
        /// Each request fails with a 401 WebException before any network use; Requests lets a test
        /// tell one attempt from a retry loop.
        /// </summary>
        private class FailingWebClient : WebClient
        {
            public int Requests;

            protected override WebRequest GetWebRequest(Uri address)
            {
                Requests++;
                throw new WebException("The remote server returned an error: (401) Unauthorized.");
            }
        }

        [Fact]
        public void AFiveMinuteRangeCountsEachBarsVolumeOnce()
        {
            // 09:30 to 09:34 Eastern in winter. The times are read with the machine's daylight-saving rule, so they may
            // be an hour later; every bar is then still at or after 09:30 and folded into the range.
            DateTime start = new DateTime(2024, 1, 10, 9, 30, 0);
            // Volumes are 100, 200, 300, 400 and 500, which sum to 1500.
            object bars = Bars(Enumerable.Range(0, 5).Select(i => (start.AddMinutes(i), 10.0, 11.0, 9.0, 10.5, 100.0 * (i + 1))).ToArray());
            object firstBar = ((IList)Get(bars, "results"))[0];

            // 570 is 9 × 60 + 30, the minutes from midnight to 09:30, when the bars start.
            object range = Call(NewPolygonManager(), "GetFirstBar", 570, bars, null, ORBType.ORB_5Min, ORBTypeProcessing.ORBProcessing_MostRecentDataWins);

            Assert.Equal(1500.0, (double)Get(range, "v"));
            // The first source bar still holds 100, so the range's volume is summed into a
            // separate object, not into that bar.
            Assert.Equal(100.0, (double)Get(firstBar, "v"));
        }

        [Fact]
        public void AnAveragedRangeDropsADayWithoutItsRangeEndBar()
        {
            // The first day has no 09:34 bar, the end of its five-minute range
            DateTime day1 = new DateTime(2024, 7, 9, 9, 30, 0), day2 = new DateTime(2024, 7, 10, 9, 30, 0);
            object bars = Bars(
                (day1, 50, 55, 45, 50, 1000), (day1.AddMinutes(1), 50, 55, 45, 50, 1000), (day1.AddMinutes(2), 50, 55, 45, 50, 1000), (day1.AddMinutes(3), 50, 55, 45, 50, 1000),
                (day2, 20, 20.5, 19.8, 20.2, 100), (day2.AddMinutes(1), 20.2, 21, 20, 20.5, 100), (day2.AddMinutes(2), 20.5, 20.8, 19.5, 19.9, 100),
                (day2.AddMinutes(3), 19.9, 20.3, 19.7, 20, 100), (day2.AddMinutes(4), 20, 20.4, 19.9, 20.1, 100));

            object range = Call(NewPolygonManager(), "GetFirstBar", 570, null, bars, ORBType.ORB_5Min, ORBTypeProcessing.ORBProcessing_Average);

            // The second day alone: open 20, range 21 - 19.5 = 1.5 centred on the open, volume 500
            Assert.Equal(20.0, (double)Get(range, "o"));
            // 20 + 1.5 / 2 = 20.75 and 20 − 0.75 = 19.25; day one's bars around 50 would pull both
            // far higher if counted.
            Assert.Equal(20.75, (double)Get(range, "h"));
            Assert.Equal(19.25, (double)Get(range, "l"));
            Assert.Equal(500.0, (double)Get(range, "v"));
        }

        [Fact]
        public async Task APreviousDateReadEndsWithNullWhenTheRequestFails()
        {
            var client = new FailingWebClient();
            object polygon = NewPolygonManager();
            // The client argument is the failing WebClient, so the read cannot reach the service.
            var args = new object[] { "SPY", new DateTime(2024, 7, 10), BarType.DAY, 1, client, null };

            // Task.Run with a five-second WhenAny makes a read that never ends fail the test
            // instead of hanging it.
            Task<object> reading = Task.Run(() => Call(polygon, "ReadClosePriceForPreviousDate", args));

            Assert.True(await Task.WhenAny(reading, Task.Delay(5000)) == reading, "the read did not end");
            Assert.Null(await reading);
            Assert.Equal(1, client.Requests);
        }

        [Fact]
        public async Task AHistoricalRequestAnsweredWithAnErrorEnds()
        {
            var client = new IBClient(new EReaderMonitorSignal());
            object manager = NewDataManager(client);
            // HISTORICAL_ID_BASE + 1 is the id the first request gets, as the final assertion
            // confirms.
            int id = (int)manager.GetType().GetField("HISTORICAL_ID_BASE").GetValue(null) + 1;

            Task<object> request = Task.Run(() => Call(manager, "AddRequestForORB", Orb(ORBType.ORB_5M), false));
            // TWS's answer to the request, as its error 162 for no market data permission; sent until the
            // request is waiting
            MethodInfo error = typeof(IBClient).GetMethod("error", Any);
            // The error is resent every 50 ms for up to about five seconds, since the first one
            // may come before the request is waiting; the loop stops once the task ends.
            for (int i = 0; i < 100 && !request.IsCompleted; i++)
            {
                error.Invoke(client, new object[] { id, 162, "Historical Market Data Service error message:No market data permissions", null });
                await Task.WhenAny(request, Task.Delay(50));
            }

            Assert.True(request.IsCompleted, "the request did not end");
            Assert.Equal(id, (int)await request);
        }

        [Fact]
        public void ThreeQuarterHourBarsAreFoldedIntoA45MinuteRange()
        {
            object manager = NewDataManager(new IBClient(new EReaderMonitorSignal()));
            // A one-minute range uses 1-minute bars; a 45-minute range uses 15-minute bars, so
            // three bars make one range.
            Assert.Equal("1 min", Call(manager, "GetBarSize", Orb(ORBType.ORB_1M)));
            Assert.Equal("15 mins", Call(manager, "GetBarSize", Orb(ORBType.ORB_45M)));
            int id = (int)Call(manager, "AddSymbolORB", "SPY");

            foreach (var (o, h, l, c, v) in new[] { (20.0, 20.6, 19.8, 20.4, 300m), (20.4, 21.0, 20.1, 20.2, 200m), (20.2, 20.5, 19.5, 19.9, 100m) })
                Call(manager, "HistoricalDataORB", new HistoricalDataMessage { RequestId = id, Open = o, High = h, Low = l, Close = c, Volume = v });

            object data = Call(manager, "GetIntradayStockData", id);
            // Folded: first open 20.0, highest high 21.0, lowest low 19.5, last close 19.9, volume
            // 300 + 200 + 100 = 600.
            Assert.Equal(20.0, (double)Get(data, "CurrentOpenPrice"));
            Assert.Equal(21.0, (double)Get(data, "CurrentHighPrice"));
            Assert.Equal(19.5, (double)Get(data, "CurrentLowPrice"));
            Assert.Equal(19.9, (double)Get(data, "CurrentClosePrice"));
            Assert.Equal(600m, (decimal)Get(data, "CurrentVolume"));
        }
    }
}
