/*
 * Registers opening-range requests per symbol and fills one IntradayStockData record for each with
 * the range's open, high, low, close, VWAP, volume and bar time. AddRequestForORB gets a ticker id
 * from AddSymbolORB. It then either reads the first bar from a PolygonManager minute aggregate, or
 * sends a TWS historical-data request and blocks until HistoricalDataEndORB or ErrorORB marks the
 * record finished. The IB callbacks are subscribed in the constructor; they look up the record by
 * request id in the shared dictionary and fold each incoming bar into it. GetEndTimeFirstBar,
 * GetDuration and GetBarSize turn the ORBType into the request's end time, duration and bar size.
 */
using IBApi;
using CyneVex.backend;
using CyneVex.messages;
using QXAutotrader.backend;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace QXAutotrader
{ 
    internal class IBDataManager
    {
        /// <summary>
        /// Ticker ids from AddSymbolORB start one above these bases, so the first symbol gets
        /// historical id 30000001 paired with 40000001. The historical id is also the TWS request
        /// id.
        /// </summary>
        public const int HISTORICAL_ID_BASE = 30000000;
        public const int REALTIME_ID_BASE = 40000000;

        public QXAutotrader.backend.PolygonManager PolygonManagerMain { get; set; }
        public OrderManagerClient OrderManager { get; set; }

        /// <summary>
        /// Maps each symbol to its historical id. The entry count decides the next id, so ids run
        /// 30000001, 30000002 and so on in the order symbols are added.
        /// </summary>
        private ConcurrentDictionary<String, int> DictSymbolToIDORB { get; set; } = new ConcurrentDictionary<String, int>();
        /// <summary>
        /// Maps the paired id from the REALTIME base to the historical id of the same symbol.
        /// </summary>
        private ConcurrentDictionary<int, int> DictRealTime_Historical { get; set; } = new ConcurrentDictionary<int, int>();
        /// <summary>
        /// Holds one data record per historical id. The IB callbacks write into it and
        /// AddRequestForORB polls its FinishedCollectingData flag.
        /// </summary>
        private ConcurrentDictionary<int, IntradayStockData> DictSymbolIDtoIntradayDataORB { get; set; } = new ConcurrentDictionary<int, IntradayStockData>();

        /// <summary>
        /// Matches the date strings TWS sends when formatDate is 1, as requested in
        /// AddRequestForORB. TrimBarDate strips anything after the time before parsing.
        /// </summary>
        private string fullDatePattern = "yyyyMMdd HH:mm:ss";
        private string yearMonthDayPattern = "yyyyMMdd";


        /// <summary>
        /// Subscribes the callbacks at once, so OrderManager.IBClient must already exist. Responses
        /// whose ids are not yet in the dictionary are ignored.
        /// </summary>
        public IBDataManager(OrderManagerClient orderManager, QXAutotrader.backend.PolygonManager polygonManager)
        {
            OrderManager = orderManager;
            PolygonManagerMain = polygonManager;
            EnableHistoricalDataORB(true);
        }
        /// <summary>
        /// Each call with true adds the four handlers again, so a second enable without a disable
        /// makes every callback run twice. Each disable removes one subscription of each handler.
        /// </summary>
        public void EnableHistoricalDataORB(bool enable)
        {
            if (enable)
            {
                OrderManager.IBClient.HistoricalData += HistoricalDataORB;
                OrderManager.IBClient.HistoricalDataUpdate += HistoricalDataUpdateORB;
                OrderManager.IBClient.HistoricalDataEnd += HistoricalDataEndORB;
                OrderManager.IBClient.Error += ErrorORB;
            }
            else
            {
                OrderManager.IBClient.HistoricalData -= HistoricalDataORB;
                OrderManager.IBClient.HistoricalDataUpdate -= HistoricalDataUpdateORB;
                OrderManager.IBClient.HistoricalDataEnd -= HistoricalDataEndORB;
                OrderManager.IBClient.Error -= ErrorORB;
            }
        }
        /// <summary>
        /// Returns the new historical id, or -1 when the symbol is already registered; in that case
        /// no record or id pair is added. Example: with two symbols stored, the third gets
        /// 30000003, paired with 40000003. Both ids are computed from the count before TryAdd runs.
        /// </summary>
        public int AddSymbolORB(String symbol)
        {
            int asIdServer = DictSymbolToIDORB.Keys.Count + HISTORICAL_ID_BASE + 1;
            int realTimeRequestID = DictSymbolToIDORB.Keys.Count + REALTIME_ID_BASE + 1;

            bool result = DictSymbolToIDORB.TryAdd(symbol, asIdServer);

            if (result)
            {
                var newStockData = new IntradayStockData();
                newStockData.Symbol = symbol;

                DictSymbolIDtoIntradayDataORB.TryAdd(asIdServer, newStockData);
                DictRealTime_Historical.TryAdd(realTimeRequestID, asIdServer);
            }
            else
            {
                asIdServer = -1;
            }

            return asIdServer;
        }
        public string GetServerTime()
        {
            return OrderManager.IBClient.ClientSocket.ServerTime;
        }
        /// <summary>
        /// Throws KeyNotFoundException for an id that AddSymbolORB never returned.
        /// </summary>
        public IntradayStockData GetIntradayStockData(int tickerID)
        {
            return DictSymbolIDtoIntradayDataORB[tickerID];
        }
        public void AddRealtimeRequestForORB(CyneVex.backend.IntradayORB intradayORB)
        {
        }
        /// <summary>
        /// Returns the ticker id, or -1 when the symbol was already added or the Polygon path found
        /// no first bar. On the TWS path the call returns only after the request ends or fails.
        /// </summary>
        public int AddRequestForORB(IntradayORB intradayORB, bool isUsePolygonIO)
        {
            int tickerID = -1;
            tickerID = AddSymbolORB(intradayORB.Symbol);
            if (tickerID > 0)
            {
                intradayORB.TickerID = tickerID;
                if (isUsePolygonIO)
                {
                    // The range end time is moved forward five hours before its date is taken.
                    // Only that date reaches the Polygon query, which asks for one-minute bars.
                    var time = this.GetEndTimeFirstBar(intradayORB);
                    time = time.AddHours(5);

                    AggregateBarsCollection polygonResponse = PolygonManagerMain.ReadClosePriceForCurrentDate(
                    intradayORB.Symbol, time.Date, CyneVex.backend.BarType.minute, 1, PolygonManagerMain.WebClientwebClient);

                    // A null response leaves the record at its defaults, and the id is still
                    // returned.
                    if (polygonResponse != null)
                    {
                        // Start of the range as minutes after midnight: 9:30 gives 60 * 9 + 30 =
                        // 570.
                        int targetInMinutes = 60 * intradayORB.StartORBTime.Hour + intradayORB.StartORBTime.Minute;

                        var stockDataCurrent = PolygonManagerMain.GetFirstBar(targetInMinutes, polygonResponse, null, intradayORB.ORBType, intradayORB.ORBTypeProcessing);
                        // The symbol stays registered even when -1 is returned here, so adding it
                        // again also yields -1.
                        if (stockDataCurrent == null) return -1;
                        // The record was created by AddSymbolORB for this id. Its fields are
                        // filled from the bar fields c, l, h, o, vw and v.
                        IntradayStockData stData = DictSymbolIDtoIntradayDataORB[tickerID];
                        stData.CurrentClosePrice = stockDataCurrent.c;
                        stData.CurrentLowPrice = stockDataCurrent.l;
                        stData.CurrentHighPrice = stockDataCurrent.h;
                        stData.CurrentOpenPrice = stockDataCurrent.o;
                        stData.CurrentVWAP = (decimal)stockDataCurrent.vw;
                        stData.CurrentVolume = (decimal)stockDataCurrent.v;

                        // The bar timestamp is Unix milliseconds; its UTC time is converted to
                        // exchange local time, with daylight saving taken into account.
                        DateTimeOffset newPSTDateTimeOffset = DateTimeOffset.FromUnixTimeMilliseconds((long)stockDataCurrent.t);

                        // The result is a DateTime of unspecified kind holding Eastern clock time.
                        // For example, 14:30 UTC becomes 10:30 under daylight saving.
                        var estControl = TimeZoneInfo.ConvertTimeFromUtc(newPSTDateTimeOffset.UtcDateTime, TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time"));
                        stData.date = estControl;
                    }
                }
                else
                {
                    Contract contract = OrderManager.GetOrderContract(intradayORB);

                    // Request data
                    switch (intradayORB.ORBTypeProcessing)
                    {
                        case CyneVex.backend.ORBTypeProcessing.Realtime:
                            var time = this.GetEndTimeFirstBar(intradayORB);
                            // The end time is read as Eastern clock time and converted to UTC. For
                            // example, 9:45 Eastern under daylight saving (UTC-4) becomes 13:45
                            // UTC, sent as yyyyMMdd-13:45:00.
                            time = TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(time, DateTimeKind.Unspecified), TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time"));


                            // The end time is sent in the dash-separated form after conversion
                            // to UTC, with a duration equal to the opening-range length
                            // so the bars returned cover the range: a single bar, or three for
                            // 45 and 90 minutes.
                            string queryTime = time.ToString("yyyyMMdd-HH:mm:ss");
                            string duration = GetDuration(intradayORB);
                            string barSize = GetBarSize(intradayORB);
                            string whatToShow = GetWhatToShow(intradayORB);
                            // The request id is the ticker id, which is how the callbacks find the
                            // record. The arguments ask for bars outside regular trading hours too
                            // (useRTH 0), string dates (formatDate 1) and no live updates
                            // (keepUpToDate false).
                            OrderManager.IBClient.ClientSocket.reqHistoricalData(intradayORB.TickerID, contract, queryTime, duration, barSize, whatToShow, 0, 1, false, new List<TagValue>());
                            break;

                        case CyneVex.backend.ORBTypeProcessing.Strategy:
                            // Thrown after AddSymbolORB has already registered the symbol.
                            throw new NotSupportedException();
                    }
                    // Wait for data to be received (use the flag that is set when we receive EOS,
                    // or an error for this request)
                    while (DictSymbolIDtoIntradayDataORB[intradayORB.TickerID].FinishedCollectingData == false)
                    {
                        // Blocks the calling thread, checking every 10 ms. The flag is set from
                        // the IB callbacks by HistoricalDataEndORB or ErrorORB.
                        Thread.Sleep(10);
                    }
                }
            }
            return tickerID;
        }
        /// <summary>
        /// Always returns the TRADES data type, whatever the ORB settings.
        /// </summary>
        string GetWhatToShow(IntradayORB intradayORB)
        {
            return "TRADES";
        }
        /// <summary>
        /// Keeps the first two space-separated parts, so a date, time and trailing time-zone name
        /// become just the date and time that fullDatePattern expects. A null stays null. A string
        /// with fewer than two parts comes back unchanged and then fails to parse.
        /// </summary>
        private string TrimBarDate(string date)
        {
            if (date == null) return null;
            string[] parts = date.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            return parts.Length >= 2 ? parts[0] + " " + parts[1] : date;
        }
        /// <summary>
        /// Returns an empty string for any ORBType not listed.
        /// </summary>
        string GetBarSize(IntradayORB intradayORB)
        {
            string result = "";
            switch (intradayORB.ORBType)
            {
                case CyneVex.backend.ORBType.ORB_1M:
                    // Bar sizes are written in the exact text form that TWS accepts, such as "1
                    // min" and "1 hour".
                    result = "1 min";
                    break;
                case CyneVex.backend.ORBType.ORB_5M:
                    result = "5 mins";
                    break;
                case CyneVex.backend.ORBType.ORB_10M:
                    result = "10 mins";
                    break;
                case CyneVex.backend.ORBType.ORB_15M:
                    result = "15 mins";
                    break;
                case CyneVex.backend.ORBType.ORB_20M:
                    result = "20 mins";
                    break;
                case CyneVex.backend.ORBType.ORB_30M:
                    result = "30 mins";
                    break;
                case CyneVex.backend.ORBType.ORB_45M:
                    // TWS has no 45 or 90 minute bar: three 15 or 30 minute bars are folded
                    // into the range by HistoricalDataORB.
                    result = "15 mins";
                    break;
                case CyneVex.backend.ORBType.ORB_60M:
                    result = "1 hour";
                    break;
                case CyneVex.backend.ORBType.ORB_90M:
                    result = "30 mins";
                    break;
                case CyneVex.backend.ORBType.ORB_2H:
                    result = "2 hours";
                    break;
                case CyneVex.backend.ORBType.ORB_4H:
                    result = "4 hours";
                    break;
            }
            return result;
        }
        /// <summary>
        /// Adds the range length to the start time: StartORBTime 9:30 with ORB_15M gives 9:45. Any
        /// other ORBType returns the start time unchanged.
        /// </summary>
        DateTime GetEndTimeFirstBar(IntradayORB intradayORB)
        {
            DateTime dtEndFirstBar = intradayORB.StartORBTime;
            switch (intradayORB.ORBType)
            {
                case CyneVex.backend.ORBType.ORB_1M:
                    dtEndFirstBar = dtEndFirstBar.AddMinutes(1);
                    break;
                case CyneVex.backend.ORBType.ORB_5M:
                    dtEndFirstBar = dtEndFirstBar.AddMinutes(5);
                    break;
                case CyneVex.backend.ORBType.ORB_10M:
                    dtEndFirstBar = dtEndFirstBar.AddMinutes(10);
                    break;
                case CyneVex.backend.ORBType.ORB_15M:
                    dtEndFirstBar = dtEndFirstBar.AddMinutes(15);
                    break;
                case CyneVex.backend.ORBType.ORB_20M:
                    dtEndFirstBar = dtEndFirstBar.AddMinutes(20);
                    break;
                case CyneVex.backend.ORBType.ORB_30M:
                    dtEndFirstBar = dtEndFirstBar.AddMinutes(30);
                    break;
                case CyneVex.backend.ORBType.ORB_45M:
                    dtEndFirstBar = dtEndFirstBar.AddMinutes(45);
                    break;
                case CyneVex.backend.ORBType.ORB_60M:
                    dtEndFirstBar = dtEndFirstBar.AddMinutes(60);
                    break;
                case CyneVex.backend.ORBType.ORB_90M:
                    dtEndFirstBar = dtEndFirstBar.AddMinutes(90);
                    break;
                case CyneVex.backend.ORBType.ORB_2H:
                    dtEndFirstBar = dtEndFirstBar.AddMinutes(120);
                    break;
                case CyneVex.backend.ORBType.ORB_4H:
                    dtEndFirstBar = dtEndFirstBar.AddMinutes(240);
                    break;
            }
            return dtEndFirstBar;
        }
        /// <summary>
        /// Gives a duration in seconds equal to the range length. For example, ORB_45M gives 45 *
        /// 60 = 2700 S, which spans three bars at the 15 mins bar size. Unlisted types give an
        /// empty string.
        /// </summary>
        string GetDuration(IntradayORB intradayORB)
        {
            string result = "";
            switch (intradayORB.ORBType)
            {
                case CyneVex.backend.ORBType.ORB_1M:
                    result = "60 S";
                    break;
                case CyneVex.backend.ORBType.ORB_5M:
                    result = "300 S";
                    break;
                case CyneVex.backend.ORBType.ORB_10M:
                    result = "600 S";
                    break;
                case CyneVex.backend.ORBType.ORB_15M:
                    result = "900 S";
                    break;
                case CyneVex.backend.ORBType.ORB_20M:
                    result = "1200 S";
                    break;
                case CyneVex.backend.ORBType.ORB_30M:
                    result = "1800 S";
                    break;
                case CyneVex.backend.ORBType.ORB_45M:
                    result = "2700 S";
                    break;
                case CyneVex.backend.ORBType.ORB_60M:
                    result = "3600 S";
                    break;
                case CyneVex.backend.ORBType.ORB_90M:
                    result = "5400 S";
                    break;
                case CyneVex.backend.ORBType.ORB_2H:
                    result = "7200 S";
                    break;
                case CyneVex.backend.ORBType.ORB_4H:
                    result = "14400 S";
                    break;
            }
            return result;
        }
        /// <summary>
        /// The bars of one request are folded into the range: the open is the first bar's, the
        /// high and low are the extremes, the close, VWAP and date are the last bar's and the
        /// volumes are summed. A stored high of 0 marks the first bar.
        /// </summary>
        public void HistoricalDataORB(HistoricalDataMessage message)
        {
            if (DictSymbolIDtoIntradayDataORB.ContainsKey(message.RequestId))
            {
                IntradayStockData stockData = DictSymbolIDtoIntradayDataORB[message.RequestId];                
                // A fresh record has a high of 0, which selects the first-bar branch. For example,
                // three 15 minute bars with lows 10.2, 10.0 and 10.1 leave a low of 10.0.
                bool isFirstBar = stockData.CurrentHighPrice == 0;
                stockData.CurrentClosePrice = message.Close;
                // On the first bar the low is taken as is, since Math.Min against the stored 0
                // would keep 0.
                stockData.CurrentLowPrice = isFirstBar ? message.Low : Math.Min(stockData.CurrentLowPrice, message.Low);
                stockData.CurrentHighPrice = Math.Max(stockData.CurrentHighPrice, message.High);
                if (isFirstBar)
                    stockData.CurrentOpenPrice = message.Open;
                stockData.CurrentVWAP = message.Wap;
                // Volume adds up across bars, while close and VWAP are overwritten by each later
                // bar.
                stockData.CurrentVolume += message.Volume;
                DateTime timestamp = DateTime.Now;
                // If parsing fails, the stored date keeps its earlier value.
                bool success = DateTime.TryParseExact(TrimBarDate(message.Date), fullDatePattern, null, System.Globalization.DateTimeStyles.None, out timestamp);
                if (success)
                    stockData.date = timestamp;
            }
        }
        /// <summary>
        /// Live update bars overwrite the last stored values.
        /// </summary>
        public void HistoricalDataUpdateORB(HistoricalDataMessage message)
        {
            if (DictSymbolIDtoIntradayDataORB.ContainsKey(message.RequestId))
            {
                IntradayStockData stockData = DictSymbolIDtoIntradayDataORB[message.RequestId];
                stockData.CurrentClosePrice = message.Close;
                stockData.CurrentLowPrice = message.Low;
                stockData.CurrentHighPrice = message.High;
                stockData.CurrentOpenPrice = message.Open;
                stockData.CurrentVWAP = message.Wap;
                stockData.CurrentVolume = message.Volume;
                DateTime timestamp = DateTime.Now;
                bool success = DateTime.TryParseExact(TrimBarDate(message.Date), fullDatePattern, null, System.Globalization.DateTimeStyles.None, out timestamp);
                if (success)
                    stockData.date = timestamp;
            }
        }
        public void HistoricalDataEndORB(HistoricalDataEndMessage message)
        {
            if (DictSymbolIDtoIntradayDataORB.ContainsKey(message.RequestId))
            {
                IntradayStockData stockData = DictSymbolIDtoIntradayDataORB[message.RequestId];
                // This flag, also set by ErrorORB, is what ends the polling loop in AddRequestForORB.
                stockData.FinishedCollectingData = true;

            }
        }
        /// <summary>
        /// TWS answers a failed historical request with an error for its id instead of
        /// HistoricalDataEnd, so the error also ends the wait.
        /// </summary>
        public void ErrorORB(int id, int errorCode, string errorMsg, Exception ex)
        {
            // Ids not in the dictionary, such as those of other requests or -1, are ignored.
            if (DictSymbolIDtoIntradayDataORB.ContainsKey(id))
            {
                IntradayStockData stockData = DictSymbolIDtoIntradayDataORB[id];
                stockData.FinishedCollectingData = true;
            }
        }
    }
}
