/*
 * Tests of futures data folders and of the results table and graph configuration dialogs, each on
 * a program started by Form1Program in a fresh folder with its suite loaded. The futures tests
 * write the same future into Data\US and into the adjusted and unadjusted folders, each copy at
 * its own constant price. They point the futures path boxes at the folders and run with F10, so
 * the close read shows which folder supplied the bar. The configuration tests answer the modal
 * dialog through an OnDialog handler that must be registered before the menu click, because the
 * click blocks until the dialog closes. They then check the chart or the results columns after a
 * run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CyneVex.Managers;
using Xunit;

namespace CyneVex.Tests
{
    /// <summary>The suite's futures data folders and the results table and graph configurations, through runs of the started program.</summary>
    [Collection("Suites")]
    public class Form1FuturesAndViewConfigTests : Form1Program
    {
        /// <summary>
        /// The suite ends on the same day as the bars WriteFuture writes, so the last bar of a run
        /// is the last row of the file.
        /// </summary>
        public Form1FuturesAndViewConfigTests() : base(new DateTime(2020, 3, 31)) { }

        /// <summary>
        /// Writes one bar for every calendar day, weekends included, with open, high, low and close
        /// all equal to close. A bar's close therefore tells which copy it came from: 1 for
        /// Data\US, 2 for adjusted and 3 for unadjusted.
        /// </summary>
        private void WriteFuture(string folder, int close)
        {
            Directory.CreateDirectory(folder);
            var lines = new List<string> { "Date,Open,High,Low,Close,Volume" };
            for (var d = new DateTime(2020, 1, 1); d <= new DateTime(2020, 3, 31); d = d.AddDays(1))
                lines.Add(d.ToString("yyyy-MM-dd") + "," + close + "," + close + "," + close + "," + close + ",1000");
            // The file is named after the symbol with its leading ampersand, as the set file lists
            // it.
            File.WriteAllLines(Path.Combine(folder, "&ES.csv"), lines);
        }

        [Fact]
        public void ARunReadsAFutureFromTheAdjustedFolderAndItsUnadjustedCloseFromTheUnadjustedOne()
        {
            string adjusted = Path.Combine(program.Folder, "Adjusted"), unadjusted = Path.Combine(program.Folder, "Unadjusted");
            WriteFuture(Path.Combine(program.Folder, "Data", "US"), 1);
            WriteFuture(adjusted, 2);
            WriteFuture(unadjusted, 3);
            // Replaces the base's three-symbol set, so the suite's systems trade only the future.
            File.WriteAllLines(Path.Combine(program.Folder, "Stock Sets", "three.set"), new[] { "&ES" });
            program.Get<TextBox>("textFuturesAdjustedPath").Text = adjusted;
            program.Get<TextBox>("textFuturesUnAdjustedPath").Text = unadjusted;

            // The close comes from the adjusted copy (2) and the unadjusted close from the
            // unadjusted copy (3); the Data\US copy (1) supplies neither.
            var bar = Press(Keys.F10).stockDataAccessPublic.TestDataStruct["&ES"].Last();
            Assert.Equal(new[] { 2f, 3f }, new[] { bar.closePrice, bar.unadjusted_close_price });
            // The run also stores the adjusted path typed into the box in the suite file, which a
            // fresh SettingsManager reads back.
            Assert.Equal(adjusted, new SettingsManager().ReadSettings(suitePath).GlobalSettings.FuturesAdjustedPath);
        }

        [Fact]
        public void ARunAfterTheAdjustedFolderIsEmptiedReadsTheFutureFromData()
        {
            string adjusted = Path.Combine(program.Folder, "Adjusted");
            WriteFuture(Path.Combine(program.Folder, "Data", "US"), 1);
            WriteFuture(adjusted, 2);
            File.WriteAllLines(Path.Combine(program.Folder, "Stock Sets", "three.set"), new[] { "&ES" });
            program.Get<TextBox>("textFuturesAdjustedPath").Text = adjusted;
            // A first run reads the future from the adjusted folder.
            Press(Keys.F10);
            // After the box is emptied, the next run must read the Data\US copy, so its close is 1
            // and the earlier run's folder is not reused.
            program.Get<TextBox>("textFuturesAdjustedPath").Text = "";

            Assert.Equal(1f, Press(Keys.F10).stockDataAccessPublic.TestDataStruct["&ES"].Last().closePrice);
        }

        [Fact]
        public void TheGraphConfigurationsOKRedrawsTheChartsWithIt()
        {
            var suite = Press(Keys.F10);
            var results = program.Get<ListView>("listAllResults");
            try
            {
                // The handler unchecks the dialog's only check box, sets its only number box to 3
                // and presses OK; the asserts below expect a linear second axis and a line
                // thickness of 3.
                using (Form1Harness.OnDialog<ViewResultsGraphConfiguration>(d =>
                {
                    Form1Harness.Find<CheckBox>(d).Single().Checked = false;
                    Form1Harness.Find<NumericUpDown>(d).Single().Value = 3;
                    Form1Harness.Press(d, "OK");
                }))
                    program.Click("resultsGraphsConfigurationToolStripMenuItem");
                // The result picked in the list (Mono gives it no focus back after the dialog) is drawn anew.
                results.Focus();
                Select(results, i => i.Tag == suite);

                // The chart was redrawn from the saved configuration when the result was picked.
                var chart = program.Get<OxyPlot.WindowsForms.PlotView>("plotView1").Model;
                Assert.IsType<OxyPlot.Axes.LinearAxis>(chart.Axes[1]);
                Assert.Equal(3, ((OxyPlot.Series.LineSeries)chart.Series[0]).StrokeThickness);
            }
            finally
            {
                // The configuration file and the static current field are reset in finally, so
                // later tests do not start with this configuration.
                File.Delete(ViewResultsGraphConfiguration.ConfigurationFile);
                typeof(ViewResultsGraphConfiguration).GetField("current", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
            }
        }

        [Fact]
        public void TheMainResultsTableShowsTheConfiguredFields()
        {
            using (Form1Harness.OnDialog<ViewResultsTablesConfiguration>(d =>
            {
                // Only the rows whose second cell is CAGR % or Sortino keep a checked first cell;
                // every other row is unchecked.
                foreach (DataGridViewRow row in Form1Harness.Find<DataGridView>(d).Single().Rows)
                    row.Cells[0].Value = new[] { "CAGR %", "Sortino" }.Contains(row.Cells[1].Value);
                Form1Harness.Press(d, "OK");
            }))
                program.Click("resultToolStripMenuItem");

            // The columns are checked after a run: Name comes first, followed by the two checked
            // fields in order.
            Press(Keys.F10);
            Assert.Equal(new[] { "Name", "CAGR %", "Sortino" }, program.Get<ListView>("lvTestResults").Columns.Cast<ColumnHeader>().Select(c => c.Text));
        }
    }
}
