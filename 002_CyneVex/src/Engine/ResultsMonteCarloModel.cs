/*
 * Drives the Monte Carlo tab through controls assigned from outside, any of which may be null.
 * SetDefaults fills blank inputs. Run turns the suite into a list of percent returns and hands
 * them to MonteCarlo, then calls GetIterationsRun and keeps the object in LastRun. It then lists
 * StatisticsAfterRun and draws sample paths from GetOneRun. Inputs that are missing or not
 * positive integers fall back to their defaults.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using CyneVex.util;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.WindowsForms;

namespace CyneVex
{
    /// <summary>
    /// The Monte Carlo tab: its inputs, and a run of util/MonteCarlo over the selected result's
    /// daily returns or trade returns, shown in ListViewResults and the Monte Carlo plot.
    /// </summary>
    public class ResultsMonteCarloModel
    {
        private static readonly CultureInfo inv = CultureInfo.InvariantCulture;

        public ComboBox AutostartOnBacktest { get; set; }
        public ComboBox TypeOfSimulation { get; set; }
        public ComboBox SimulationOn { get; set; }
        public ListView ListViewResults { get; set; }
        public TextBox NumberOfEquityCurves { get; set; }
        public TextBox NumberOfIterations { get; set; }
        public TextBox SampleGrouping { get; set; }
        public Button RunSimulationButton { get; set; }
        public bool RunSimulationClicked { get; set; }
        public MonteCarlo LastRun { get; private set; }

        /// <summary>Puts the defaults into empty inputs.</summary>
        public void SetDefaults()
        {
            Default(NumberOfEquityCurves, "20");
            Default(NumberOfIterations, "2000");
            Default(SampleGrouping, "1");
            Default(AutostartOnBacktest, "No", "Yes");
            Default(TypeOfSimulation, "Reorder", "Resample");
            Default(SimulationOn, "Daily returns", "Trades");
        }

        private static void Default(Control box, params string[] values)
        {
            if (box == null) return;
            // Choices are added only to an empty combo, and the first value goes in only when the
            // text is blank, so a blank TypeOfSimulation becomes Reorder.
            if (box is ComboBox combo && combo.Items.Count == 0) combo.Items.AddRange(values);
            if (box.Text.Trim().Length == 0) box.Text = values[0];
        }

        /// <summary>
        /// A null box, text that is not an integer, zero or a negative number gives the fallback:
        /// "-5" and "abc" both do.
        /// </summary>
        private static int Number(TextBox box, int fallback) =>
            box != null && int.TryParse(box.Text, NumberStyles.Integer, inv, out int v) && v > 0 ? v : fallback;

        /// <summary>
        /// Percent returns of the result: daily (grouped by SampleGrouping days) or one per closed
        /// trade, reordered or resampled Iterations times; the first NumberOfEquityCurves paths are drawn.
        /// </summary>
        public void Run(Suite suite, PlotView plot)
        {
            // With no equity, the earlier results and plot stay as they were.
            if (suite.Equity.Count == 0) return;
            int grouping = Number(SampleGrouping, 1);
            List<float> returns;
            if (SimulationOn != null && SimulationOn.Text.IndexOf("Trade", StringComparison.OrdinalIgnoreCase) >= 0)
                returns = suite.Systems.SelectMany(s => s.Trades).Where(t => t.ExitDateInd != 0)
                    .Select(t => (float)(t.Profit / Math.Max(t.LastSystemEquityValue, 1) * 100)).ToList();
            else
            {
                // The starting equity is put in front so the first return is measured from it.
                // With grouping 5 and 11 points, the returns are curve[5]/curve[0] and
                // curve[10]/curve[5], and trailing points short of a full group are skipped.
                var curve = new List<double> { suite.StartingEquity }.Concat(suite.Equity).ToList();
                returns = new List<float>();
                for (int i = grouping; i < curve.Count; i += grouping)
                    returns.Add((float)((curve[i] / curve[i - grouping] - 1) * 100));
            }
            // No returns, as with no closed trades or a grouping beyond the curve, stops the run.
            if (returns.Count == 0) return;
            var mc = new MonteCarlo
            {
                InputEquity = returns,
                Iterations = Number(NumberOfIterations, 2000),
                IsReordering = TypeOfSimulation == null || TypeOfSimulation.Text.IndexOf("Resample", StringComparison.OrdinalIgnoreCase) < 0,
                Years = (float)Math.Max((suite.Dates.Last() - suite.Dates.First()).TotalDays / 365.25, 1 / 365.25)
            };
            mc.GetIterationsRun(1, (float)suite.StartingEquity);
            LastRun = mc;
            var st = mc.StatisticsAfterRun;
            if (ListViewResults != null)
            {
                ListViewResults.Items.Clear();
                // Columns are rebuilt only when fewer than four exist, keeping any existing
                // layout.
                if (ListViewResults.Columns.Count < 4) { ListViewResults.Columns.Clear(); foreach (var c in new[] { "", "Average", "Min", "Max" }) ListViewResults.Columns.Add(c, 90); }
                ListViewResults.Items.Add(new ListViewItem(new[] { "CAGR %", F(st.AverageCAGR), F(st.MinCAGR), F(st.MaxCAGR) }));
                ListViewResults.Items.Add(new ListViewItem(new[] { "Max DD %", F(st.AverageDD), F(st.MinDD), F(st.MaxDD) }));
                ListViewResults.Items.Add(new ListViewItem(new[] { "MAR", F(st.AverageMAR), F(st.MinMAR), F(st.MaxMAR) }));
                ListViewResults.Items.Add(new ListViewItem(new[] { "Ruined %", F(st.RuinedPercent), "", "" }));
                ListViewResults.Items.Add(new ListViewItem(new[] { "Percentile of this result (CAGR / DD / MAR)", F(st.CurrentCAGRPercentile), F(st.CurrentMaxDDPercentile), F(st.CurrentMARPercentile) }));
            }
            if (plot != null)
            {
                var model = new PlotModel { Title = "Monte Carlo equity curves" };
                model.Axes.Add(new LinearAxis { Position = AxisPosition.Bottom });
                model.Axes.Add(new LinearAxis { Position = AxisPosition.Left });
                // A fixed seed makes the seeds handed to GetOneRun the same sequence on every run.
                var seeds = new Random(1);
                for (int k = 0; k < Number(NumberOfEquityCurves, 20); k++)
                {
                    var path = mc.GetOneRun(seeds.Next(), (float)suite.StartingEquity, out bool ruined);
                    var line = new LineSeries();
                    // x is the step index within the path, and y is its value.
                    for (int i = 0; i < path.Count; i++) line.Points.Add(new DataPoint(i, path[i]));
                    model.Series.Add(line);
                }
                plot.Model = model;
                // Passing true makes OxyPlot update the series data before redrawing.
                plot.InvalidatePlot(true);
            }
        }

        private static string F(double v) => v.ToString("0.00", inv);
    }
}
