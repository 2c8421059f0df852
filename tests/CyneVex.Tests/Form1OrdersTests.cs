/*
 * Order generation on the base suite cut off on the day AAA's signal gives an exit.
 * AssertOrderFiles looks up the newest order files as QXAutotrader does through QXOrders. It
 * checks the HTML report's last bar and equity and the single exit order in the JSON. Licence
 * levels are set with Form1Harness.Licence and reset to NA in finally, so the next harness sets
 * its own default level again.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CyneVex.Indicators;
using CyneVex.License;
using CyneVex.Models;
using Newtonsoft.Json;
using QXAutotrader_net47.Models;
using Xunit;

namespace CyneVex.Tests
{
    /// <summary>
    /// Orders from the started program, over the bars of Form1RunTests up to 2020-02-03, when AAA
    /// closed below its average: S1 holds 833 AAA and orders their sale at the next open.
    /// </summary>
    [Collection("Suites")]
    public class Form1OrdersTests : Form1Program
    {
        /// <summary>
        /// The run ends on the exit day, so that day's bar gives the sell order for the next open.
        /// </summary>
        public Form1OrdersTests() : base(new DateTime(2020, 2, 3)) { }


        /// <summary>The order file pair QXAutotrader finds for this suite today: the exit of AAA in both.</summary>
        private void AssertOrderFiles()
        {
            // The lookup uses today's date, not the last bar's, with a program path inside the
            // test folder and the suite path.
            string json = QXOrders.GetLatestOrderFileForDate(Path.Combine(program.Folder, "CyneVex.exe"), suitePath, DateTime.Today);
            Assert.EndsWith(".json", json);
            Assert.Equal(new DateTime(2020, 2, 3), QXOrders.GetLastBar(Path.ChangeExtension(json, ".html")));
            // 833 AAA shares that fell by 3 each lose 2499, so 100000 - 2499 = 97501.
            Assert.Equal("97501.00", QXOrders.GetFullEquity(Path.ChangeExtension(json, ".html")).Trim());
            var live = Assert.Single(JsonConvert.DeserializeObject<CyneVex.Helpers.SuiteLiveOrdersList>(File.ReadAllText(json)).LiveOrders);
            var exit = Assert.Single(live.Orders);
            Assert.Equal(("AAA", 833, EntryOrExitType.Exit), (exit.Symbol, exit.Quantity, exit.EntryOrExitType));
        }

        [Fact]
        public void GenerateOrdersWithF7ButNotOnAStudentLicence()
        {
            try
            {
                // A Student licence refuses F7 with one Information box, and no result is added to
                // the list.
                Form1Harness.Licence(LicenseTypes.Student);
                using (var box = new ModalAnswer("OK"))
                {
                    program.Key(Keys.F7);
                    Application.DoEvents();
                    Assert.Equal(new[] { "Information" }, box.Captions);
                }
                Assert.Empty(program.Get<ListView>("listAllResults").Items);

                // With Pro, F7 runs and lists one generated order.
                Form1Harness.Licence(LicenseTypes.Pro);
                Press(Keys.F7);
                var order = program.Get<ListView>("lvLastGeneratedOrders").Items.Cast<ListViewItem>().Single();
                // The first four columns are system, order type, quantity and symbol.
                Assert.Equal(new[] { "S1", "Long Exit", "833", "AAA" }, order.SubItems.Cast<ListViewItem.ListViewSubItem>().Take(4).Select(c => c.Text));
                AssertOrderFiles();
            }
            finally
            {
                Form1Harness.Licence(LicenseTypes.NA);
            }
        }

        [Fact]
        public void GenerateOrdersFromTheCommandLineAndExit()
        {
            try
            {
                Form1Harness.Licence(LicenseTypes.Pro);
                // The window is closed and started again with command-line arguments; --exit must
                // close it after the run, checked for up to 60 seconds.
                program.Form.Close();
                program.Start("--suite", suitePath, "--orders", "--exit", "--quiet");
                var until = DateTime.Now.AddSeconds(60);
                while (!program.Form.IsDisposed && DateTime.Now < until)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                }
                Assert.True(program.Form.IsDisposed, "the program did not close after the run");
                AssertOrderFiles();
            }
            finally
            {
                Form1Harness.Licence(LicenseTypes.NA);
            }
        }
    }
}
