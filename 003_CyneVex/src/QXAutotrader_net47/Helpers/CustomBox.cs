/*
 * Builds a self-sizing dialog with the wrapped message and either Yes/No or OK buttons, then
 * closes it with a preset result when a WinForms timer fires. The timer starts only once the form
 * is shown and is disposed when the form closes. The static Show creates the box, shows it modally
 * and disposes it in one call.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CyneVex.Helpers
{
    /// <summary>
    /// Message box that closes itself after a number of seconds, so that unattended runs are not held up.
    /// Without an answer it returns Yes when defaultYes is set, otherwise No (Yes/No box) or OK.
    /// </summary>
    public class CustomBox : Form
    {
        private DialogResult timeoutResult;

        private CustomBox(string text, string caption, int timeoutSeconds, bool isYesNo, bool topMost, bool defaultYes)
        {
            Text = caption;
            TopMost = topMost;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            // defaultYes wins even for an OK-only box, whose timeout then returns Yes although it
            // has no Yes button.
            timeoutResult = defaultYes ? DialogResult.Yes : (isYesNo ? DialogResult.No : DialogResult.OK);

            var layout = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(10) };
            // A maximum width of 500 with height 0 wraps long text at 500 pixels while letting the
            // label grow downward.
            layout.Controls.Add(new Label { Text = text, AutoSize = true, MaximumSize = new Size(500, 0) });
            var buttons = new FlowLayoutPanel { AutoSize = true };
            if (isYesNo)
            {
                buttons.Controls.Add(new Button { Text = "Yes", DialogResult = DialogResult.Yes });
                buttons.Controls.Add(new Button { Text = "No", DialogResult = DialogResult.No });
            }
            else
            {
                buttons.Controls.Add(new Button { Text = "OK", DialogResult = DialogResult.OK });
            }
            layout.Controls.Add(buttons);
            Controls.Add(layout);

            // Math.Max keeps the interval positive, so a timeout of 0 or less closes the box after
            // 1 second.
            var timer = new Timer { Interval = Math.Max(1, timeoutSeconds) * 1000 };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                // Setting DialogResult on a modal form closes it, so ShowDialog returns
                // timeoutResult.
                DialogResult = timeoutResult;
            };
            Shown += (s, e) => timer.Start();
            FormClosed += (s, e) => timer.Dispose();
        }

        public static DialogResult Show(string text, string caption, int timeoutSeconds, bool isYesNo, bool topMost, bool defaultYes)
        {
            using (var box = new CustomBox(text, caption, timeoutSeconds, isYesNo, topMost, defaultYes))
                return box.ShowDialog();
        }
    }
}
