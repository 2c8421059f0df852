/*
 * Shows a fixed-size About dialog with the program's description and the version string passed in,
 * closed by a single OK button.
 */
using System.Windows.Forms;

namespace CyneVex.About
{
    public class About : Form
    {
        public About(string version)
        {
            Text = "About CyneVex";
            Width = 320;
            Height = 160;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            var panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(10) };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            panel.Controls.AddRange(new Control[]
            {
                new Label { Text = "CyneVex - portfolio backtester", AutoSize = true },
                new Label { Name = "lbVersion", Text = "Version " + version, AutoSize = true },
                ok
            });
            Controls.Add(panel);
            // The OK button carries DialogResult.OK, so clicking it or pressing Enter closes a
            // modal ShowDialog with that result.
            AcceptButton = ok;
        }
    }
}
