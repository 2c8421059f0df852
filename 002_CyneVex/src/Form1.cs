using System;
using System.Windows.Forms;

namespace CyneVex
{
    public partial class Form1 : Form
    {
        private void ShortcutKeys_KeyDown(object sender, KeyEventArgs e)
        {
            // Handlers get null event args, so they must not read them.
            switch (e.KeyCode)
            {   //shortcuts          
                case Keys.F10:  //build
                    button1_Click(sender, null);
                    break;
                case Keys.F5:   //run suite
                    RunCurrentSystem_Click(sender, null);
                    break;
                case Keys.F7:   //run pending orders
                    RunOrders_Click(sender, null);
                    break;
                case Keys.F9:   //run 100% of suite
                    RunCurrentSystem100Percent_Click(sender, null);
                    break;
            }

            if (e.Control && e.KeyCode == Keys.O)
            {
                loadSavedSuiteToolStripMenuItem_Click(null, null);
            }
            if (e.Control && e.KeyCode == Keys.S)
            {
                // Save current Admin Tab 
                button2_Click(null, null);
            }
            // Ctrl+Shift+S also passes the Ctrl+S test above, so the admin tab is saved before the
            // suite.
            if (e.Control && e.Shift && e.KeyCode == Keys.S)
            {
                saveCurrentSuiteToolStripMenuItem_Click(null, null);
            }
        }

        void control_MouseWheel(object sender, MouseEventArgs e)
        {
            // Marking the wheel event handled stops the control from scrolling or changing value;
            // the cast throws unless this handler receives HandledMouseEventArgs.
            var hme = (HandledMouseEventArgs)e;
            hme.Handled = true;
        }

        private void PicSendToObject_Click(object sender, EventArgs e)
        {
            tabAddEditSystem.Select();
            // Switch tabs first, because a control on a hidden tab cannot take focus.
            tabControl.SelectedTab = tabAddEditSystem;
            // The picture's Tag must hold the target Control.
            var ctrl = (Control)((PictureBox)sender).Tag;
            ctrl.Select();
        }
    }
}
