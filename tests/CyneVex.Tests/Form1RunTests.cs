/*
 * Form1Program prepares every run test. It gives each one a fresh Form1Harness folder that
 * StockDataAccess also reads prices from, three daily bar files and a saved suite loaded through
 * LoadSuite. The suite has an enabled S1 at 100 %, a disabled S2 at 40 % and combo C at 50 % that
 * runs S2. Tests start runs with keys or buttons, and WaitForRun pumps messages until the run
 * button is enabled again, then returns the form's suite field. Dispose deletes the folder and
 * points the static BaseFolder back at the application directory for later tests. Form1RunTests
 * covers the run kinds, cancelling and the result views.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CyneVex.Indicators;
using CyneVex.Managers;
using CyneVex.Models;
using Xunit;

namespace CyneVex.Tests
{
    /// <summary>
    /// The backtest jobs from the started program: Form1 in a temporary folder that also holds the
    /// price data (StockDataAccess.BaseFolder), the suite loaded as the user loads it, and the runs
    /// started with the keys and buttons. The bars are those of BacktestTests: one system on all of
    /// AAA, BBB and CCC at 100 % ends at 97678 (AAA lost 2499, CCC is up 177).
    /// </summary>
    public abstract class Form1Program : IDisposable
    {
        /// <summary>
        /// The started program shared by every test of a derived class; suitePath is the saved
        /// suite file that tests restart with.
        /// </summary>
        internal readonly Form1Harness program;
        internal string suitePath;

        protected Form1Program(DateTime end)
        {
            // A run that never got to Dispose leaves its suite as the last one: the start would load it.
            File.Delete(SettingsManager.LastWorkableSuiteFile);
            program = new Form1Harness();
            // BaseFolder is static, so it is set here before any run and reset in Dispose.
            StockDataAccess.BaseFolder = program.Folder;
            Directory.CreateDirectory(Path.Combine(program.Folder, "Data", "US"));
            Directory.CreateDirectory(Path.Combine(program.Folder, "Stock Sets"));
            // The set file that both systems name through SystemSetPath.
            File.WriteAllLines(Path.Combine(program.Folder, "Stock Sets", "three.set"), new[] { "AAA", "BBB", "CCC" });
            // AAA stays at 10, rises to 12 on one day, holds between 12 and 13, then falls from 13
            // to 9 on the exit day. 833 shares, floor(10000 / 12), lose 3 each, which is 2499.
            WriteBars("AAA", d => d < new DateTime(2020, 1, 16) ? Bar(10, 10) : d == new DateTime(2020, 1, 16) ? Bar(10, 12)
                : d < new DateTime(2020, 2, 3) ? Bar(12, 13) : d == new DateTime(2020, 2, 3) ? Bar(13, 9) : Bar(9, 9));
            // BBB stays at 20 for the whole range.
            WriteBars("BBB", d => Bar(20, 20));
            // CCC stays at 50, jumps to 55 on one day and then trades between 55 and 56.
            WriteBars("CCC", d => d < new DateTime(2020, 2, 10) ? Bar(50, 50) : d == new DateTime(2020, 2, 10) ? Bar(50, 55) : Bar(55, 56));

            var settings = new Settings();
            settings.GlobalSettings.StartDate = new DateTime(2020, 1, 1);
            settings.GlobalSettings.EndDate = end;
            // Combo C has a 50 % allocation and runs only S2, at 40 %.
            settings.SuiteCombinations = new List<SuiteCombo> { new SuiteCombo { SuiteID = 1, Name = "C", ComboAllocation = 50,
                SystemsToRun = new List<SystemCombo> { new SystemCombo { SystemID = 2, PercentEquity = 40 } } } };
            settings.Systems.Add(new SystemSettings { SystemID = 1, SystemName = "S1", SystemSetPath = "three.set", SystemEnabled = true, PercentEquity = 100 });
            settings.Systems.Add(new SystemSettings { SystemID = 2, SystemName = "S2", SystemSetPath = "three.set", SystemEnabled = false, PercentEquity = 40 });
            suitePath = Path.Combine(program.Folder, "SavedSuites", "test.config");
            new SettingsManager().SaveSettings(suitePath, settings);
            // Loading moves the enabled system into the combo MySelectedSystems (run in the suite): two boxes.
            using (new ModalAnswer("OK", "OK"))
                program.Call("LoadSuite", suitePath);
        }

        public void Dispose()
        {
            program.Dispose();
            StockDataAccess.BaseFolder = AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary>
        /// The bar is open, high, low, close: Bar(13, 9) gives 13, 13, 9, 9.
        /// </summary>
        private static float[] Bar(float open, float close) => new[] { open, Math.Max(open, close), Math.Min(open, close), close };

        private void WriteBars(string symbol, Func<DateTime, float[]> bar)
        {
            var lines = new List<string> { "Date,Open,High,Low,Close,Volume" };
            // Weekday bars start well before the suite's StartDate and run to the last day of
            // data.
            for (var d = new DateTime(2019, 9, 2); d <= new DateTime(2020, 3, 31); d = d.AddDays(1))
            {
                if (d.DayOfWeek == DayOfWeek.Saturday || d.DayOfWeek == DayOfWeek.Sunday) continue;
                // Invariant culture writes the prices with a decimal point whatever the machine's
                // culture.
                lines.Add(d.ToString("yyyy-MM-dd") + "," + string.Join(",", bar(d).Select(v => v.ToString(CultureInfo.InvariantCulture))) + ",1000");
            }
            File.WriteAllLines(Path.Combine(program.Folder, "Data", "US", symbol + ".csv"), lines);
        }

        /// <summary>Waits, pumping the window's messages, until the run started last gives the run button back.</summary>
        internal Suite WaitForRun()
        {
            var button = program.Get<Control>("runTestButton");
            var until = DateTime.Now.AddSeconds(60);
            // Polls every 10 ms for up to 60 seconds; the assert fails the test if the run never
            // ended.
            while (!button.Enabled && DateTime.Now < until)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            Assert.True(button.Enabled, "the run did not finish");
            // The form's suite field holds the result of the run started last.
            return program.Get<Suite>("suite");
        }

        internal Suite Press(Keys key)
        {
            program.Key(key);
            return WaitForRun();
        }

        internal static void Select(ListView list, Func<ListViewItem, bool> which)
        {
            // Clearing first leaves exactly one selected item; DoEvents lets the selection
            // handlers run.
            list.SelectedItems.Clear();
            list.Items.Cast<ListViewItem>().First(which).Selected = true;
            Application.DoEvents();
        }
    }

    [Collection("Suites")]
    public class Form1RunTests : Form1Program
    {
        public Form1RunTests() : base(new DateTime(2020, 3, 31)) { }

        [Fact]
        public void RunTheWholeSuiteWithF10()
        {
            // Only the enabled S1 runs: 100000 - 2499 + 177 = 97678, with one row for the suite
            // and one for S1.
            var suite = Press(Keys.F10);
            Assert.True(suite.IsCompleted);
            Assert.Equal(new[] { 1 }, suite.Systems.Select(s => s.SystemID));
            Assert.Equal(97678, suite.Equity.Last(), 3);
            Assert.Equal(new[] { "Suite", "S1" }, program.Get<ListView>("lvTestResults").Items.Cast<ListViewItem>().Select(i => i.Text));
            Assert.Same(suite, program.Get<ListView>("listAllResults").Items.Cast<ListViewItem>().Single().Tag);
        }
    
        [Fact]
        public void RunOneSystemWithF5AndAt100PercentWithF9()
        {
            // F5 runs the selected S2 on its own even though it is disabled, at 40 % of 100000.
            Select(program.Get<ListView>("lvSystems"), i => i.Text == "S2");
            var one = Press(Keys.F5);
            Assert.Equal(2, Assert.Single(one.Systems).SystemID);
            Assert.Equal(40000, one.Systems[0].StartingEquity, 3);
            Assert.Equal(100000 - 999 + 70, one.Equity.Last(), 3);   // floor(4000/12) = 333 AAA shares lose 999, floor(3900.1/55) = 70 CCC shares gain 70

            // F9 runs at 100 %, ending at the same 97678 as the suite, and no system keeps its
            // RunOnlyThisSystem flag.
            var full = Press(Keys.F9);
            Assert.Equal(100000, Assert.Single(full.Systems).StartingEquity, 3);
            Assert.Equal(97678, full.Equity.Last(), 3);
            Assert.All(program.Suite.Systems, s => Assert.False(s.RunOnlyThisSystem));
        }

        [Fact]
        public void RunASuiteComboAndAComboAtItsOwnAllocation()
        {
            Select(program.Get<ListView>("lvSuiteCombos"), i => ((SuiteCombo)i.Tag).Name == "C");
            // Combo C runs S2 at its 40 %, which is 40000, and the result records C's equity.
            program.Click("butSuiteRunSelectedCombo");
            var combo = WaitForRun();
            Assert.Equal(40000, Assert.Single(combo.Systems).StartingEquity, 3);
            Assert.True(combo.ComboEquities.ContainsKey("C"));

            program.Get<TabControl>("tabControl").SelectedIndex = 0;   // back from the results to the suite tab
            program.Click("btnRunCurrentSuiteComboAtAllocation");
            Assert.Equal(20000, Assert.Single(WaitForRun().Systems).StartingEquity, 3);   // 40 % of the combo's 50 %
            Assert.All(program.Suite.SuiteCombinations, c => Assert.False(c.isRunningThisCombo));
        }

        [Fact]
        public void CancelARun()
        {
            // Cancel while the run waits for the last save to end: it stops before the first day.
            typeof(Form1).GetField("isSerializeRunning", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(program.Form, true);
            // The run starts and waits on the flag, and the cancel is pressed during that wait.
            program.Key(Keys.F10);
            program.Click("btnCancel");
            // Clearing the flag lets the run go on; it sees the cancel and ends with no equity.
            typeof(Form1).GetField("isSerializeRunning", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(program.Form, false);
            var suite = WaitForRun();
            Assert.True(suite.IsCancelled);
            Assert.Empty(suite.Equity);
            // The result's second column reads Cancelled.
            Assert.Equal("Cancelled", program.Get<ListView>("listAllResults").Items[0].SubItems[1].Text);
        }
    
        /// <summary>Runs the suite and picks its result in the results list, as the user does before the views.</summary>
        private Suite RunAndPickResult()
        {
            var suite = Press(Keys.F10);
            var results = program.Get<ListView>("listAllResults");
            results.Focus();
            Select(results, i => i.Tag == suite);
            return suite;
        }

        [Fact]
        public void ChartSelectorsRedrawTheCharts()
        {
            RunAndPickResult();
            var drawDown = program.Get<ComboBox>("comShowHideDrawDown");
            // Both Text and SelectedIndex are set to Hide, after which the drawdown series is gone
            // from the chart.
            drawDown.Text = "Hide";
            drawDown.SelectedIndex = drawDown.Items.IndexOf("Hide");
            Assert.DoesNotContain("Drawdown %", program.Get<OxyPlot.WindowsForms.PlotView>("plotDD").Model.Series.Select(x => x.Title));
            // Setting each selector to All shows both the Suite and S1 series on its chart.
            foreach (var (selector, plot) in new[] { ("comShowAllOrSomeExposures", "plotTotalExposure"), ("comShowAllOrSomeDailyPositions", "plotDailyPositions"),
                ("comShowAllOrSomeRollingReturns", "plotRollingReturns"), ("comShowAllOrSomeRollingCAGR", "plotDailyCAGR") })
            {
                var box = program.Get<ComboBox>(selector);
                box.SelectedIndex = box.Items.IndexOf("All");
                Assert.Equal(new[] { "Suite", "S1" }, program.Get<OxyPlot.WindowsForms.PlotView>(plot).Model.Series.Select(x => x.Title));
            }
        }

        [Fact]
        public void TheTradeListAndItsChartOfEachType()
        {
            RunAndPickResult();
            // On the trades tab the first trade's fourth column is AAA.
            program.Get<TabControl>("tabControl").SelectedTab = program.Get<TabPage>("tabResultTrades");
            Application.DoEvents();
            var trades = program.Get<ListView>("listTrades");
            Assert.Equal("AAA", trades.Items[0].SubItems[3].Text);
            var chart = program.Get<OxyPlot.WindowsForms.PlotView>("plotView2");
            var type = program.Get<ComboBox>("comChartType");
            // Chart types 0 and 3 draw candlesticks; 1 and 2 draw high-low bars.
            foreach (var (index, series) in new[] { (0, typeof(OxyPlot.Series.CandleStickSeries)), (1, typeof(OxyPlot.Series.HighLowSeries)),
                (2, typeof(OxyPlot.Series.HighLowSeries)), (3, typeof(OxyPlot.Series.CandleStickSeries)) })
            {
                type.SelectedIndex = index;
                Application.DoEvents();
                Assert.IsType(series, chart.Model.Series[0]);
            }
        }

        [Fact]
        public void SaveAndLoadResultsThenClearThemAndTheCache()
        {
            var suite = RunAndPickResult();
            using (var box = new ModalAnswer("OK"))
                program.Click("saveCurrentResultsToolStripMenuItem");
            // Saving writes a single gzipped JSON file somewhere under Results.
            string saved = Directory.GetFiles(Path.Combine(program.Folder, "Results"), "*.json.gz", SearchOption.AllDirectories).Single();
            using (Form1Harness.OnFileDialog(saved))
                program.Click("loadResultsToolStripMenuItem");
            var results = program.Get<ListView>("listAllResults");
            // The loaded result is added after the run's result, at index 1, with the same equity.
            var loaded = (Suite)results.Items[1].Tag;
            Assert.Equal(suite.Equity, loaded.Equity);

            // The run left one entry in the price cache.
            Assert.Single(program.Get<Dictionary<string, Dictionary<string, List<StockDataStruct>>>>("StockDataCacheDictionary"));
            // Clearing the checked first result leaves only the loaded one and releases the
            // cleared suite's price data.
            results.Items[0].Checked = true;
            program.Click("btnClearSelectedResults");
            Assert.Same(loaded, results.Items.Cast<ListViewItem>().Single().Tag);
            Assert.Null(suite.stockDataAccessPublic.TestDataStruct);
            // Clearing the cache empties the dictionary.
            program.Click("btnClearResultsCache");
            Assert.Empty(program.Get<Dictionary<string, Dictionary<string, List<StockDataStruct>>>>("StockDataCacheDictionary"));
        }

        [Fact]
        public void MonteCarloAndRobustnessOfTheSelectedResult()
        {
            RunAndPickResult();
            program.Get<TabControl>("tabControl").SelectedTab = program.Get<TabPage>("tabMonteCarlo");
            // 50 iterations, with robustness tests at 100 %.
            program.Get<TextBox>("textMonteCarloIterations").Text = "50";
            program.Get<CheckBox>("chEnableRobustnessTests").Checked = true;
            program.Get<TextBox>("textRobustnessIVPercentage").Text = "100";
            program.Click("btnRunMonteCarloSimulation");
            Assert.NotEmpty(program.Get<ListView>("lvMonteCarloStatistics").Items);
            Assert.NotEmpty(program.Get<OxyPlot.WindowsForms.PlotView>("plotViewMonteCarlo").Model.Series);
            // The one closed trade (AAA, -2499) taken out from its exit on: 100000 -> 100177 over the 90 days
            // (0.72 % a year); the drawdown before that exit stays (100833 -> 97501: 3.30 %).
            Assert.Equal("Adjusted CAGR: 0.72 %  MDD: 3.30 %", program.Get<Label>("lbAdjustedCAGR_MDD").Text);
        }
    }
}
