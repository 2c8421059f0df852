/*
 * Drives the started program to check settings that are saved and then read back into the window:
 * the e-mail settings a new session uses to mail its orders, the after-run flags shown as menu
 * checks, the stock-set editor's check, the exit command for a still-open trade and the live
 * orders tab. Tests that change the saved licence or write the e-mail settings file undo that in a
 * finally block, so later tests in the shared "Suites" collection start from the same state.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CyneVex.Helpers;
using CyneVex.Indicators;
using CyneVex.Managers;
using Xunit;

namespace CyneVex.Tests
{
    /// <summary>
    /// Settings the program keeps and reads back: the saved e-mail settings, the suite's
    /// after-run flags, the system's stock set, the open-trade exit and the live orders mode.
    /// The suite of Form1Program up to 2020-02-03: S1 still holds AAA.
    /// </summary>
    [Collection("Suites")]
    public class Form1SettingsReadBackTests : Form1Program
    {
        public Form1SettingsReadBackTests() : base(new DateTime(2020, 2, 3)) { }

        [Fact]
        public void ANewSessionMailsTheOrdersToTheSavedRecipient()
        {
            try
            {
                using (var smtp = new QXAutotrader.Tests.Orders.SmtpListener())
                {
                    EmailConfiguration.SaveSettings(new SendEmails { SmtpServer = "127.0.0.1", SmtpPort = smtp.Port, ToEmail = "trader@example.com" });
                    Form1Harness.Licence(LicenseTypes.Pro);
                    // Closing and starting again makes a new session that reads the saved e-mail
                    // settings and licence from scratch.
                    program.Form.Close();
                    program.Start("--suite", suitePath, "--quiet");
                    Press(Keys.F7);
                    // Assert.Single requires exactly one mail, and its subject must carry the
                    // orders prefix.
                    Assert.Contains("Subject: CyneVex orders: test_", Assert.Single(smtp.Messages));
                }
            }
            finally
            {
                // The settings file and licence are reset even when an assert fails, so no other
                // test mails orders or runs as Pro.
                File.Delete(EmailConfiguration.SettingsFile);
                Form1Harness.Licence(LicenseTypes.NA);
            }
        }

        [Fact]
        public void TheAfterRunMenuChecksShowTheLoadedSuite()
        {
            // Both flags are set on the in-memory suite and written to its file, so the load below
            // reads them back from disk.
            program.Suite.GlobalSettings.IsSaveSystemSettingsAfterRun = true;
            program.Suite.GlobalSettings.IsSaveResultAfterRun = true;
            new SettingsManager().SaveSettings(suitePath, program.Suite);
            // The items are looked up once, before the load, so the same objects are checked after
            // it.
            var items = new[] { "saveSystemSettingsToolStripMenuItem", "enableSavingSuiteConfigAfterRunToolStripMenuItem",
                "enableSavingResultAfterRunToolStripMenuItem" }.Select(n => program.Get<ToolStripMenuItem>(n)).ToList();
            using (new ModalAnswer("OK"))
                program.Call("LoadSuite", suitePath);
            // Only the system-settings and result flags were set, so the middle item, saving the
            // suite config after a run, stays unchecked.
            Assert.Equal(new[] { true, false, true }, items.Select(i => i.Checked));
            // Load Default shows the default suite's flags (all off), not those of the suite before it.
            using (new ModalAnswer("OK"))
                program.Click("loadDefaultSystemsToolStripMenuItem");
            Assert.All(items, i => Assert.False(i.Checked));
        }

        [Fact]
        public void EditStockSetReachesItsCheck()
        {
            // The set is looked for beside the test runner, where there is none.
            using (var box = new ModalAnswer("OK"))
            {
                program.Click("btnEditStockSet");
                // Captions records each message box answered; exactly one, "Invalid Selection",
                // must have appeared.
                Assert.Equal(new[] { "Invalid Selection" }, box.Captions);
            }
        }

        [Fact]
        public void GoToExitIsDisabledForAnOpenTrade()
        {
            // F10 runs the suite, and the returned suite is matched against each result row's Tag
            // to pick its row.
            var suite = Press(Keys.F10);
            Select(program.Get<ListView>("listAllResults"), i => i.Tag == suite);
            program.Get<TabControl>("tabControl").SelectedTab = program.Get<TabPage>("tabResultTrades");
            // Pending messages are pumped so the tab change is handled before the trades list is
            // read.
            Application.DoEvents();
            var trades = program.Get<ListView>("listTrades");
            // Column 3 holds the symbol; AAA is still held at the end date, so this trade is open.
            trades.FocusedItem = trades.Items.Cast<ListViewItem>().Single(i => i.SubItems[3].Text == "AAA");
            // The menu is shown so the exit item's Enabled state is read as the user would meet
            // it; it is closed again afterwards.
            trades.ContextMenuStrip.Show(trades, 0, 0);
            Assert.False(program.Get<ToolStripMenuItem>("goToEndToolStripMenuItem").Enabled);
            trades.ContextMenuStrip.Close();
        }

        [Fact]
        public void LiveOrdersModeShowsTheLiveTradingTabForSuperQuantum()
        {
            try
            {
                Form1Harness.Licence(LicenseTypes.SuperQuantum);
                var mode = program.Get<ComboBox>("comLiveOrdersMode");
                var tabs = program.Get<TabControl>("tabMainTabControl").TabPages;
                // Under SuperQuantum the live trading tab is still absent until the mode is set to
                // "Yes"; "No" keeps it out.
                Assert.DoesNotContain(program.Get<TabPage>("tabLiveTrading"), tabs.Cast<TabPage>());
                mode.SelectedItem = "No";
                Assert.DoesNotContain(program.Get<TabPage>("tabLiveTrading"), tabs.Cast<TabPage>());
                mode.SelectedItem = "Yes";
                Assert.Contains(program.Get<TabPage>("tabLiveTrading"), tabs.Cast<TabPage>());
            }
            finally
            {
                Form1Harness.Licence(LicenseTypes.NA);
            }
        }
    }
}
