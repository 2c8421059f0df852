/*
 * Drives the program's window through Form1Harness, as a user would, to check a suite opened
 * through the file dialog, the suite backup made before an update check, and the futures metadata
 * editor. ModalAnswer answers the message boxes shown along the way, and OnFileDialog supplies the
 * file the dialog returns. The Suites collection runs these tests one at a time.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Xunit;

namespace CyneVex.Tests
{
    /// <summary>Paths the code spells with backslashes, used under Mono as a new user would.</summary>
    [Collection("Suites")]
    public class MonoPathTests
    {
        [Fact]
        public void TheDefaultSuiteIsKeptAndTheSuiteOpenedThroughTheDialogComesBack()
        {
            using (var program = new Form1Harness())
            {
                program.WriteSuite("defaultSuite", "MyDefault");
                program.WriteSuite("suiteA", "Alpha");
                // Both boxes shown in this block are closed with OK.
                using (new ModalAnswer("OK", "OK"))
                {
                    program.Click("loadDefaultSystemsToolStripMenuItem");
                    Assert.Equal("MyDefault", program.Suite.Systems.Single().SystemName);
                    // The dialog opens in SavedSuites/ and gives back SavedSuites/suiteA.config.
                    using (Form1Harness.OnFileDialog("suiteA.config"))
                        program.Click("picSuiteOpen");
                    // Closing and starting the window again checks that the suite opened through
                    // the dialog is the one loaded at start.
                    program.Form.Close();
                    program.Start();
                }
                Assert.Equal("Alpha", program.Suite?.Systems.Single().SystemName);
            }
        }

        [Fact]
        public void CheckForUpdateBacksUpTheSuiteOpenedThroughTheDialogAndAsksTheServer()
        {
            // Binding to port 0 picks a free port; stopping the listener leaves nothing there, so
            // the update request fails.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using (var program = new Form1Harness("--quiet"))
            using (var boxes = new ModalAnswer("OK"))
            {
                program.WriteSuite("mine", "Alpha");
                using (Form1Harness.OnFileDialog("mine.config"))
                    program.Click("picSuiteOpen");
                program.Get<TextBox>("textUpgradeServerPath").Text = "127.0.0.1:" + port;
                // Ctrl+S saves the new server path into the opened suite before the check.
                program.Key(Keys.Control | Keys.S);
                program.Click("btnCheckForUpdate");
                // Waits up to 400 × 50 ms = 20 s for a box, pumping messages so that the check can
                // finish.
                for (int i = 0; i < 400 && boxes.Captions.Count == 0; i++) { System.Threading.Thread.Sleep(50); Application.DoEvents(); }

                Assert.Equal(new[] { "Update Check Failed" }, boxes.Captions);
                // Exactly one backup, named after the opened suite, must exist.
                Assert.Single(Directory.GetFiles(Path.Combine(program.Folder, "SavedSuites", "Backup"), "mine_*.config"));
                // No folder other than SavedSuites is created beside the program.
                Assert.Equal(new[] { "SavedSuites" }, Directory.GetDirectories(program.Folder).Select(Path.GetFileName));
            }
        }

        [Fact]
        public void TheFuturesMetaDataEditorOpensOnACsvAndSavesAnEditedCell()
        {
            using (var program = new Form1Harness())
            {
                string file = Path.Combine(program.Folder, "MetaData", "futures.csv");
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, "Symbol,Name,BigPointValue\nES,E-mini S&P,50\n");
                using (Form1Harness.OnFileDialog(file))
                    program.Click("editFuturesMetaDataToolStripMenuItem");

                // The editor stays open after the menu click and is found among the open forms.
                var editor = Application.OpenForms.OfType<CyneVex.ui.FuturesMetaDataManager>().Single();
                var grid = Form1Harness.Find<DataGridView>(editor).Single();
                grid.Rows[0].Cells["BigPointValue"].Value = "55";
                Form1Harness.Press(editor, "btnSave");
                editor.Close();
                // The saved file keeps the header and the edited value in place of 50.
                Assert.Equal(new[] { "Symbol,Name,BigPointValue", "ES,E-mini S&P,55" }, File.ReadAllLines(file));
            }
        }
    }
}
