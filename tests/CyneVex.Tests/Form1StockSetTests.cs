/*
 * Runs the Norgate stock set jobs of the started program through its menu and checks the files
 * they write. The constructor sets the subscription mask, points NorgateManager at the fixture's
 * small "us" database, empties the stock set and index membership folders, sets the TMSElite
 * licence and only then starts the harness; Dispose closes the program and undoes each of these.
 * Run clicks an item or presses a key, then pumps messages until the run button is enabled again
 * and returns the progress text, which each test checks together with the written files.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using CyneVex.backend;
using CyneVex.Indicators;
using CyneVex.License;
using CyneVex.Managers;
using CyneVex.Models;
using EllaRel.DataAccess;
using Xunit;

namespace CyneVex.Tests
{
    /// <summary>
    /// The Norgate jobs of the started program, clicked through its menu, on NorgateManagerTests'
    /// small "us" database with the subscription mask and the licence level set by the test.
    /// </summary>
    [Collection("Suites")]
    public class Form1StockSetTests : IClassFixture<NorgateManagerTests.UsDatabase>, IDisposable
    {
        /// <summary>
        /// Reflection flags used by Dispose to reach the private static "instance" field of
        /// LicenseManagerQX.
        /// </summary>
        const BindingFlags Static = BindingFlags.Static | BindingFlags.NonPublic;
        /// <summary>
        /// Output folders of the jobs: the .set files and the per-stock index membership CSVs.
        /// </summary>
        static readonly string Sets = GlobalUtilities.getCurrentPath("/Stock Sets/");
        static readonly string Members = GlobalUtilities.getCurrentPath("/index membership/");
        readonly Form1Harness program;

        public Form1StockSetTests(NorgateManagerTests.UsDatabase us)
        {
            // The mask holds the value 1 together with the ActiveStocks_us feature flag and is
            // cleared to 0 in Dispose.
            APIHelper.LastUpdate = 1 | (uint)APyFeature.ActiveStocks_us;
            NorgateManager.DatabaseFolder = us.Folder;
            // The folders are emptied so each test sees only files written by its own job.
            foreach (string dir in new[] { Sets, Members })
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            // The licence is set before the harness starts; a test may lower it afterwards, as the
            // penny-set test does.
            Form1Harness.Licence(LicenseTypes.TMSElite);
            program = new Form1Harness();
        }

        public void Dispose()
        {
            program.Dispose();
            APIHelper.LastUpdate = 0;
            // Clearing the cached instance makes the next test build a new licence manager instead
            // of reusing this test's one.
            typeof(LicenseManagerQX).GetField("instance", Static).SetValue(null, null);
            Form1Harness.Licence(LicenseTypes.NA);
        }


        // Clicks the menu item (or presses the key) and waits, as the form shows it, for the run
        // button to come back.
        string Run(string menuItem, Keys key = Keys.None)
        {
            // A null item means the job is started by key instead, as the backtest does with F10.
            if (menuItem != null) program.Click(menuItem);
            else program.Key(key);
            var run = program.Get<Button>("runTestButton");
            // Polls for up to 30 seconds, sleeping 10 ms between pumps, and stops as soon as the
            // button is enabled.
            for (DateTime until = DateTime.Now.AddSeconds(30); !run.Enabled && DateTime.Now < until; System.Threading.Thread.Sleep(10))
                Application.DoEvents();
            // If the button never comes back, the progress text becomes the failure message.
            Assert.True(run.Enabled, program.Get<Label>("progressLabel").Text);
            return program.Get<Label>("progressLabel").Text;
        }

        /// <summary>
        /// Reads a set file from the stock set folder; a missing file makes File.ReadAllLines
        /// throw, failing the test.
        /// </summary>
        static string[] Set(string name) => File.ReadAllLines(Sets + name);

        [Fact]
        public void GenerateAllStockSetsAndICFiles()
        {
            Assert.StartsWith("Finished processing All Tasks", Run("generateAllStockSetsAndICFilesToolStripMenuItem"));

            Assert.Equal(new[] { "AAPL" }, Set("All US stocks 1993.set"));
            Assert.Equal(new[] { "AAPL" }, Set("All US Information Technology 1993.set"));
            Assert.Equal(new[] { "PENY" }, Set("All US Penny stocks 1993_NEW.set"));
            Assert.Equal(new[] { "SPY" }, Set("All US ETFs 1993.set"));
            // The master asset list is checked as JSON text for the id "1" mapped to AAPL.
            Assert.Contains("\"1\": \"AAPL\"", File.ReadAllText(Sets + "masterAssetIDs.all"));
            // AAPL's membership file has the CSV header and one $SPX period.
            Assert.Equal(new[] { "Index,StartDate,EndDate", "$SPX,2024-01-03,2024-01-10" }, File.ReadAllLines(Members + "AAPL.csv"));
        }

        [Fact]
        public void GenerateAll_PennySetsOnlyAboveTheProLicence()
        {
            // Lowering the licence to Pro after start keeps the full set but not the penny set.
            Form1Harness.Licence(LicenseTypes.Pro);
            Run("generateAllStockSetsAndICFilesToolStripMenuItem");

            Assert.True(File.Exists(Sets + "All US stocks 1993.set"));
            Assert.False(File.Exists(Sets + "All US Penny stocks 1993_NEW.set"));
        }

        [Fact]
        public void IndexConstituents()
        {
            Run("generateIndexConstituentsToolStripMenuItem");

            Assert.Equal(new[] { "Index,StartDate,EndDate", "$SPX,2024-01-08,2024-01-12" }, File.ReadAllLines(Members + "PENY.csv"));
            // SPY gets no membership file.
            Assert.False(File.Exists(Members + "SPY.csv"));
        }

        [Fact]
        public void IndexStockSets()
        {
            Run("generateIndexStockSetsToolStripMenuItem");

            // Sorted before comparing, so the order written in the file does not matter.
            Assert.Equal(new[] { "AAPL", "PENY" }, Set("SP500.set").OrderBy(x => x));
            Assert.Equal(new[] { "AAPL" }, Set("SP500_NO_HC.set"));
            Assert.Equal(new[] { "PENY" }, Set("NYSEComposit.set"));
        }

        [Fact]
        public void FullStockSets()
        {
            Run("generateFullStockSetsToolStripMenuItem");

            Assert.Equal(new[] { "AAPL" }, Set("All US stocks 1993.set"));
            Assert.Equal(new[] { "AAPL" }, Set("All US stocks 2007_NO_BIO.set"));
        }

        [Fact]
        public void IPOStockSet()
        {
            Run("generateIPOStockSetToolStripMenuItem");

            Assert.Equal(new[] { "AAPL", "PENY" }, Set("All US IPO stocks 2007_NEW.set").OrderBy(x => x));
            Assert.Equal(new[] { "AAPL" }, Set("All US IPO stocks 2007_NO_HC_NEW.set"));
        }

        [Fact]
        public void StockSetTaskThatThrowsShowsTheFailureAndFreesTheRunButton()
        {
            string folder = NorgateManager.DatabaseFolder;
            NorgateManager.DatabaseFolder = null; // loading the master data in the task throws
            try
            {
                // Both jobs run in turn in the same window, so the second also shows that a failed
                // first run left the form usable.
                foreach (string item in new[] { "generateIPOStockSetToolStripMenuItem", "generateLowDollarValueStockSetToolStripMenuItem" })
                {
                    Assert.StartsWith("Stock set generation failed", Run(item));
                    // The flag is polled rather than read once, so it may clear a little after the
                    // run button returns and still pass.
                    for (DateTime until = DateTime.Now.AddSeconds(5); program.Get<bool>("isSerializeRunning") && DateTime.Now < until; System.Threading.Thread.Sleep(10))
                        Application.DoEvents();
                    Assert.False(program.Get<bool>("isSerializeRunning"));
                }
            }
            finally
            {
                // The fixture folder is restored for Dispose and the other tests.
                NorgateManager.DatabaseFolder = folder;
            }
        }

        [Fact]
        public void LowDollarValueStockSet()
        {
            Run("generateLowDollarValueStockSetToolStripMenuItem");

            Assert.Equal(new[] { "PENY" }, Set("All US Penny stocks 1993_NEW.set"));
        }

        [Fact]
        public void BacktestRun_PricesFromTheDatabase()
        {
            // The set file is written into the data access base folder so the suite's relative
            // SystemSetPath finds it.
            string sets = Directory.CreateDirectory(Path.Combine(StockDataAccess.BaseFolder, "Stock Sets")).FullName;
            File.WriteAllLines(Path.Combine(sets, "database.set"), new[] { "AAPL" });
            var settings = new Settings();
            settings.GlobalSettings.StartDate = new DateTime(2024, 1, 2);
            settings.GlobalSettings.EndDate = new DateTime(2024, 1, 5);
            // One enabled system on the one-stock set, with all of the equity.
            settings.Systems.Add(new SystemSettings { SystemID = 1, SystemName = "S1", SystemSetPath = "database.set", SystemEnabled = true, PercentEquity = 100 });
            string path = Path.Combine(program.Folder, "SavedSuites", "database.config");
            new SettingsManager().SaveSettings(path, settings);
            program.Form.Close();
            using (new ModalAnswer("OK")) // the enabled system moved into the MySelectedSystems combo
                program.Start("--suite", path, "--quiet");
            // Choosing "Yes" here is what the later IsAllowEllaRel check expects to have carried
            // into the suite.
            program.Get<ComboBox>("comIsAllowNDU").SelectedItem = "Yes";

            // A null item sends F10, and Run waits for the backtest to finish.
            Run(null, Keys.F10);

            var suite = program.Get<Suite>("suite");
            Assert.True(suite.IsCompleted);
            Assert.True(suite.IsAllowEllaRel);
            // Only bars on or after StartDate are compared: the four trading days up to EndDate,
            // whose closes come from the fixture database.
            Assert.Equal(new float[] { 16, 17, 18, 19 }, suite.stockDataAccessPublic.TestDataStruct["AAPL"].Where(b => b.recordDateTime >= settings.GlobalSettings.StartDate).Select(b => b.closePrice));
        }
    }
}
