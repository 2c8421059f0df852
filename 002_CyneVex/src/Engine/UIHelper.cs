/*
 * Turns a Suite into what the window shows: statistics tables built with Fill from
 * ResultStatistics.Compute, and one new OxyPlot model per plot view built by Show. RenderResults
 * is the main entry. It runs on the form's thread through OnUI and calls WirePickers, so the
 * shared checked lists and reset button redraw whichever helper rendered last. It then calls each
 * Render method, and each of those can also be called alone to redraw one view. Every per-day list
 * (Equity, DailyOrders, DailyExposure and the rest) is read by the index of suite.Dates. Trade
 * dates are day offsets from stockDataAccessPublic.SmallestStartDate, turned back into dates with
 * AddDays.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CyneVex.Models;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.WindowsForms;

namespace CyneVex
{
    /// <summary>
    /// Shows a suite result in the controls Form1 hands it (initSuiteHelpers): the result lists,
    /// the trade list, the next-day orders and one OxyPlot model for each plot view. Controls
    /// left null are skipped. Work from the run's thread is passed to the form's thread.
    /// </summary>
    public class UIHelper
    {
        /// <summary>
        /// Invariant culture keeps numbers and dates in the lists and CSV files in one format, with
        /// '.' as the decimal sign, whatever the user's locale.
        /// </summary>
        private static readonly CultureInfo inv = CultureInfo.InvariantCulture;

        public Form MainForm { get; set; }
        public Suite CurrentSuite { get; set; }
        public List<Suite> AllResultsList { get; set; }
        /// <summary>
        /// Shown in the results list as "Result #" plus this value; SaveCurrentResults passes 0
        /// when it is null.
        /// </summary>
        public int? NextResultID { get; set; }
        public bool saveSystemSettings { get; set; }
        public object OrdersScreen { get; set; }

        public ListView ListViewTestResults { get; set; }
        public ListView ListViewTrades { get; set; }
        public ListView ListViewSuiteSystems { get; set; }
        public ListView ListViewYearlySummary { get; set; }
        public ListView ListViewMonthlyPerformance { get; set; }
        public ListView ListViewLastOrders { get; set; }
        public ListView ListViewFullTestResults { get; set; }
        public ListView ListViewAllResults { get; set; }
        public ListView StatsPanelListView { get; set; }
        public ListView CorrelationMatrixLV { get; set; }

        public PlotView PlotViewBySystem { get; set; }
        public PlotView PlotViewBySuiteCombos { get; set; }
        public PlotView PlotViewFull { get; set; }
        public PlotView PlotDailyOrders { get; set; }
        public PlotView PlotDailyTrades { get; set; }
        public PlotView PlotDailyPositions { get; set; }
        public PlotView PlotLinearViewBySystem { get; set; }
        public PlotView PlotLinearViewFull { get; set; }
        public PlotView PlotTotalOvernightExposure { get; set; }
        public PlotView PlotTotalExposure { get; set; }
        public PlotView PlotFuturesDailyExposure { get; set; }
        public PlotView PlotFuturesOvernightExposure { get; set; }
        public PlotView PlotRollingRerturns { get; set; }
        public PlotView PlotSharpe { get; set; }
        public PlotView PlotHV100 { get; set; }
        public PlotView PlotRollingCandidatesSuiteCount { get; set; }
        public PlotView PlotDailyCAGR { get; set; }
        public PlotView PlotMonteCarlo { get; set; }

        public ProgressBar ProgressBar { get; set; }
        public Label ProgressPhantom { get; set; }
        public Label ProgressLabel { get; set; }
        public Label ExecutionTimeLabel { get; set; }
        public TabControl MainTabControl { get; set; }
        public Control RunTestButton { get; set; }
        public Control RunSystemButton { get; set; }
        public Control CancelTestButton { get; set; }
        public Control ButtonResetShowSystems { get; set; }
        public Panel StatsPanel { get; set; }
        public Label LabelShowHideBySuiteComboEquities { get; set; }
        public CheckedListBox BoxListShowBySuiteComboEquities { get; set; }
        public CheckedListBox BoxListShowBySelectedSystems { get; set; }
        public ComboBox ComShowAllOrSomeExposures { get; set; }
        public ComboBox ComShowAllOrSomeDailyPositions { get; set; }
        public ComboBox ComShowAllOrSomeRollingReturns { get; set; }
        public ComboBox ComShowAllOrSomeRollingCAGR { get; set; }
        public ComboBox ComShowCorrelationBy { get; set; }
        public ComboBox ComShowBenchmark { get; set; }
        public ComboBox ComShowHideDrawDown { get; set; }
        public ComboBox ComShowHideBenchmarkDrawDown { get; set; }
        public ComboBox ComSharpeSortino { get; set; }
        public TableLayoutPanel TableAddEditSystem { get; set; }
        public TableLayoutPanel TableResultsView { get; set; }

        /// <summary>
        /// Holds the AutostartOnBacktest and RunSimulationClicked flags that RenderResults reads;
        /// each helper has its own.
        /// </summary>
        public ResultsMonteCarloModel ResultsMonteCarloModel { get; set; } = new ResultsMonteCarloModel();
        public TextBox RobustnessIVPercentage { get; set; }
        public CheckBox RobustnessIVFatTailsFromBottom { get; set; }
        public Label LabelRobustnessIV_SelectedOptions { get; set; }
        public Panel PanelRobustnessIV { get; set; }
        public TrackBar RobustnessIV_Sensitivity { get; set; }
        public Label RobustnesssIV_CAGR_MDD { get; set; }
        public CheckBox EnableRobustnessTests { get; set; }

        // The pickers and the reset button are shared by all results: they act on the result shown last.
        private static UIHelper shown;
        /// <summary>
        /// Controls that already have a handler. HashSet.Add returns false for a control already in
        /// the set, so each picker gets exactly one handler however many helpers render, and that
        /// handler goes through the static shown.
        /// </summary>
        private static readonly HashSet<Control> wired = new HashSet<Control>();

        private void WirePickers()
        {
            // Every render points the shared pickers at this helper.
            shown = this;
            // ItemCheck is raised before the checked state changes, so BeginInvoke defers the
            // redraw until CheckedItems holds the new state.
            foreach (var box in new[] { BoxListShowBySelectedSystems, BoxListShowBySuiteComboEquities })
                if (box != null && wired.Add(box))
                    box.ItemCheck += (s, e) => box.BeginInvoke(new Action(() => { if (shown?.CurrentSuite != null) shown.RenderEquityCharts(shown.CurrentSuite); }));
            if (ButtonResetShowSystems != null && wired.Add(ButtonResetShowSystems))
                ButtonResetShowSystems.Click += (s, e) => shown?.ResetShownSystems();
        }

        /// <summary>Shows every system again in the by-system charts.</summary>
        public void ResetShownSystems()
        {
            // With no system list or no suite there is nothing to reset.
            if (BoxListShowBySelectedSystems == null || CurrentSuite == null) return;
            // Once the list is wired, each SetItemChecked also raises ItemCheck, which queues one
            // more redraw after this direct one.
            for (int i = 0; i < BoxListShowBySelectedSystems.Items.Count; i++) BoxListShowBySelectedSystems.SetItemChecked(i, true);
            RenderEquityCharts(CurrentSuite);
        }

        private void OnUI(Action action)
        {
            // Invoke is synchronous, so a caller on the run's thread waits until the action is
            // done; on the form's thread, or before the form has a handle, the action runs inline.
            if (MainForm != null && MainForm.IsHandleCreated && MainForm.InvokeRequired) MainForm.Invoke(action);
            else action();
        }

        /// <summary>
        /// A case-insensitive substring test on the combo's text, so "Show All" matches "All"; a
        /// null combo gives false.
        /// </summary>
        private static bool Shows(ComboBox box, string word) => box != null && box.Text.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0;

        /// <summary>
        /// Two decimals, invariant: 1234.5 gives "1234.50".
        /// </summary>
        private static string F(double v) => v.ToString("0.00", inv);

        /// <summary>
        /// A null list view is skipped, so callers need no check of their own.
        /// </summary>
        private static void Fill(ListView lv, string[] columns, IEnumerable<ListViewItem> rows)
        {
            if (lv == null) return;
            lv.BeginUpdate();
            lv.Items.Clear();
            // Columns are rebuilt only when the header texts differ, so widths the user changed
            // survive a refresh with the same columns; new columns start 90 pixels wide.
            if (!lv.Columns.Cast<ColumnHeader>().Select(c => c.Text).SequenceEqual(columns))
            {
                lv.Columns.Clear();
                foreach (var c in columns) lv.Columns.Add(c, 90);
            }
            // Rows are enumerated once, after Clear, and added in one batch between BeginUpdate
            // and EndUpdate, so the list repaints once.
            lv.Items.AddRange(rows.ToArray());
            lv.EndUpdate();
        }

        /// <summary>
        /// The Tag keeps the object behind the row (suite, system, position or order) so a row can
        /// be mapped back to it.
        /// </summary>
        private static ListViewItem Row(object tag, params string[] cells) => new ListViewItem(cells) { Tag = tag };

        /// <summary>Statistics of one system of the current suite.</summary>
        public ResultStatistics SystemStatistics(SystemManager s) =>
            ResultStatistics.Compute(s.StartingEquity, CurrentSuite.Dates, s.Equity, s.Trades, s.DailyExposure);

        /// <summary>
        /// Trades of all systems are pooled, and exposure comes from TotalExposure.
        /// </summary>
        public ResultStatistics SuiteStatistics(Suite suite) =>
            ResultStatistics.Compute(suite.StartingEquity, suite.Dates, suite.Equity, suite.Systems.SelectMany(s => s.Trades), TotalExposure(suite));

        /// <summary>
        /// Equity-weighted average of the systems' exposure on each day. Example: A at 0.5 with
        /// equity 60,000 and B at 1.0 with 40,000, suite 100,000, gives (30,000 + 40,000) / 100,000
        /// = 0.7. A day with suite equity of 0 or less gives 0.
        /// </summary>
        private static List<double> TotalExposure(Suite suite) =>
            Enumerable.Range(0, suite.Dates.Count).Select(i => suite.Equity[i] > 0 ? suite.Systems.Sum(s => s.DailyExposure[i] * s.Equity[i]) / suite.Equity[i] : 0).ToList();

        /// <summary>
        /// The first entry labels the row. The rest are the default stat columns; Sortino is left
        /// out here but exists in statFields for a configured table.
        /// </summary>
        private static readonly string[] statColumns = { "Name", "CAGR %", "Max DD %", "MAR", "Sharpe", "Trades", "Win %", "Avg %", "Profit factor", "Final equity" };

        /// <summary>
        /// Maps a column header to its formatter. StatCells looks names up directly, so a field
        /// name not in this dictionary throws KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<string, Func<ResultStatistics, string>> statFields = new Dictionary<string, Func<ResultStatistics, string>>
        {
            { "CAGR %", s => F(s.CAGR) }, { "Max DD %", s => F(s.MaxDD) }, { "MAR", s => F(s.MAR) }, { "Sharpe", s => F(s.Sharpe) }, { "Sortino", s => F(s.Sortino) },
            { "Trades", s => s.Trades.ToString(inv) }, { "Win %", s => F(s.WinPercent) }, { "Avg %", s => F(s.AvgProfitPercent) },
            { "Profit factor", s => F(s.ProfitFactor) }, { "Final equity", s => F(s.FinalEquity) }
        };

        /// <summary>The name and the statistics of the fields (of statColumns when none are given).</summary>
        private static string[] StatCells(string name, ResultStatistics s, IEnumerable<string> fields = null) =>
            new[] { name }.Concat((fields ?? statColumns.Skip(1)).Select(f => statFields[f](s))).ToArray();

        /// <summary>
        /// Fills every list and plot from CurrentSuite. On the first load of a run the result is
        /// added to the results list, the system/combo pickers are filled and Monte Carlo runs
        /// when set to start on a backtest.
        /// </summary>
        public void RenderResults(bool isUpdateResults, bool isUpdateRouteResults, bool isUpdateComplete, bool isUIHelperInitialLoad)
        {
            // Taken before the switch to the form's thread, so the whole render works on one suite
            // even if CurrentSuite is replaced in the meantime.
            var suite = CurrentSuite;
            if (suite == null) return;
            OnUI(() =>
            {
                WirePickers();
                // Computed once and used for both the results list label and the statistics panel.
                var stats = SuiteStatistics(suite);
                if (isUIHelperInitialLoad)
                {
                    // The tab is found by its Name; if none matches, the selected tab stays as it
                    // is.
                    var resultsTab = MainTabControl?.TabPages.Cast<TabPage>().FirstOrDefault(t => t.Name == "tabViewResults");
                    if (resultsTab != null) MainTabControl.SelectedTab = resultsTab;
                    if (ListViewAllResults != null)
                    {
                        // The label shows CAGR / max DD, or "Cancelled" for a cancelled run; the
                        // Tag holds the suite.
                        var item = Row(suite, "Result #" + NextResultID, suite.IsCancelled ? "Cancelled" : F(stats.CAGR) + " / " + F(stats.MaxDD));
                        ListViewAllResults.Items.Add(item);
                    }
                    if (BoxListShowBySelectedSystems != null)
                    {
                        // Refilled with every system checked, so a new result starts with all
                        // systems shown.
                        BoxListShowBySelectedSystems.Items.Clear();
                        foreach (var s in suite.Systems) BoxListShowBySelectedSystems.Items.Add(s.SystemName, true);
                    }
                    if (BoxListShowBySuiteComboEquities != null)
                    {
                        BoxListShowBySuiteComboEquities.Items.Clear();
                        foreach (var name in suite.ComboEquities.Keys) BoxListShowBySuiteComboEquities.Items.Add(name, true);
                    }
                    if (ExecutionTimeLabel != null) ExecutionTimeLabel.Text = "Execution time: " + F(suite.ElapsedSeconds) + " s";
                    // Only the exact text "Yes" counts. The flag makes the simulation run at the
                    // end of this render, after the charts.
                    if (ResultsMonteCarloModel.AutostartOnBacktest?.Text == "Yes") ResultsMonteCarloModel.RunSimulationClicked = true;
                }
                // The main table shows the fields of the results table configuration (all when none are chosen).
                var fields = suite.SuiteSettings?.GlobalSettings.ViewResultsMainTableFieldsConfig?.Fields;
                // No configured fields means all default stat columns, without Name.
                if (fields == null || fields.Count == 0) fields = statColumns.Skip(1).ToList();
                // The first row is the whole suite with a null Tag; each system row is tagged with
                // its SystemManager.
                Fill(ListViewTestResults, new[] { "Name" }.Concat(fields).ToArray(), new[] { Row(null, StatCells("Suite", stats, fields)) }
                    .Concat(suite.Systems.Select(s => Row(s, StatCells(s.SystemName, SystemStatistics(s), fields)))));
                Fill(StatsPanelListView, new[] { "Statistic", "Value" }, new[]
                {
                    Row(null, "Start equity", F(stats.StartEquity)), Row(null, "Final equity", F(stats.FinalEquity)),
                    Row(null, "CAGR %", F(stats.CAGR)), Row(null, "Max DD %", F(stats.MaxDD)), Row(null, "MAR", F(stats.MAR)),
                    Row(null, "Sharpe", F(stats.Sharpe)), Row(null, "Sortino", F(stats.Sortino)), Row(null, "Trades", stats.Trades.ToString(inv)),
                    Row(null, "Win %", F(stats.WinPercent)), Row(null, "Profit factor", F(stats.ProfitFactor)),
                    Row(null, "Avg days", F(stats.AvgDays)), Row(null, "Exposure %", F(stats.Exposure))
                });
                // One row per stored result, numbered from 1 in list order, with its statistics
                // computed again.
                if (AllResultsList != null)
                    Fill(ListViewFullTestResults, new[] { "Result" }.Concat(statColumns.Skip(1)).ToArray(),
                        AllResultsList.Select((r, i) => Row(r, StatCells("Result " + (i + 1), SuiteStatistics(r)))));
                // Returns by year: only the Year of each key is read.
                var years = ResultStatistics.PeriodReturns(suite.StartingEquity, suite.Dates, suite.Equity, false);
                Fill(ListViewYearlySummary, new[] { "Year", "Return %", "Max DD %" }, years.Select(y =>
                {
                    var idx = Enumerable.Range(0, suite.Dates.Count).Where(i => suite.Dates[i].Year == y.Key.Year).ToList();
                    // The drawdown starts from the equity at the close before the year's first
                    // test day, or from the starting equity in the first year, so a drop that
                    // begins at the turn of the year counts.
                    double start = idx[0] > 0 ? suite.Equity[idx[0] - 1] : suite.StartingEquity;
                    return Row(null, y.Key.Year.ToString(inv), F(y.Value), F(ResultStatistics.MaxDrawDown(start, idx.Select(i => suite.Equity[i]))));
                }));
                var months = ResultStatistics.PeriodReturns(suite.StartingEquity, suite.Dates, suite.Equity, true);
                // One row per year with twelve month cells; a month without a return stays blank,
                // so a test starting in March leaves Jan and Feb empty.
                Fill(ListViewMonthlyPerformance, new[] { "Year", "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" },
                    months.GroupBy(m => m.Key.Year).Select(g => Row(null, new[] { g.Key.ToString(inv) }
                        .Concat(Enumerable.Range(1, 12).Select(m => g.Where(x => x.Key.Month == m).Select(x => F(x.Value)).FirstOrDefault() ?? "")).ToArray())));
                // Orders of every system for the day after the last bar.
                Fill(ListViewLastOrders, new[] { "System", "Side", "Quantity", "Symbol", "Price", "Order type" },
                    suite.Systems.SelectMany(s => s.NextDayOrders).Select(o => Row(o, o.SystemName, o.Side, o.Quantity.ToString(inv), o.Symbol, F(o.Price), o.OrderType)));
                // These methods call OnUI again; here InvokeRequired is already false, so they run
                // inline in this order.
                RenderNonCorrelationMatrix(false);
                RenderEquityCharts(suite);
                RenderExposureCharts(false);
                RenderDailyPositions(false);
                RenderRollingReturnCharts(false);
                RenderDailyCAGR(false);
                RenderRobustness(suite);
                if (ResultsMonteCarloModel.RunSimulationClicked)
                {
                    // Cleared before running, so a later render does not start the simulation
                    // again.
                    ResultsMonteCarloModel.RunSimulationClicked = false;
                    ResultsMonteCarloModel.Run(suite, PlotMonteCarlo);
                }
            });
        }

        private IEnumerable<SystemManager> ShownSystems(Suite suite)
        {
            // No list, or nothing checked, means every system, so unchecking all boxes shows all
            // systems, not none.
            var chosen = BoxListShowBySelectedSystems?.CheckedItems.Cast<object>().Select(o => o.ToString()).ToList();
            // Matched by SystemName, so systems that share a name are shown or hidden together.
            return chosen == null || chosen.Count == 0 ? suite.Systems : suite.Systems.Where(s => chosen.Contains(s.SystemName));
        }

        private static void Show(PlotView view, string title, IEnumerable<KeyValuePair<string, List<double>>> series, List<DateTime> dates, bool log = false)
        {
            if (view == null) return;
            // Line thickness comes from the global graph configuration and applies to every
            // series.
            double thickness = ViewResultsGraphConfiguration.Current.LineThickness;
            var model = new PlotModel { Title = title };
            model.Axes.Add(new DateTimeAxis { Position = AxisPosition.Bottom });
            // With a log axis, values of 0 or less cannot be drawn; the loop below leaves them
            // out.
            model.Axes.Add(log ? (Axis)new LogarithmicAxis { Position = AxisPosition.Left } : new LinearAxis { Position = AxisPosition.Left });
            foreach (var s in series)
            {
                var line = new LineSeries { Title = s.Key, StrokeThickness = thickness };
                // Stops at the shorter of the series and the dates; NaN values, such as the
                // warm-up days from Rolling, are left out.
                for (int i = 0; i < s.Value.Count && i < dates.Count; i++)
                    if (!double.IsNaN(s.Value[i]) && (!log || s.Value[i] > 0)) line.Points.Add(new DataPoint(DateTimeAxis.ToDouble(dates[i]), s.Value[i]));
                model.Series.Add(line);
            }
            // Each call replaces the whole model; InvalidatePlot(true) makes the view read the new
            // data.
            view.Model = model;
            view.InvalidatePlot(true);
        }

        private static KeyValuePair<string, List<double>> S(string name, IEnumerable<double> values) => new KeyValuePair<string, List<double>>(name, values.ToList());

        /// <summary>
        /// Percent below the running peak, which starts at start. Example: start 100, equity 110
        /// then 99 gives 0 then -10. A peak of 0 or less gives 0.
        /// </summary>
        private static List<double> DrawDown(double start, List<double> equity)
        {
            double peak = start;
            return equity.Select(e => { peak = Math.Max(peak, e); return peak > 0 ? -(peak - e) / peak * 100 : 0; }).ToList();
        }

        /// <summary>Closes of the benchmark symbol (ComShowBenchmark, else CustomBenchmark) scaled to the starting equity, by test day.</summary>
        private List<double> Benchmark(Suite suite)
        {
            // The combo's text is used unless it is empty or contains "None"; otherwise the
            // suite's CustomBenchmark symbol is used.
            string symbol = ComShowBenchmark != null && ComShowBenchmark.Text.Trim().Length > 0 && !Shows(ComShowBenchmark, "None") ? ComShowBenchmark.Text.Trim() : suite.CustomBenchmark?.Symbol;
            // null means no benchmark line and no benchmark drawdown.
            if (string.IsNullOrEmpty(symbol) || suite.Dates.Count == 0 || suite.SuiteSettings == null) return null;
            // The bars are loaded again on each call, with the suite's own data settings and
            // result folder.
            var bars = new StockDataAccess().ReadStockData(symbol, InstrumentType.Stock, suite.SuiteSettings, suite.MaxLookBack, suite.NDUPriceConstruction, suite.IsAllowEllaRel, suite.IsUseNewIC, suite.ResultFolder);
            // One close per calendar date; when a date has several bars, the first one counts.
            var byDate = bars.GroupBy(b => b.recordDateTime.Date).ToDictionary(g => g.Key, g => (double)g.First().closePrice);
            // The close on the first test day that has a bar; if no test day has one, the value is
            // 0 and no benchmark is shown.
            double first = suite.Dates.Where(byDate.ContainsKey).Select(d => byDate[d]).FirstOrDefault();
            if (first <= 0) return null;
            double last = first;
            // Days without a bar repeat the last close. The curve is scaled to start at the
            // starting equity: first close 200, close 220, start 100,000 gives 110,000. Days
            // before the first bar stay flat at the start.
            return suite.Dates.Select(d => { if (byDate.TryGetValue(d, out var c)) last = c; return suite.StartingEquity * last / first; }).ToList();
        }

        private void RenderEquityCharts(Suite suite)
        {
            // The log setting applies to the by-system, full and combo views; the Linear views
            // always use a linear axis.
            bool log = ViewResultsGraphConfiguration.Current.IsLogarithmicEquity;
            var bySystem = ShownSystems(suite).Select(s => S(s.SystemName, s.Equity)).ToList();
            Show(PlotViewBySystem, "Equity by system", bySystem, suite.Dates, log);
            Show(PlotLinearViewBySystem, "Equity by system", bySystem, suite.Dates);
            var full = new List<KeyValuePair<string, List<double>>> { S("Suite", suite.Equity) };
            var benchmark = Benchmark(suite);
            if (benchmark != null) full.Add(S("Benchmark", benchmark));
            // Drawn before the drawdowns are added, so the linear full view shows only equity and
            // benchmark.
            Show(PlotLinearViewFull, "Suite equity", full, suite.Dates);
            if (!Shows(ComShowHideDrawDown, "Hide")) full.Add(S("Drawdown %", DrawDown(suite.StartingEquity, suite.Equity)));
            if (benchmark != null && !Shows(ComShowHideBenchmarkDrawDown, "Hide")) full.Add(S("Benchmark drawdown %", DrawDown(suite.StartingEquity, benchmark)));
            Show(PlotViewFull, "Suite equity", full, suite.Dates);
            var combos = BoxListShowBySuiteComboEquities?.CheckedItems.Cast<object>().Select(o => o.ToString()).ToList();
            // No checked combos, or no list, means every combo is shown.
            Show(PlotViewBySuiteCombos, "Equity by suite combo", suite.ComboEquities.Where(c => combos == null || combos.Count == 0 || combos.Contains(c.Key)), suite.Dates, log);
            // DailyOrders counts entries and DailyTrades counts exits; each day's value is the sum
            // over all systems.
            Show(PlotDailyOrders, "Entries a day", new[] { S("Entries", Enumerable.Range(0, suite.Dates.Count).Select(i => (double)suite.Systems.Sum(s => s.DailyOrders[i]))) }, suite.Dates);
            Show(PlotDailyTrades, "Exits a day", new[] { S("Exits", Enumerable.Range(0, suite.Dates.Count).Select(i => (double)suite.Systems.Sum(s => s.DailyTrades[i]))) }, suite.Dates);
            Show(PlotRollingCandidatesSuiteCount, "Entry candidates a day", new[] { S("Candidates", Enumerable.Range(0, suite.Dates.Count).Select(i => (double)suite.Systems.Sum(s => s.DailyCandidates[i]))) }, suite.Dates);
            var returns = ResultStatistics.DailyReturns(suite.StartingEquity, suite.Equity);
            // Population standard deviation of the last 100 daily returns, annualised by
            // sqrt(252), in percent; the first 99 days have no value.
            Show(PlotHV100, "Historical volatility (100 days) %", new[] { S("HV100", Rolling(returns, 100, w => StdDev(w) * Math.Sqrt(252) * 100)) }, suite.Dates);
            bool sortino = Shows(ComSharpeSortino, "Sortino");
            Show(PlotSharpe, (sortino ? "Sortino" : "Sharpe") + " (252 days)", new[] { S(sortino ? "Sortino" : "Sharpe", Rolling(returns, 252, w =>
            {
                // Sortino uses downside deviation: the root of the mean of squared negative
                // returns, with positive days counted as 0 over the whole 252-day window.
                double mean = w.Average(), risk = sortino ? Math.Sqrt(w.Select(r => r < 0 ? r * r : 0).Average()) : StdDev(w);
                // Annualised by sqrt(252); a window with zero risk gives 0 instead of dividing by
                // zero.
                return risk > 0 ? mean / risk * Math.Sqrt(252) : 0;
            })) }, suite.Dates);
        }

        /// <summary>
        /// Population deviation: it divides by the count, not the count minus one.
        /// </summary>
        private static double StdDev(List<double> w)
        {
            double mean = w.Average();
            return Math.Sqrt(w.Select(r => (r - mean) * (r - mean)).Average());
        }

        /// <summary>
        /// The output has the same length as the input, and position i holds f of the window ending
        /// at i. With window 3, values a, b, c, d give NaN, NaN, f(a,b,c), f(b,c,d).
        /// </summary>
        private static List<double> Rolling(List<double> values, int window, Func<List<double>, double> f) =>
            values.Select((v, i) => i + 1 < window ? double.NaN : f(values.GetRange(i + 1 - window, window))).ToList();

        /// <summary>Series of the suite and, when the selector says "All", of each shown system.</summary>
        private List<KeyValuePair<string, List<double>>> SuiteAndSystems(Suite suite, ComboBox selector, List<double> suiteValues, Func<SystemManager, List<double>> perSystem)
        {
            var list = new List<KeyValuePair<string, List<double>>> { S("Suite", suiteValues) };
            // A null selector counts as "All", so the systems are added.
            if (selector == null || Shows(selector, "All")) list.AddRange(ShownSystems(suite).Select(s => S(s.SystemName, perSystem(s))));
            return list;
        }

        public void RenderRollingReturnCharts(bool isRedrawChart)
        {
            var suite = CurrentSuite;
            if (suite == null) return;
            // The starting equity is put in front, so a 127-value window spans 126 daily returns
            // and the first value appears on test day 126. Skip(1) drops the extra position to
            // line up with Dates. Growth from 100,000 to 110,000 over the window gives 10.
            Func<double, List<double>, List<double>> rolling = (start, eq) =>
                Rolling(new[] { start }.Concat(eq).ToList(), 127, w => (w.Last() / w.First() - 1) * 100).Skip(1).ToList();
            OnUI(() => Show(PlotRollingRerturns, "Rolling returns (126 days) %",
                SuiteAndSystems(suite, ComShowAllOrSomeRollingReturns, rolling(suite.StartingEquity, suite.Equity), s => rolling(s.StartingEquity, s.Equity)), suite.Dates));
        }

        public void RenderDailyCAGR(bool isRedrawChart)
        {
            var suite = CurrentSuite;
            if (suite == null || suite.Dates.Count == 0) return;
            Func<double, List<double>, List<double>> cagr = (start, eq) => eq.Select((e, i) =>
            {
                // Years since the first test date, at 365.25 days a year.
                double years = (suite.Dates[i] - suite.Dates[0]).TotalDays / 365.25;
                // Under a quarter year, NaN, which avoids huge annualised values from a few days.
                // 105,000 from 100,000 gives 5 after one year and 10.25 after half a year.
                return years >= 0.25 && e > 0 ? (Math.Pow(e / start, 1 / years) - 1) * 100 : double.NaN;
            }).ToList();
            OnUI(() => Show(PlotDailyCAGR, "CAGR to date %",
                SuiteAndSystems(suite, ComShowAllOrSomeRollingCAGR, cagr(suite.StartingEquity, suite.Equity), s => cagr(s.StartingEquity, s.Equity)), suite.Dates));
        }

        /// <summary>Correlation of the daily returns of the systems (or of the suite combos when ComShowCorrelationBy says "Combo").</summary>
        public void RenderNonCorrelationMatrix(bool isRedrawChart)
        {
            var suite = CurrentSuite;
            if (suite == null) return;
            // A combo carries no separate starting equity, so the first value of its curve serves
            // as its start.
            var curves = Shows(ComShowCorrelationBy, "Combo")
                ? suite.ComboEquities.Select(c => S(c.Key, ResultStatistics.DailyReturns(c.Value.FirstOrDefault(), c.Value))).ToList()
                : suite.Systems.Select(s => S(s.SystemName, ResultStatistics.DailyReturns(s.StartingEquity, s.Equity))).ToList();
            // A square table: the header has a blank corner, then the curve names; each cell is
            // the correlation of the row's returns with the column's, and the diagonal pairs a
            // curve with itself.
            OnUI(() => Fill(CorrelationMatrixLV, new[] { "" }.Concat(curves.Select(c => c.Key)).ToArray(),
                curves.Select(a => Row(null, new[] { a.Key }.Concat(curves.Select(b => F(ResultStatistics.Correlation(a.Value, b.Value)))).ToArray()))));
        }

        public void RenderExposureCharts(bool isRedrawChart)
        {
            var suite = CurrentSuite;
            if (suite == null) return;
            OnUI(() =>
            {
                // The same series feed both the total and the overnight views.
                var total = SuiteAndSystems(suite, ComShowAllOrSomeExposures, TotalExposure(suite), s => s.DailyExposure);
                Show(PlotTotalExposure, "Exposure %", total, suite.Dates);
                // Positions are held overnight from one close to the next open, so both views show the close.
                Show(PlotTotalOvernightExposure, "Overnight exposure %", total, suite.Dates);
                // Open futures positions on the day, valued at entry price times shares, as a
                // percent of suite equity. Two contracts at 4,000 with equity 100,000 gives 8. A
                // day with equity of 0 or less gives 0.
                var futures = Enumerable.Range(0, suite.Dates.Count).Select(i => suite.Equity[i] > 0
                    ? suite.Systems.Sum(s => s.Trades.Where(t => t.InstrumentType == InstrumentType.Future && Holds(suite, t, i)).Sum(t => Math.Abs((double)t.EntryPrice * t.Shares))) / suite.Equity[i] * 100 : 0).ToList();
                Show(PlotFuturesDailyExposure, "Futures exposure %", new[] { S("Futures", futures) }, suite.Dates);
                Show(PlotFuturesOvernightExposure, "Futures overnight exposure %", new[] { S("Futures", futures) }, suite.Dates);
            });
        }

        private static bool Holds(Suite suite, Position t, int day)
        {
            // Turns the test date into a day offset from SmallestStartDate, the same scale as
            // EnterDateInd and ExitDateInd.
            int ind = (suite.Dates[day] - suite.stockDataAccessPublic.SmallestStartDate).Days;
            // Held from the entry day up to the day before the exit; ExitDateInd 0 means still
            // open.
            return t.EnterDateInd <= ind && (t.ExitDateInd == 0 || t.ExitDateInd > ind);
        }

        public void RenderDailyPositions(bool isRedrawChart)
        {
            var suite = CurrentSuite;
            if (suite == null) return;
            OnUI(() => Show(PlotDailyPositions, "Open positions",
                SuiteAndSystems(suite, ComShowAllOrSomeDailyPositions, Enumerable.Range(0, suite.Dates.Count).Select(i => (double)suite.Systems.Sum(s => s.DailyPositions[i])).ToList(),
                    s => s.DailyPositions.Select(p => (double)p).ToList()), suite.Dates));
        }

        /// <summary>
        /// Robustness: with EnableRobustnessTests, the given percent of the closed trades is taken
        /// out (the best ones, or the worst with "fat tails from bottom"), their profit removed from
        /// the equity from their exit on, and the CAGR / max DD of what is left is shown.
        /// </summary>
        private void RenderRobustness(Suite suite)
        {
            // Without the checkbox or the result label there is nowhere to show the test.
            if (EnableRobustnessTests == null || RobustnesssIV_CAGR_MDD == null) return;
            if (!EnableRobustnessTests.Checked) { RobustnesssIV_CAGR_MDD.Text = ""; return; }
            // If the text does not parse, percent stays 0, nothing is removed, and the adjusted
            // curve equals the equity.
            double.TryParse(RobustnessIVPercentage?.Text, NumberStyles.Float, inv, out double percent);
            bool bottom = RobustnessIVFatTailsFromBottom?.Checked ?? false;
            var adjusted = RobustnessEquity(suite, percent, bottom);
            // No trades are passed; only the CAGR and max DD of the adjusted curve are read.
            var s = ResultStatistics.Compute(suite.StartingEquity, suite.Dates, adjusted, new Position[0]);
            if (LabelRobustnessIV_SelectedOptions != null)
                LabelRobustnessIV_SelectedOptions.Text = F(percent) + " % of trades removed from the " + (bottom ? "bottom" : "top") + ", sensitivity " + (RobustnessIV_Sensitivity?.Value ?? 0);
            RobustnesssIV_CAGR_MDD.Text = "Adjusted CAGR: " + F(s.CAGR) + " %  MDD: " + F(s.MaxDD) + " %";
        }

        public static List<double> RobustnessEquity(Suite suite, double percent, bool fromBottom)
        {
            // Closed trades only, best first; for the bottom option the list is reversed, so the
            // worst come first.
            var closed = suite.Systems.SelectMany(s => s.Trades).Where(t => t.ExitDateInd != 0).OrderByDescending(t => t.Profit).ToList();
            if (fromBottom) closed.Reverse();
            // The count is rounded with Math.Round, which rounds halves to even: 7 trades at 10%
            // remove round(0.7) = 1; 25 trades at 10% remove round(2.5) = 2.
            var removed = closed.Take((int)Math.Round(closed.Count * percent / 100)).ToList();
            var start = suite.stockDataAccessPublic.SmallestStartDate;
            // Each day subtracts the profit of the removed trades that exited on or before it. A
            // removed trade that made 500 and exited on offset 30 lowers equity by 500 from then
            // on, and removing a losing trade raises the curve.
            return suite.Equity.Select((e, i) => e - removed.Where(t => t.ExitDateInd <= (suite.Dates[i] - start).Days).Sum(t => t.Profit)).ToList();
        }

        private static readonly string[] tradeColumns = { "#", "System", "Direction", "Symbol", "Shares", "Entry price", "Exit price", "Profit", "Profit %", "Days", "Exit rules", "Entry date", "Exit date" };

        /// <summary>All trades of the current suite (Tag = Position); with showDebug a row of entry/exit rules follows each.</summary>
        public void FillTradesListView(bool showDebug)
        {
            var suite = CurrentSuite;
            if (suite == null || ListViewTrades == null) return;
            var start = suite.stockDataAccessPublic.SmallestStartDate;
            var rows = new List<ListViewItem>();
            // Numbering runs on across all systems, in system order and then trade order.
            int n = 0;
            foreach (var sys in suite.Systems)
                foreach (var t in sys.Trades)
                {
                    // Open trades show an empty exit price and "Open Position" as exit date.
                    // ProfitPercent is multiplied by 100 for the percent column.
                    rows.Add(Row(t, (++n).ToString(inv), sys.SystemName, t.LongShortDirection ? "Long" : "Short", t.Symbol, t.Shares.ToString(inv),
                        F(t.EntryPrice), t.ExitDateInd != 0 ? F(t.CurrentPrice) : "", F(t.Profit), F(t.ProfitPercent * 100), t.LifeDuration.ToString(inv),
                        t.GetExitDebugInfo(), start.AddDays(t.EnterDateInd).ToString("yyyy-MM-dd", inv), t.ExitDateInd != 0 ? start.AddDays(t.ExitDateInd).ToString("yyyy-MM-dd", inv) : "Open Position"));
                    // The debug row follows its trade with a null Tag, and puts entry rules, exit
                    // info and indicators in the Exit rules column.
                    if (showDebug) rows.Add(Row(null, "", "debug", "", t.Symbol, "", "", "", "", "", "", t.EntryRules + " " + t.GetExitDebugInfo() + " " + t.DebugIndicators, "", ""));
                }
            // Rows are built on the calling thread; only filling the list runs on the form's
            // thread.
            OnUI(() => Fill(ListViewTrades, tradeColumns, rows));
        }

        /// <summary>Saves the current result (json.gz) with its equity and trades as CSV in a new folder under Results; gives the folder.</summary>
        public string SaveCurrentResults()
        {
            var suite = CurrentSuite;
            // The folder is named after the local time to the second, under the suite's result
            // folder.
            string folder = Path.Combine(suite.ResultFolder, "Result_" + DateTime.Now.ToString("yyyyMMdd_HHmmss", inv));
            Directory.CreateDirectory(folder);
            // Result ID 0 is used when no NextResultID is set.
            Suite.SaveResults(Path.Combine(folder, "suiteResults"), suite, NextResultID ?? 0);
            // One line per test day, with Equity read by the same index as Dates.
            File.WriteAllLines(Path.Combine(folder, "equity.csv"), new[] { "Date,Equity" }
                .Concat(suite.Dates.Select((d, i) => d.ToString("yyyy-MM-dd", inv) + "," + suite.Equity[i].ToString("0.00", inv))));
            var start = suite.stockDataAccessPublic.SmallestStartDate;
            // Open trades leave exit date and exit price empty; dates come from the day offsets,
            // as in the trade list.
            File.WriteAllLines(Path.Combine(folder, "trades.csv"), new[] { "System,Symbol,Direction,Shares,EntryDate,EntryPrice,ExitDate,ExitPrice,Profit" }
                .Concat(suite.Systems.SelectMany(s => s.Trades.Select(t => string.Join(",", s.SystemName, t.Symbol, t.LongShortDirection ? "Long" : "Short", t.Shares,
                    start.AddDays(t.EnterDateInd).ToString("yyyy-MM-dd", inv), t.EntryPrice.ToString(inv),
                    t.ExitDateInd != 0 ? start.AddDays(t.ExitDateInd).ToString("yyyy-MM-dd", inv) : "", t.ExitDateInd != 0 ? t.CurrentPrice.ToString(inv) : "", t.Profit.ToString("0.00", inv))))));
            return folder;
        }

        /// <summary>Gives the run buttons back after a run.</summary>
        public void RunFinished()
        {
            OnUI(() =>
            {
                // The run buttons are enabled again and their Tag set to 0; the cancel button is
                // disabled.
                foreach (var c in new[] { RunTestButton, RunSystemButton })
                    if (c != null) { c.Enabled = true; c.Tag = 0; }
                if (CancelTestButton != null) { CancelTestButton.Enabled = false; CancelTestButton.Tag = 0; }
            });
        }

        /// <summary>Closes the program (command-line runs with exit after run).</summary>
        public void ExitApplication()
        {
            // Without a form, Application.Exit ends the message loop directly.
            if (MainForm != null) OnUI(() => MainForm.Close());
            else Application.Exit();
        }

        /// <summary>Lets go of the controls and plot models of a removed result.</summary>
        public void Clear()
        {
            // Reflection finds every writable property whose type derives from Control (list
            // views, plot views, labels, buttons, panels), MainForm included, and sets it to null.
            // CurrentSuite and ResultsMonteCarloModel are kept.
            foreach (var p in GetType().GetProperties().Where(p => p.CanWrite && typeof(Control).IsAssignableFrom(p.PropertyType)))
                p.SetValue(this, null);
            MainForm = null;
            AllResultsList = null;
        }
    }
}
