/*
 * Tests of Form1's menu items and keyboard shortcuts, each on a program started with a one-system
 * suite or, in the last test, with no suite. Dialogs are answered by OnDialog handlers registered
 * before the click, and message boxes by ModalAnswer, whose Captions records what was shown. Files
 * that dialogs save outside the test folder (the exclusion list and the e-mail settings) are
 * deleted before the test and in finally. The update check talks to a local TLS server and answers
 * after the click returns, so WaitFor pumps messages until its box appears.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;
using CyneVex.Helpers;
using Xunit;

namespace CyneVex.Tests
{
    [Collection("Suites")]
    public class Form1MenuTests
    {
        /// <summary>
        /// Pumps messages every 25 ms until done is true, giving up silently after 200 tries (about
        /// five seconds). The caller's assertion then reports the timeout.
        /// </summary>
        private static void WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 200 && !done(); i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(25);
            }
        }

        [Fact]
        public void AboutShowsTheVersion()
        {
            using (var program = Form1Harness.WithSuite("Alpha"))
            {
                string shown = null;
                using (Form1Harness.OnDialog<About.About>(d =>
                {
                    // The label is read before OK closes the dialog.
                    shown = Form1Harness.Find<Label>(d).Single(l => l.Name == "lbVersion").Text;
                    Form1Harness.Press(d, "OK");
                }))
                    program.Click("aboutToolStripMenuItem");
                // The About dialog shows the same version text as the main window's label.
                Assert.Equal(program.Get<Label>("lbVersion").Text, shown);
            }
        }

        [Fact]
        public void ExclusionListIsSavedUpperCase()
        {
            // The list file lies outside the test folder, so it is removed before the test and
            // again in finally.
            string file = ExclusionList.ExclusionList.ListFile;
            File.Delete(file);
            try
            {
                using (var program = Form1Harness.WithSuite("Alpha"))
                {
                    // The exclusion list opens without being modal, so it is taken from the open
                    // forms after the click instead of through OnDialog.
                    program.Click("configureExclusionListToolStripMenuItem");
                    Form list = Application.OpenForms.OfType<ExclusionList.ExclusionList>().Single();
                    // Lowercase names with padding; the saved file must hold them trimmed and
                    // upper-cased.
                    Form1Harness.Find<TextBox>(list).Single().Lines = new[] { "aapl", " msft " };
                    Form1Harness.Press(list, "Save");
                }
                // Read after the program has closed, so the list was written to its file and not
                // only held in memory.
                Assert.Equal(new[] { "AAPL", "MSFT" }, File.ReadAllLines(file));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void EmailConfigurationIsKeptForTheOrders()
        {
            string file = EmailConfiguration.SettingsFile;
            File.Delete(file);
            try
            {
                using (var program = Form1Harness.WithSuite("Alpha"))
                {
                    using (Form1Harness.OnDialog<EmailConfiguration>(d =>
                    {
                        Drive.Get<TextBox>(d, "textSmtpServer").Text = "127.0.0.1";
                        Form1Harness.Press(d, "btnOK");
                    }))
                        program.Click("emailConfigurationToolStripMenuItem");
                    // OK hands the server to the program's SendEmails object at once; the settings
                    // file read after the program closes holds it too.
                    Assert.Equal("127.0.0.1", program.Get<SendEmails>("sendEmailsSettings").SmtpServer);
                }
                Assert.Equal("127.0.0.1", EmailConfiguration.LoadSettings().SmtpServer);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void UpdateCheckAsksTheServerOfTheSuite()
        {
            // The server answers with one update item whose download URL points back at the
            // server's own port.
            using (var server = new TlsUpdateServer(port => "<item><version>99.0.0.0</version><url>https://127.0.0.1:" + port + "/setup.exe</url><mandatory>false</mandatory></item>"))
            using (var program = Form1Harness.WithSuite("Alpha"))
            {
                int port = server.Port;
                // The server path is typed and then saved with Ctrl+S, and the last assert shows
                // the suite kept it.
                program.Get<TextBox>("textUpgradeServerPath").Text = "127.0.0.1:" + port;
                program.Key(Keys.Control | Keys.S);
                // Up to three message boxes are answered No; the first caption must be Update
                // Available.
                using (var boxes = new ModalAnswer("No", "No", "No"))
                {
                    program.Click("btnCheckForUpdate");
                    WaitFor(() => boxes.Captions.Count > 0);
                    Assert.Equal("Update Available", boxes.Captions.FirstOrDefault());
                }
                Assert.Equal("127.0.0.1:" + port, program.Suite.GlobalSettings.UpgradeServerPath);
            }
        }

        [Fact]
        public void ShortcutsOpenSaveAsAndRun()
        {
            using (var program = Form1Harness.WithSuite("Alpha"))
            {
                string other = program.WriteSuite("other", "Gamma");
                // Ctrl+O opens the other suite through the file dialog, and the window title ends
                // with its path.
                using (Form1Harness.OnFileDialog(other))
                    program.Key(Keys.Control | Keys.O);
                Assert.EndsWith(other, program.Form.Text);

                string copy = Path.Combine(program.Folder, "SavedSuites", "copy.config");
                // Ctrl+Shift+S writes the suite now loaded (other, with Gamma) to a new file.
                using (Form1Harness.OnFileDialog(copy))
                    program.Key(Keys.Control | Keys.Shift | Keys.S);
                Assert.Contains("Gamma", File.ReadAllText(copy));

                // F10 runs the suite: with no system to run (--quiet) the check stops it before it starts.
                program.Key(Keys.F10);
                // The check leaves GlobalError set and the run button enabled, because no run was
                // started.
                Assert.True(Managers.ErrorCheck.GlobalError);
                Assert.True(program.Get<Button>("runTestButton").Enabled);
            }
        }

        [Fact]
        public void RunShortcutsWithNoSuiteLoadedShowTheLoadASuiteMessage()
        {
            // The harness is started without a suite, so Suite is null.
            using (var program = new Form1Harness())
            using (var box = new ModalAnswer("OK", "OK", "OK", "OK"))
            {
                Assert.Null(program.Suite);
                // Each of the four run keys shows one Information box, and the run button stays
                // enabled because nothing started.
                foreach (Keys key in new[] { Keys.F10, Keys.F5, Keys.F9, Keys.F7 })
                    program.Key(key);
                Assert.Equal(new[] { "Information", "Information", "Information", "Information" }, box.Captions);
                Assert.True(program.Get<Button>("runTestButton").Enabled);
            }
        }
    }
}
