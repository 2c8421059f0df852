/*
 * Drive the suite's import and export icons through their chains of modal dialogs on a program
 * started with Form1Harness.WithSuite. Every dialog the click opens is answered by an OnDialog or
 * OnFileDialog handler created before the click, because the click returns only after those
 * dialogs close. Drive.Click calls a dialog's handler by name. Import brings a system from another
 * suite file into the loaded suite and saves it there. Export writes only the chosen system to a
 * new file and leaves the loaded suite as it was.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CyneVex.ImportExport;
using Xunit;

namespace CyneVex.Tests
{
    [Collection("Suites")]
    public class Form1ImportExportTests
    {
        [Fact]
        public void ImportSystemsFromAnotherSuiteFile()
        {
            using (var program = Form1Harness.WithSuite("Alpha"))
            {
                string other = program.WriteSuite("other", "Gamma");
                using (Form1Harness.OnFileDialog(other))
                using (Form1Harness.OnDialog<ImportSystems>(d =>
                {
                    // Moves every system of the other file to the import side, then imports them.
                    Drive.Click(d, "btnMoveAll_Click");
                    Drive.Click(d, "btnImport_Click");
                }))
                    program.Click("picSuiteImportSystem");

                // The imported system gets the _NEW suffix and follows the suite's own system; the
                // next line shows the change was written to mine.config.
                Assert.Equal(new[] { "Alpha", "Gamma_NEW" }, program.Suite.Systems.Select(s => s.SystemName));
                Assert.Contains("Gamma_NEW", File.ReadAllText(Path.Combine(program.Folder, "SavedSuites", "mine.config")));
            }
        }

        [Fact]
        public void ExportChosenSystemsToANewSuiteFile()
        {
            using (var program = Form1Harness.WithSuite("Alpha", "Beta"))
            {
                string file = Path.Combine(program.Folder, "SavedSuites", "exported.config");
                using (new ModalAnswer("OK"))
                using (Form1Harness.OnDialog<ExportChoiceDialog>(d => Drive.Click(d, "btnExportSuite_Click")))
                using (Form1Harness.OnDialog<ExportSystems>(d =>
                {
                    // Only the item at index 1 (Beta) is moved to the export side.
                    Drive.Select(Drive.Get<ListView>(d, "lvSystemsToSelect"), 1);
                    Drive.Click(d, "BtnMoveSelected_Click");
                    Drive.Click(d, "BtnExport_Click");
                }))
                using (Form1Harness.OnFileDialog(file))
                    program.Click("picSuiteExportSystem");

                Settings exported = new Managers.SettingsManager().ReadSettings(file);
                Assert.Equal(new[] { "Beta" }, exported.Systems.Select(s => s.SystemName));
                // Exporting takes nothing out of the loaded suite, which still has both systems.
                Assert.Equal(2, program.Suite.Systems.Count);
            }
        }
    }
}
