using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace CyneVex.Tests
{
    [Collection("Suites")]
    public class Form1SuiteTests
    {
        [Fact]
        public void OpenedSuiteFillsTheWindowAndIsLoadedAgainOnTheNextStart()
        {
            using (var program = new Form1Harness())
            {
                string path = program.WriteSuite("mine", "Alpha", "Beta");
                using (var boxes = new ModalAnswer("OK"))
                using (Form1Harness.OnFileDialog(path))
                    program.Click("picSuiteOpen");

                Assert.EndsWith(path, program.Form.Text);
                Assert.Equal(new[] { "Alpha", "Beta" }, program.Get<ListView>("lvSystems").Items.Cast<ListViewItem>().Select(i => ((SystemSettings)i.Tag).SystemName));
                Assert.Equal("Alpha", program.Get<TextBox>("textSystemName").Text);

                program.Form.Close();
                using (new ModalAnswer("OK"))
                    program.Start();
                Assert.EndsWith(path, program.Form.Text);
            }
        }

        [Fact]
        public void CtrlSAppliesTheEditsAndWritesTheFileOnlyWithAutosave()
        {
            using (var program = new Form1Harness())
            {
                string path = program.WriteSuite("mine", "Alpha");
                program.Start("--suite", path, "--quiet");
                program.Get<TextBox>("textSystemName").Text = "Renamed";
                program.Get<ComboBox>("comAutosaveConfig").Text = "No";
                program.Key(Keys.Control | Keys.S);
                Assert.Equal("Renamed", program.Suite.Systems[0].SystemName);
                Assert.DoesNotContain("Renamed", File.ReadAllText(path));

                program.Get<ComboBox>("comAutosaveConfig").Text = "Yes";
                program.Key(Keys.Control | Keys.S);
                Assert.Contains("Renamed", File.ReadAllText(path));
            }
        }

        [Fact]
        public void SaveAsWritesTheSuiteToTheChosenFileAndWorksWithIt()
        {
            using (var program = new Form1Harness())
            {
                program.Start("--suite", program.WriteSuite("mine", "Alpha"), "--quiet");
                string copy = Path.Combine(program.Folder, "SavedSuites", "copy.config");
                using (Form1Harness.OnFileDialog(copy))
                    program.Click("picSaveSavedSuite");

                Assert.Contains("Alpha", File.ReadAllText(copy));
                Assert.EndsWith(copy, program.Form.Text);
            }
        }

        [Fact]
        public void LoadDefaultMakesANewSuiteTiedToDefaultSuiteConfig()
        {
            using (var program = new Form1Harness())
            using (var boxes = new ModalAnswer("OK"))
            {
                program.Click("loadDefaultSystemsToolStripMenuItem");

                Assert.EndsWith("defaultSuite.config", program.Form.Text);
                Assert.Single(program.Suite.Systems);
                Assert.Single(program.Get<ListView>("lvSystems").Items);
                Assert.Equal(new[] { "Systems Transferred" }, boxes.Captions);
            }
        }
    }
}
