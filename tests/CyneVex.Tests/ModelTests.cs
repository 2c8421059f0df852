/*
 * Checks the Position arithmetic for value, profit, short borrow cost, stops and share sizing,
 * then the ordering and equality of InstrumentKey and the files Log writes to. Each position is
 * built with an object initializer and compared with the worked numbers in the comment beside its
 * assert.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using CyneVex.Helpers;
using CyneVex.Models;
using NLog;
using Xunit;

namespace CyneVex.Tests
{
    public class ModelTests
    {
        [Fact]
        public void PositionProfitAndLossLongAndShort()
        {
            var longPosition = new Position { PriorSplit = 1, Shares = 100, LongShortDirection = true, EntryPrice = 10, CurrentPrice = 12 };
            // The commission of 2 comes off both the current and the original value, and once more
            // off the profit.
            longPosition.ApplyCommission(2, 0);
            Assert.Equal(1198, longPosition.PositionValue, 3);         // 12*100 - 2
            Assert.Equal(998, longPosition.PositionOriginalValue, 3);  // 10*100 - 2
            Assert.Equal(198, longPosition.Profit, 3);                 // 1198 - 998 - 2
            // 0.198 is the profit of 198 over the entry cost of 1000, not over the 998 value.
            Assert.Equal(0.198, longPosition.ProfitPercent, 6);
            Assert.True(longPosition.Won);

            // A short is valued at 2*50 - 45 = 55 a share; borrow 550 * 0.0504 * 10 / 252 = 1.1
            var shortPosition = new Position { PriorSplit = 1, Shares = 10, EntryPrice = 50, CurrentPrice = 45, ShortBorrowRate = 0.0504f, LifeDuration = 10 };
            // LongShortDirection stays false, which makes this a short: 10 shares at 55 is 550.
            Assert.Equal(550, shortPosition.PositionValue, 3);
            Assert.Equal(1.1, shortPosition.ShortBorrowPaid, 4);
            // 48.9 is the gain of (50−45)×10 less the 1.1 of borrow.
            Assert.Equal(48.9, shortPosition.Profit, 4);
        }

        [Fact]
        public void PositionStopsAndRisk()
        {
            // The culture is fixed so that the "$45.00" in the debug text does not depend on the
            // machine's settings.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            var position = new Position { PriorSplit = 1, Shares = 100, LongShortDirection = true, EntryPrice = 50, EntryStopPrice = 45 };
            Assert.Equal(500, position.RiskPerStopValue, 3);   // (50-45)*100
            Assert.Equal(200, position.SharesPerRisk(1000));   // 1000/5
            // A stop equal to the price leaves no risk per share, and sizing gives 0 shares.
            Assert.Equal(0, new Position { PriorSplit = 1, LongShortDirection = true, CurrentPrice = 45, EntryStopPrice = 45 }.SharesPerRisk(1000));
            Assert.Equal(0, new Position { LongShortDirection = true, CurrentPrice = 50 }.SharesPerEquity(10000)); // split factor still 0
            Assert.False(position.IsStopTriggered);

            position.CurrentPrice = 44;
            Assert.True(position.IsStopTriggered);
            // Reading the property a second time must give the same answer.
            Assert.True(position.IsStopTriggered);
            Assert.Equal(" Stop: $45.00>$44.00;", position.GetExitDebugInfo());

            // A stop of 0 means no stop, for the original stop too.
            var shortPosition = new Position { PriorSplit = 1, Shares = 10, EntryPrice = 40, CurrentPrice = 45 };
            // OriginalStopPrice is still 0, so there is no stop even though the short is losing at
            // 45 against 40.
            Assert.False(shortPosition.IsOriginalStopTriggered);
            shortPosition.OriginalStopPrice = 44;
            // With an original stop of 44, a price of 45 triggers it for this short.
            Assert.True(shortPosition.IsOriginalStopTriggered);
        }

        [Fact]
        public void InstrumentKeysSortBySymbolThenType()
        {
            // SortedSet orders by symbol first, then by type, with Stock ahead of Future.
            var keys = new SortedSet<InstrumentKey>
            {
                new InstrumentKey("MSFT", InstrumentType.Stock),
                new InstrumentKey("AAPL", InstrumentType.Future),
                new InstrumentKey("AAPL", InstrumentType.Stock),
            };
            Assert.Equal(new[] { ("AAPL", InstrumentType.Stock), ("AAPL", InstrumentType.Future), ("MSFT", InstrumentType.Stock) },
                keys.Select(k => (k.Symbol, k.Type)));

            var prices = new Dictionary<InstrumentKey, int> { { new InstrumentKey("AAPL", InstrumentType.Stock), 1 } };
            Assert.True(prices.ContainsKey(new InstrumentKey("AAPL", InstrumentType.Stock)));
            // Equality takes in the type, so the same symbol as a future is a different key.
            Assert.False(prices.ContainsKey(new InstrumentKey("AAPL", InstrumentType.Future)));
        }

        [Fact]
        public void LogWritesTraceToTheMainAndTheConfigFile()
        {
            // A fresh config name gives a log file that holds only this test's lines.
            string config = "test" + Guid.NewGuid().ToString("N");
            // The config name between double underscores routes this Trace line to that config's
            // file as well as to the main log.
            Log.Instance.AddToLog("__" + config + "__ started", LogLevel.Trace);
            // A message without the marker, at the default Info level, goes only to the main log.
            Log.Instance.AddToLog("no config");

            string configLog = File.ReadAllText(Log.Instance.GetLogFilePath(config));
            Assert.Contains("|TRACE|__" + config + "__ started", configLog);
            Assert.DoesNotContain("no config", configLog);
            string mainLog = File.ReadAllText(Log.Instance.GetLogFilePath());
            Assert.Contains("__" + config + "__ started", mainLog);
            Assert.Contains("|INFO|no config", mainLog);
            File.Delete(Log.Instance.GetLogFilePath(config));
        }
    }
}
