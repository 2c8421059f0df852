/*
 * More runs on the base suite through its last bar: progress reporting, a repeated F10 run after
 * the benchmark chart is drawn, a refused zero-allocation combo and the stock-set job with the
 * database marked unavailable. It also checks the correlation matrix by suite combos. The refused
 * and unavailable jobs are checked for the flags they leave set on the combo and on the form.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CyneVex.Models;
using Xunit;

namespace CyneVex.Tests
{
    /// <summary>
    /// Runs of the started program (Form1RunTests' suite and bars): the progress bar, a rerun of the
    /// same suite, and what stays set after a refused or unavailable job.
    /// </summary>
    [Collection("Suites")]
    public class Form1RunRepeatTests : Form1Program
    {
        public Form1RunRepeatTests() : base(new DateTime(2020, 3, 31)) { }

        [Fact]
        public void TheProgressBarFollowsAReportPastOneHundred()
        {
            // 200 of 400 is half the work, so the bar stands at half its Maximum even though 200
            // is past 100.
            program.Form.ProgressChange(200, 400);
            var bar = program.Get<ProgressBar>("progressFileLoad");
            Assert.Equal(bar.Maximum / 2, bar.Value);
        }

        [Fact]
        public void ARerunAfterTheBenchmarkChartGivesTheSameResult()
        {
            // The benchmark (SPY, the chart's default) also trades on weekends: its dates are not the run's.
            File.WriteAllLines(Path.Combine(program.Folder, "Data", "US", "SPY.csv"), new[] { "Date,Open,High,Low,Close,Volume" }
                .Concat(Enumerable.Range(0, 200).Select(i => new DateTime(2019, 9, 2).AddDays(i).ToString("yyyy-MM-dd") + ",100,100,100,100,1000")));
            // The first run draws the benchmark as the second series of the drawdown chart.
            var first = Press(Keys.F10);
            Assert.Equal("Benchmark", program.Get<OxyPlot.WindowsForms.PlotView>("plotDD").Model.Series[1].Title);
            var rerun = Press(Keys.F10);
            // The rerun gives the same dates and equity, so the benchmark's weekend bars did not
            // enter the run's dates.
            Assert.Equal(first.Dates, rerun.Dates);
            Assert.Equal(first.Equity, rerun.Equity);
        }

        [Fact]
        public void NoToTheZeroAllocationQuestionLeavesTheComboAsItWas()
        {
            var combos = program.Get<ListView>("lvSuiteCombos");
            Select(combos, i => ((SuiteCombo)i.Tag).Name == "C");
            var combo = (SuiteCombo)combos.SelectedItems[0].Tag;
            // A zero allocation makes the button ask a question, answered No here.
            combo.ComboAllocation = 0;
            using (var box = new ModalAnswer("No"))
            {
                program.Click("btnRunCurrentSuiteComboAtAllocation");
                Assert.Equal(new[] { "No allocation selected for the Suite Combo!" }, box.Captions);
            }
            // After No, neither running flag of the combo is left set.
            Assert.False(combo.isRunningThisCombo);
            Assert.False(combo.isRunningThisComboOwnAllocation);
        }

        [Fact]
        public void GenerateAllStockSetsWithoutTheDatabaseLeavesRunsFree()
        {
            const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;
            // Marks the database API unavailable; the job must end with the save flag cleared.
            typeof(Form1).GetField("_ellaRelAPIavailable", Private).SetValue(program.Form, false);
            program.Click("generateAllStockSetsAndICFilesToolStripMenuItem");
            Assert.False((bool)typeof(Form1).GetField("isSerializeRunning", Private).GetValue(program.Form));
        }

        [Fact]
        public void CorrelationBySuiteCombosHeadsItsColumnsWithTheCombos()
        {
            var suite = Press(Keys.F10);
            var results = program.Get<ListView>("listAllResults");
            Select(results, i => i.Tag == suite);
            program.Get<ComboBox>("comShowCorrelationBy").SelectedIndex = 1;   // Suite Combos
            var matrix = program.Get<ListView>("lvCorrelationMatrix");
            // The matrix has an empty corner header, then one column and one row per combo name in
            // the order of ComboEquities.
            Assert.Equal(new[] { "" }.Concat(suite.ComboEquities.Keys), matrix.Columns.Cast<ColumnHeader>().Select(c => c.Text));
            Assert.Equal(suite.ComboEquities.Keys, matrix.Items.Cast<ListViewItem>().Select(i => i.Text));
        }
    }
}
