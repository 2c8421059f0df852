/*
 * Checks the first start of the program: with the first-run folder moved aside, starting shows the
 * licence form once, the entered e-mail is stored and read back by FileManager, and a restart
 * shows the window without asking again. The moved folder is put back in finally, replacing
 * whatever the run created.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CyneVex.License;
using Xunit;

namespace CyneVex.Tests
{
    [Collection("Suites")]
    public class Form1StartTests
    {
        [Fact]
        public void FirstStartAsksForTheEmailThenShowsTheWindowAndTheNextStartDoesNot()
        {
            string aside = Form1Harness.FirstRunFolder + ".aside";
            // A leftover folder from an interrupted run is removed first, since Directory.Move
            // fails when the target exists.
            if (Directory.Exists(aside)) Directory.Delete(aside, true);
            if (Directory.Exists(Form1Harness.FirstRunFolder)) Directory.Move(Form1Harness.FirstRunFolder, aside);
            try
            {
                int asked = 0;
                using (Form1Harness.OnDialog<LicenseForm>(f =>
                {
                    asked++;
                    // The e-mail goes into the form's second text box.
                    Form1Harness.Find<TextBox>(f).ElementAt(1).Text = "user@example.com";
                    f.AcceptButton.PerformClick();
                }))
                using (var program = new Form1Harness(true))
                {
                    Assert.Equal(1, asked);
                    Assert.True(program.Form.Visible);
                    Assert.Equal("user@example.com", new FileManager().ReadData());
                    program.Form.Close();
                    program.Start();
                    // The counter is still 1, so the restart did not show the licence form again.
                    Assert.Equal(1, asked);
                    Assert.True(program.Form.Visible);
                }
            }
            finally
            {
                if (Directory.Exists(aside))
                {
                    // The folder created by this run is deleted before the old one is moved back,
                    // because the move needs the target absent.
                    if (Directory.Exists(Form1Harness.FirstRunFolder)) Directory.Delete(Form1Harness.FirstRunFolder, true);
                    Directory.Move(aside, Form1Harness.FirstRunFolder);
                }
            }
        }
    }
}
