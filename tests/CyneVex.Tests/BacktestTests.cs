/*
 * Runs the CyneVex backtester on CSV bars written into a new temporary folder for each test, and
 * checks trades, equity, statistics, saved results, filled views, order files and charts against
 * numbers worked out by hand. The constructor points the static StockDataAccess.BaseFolder at that
 * folder and writes a stock set and three symbols' daily bars. Dispose points BaseFolder back at
 * the application folder and deletes the temporary one. Each test builds Settings through
 * MakeSettings and System, and RunSuite creates a Suite, lets the test set it up through a
 * callback, runs it and returns it. Day turns a trade's date index back into a calendar date for
 * the assertions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CyneVex.Indicators;
using CyneVex.Models;
using Newtonsoft.Json;
using OxyPlot.Series;
using OxyPlot.WindowsForms;
using Xunit;

namespace CyneVex.Tests
{
    /// <summary>
    /// Backtests over CSV bars made here (Data/AAA.csv, BBB.csv, CCC.csv under a temporary program
    /// folder). With the default rules (entry when the close crosses above SMA(50), exit when it
    /// closes below it, 10 % of equity a position, fills at the next open):
    /// AAA is flat at 10, closes at 12 on 2020-01-16 (signal), opens 12 and closes 13 from
    /// 2020-01-17 (entry: floor(10000/12) = 833 shares), closes at 9 on 2020-02-03 (below its
    /// average) and is sold at the open of 2020-02-04 at 9: profit 833 * -3 = -2499, equity 97501.
    /// BBB stays at 20 (no signal). CCC is flat at 50, closes at 55 on 2020-02-10 (signal),
    /// opens 55 and closes 56 from 2020-02-11: floor(9750.1/55) = 177 shares, still open at the
    /// end, so the final equity is 97501 + 177 = 97678.
    /// </summary>
    /// <summary>Run alone: the window test needs the WinForms thread to itself, and StockDataAccess.BaseFolder is static.</summary>
    [CollectionDefinition("Backtests", DisableParallelization = true)]
    public class BacktestCollection { }

    /// <summary>
    /// Each test gets its own instance and so its own folder, but BaseFolder is shared by all of
    /// them, which is why the collection runs its tests one at a time.
    /// </summary>
    [Collection("Backtests")]
    public class BacktestTests : IDisposable
    {
        /// <summary>
        /// A GUID in the name keeps the folders of two instances apart, so files deleted or written
        /// by one test never reach another.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "cvx-bt-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The backtest window is the first quarter of 2020. The bars begin months earlier, so the
        /// indicators already have history when the run starts.
        /// </summary>
        private static readonly DateTime start = new DateTime(2020, 1, 1), end = new DateTime(2020, 3, 31);

        public BacktestTests()
        {
            // This has to be set before any Suite or StockDataAccess is made, because the set,
            // data, metadata and results paths are all read under it.
            StockDataAccess.BaseFolder = folder;
            Directory.CreateDirectory(Path.Combine(folder, "Data", "US"));
            Directory.CreateDirectory(Path.Combine(folder, "Stock Sets"));
            // The blank line and "@@Phantom" do not appear in the symbols
            // RunSuiteTradesAndEquityByHand expects, which are only AAA, BBB and CCC.
            File.WriteAllLines(Path.Combine(folder, "Stock Sets", "three.set"), new[] { "AAA", "BBB", "", "CCC", "@@Phantom" });
            WriteBars("AAA", d => d < new DateTime(2020, 1, 16) ? Bar(10, 10) : d == new DateTime(2020, 1, 16) ? Bar(10, 12)
                : d < new DateTime(2020, 2, 3) ? Bar(12, 13) : d == new DateTime(2020, 2, 3) ? Bar(13, 9) : Bar(9, 9));
            WriteBars("BBB", d => Bar(20, 20));
            WriteBars("CCC", d => d < new DateTime(2020, 2, 10) ? Bar(50, 50) : d == new DateTime(2020, 2, 10) ? Bar(50, 55) : Bar(55, 56));
        }

        public void Dispose()
        {
            // Restores the default so that code outside this collection reads the application
            // folder again.
            StockDataAccess.BaseFolder = AppDomain.CurrentDomain.BaseDirectory;
            // A file still held open leaves the folder in place instead of failing the test.
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        /// <summary>
        /// Builds open, high, low and close, with the high and low taken from the open and close;
        /// for example Bar(13, 9) gives 13, 13, 9, 9, and that low of 9 is what the intraday stop
        /// in StopsFromTheSettings touches.
        /// </summary>
        private static float[] Bar(float open, float close) => new[] { open, Math.Max(open, close), Math.Min(open, close), close };

        private void WriteBars(string symbol, Func<DateTime, float[]> bar)
        {
            var lines = new List<string> { "Date,Open,High,Low,Close,Volume" };
            // The bars start on Monday 2019-09-02, which gives 87 weekdays before 2020-01-01, more
            // than the 50 bars of the default average.
            for (var d = new DateTime(2019, 9, 2); d <= end; d = d.AddDays(1))
            {
                // Only weekends are skipped, so every weekday is a trading day, holidays included.
                if (d.DayOfWeek == DayOfWeek.Saturday || d.DayOfWeek == DayOfWeek.Sunday) continue;
                var b = bar(d);
                // Volume is a fixed 1000, and numbers are written with the invariant culture so
                // the file parses the same under any locale.
                lines.Add(d.ToString("yyyy-MM-dd") + "," + string.Join(",", b.Select(v => v.ToString(CultureInfo.InvariantCulture))) + ",1000");
            }
            File.WriteAllLines(Path.Combine(folder, "Data", "US", symbol + ".csv"), lines);
        }

        /// <summary>
        /// SuiteCombinations starts as an empty list, so
        /// AllocationFollowsRunOnlyThisSystemAndCombos can add a combo to settings that have
        /// already been run.
        /// </summary>
        private static Settings MakeSettings(params SystemSettings[] systems)
        {
            var settings = new Settings { Systems = systems.ToList(), SuiteCombinations = new List<SuiteCombo>() };
            settings.GlobalSettings.StartDate = start;
            settings.GlobalSettings.EndDate = end;
            return settings;
        }

        /// <summary>
        /// By default a system takes 100 % of the suite, trades long and reads three.set. Passing
        /// percent and enabled gives the allocation test its 50/30/20 split and a disabled system.
        /// </summary>
        private static SystemSettings System(int id, float percent = 100, bool enabled = true) =>
            new SystemSettings { SystemID = id, SystemName = "S" + id, SystemSetPath = "three.set", SystemEnabled = enabled, PercentEquity = percent, Direction = Direction.Long };

        /// <summary>
        /// The before callback runs after the settings are set and before Run. Tests use it to hook
        /// a price cache, a UIHelper, a progress handler or order generation.
        /// </summary>
        private static Suite RunSuite(Settings settings, Action<Suite> before = null)
        {
            // SuitePath ends in test.config. The order file lookup in
            // GenerateOrdersWritesTheFilesQXAutotraderReads is given this same path, and its mail
            // subject starts with "test_".
            var suite = new Suite(null, null, null, null) { SuiteSettings = settings, IsRunEnabled = true, SuitePath = "/suites/test.config" };
            before?.Invoke(suite);
            suite.Run();
            return suite;
        }

        /// <summary>
        /// Trade date indexes are counted in calendar days from the data's smallest start date. For
        /// AAA's entry, for example, the index maps back to 2020-01-17.
        /// </summary>
        private static DateTime Day(Suite suite, int dateInd) => suite.stockDataAccessPublic.SmallestStartDate.AddDays(dateInd);

        [Fact]
        public void RunSuiteTradesAndEquityByHand()
        {
            // With a single system at 100 %, the system's trades and the suite equity are the same
            // numbers given in the class summary.
            var suite = RunSuite(MakeSettings(System(1)));
            var sys = Assert.Single(suite.Systems);
            Assert.Equal(new[] { "AAA", "BBB", "CCC" }, sys.Symbols);
            Assert.Equal(2, sys.Trades.Count);

            var aaa = sys.Trades[0];
            Assert.Equal("AAA", aaa.Symbol);
            Assert.Equal(833, aaa.Shares);
            Assert.Equal(12f, aaa.EntryPrice);
            Assert.Equal(new DateTime(2020, 1, 17), Day(suite, aaa.EnterDateInd));
            Assert.Equal(new DateTime(2020, 2, 4), Day(suite, aaa.ExitDateInd));
            Assert.Equal(-2499, aaa.Profit, 3);

            var ccc = sys.Trades[1];
            Assert.Equal("CCC", ccc.Symbol);
            Assert.Equal(177, ccc.Shares);
            Assert.Equal(new DateTime(2020, 2, 11), Day(suite, ccc.EnterDateInd));
            // An exit index of 0 marks a trade that is still open at the end: CCC bought on
            // 2020-02-11 is never sold.
            Assert.Equal(0, ccc.ExitDateInd);

            Assert.Equal(start, suite.Dates.First());
            Assert.Equal(100000, suite.Equity[suite.Dates.IndexOf(new DateTime(2020, 1, 16))], 3);
            // 100833 = 100000 + 833 shares * (13 close - 12 open) on the day of entry.
            Assert.Equal(100833, suite.Equity[suite.Dates.IndexOf(new DateTime(2020, 1, 17))], 3);
            Assert.Equal(97501, suite.Equity[suite.Dates.IndexOf(new DateTime(2020, 2, 4))], 3);
            // 97678 = 97501 + 177 * (56 - 55), with CCC marked to its last close.
            Assert.Equal(97678, suite.Equity.Last(), 3);
            Assert.True(suite.IsCompleted);
        }

        private static IndicatorSetting Rule(IndicatorType type, int lookBack, float value = 0) => new IndicatorSetting { Type = type, LookBack = lookBack, Value = value };

        private static Position OnlyAAA(Suite suite) => suite.Systems[0].Trades.First(t => t.Symbol == "AAA");

        [Fact]
        public void StopsFromTheSettings()
        {
            // During the day: stop 10 % under 12 = 10.8, touched by the low of 2020-02-03 (9), filled at 10.8 that day.
            var system = System(1);
            system.StopType = StopType.DuringDay;
            system.StopIndicators.Add(Rule(IndicatorType.PercentStop, 0, 10));
            var suite = RunSuite(MakeSettings(system));
            var aaa = OnlyAAA(suite);
            Assert.Equal(new DateTime(2020, 2, 3), Day(suite, aaa.ExitDateInd));
            // 833 * (10.8 - 12) = -999.6, a smaller loss than the -2499 of the default exit on the
            // close.
            Assert.Equal(833 * (10.8 - 12), aaa.Profit, 2);

            // On the close (next open): a 5 % target (12.6) is hit by the close of 13 on 2020-01-17, sold at the next open (12).
            system = System(1);
            system.StopIndicators.Add(Rule(IndicatorType.PercentProfit, 0, 5));
            suite = RunSuite(MakeSettings(system));
            aaa = OnlyAAA(suite);
            // 2020-01-17 is a Friday, so the next open is Monday 2020-01-20. AAA opens at 12
            // there, the same as its entry price, which is why the profit is 0.
            Assert.Equal(new DateTime(2020, 1, 20), Day(suite, aaa.ExitDateInd));
            Assert.Contains("Profit", aaa.GetExitDebugInfo());
            Assert.Equal(0, aaa.Profit, 3);
        }

        [Fact]
        public void EntriesAndExitsFromTheSettings()
        {
            // Timed exit after 3 bars: in on 2020-01-17, third bar 2020-01-21, out at the open of 2020-01-22.
            var system = System(1);
            system.ExitIndicators.Add(Rule(IndicatorType.TimedExit, 3));
            var suite = RunSuite(MakeSettings(system));
            // The exit bars are counted from the entry bar: 2020-01-17, 2020-01-20 and 2020-01-21,
            // and the exit follows at the next open.
            Assert.Equal(new DateTime(2020, 1, 22), Day(suite, OnlyAAA(suite).ExitDateInd));

            // A 5-bar average: CCC's 55 on 2020-02-10 still crosses it; entries only allowed in January leave CCC out.
            system = System(1);
            system.EntryIndicators.Add(Rule(IndicatorType.SMA, 5));
            // This date range covers only January, so CCC's signal on 2020-02-10 opens no trade.
            system.StartEndDateCollection = new List<StartEndDateRange> { new StartEndDateRange { StartDate = start, EndDate = new DateTime(2020, 1, 31) } };
            suite = RunSuite(MakeSettings(system));
            Assert.Equal(new[] { "AAA" }, suite.Systems[0].Trades.Select(t => t.Symbol));
            // Adding a 5-bar average entry also sets the exit average to 5 days, as this assertion
            // requires.
            Assert.Equal(5, suite.Systems[0].Rules.ExitSMADays);

            // Short: AAA closes below its average on 2020-02-03, sold short at 9 the next open with floor(10000/9) shares.
            system = System(1);
            system.Direction = Direction.Short;
            suite = RunSuite(MakeSettings(system));
            var shortTrade = Assert.Single(suite.Systems[0].Trades);
            // 1111 = floor(10000 / 9). A false LongShortDirection is the short side.
            Assert.Equal(("AAA", 1111, false), (shortTrade.Symbol, shortTrade.Shares, shortTrade.LongShortDirection));
            Assert.Equal(new DateTime(2020, 2, 4), Day(suite, shortTrade.EnterDateInd));
            // AAA stays at 9 after the entry, so the open short adds nothing, and CCC never closes
            // below its average, so it is never shorted.
            Assert.Equal(100000, suite.Equity.Last(), 3);
        }

        [Fact]
        public void SizingFromTheSettings()
        {
            // Risk 2 % of 100000 over a 10 % stop of 12: 2000 / 1.2 = 1666, capped at 15 % of equity: 15000 / 12 = 1250.
            var system = System(1);
            system.EquityManagerIndicators = new EquityManagerSettings { EquityType = "RiskPercent", PercentRisk = 2, MaxPercentOfEquity = 15 };
            system.StopIndicators.Add(Rule(IndicatorType.PercentStop, 0, 10));
            // A stop 10 % under the 12 entry risks 1.2 a share: 2000 / 1.2 = 1666.67, but the 15 %
            // cap allows only 15000 / 12 = 1250 shares.
            Assert.Equal(1250, OnlyAAA(RunSuite(MakeSettings(system))).Shares);
            // A cap of 0 lifts the limit, which leaves floor(2000 / 1.2) = 1666.
            system.EquityManagerIndicators.MaxPercentOfEquity = 0;
            Assert.Equal(1666, OnlyAAA(RunSuite(MakeSettings(system))).Shares);

            // 1 % slippage at the open: bought at 12.12, sold at 8.91.
            system = System(1);
            system.SlippageMOP = 1;
            var aaa = OnlyAAA(RunSuite(MakeSettings(system)));
            // 12 * 1.01 = 12.12 on the buy and 9 * 0.99 = 8.91 on the sell.
            Assert.Equal(12.12f, aaa.EntryPrice, 4);
            // The profit is still counted over 833 shares, so the share count comes from the 12
            // open before slippage; 10000 / 12.12 would give 825.
            Assert.Equal(833 * (8.91 - 12.12), aaa.Profit, 1);
        }

        [Fact]
        public void AllocationFollowsRunOnlyThisSystemAndCombos()
        {
            var settings = MakeSettings(System(1, 50), System(2, 30), System(3, 20, enabled: false));
            // System 3 is disabled, so only systems 1 and 2 run.
            Assert.Equal(new[] { 1, 2 }, RunSuite(settings).Systems.Select(s => s.SystemID));

            // The combo runs system 3 even though it is disabled in the settings. With its own
            // allocation, the system gets 40 % of the combo's 50 % of 100000.
            settings.SuiteCombinations.Add(new SuiteCombo { Name = "C", ComboAllocation = 50, isRunningThisCombo = true, isRunningThisComboOwnAllocation = true,
                SystemsToRun = new List<SystemCombo> { new SystemCombo { SystemID = 3, PercentEquity = 40 } } });
            var combo = RunSuite(settings);
            var only = Assert.Single(combo.Systems);
            Assert.Equal(3, only.SystemID);
            Assert.Equal(20000, only.StartingEquity, 3);   // 100000 * 40 % * 50 %
            Assert.Equal(only.Equity, combo.ComboEquities["C"]);
            // The unallocated 80000 stays as cash: AAA's loss is 166 shares * -3 (floor(2000/12) = 166).
            Assert.Equal(100000 - 498 + 35, combo.Equity.Last(), 3);

            // Without its own allocation, the combo's 50 % is ignored and system 3 gets 40 % of
            // the whole 100000.
            settings.SuiteCombinations[0].isRunningThisComboOwnAllocation = false;
            Assert.Equal(40000, Assert.Single(RunSuite(settings).Systems).StartingEquity, 3);   // the combo's own percentages

            // One system (F5) at its own percent, and at 100 % (F9) through the run copy of SettingsManager.
            settings.SuiteCombinations.Clear();
            // With RunOnlyThisSystem set on the second system (30 %), only that system runs, at
            // its own 30000.
            settings.Systems[1].RunOnlyThisSystem = true;
            var one = RunSuite(settings);
            Assert.Equal(2, Assert.Single(one.Systems).SystemID);
            Assert.Equal(30000, one.Systems[0].StartingEquity, 3);
            var manager = new CyneVex.Managers.SettingsManager { CurrentSettings = settings };
            var full = RunSuite(manager.LoadSettings(true));
            Assert.Equal(100000, Assert.Single(full.Systems).StartingEquity, 3);
            // At 100 % the second system repeats the single-system run, ending at the same 97678.
            Assert.Equal(97678, full.Equity.Last(), 3);
        }

        [Fact]
        public void CancelStopsTheRun()
        {
            // The first progress call (cur 1) passes untouched; the next call with more than 10
            // days in total clears IsRunEnabled, and the suite stops at its next check.
            var suite = RunSuite(MakeSettings(System(1)), s => s.onProgressChange = (cur, total) => { if (total > 10 && cur > 1) s.IsRunEnabled = false; });
            Assert.True(suite.IsCancelled);
            Assert.False(suite.IsCompleted);
            Assert.Equal(21, suite.Dates.Count);   // progress comes every 20 days: the run stops after day 21
            // Even when cancelled, the equity list has one entry per processed date.
            Assert.Equal(suite.Dates.Count, suite.Equity.Count);
        }

        [Fact]
        public void PriceCacheIsReusedAndCleared()
        {
            var cache = new Dictionary<string, Dictionary<string, List<StockDataStruct>>>();
            // The suite stores the bars it loaded in the cache under its
            // CacheSignatureForStockData, and the assertion expects the very same object as
            // TestDataStruct.
            var first = RunSuite(MakeSettings(System(1)), s => s.StockDataCacheDictionary = cache);
            Assert.Same(first.stockDataAccessPublic.TestDataStruct, cache[first.CacheSignatureForStockData]);
            // With the CSV files gone, the second run can only get its bars from the cache.
            Directory.Delete(Path.Combine(folder, "Data"), true);
            var second = RunSuite(MakeSettings(System(1)), s => s.StockDataCacheDictionary = cache);
            Assert.Equal(first.CacheSignatureForStockData, second.CacheSignatureForStockData);
            Assert.Equal(first.Equity, second.Equity);   // from the cache: the files are gone

            second.UIHelperInstance.ListViewTrades = new ListView();
            // ClearUIHelper drops the loaded bars and the trades list view, as the assertions
            // expect.
            second.ClearUIHelper();
            Assert.Null(second.stockDataAccessPublic.TestDataStruct);
            Assert.Null(second.UIHelperInstance.ListViewTrades);
        }

        [Fact]
        public void MetaDataStockSetsAndCSVFolders()
        {
            Directory.CreateDirectory(Path.Combine(folder, "MetaData"));
            // Three columns after the symbol are read into BigPointValue, Margin and Sector; the
            // decimal margin 12000.5 checks the number parsing.
            File.WriteAllLines(Path.Combine(folder, "MetaData", "futures.csv"), new[] { "Symbol,Name,BigPointValue,Margin,Sector", "ES&,E-mini S&P,50,12000.5,Index", "GC&,Gold,100,8000,Metals" });
            var meta = StockDataAccess.ReadMetaData(true);
            Assert.Equal(new[] { "ES&", "GC&" }, meta.Select(m => m.Symbol));
            Assert.Equal((50f, 12000.5f, InstrumentType.Future, "Index"), (meta[0].BigPointValue, meta[0].Margin, meta[0].Type, meta[0].Sector));

            var sda = new StockDataAccess();
            // A set file that does not exist gives null.
            Assert.Null(sda.ReadRawSetSymbols(Path.Combine(folder, "Stock Sets", "missing.set")));
            // LoadCSV searches the data folders for BBB.csv and reports the folder it found it in
            // through the out argument.
            Assert.True(sda.LoadCSV("BBB", sda.GetAllFoldersList(new List<string>(), null).ToArray(), out var where));
            Assert.Equal(Path.Combine(folder, "Data", "US"), where);
            // A symbol that has no file in any data folder gives false.
            Assert.False(sda.LoadCSV("ZZZ", sda.GetAllFoldersList(new List<string>(), null).ToArray(), out _));
        }

        [Fact]
        public void StatisticsOfAKnownCurve()
        {
            var dates = new List<DateTime> { new DateTime(2020, 1, 1), new DateTime(2021, 1, 1), new DateTime(2022, 1, 1) };
            var s = ResultStatistics.Compute(100, dates, new List<double> { 120, 90, 144 }, new Position[0]);
            Assert.Equal(25, s.MaxDD, 6);                           // 120 -> 90
            double years = (dates[2] - dates[0]).TotalDays / 365.25;
            // 2020-01-01 to 2022-01-01 is 731 days, about 2.0014 years, and 100 growing to 144
            // gives the factor 1.44.
            Assert.Equal((Math.Pow(1.44, 1 / years) - 1) * 100, s.CAGR, 6);
            // MAR is the CAGR divided by the 25 % maximum drawdown.
            Assert.Equal(s.CAGR / 25, s.MAR, 6);
            var yearly = ResultStatistics.PeriodReturns(100, dates, new List<double> { 120, 90, 144 }, false);
            // The first year is measured from the starting equity: 100 to 120 is +20 %, 120 to 90
            // is -25 %, and 90 to 144 is +60 %.
            Assert.Equal(new[] { 20.0, -25.0, 60.0 }, yearly.Select(y => Math.Round(y.Value, 6)));
            // Two series running in exactly opposite order correlate at -1.
            Assert.Equal(-1, ResultStatistics.Correlation(new List<double> { 1, 2, 3 }, new List<double> { 3, 2, 1 }), 6);
        }

        [Fact]
        public void SaveAndLoadResults()
        {
            var settings = MakeSettings(System(1), System(2, 0, enabled: false));
            settings.GlobalSettings.IsSaveResultAfterRun = settings.GlobalSettings.IsSaveSuiteConfigAfterRun = settings.GlobalSettings.IsSaveSystemSettingsAfterRun = true;
            var suite = RunSuite(settings);
            var saved = Directory.GetFiles(Path.Combine(folder, "Results")).Select(Path.GetFileName).ToList();
            Assert.Equal(3, saved.Count);   // the result, the suite file and the one system run
            // The result written after the run uses the suffix _0 and is gzip-compressed JSON.
            Assert.Contains("suiteResults_0.json.gz", saved);
            Assert.Contains(saved, f => f.StartsWith("S1_") && f.EndsWith(".json"));
            Assert.Contains(saved, f => f.StartsWith("suite_") && f.EndsWith(".config"));
            // SaveResults adds the given number and .json.gz to the base path, as the next
            // assertion expects for 3.
            string path = Suite.SaveResults(Path.Combine(suite.ResultFolder, "currentSuiteResults"), suite, 3);
            Assert.Equal(Path.Combine(folder, "Results", "currentSuiteResults_3.json.gz"), path);
            var loaded = Suite.ReadResults(path);
            Assert.Equal(suite.Equity, loaded.Equity);
            Assert.Equal(suite.Systems[0].Trades.Select(t => t.Profit), loaded.Systems[0].Trades.Select(t => t.Profit));
            Assert.Equal(suite.stockDataAccessPublic.SmallestStartDate, loaded.stockDataAccessPublic.SmallestStartDate);
            // A loaded suite gets a UIHelper whose CurrentSuite points back at that suite.
            Assert.Same(loaded, loaded.UIHelperInstance.CurrentSuite);

            // Form1.SuiteCombos.cs: PopulateObject into a suite that already holds the run settings.
            var populated = new Suite(null, null, null, null) { SuiteSettings = MakeSettings(System(1), System(2)) };
            // PopulateObject writes the saved JSON into a suite that already holds settings, and
            // JsonInitialize is called afterwards, before the results are read.
            JsonConvert.PopulateObject(Suite.ToJson(suite), populated);
            populated.JsonInitialize();
            Assert.Equal(2, populated.SuiteSettings.Systems.Count);
            // The two AAA and CCC trades come from the JSON, because the populated suite was never
            // run.
            Assert.Equal(2, populated.Systems[0].Trades.Count);
            Assert.Equal(suite.Equity.Last(), populated.Equity.Last());
        }

        [Fact]
        public void ResultViewsAreFilled()
        {
            var ui = new UIHelper();
            var lists = new[] { ui.ListViewTestResults = new ListView(), ui.ListViewAllResults = new ListView(), ui.ListViewYearlySummary = new ListView(),
                ui.ListViewMonthlyPerformance = new ListView(), ui.StatsPanelListView = new ListView(),
                ui.CorrelationMatrixLV = new ListView(), ui.ListViewFullTestResults = new ListView() };
            var plots = new[] { ui.PlotViewFull = new PlotView(), ui.PlotViewBySystem = new PlotView(), ui.PlotViewBySuiteCombos = new PlotView(),
                ui.PlotDailyOrders = new PlotView(), ui.PlotDailyTrades = new PlotView(), ui.PlotDailyPositions = new PlotView(),
                ui.PlotLinearViewBySystem = new PlotView(), ui.PlotLinearViewFull = new PlotView(), ui.PlotTotalExposure = new PlotView(),
                ui.PlotTotalOvernightExposure = new PlotView(), ui.PlotFuturesDailyExposure = new PlotView(), ui.PlotFuturesOvernightExposure = new PlotView(),
                ui.PlotRollingRerturns = new PlotView(), ui.PlotSharpe = new PlotView(), ui.PlotHV100 = new PlotView(),
                ui.PlotRollingCandidatesSuiteCount = new PlotView(), ui.PlotDailyCAGR = new PlotView() };
            ui.ComShowBenchmark = new ComboBox { Text = "BBB" };
            ui.ListViewTrades = new ListView();
            // The result list numbers its entry from this value, which gives "Result #7" below.
            ui.NextResultID = 7;
            // All views are hooked up before Run, so that the run fills them when it completes.
            var suite = RunSuite(MakeSettings(System(1)), s => { ui.CurrentSuite = s; ui.AllResultsList = new List<Suite> { s }; s.UIHelperInstance = ui; });

            Assert.All(lists, lv => Assert.NotEmpty(lv.Items));
            Assert.All(plots, p => Assert.NotNull(p.Model));
            Assert.Same(suite, ui.ListViewAllResults.Items[0].Tag);
            Assert.Equal("Result #7", ui.ListViewAllResults.Items[0].Text);
            Assert.Equal(new[] { "Suite", "S1" }, ui.ListViewTestResults.Items.Cast<ListViewItem>().Select(i => i.Text));
            // The benchmark series comes from the symbol typed into ComShowBenchmark, here BBB.
            Assert.Equal("Benchmark", ui.PlotViewFull.Model.Series[1].Title);

            // Chart selectors: the suite alone or with each system; drawdown shown or hidden; correlation by combo.
            Assert.Equal(4, ui.PlotViewFull.Model.Series.Count);   // suite, benchmark and both drawdowns
            ui.ComShowHideDrawDown = new ComboBox { Text = "Hide" };
            ui.ComShowHideBenchmarkDrawDown = new ComboBox { Text = "Show" };
            ui.RenderResults(true, true, false, false);
            // Hiding the suite drawdown while showing the benchmark drawdown leaves three series.
            Assert.Equal(new[] { "Suite", "Benchmark", "Benchmark drawdown %" }, ui.PlotViewFull.Model.Series.Select(x => x.Title));
            ui.ComShowAllOrSomeExposures = new ComboBox { Text = "Suite" };
            ui.RenderExposureCharts(false);
            Assert.Single(ui.PlotTotalExposure.Model.Series);
            ui.ComShowAllOrSomeExposures.Text = "All";
            ui.RenderExposureCharts(false);
            Assert.Equal(2, ui.PlotTotalExposure.Model.Series.Count);
            ui.ComShowCorrelationBy = new ComboBox { Text = "Suite Combos" };
            ui.RenderNonCorrelationMatrix(false);
            Assert.Empty(ui.CorrelationMatrixLV.Items);   // no combo in this suite

            ui.FillTradesListView(true);
            Assert.Equal(4, ui.ListViewTrades.Items.Count);   // two trades, each with its debug row
            var first = ui.ListViewTrades.Items[0];
            Assert.Equal("AAA", first.SubItems[3].Text);
            // SubItems[3] and SubItems[12] hold AAA's symbol and its exit date, 2020-02-04.
            Assert.Equal("2020-02-04", first.SubItems[12].Text);
            Assert.IsType<Position>(first.Tag);

            string saved = ui.SaveCurrentResults();
            Assert.True(File.Exists(Path.Combine(saved, "trades.csv")));
            // equity.csv has a header line and one line per date.
            Assert.Equal(suite.Dates.Count + 1, File.ReadAllLines(Path.Combine(saved, "equity.csv")).Length);
        }

        [Fact]
        public void GenerateOrdersWritesTheFilesQXAutotraderReads()
        {
            // The run ends on 2020-02-03, when AAA closed below its average: an exit for the next open.
            var settings = MakeSettings(System(1));
            // On 2020-02-03 AAA is still held at a close of 9, so the equity is 100000 + 833 * (9
            // - 12) = 97501, the figure the HTML shows.
            settings.GlobalSettings.EndDate = new DateTime(2020, 2, 3);
            // As from the command line: orders, then the window closes (IsExitAfterRun).
            var form = new Form();
            // The form is shown first, so closing it after the run can be seen through IsDisposed.
            form.Show();
            var ui = new UIHelper { ListViewLastOrders = new ListView(), MainForm = form };
            // A local SMTP listener receives the order mail, and the test expects exactly one
            // message.
            using (var smtp = new QXAutotrader.Tests.Orders.SmtpListener())
            {
                var mail = new CyneVex.Helpers.SendEmails { SmtpServer = "127.0.0.1", SmtpPort = smtp.Port, FromEmail = "cynevex@example.com", ToEmail = "trader@example.com" };
                RunSuite(settings, s => { s.IsGenerateOrders = true; s.IsExitAfterRun = true; s.SendEmailsSettings = mail; s.UIHelperInstance = ui; ui.CurrentSuite = s; });
                Assert.Contains("Subject: CyneVex orders: test_", Assert.Single(smtp.Messages));
            }
            // IsExitAfterRun closed and disposed the form once the orders were written.
            Assert.True(form.IsDisposed);
            var order = ui.ListViewLastOrders.Items.Cast<ListViewItem>().Single();
            Assert.Equal(new[] { "S1", "Long Exit", "833", "AAA" }, order.SubItems.Cast<ListViewItem.ListViewSubItem>().Take(4).Select(c => c.Text));

            string exe = Path.Combine(folder, "CyneVex.exe");
            // The order file is looked up under the program folder (the temporary one) and the
            // suite path that RunSuite set, for today's date.
            string json = QXAutotrader_net47.Models.QXOrders.GetLatestOrderFileForDate(exe, "/suites/test.config", DateTime.Today);
            Assert.EndsWith(".json", json);
            string html = Path.ChangeExtension(json, ".html");
            Assert.Equal(new DateTime(2020, 2, 3), QXAutotrader_net47.Models.QXOrders.GetLastBar(html));
            Assert.Equal("97501.00", QXAutotrader_net47.Models.QXOrders.GetFullEquity(html).Trim());
            var list = JsonConvert.DeserializeObject<CyneVex.Helpers.SuiteLiveOrdersList>(File.ReadAllText(json));
            var live = Assert.Single(list.LiveOrders);
            var exit = Assert.Single(live.Orders);
            Assert.Equal(("AAA", 833, EntryOrExitType.Exit), (exit.Symbol, exit.Quantity, exit.EntryOrExitType));
            // The exit order is for the whole open position of 833 shares, which is still listed
            // as open.
            Assert.Equal(833, Assert.Single(live.OpenPositions).Shares);

            // Compare.ModifyCyneVexHTML: the 2nd-to-last h1 above each table names the system; cells side, quantity, symbol, ..., order type.
            string text = File.ReadAllText(html);
            // Only the text before "New orders" is searched, so the second-to-last h1 there is the
            // one right above that table.
            var h1 = global::System.Text.RegularExpressions.Regex.Matches(text.Substring(0, text.IndexOf("New orders")), "<h1>(.*?)</h1>");
            Assert.Equal("System: S1", h1[h1.Count - 2].Groups[1].Value);
            // The price cell 9.00 is AAA's last close.
            Assert.Contains("<caption>New orders</caption>" + Environment.NewLine + "<tr><td>Long Exit</td><td>833</td><td>AAA</td><td>9.00</td><td></td><td>On open</td></tr>", text);
        }

        [Fact]
        public void MonteCarloOfTheSelectedResult()
        {
            var suite = RunSuite(MakeSettings(System(1)));
            // After the run the suite's UIHelper already holds a Monte Carlo model; the test gives
            // it controls to read from and write to.
            var mc = suite.UIHelperInstance.ResultsMonteCarloModel;
            mc.NumberOfEquityCurves = new TextBox { Text = "3" };
            mc.NumberOfIterations = new TextBox { Text = "200" };
            mc.SampleGrouping = new TextBox();
            mc.TypeOfSimulation = new ComboBox();
            mc.SimulationOn = new ComboBox();
            mc.ListViewResults = new ListView();
            // The fields left empty are filled with the defaults that the next line checks.
            mc.SetDefaults();
            Assert.Equal(("1", "Reorder", "Daily returns"), (mc.SampleGrouping.Text, mc.TypeOfSimulation.Text, mc.SimulationOn.Text));
            suite.UIHelperInstance.PlotMonteCarlo = new PlotView();
            mc.RunSimulationClicked = true;
            // Rendering with RunSimulationClicked set runs the simulation and then clears the
            // flag.
            suite.UIHelperInstance.RenderResults(true, true, false, false);

            Assert.False(mc.RunSimulationClicked);
            Assert.Equal(201, mc.LastRun.IterationsStatistics.Count);   // 200 paths and the result itself
            // Reordering daily returns keeps their product: every path ends at the result's final equity.
            var path = mc.LastRun.GetOneRun(5, (float)suite.StartingEquity, out bool ruined);
            Assert.Equal(suite.Equity.Last(), path.Last(), 0);
            Assert.Equal(5, mc.ListViewResults.Items.Count);
            // The plot has three series, with NumberOfEquityCurves set to 3.
            Assert.Equal(3, suite.UIHelperInstance.PlotMonteCarlo.Model.Series.Count);
        }

        [Fact]
        public void RobustnessTakesOutTheBestTrades()
        {
            var suite = RunSuite(MakeSettings(System(1)));
            // One closed trade (-2499): removing it from the bottom puts it back in the equity.
            var adjusted = UIHelper.RobustnessEquity(suite, 100, true);
            // 97678 + 2499 = 100177: the only closed trade, AAA's loss, is removed.
            Assert.Equal(97678 + 2499, adjusted.Last(), 3);
            // At 0 % no trade is removed, so the curve ends at the result's own equity.
            Assert.Equal(suite.Equity.Last(), UIHelper.RobustnessEquity(suite, 0, true).Last(), 3);
        }

        [Fact]
        public void TradeChartOfEachType()
        {
            var suite = RunSuite(MakeSettings(System(1)));
            var trade = suite.Systems[0].Trades[0];
            var helper = new CandleStickAndVolumeHelper();
            // The same AAA bars the run used, with the suite's lookback, price construction and
            // result folder.
            var bars = suite.stockDataAccessPublic.ReadStockData("AAA", InstrumentType.Stock, suite.SuiteSettings, suite.MaxLookBack, suite.NDUPriceConstruction, false, false, suite.ResultFolder);
            // Weekdays only: Friday and the Monday after are one apart.
            Assert.Equal(1, helper.RemoveWeekEnds(helper.DoubleDateTime(new DateTime(2020, 1, 20))) - helper.RemoveWeekEnds(helper.DoubleDateTime(new DateTime(2020, 1, 17))));
            foreach (var type in new[] { ChartType.Candlestick, ChartType.Bar, ChartType.BarHighLow, ChartType.HeikinAshi })
            {
                // The chart spans AAA's trade from entry on 2020-01-17 to exit on 2020-02-04, and
                // is built once for each of the four chart types.
                var chart = helper.CreateCandleStickAndVolumeSeriesExample(suite.Systems[0], trade, "t", start, suite.stockDataAccessPublic.SmallestStartDate, end,
                    suite.MaxLookBack, VolumeStyle.Combined, false, false, helper.DoubleDateTime(new DateTime(2020, 1, 17)), helper.DoubleDateTime(new DateTime(2020, 2, 4)), type, bars);
                // In OxyPlot CandleStickSeries derives from HighLowSeries, so this cast works for
                // every type, and the next line tells the two apart.
                var prices = (HighLowSeries)chart.Model.Series[0];
                Assert.Equal(type == ChartType.Bar || type == ChartType.BarHighLow ? typeof(HighLowSeries) : typeof(CandleStickSeries), prices.GetType());
                // The price series has one item per bar that was read.
                Assert.Equal(bars.Count, prices.Items.Count);
                Assert.NotNull(chart.Controller);
            }
        }
    }
}
