/*
 * Shows a standard message box over a given owner. Unspecified options default to OK, no icon and
 * the first button. Every overload funnels into the six-argument Show, which moves the call onto
 * the owner control's thread when needed. The overloads without an owner use whichever form is
 * active when they are called.
 */
using System;
using System.Windows.Forms;

namespace CyneVex.util
{
    /// <summary>
    /// Message box shown over its owner form (on the owner's thread when called from another one).
    /// </summary>
    public static class CenteredMessageBox
    {
        public static DialogResult Show(IWin32Window owner, string text, string caption)
        {
            return Show(owner, text, caption, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons)
        {
            return Show(owner, text, caption, buttons, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return Show(owner, text, caption, buttons, icon, MessageBoxDefaultButton.Button1);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            // A Control owner used from a thread other than the one that created it has
            // InvokeRequired set, so the dialog runs through Invoke instead. Invoke blocks the
            // caller until the box closes and returns the result as object, hence the cast. A null
            // owner or one that is not a Control fails the pattern and goes to the direct call.
            if (owner is Control control && control.InvokeRequired)
            {
                return (DialogResult)control.Invoke(new Func<DialogResult>(() => MessageBox.Show(owner, text, caption, buttons, icon, defaultButton)));
            }
            return MessageBox.Show(owner, text, caption, buttons, icon, defaultButton);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return Show(Form.ActiveForm, text, caption, buttons, icon, MessageBoxDefaultButton.Button1);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            return Show(Form.ActiveForm, text, caption, buttons, icon, defaultButton);
        }
    }
}
