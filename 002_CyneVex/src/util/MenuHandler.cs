/*
 * Gives a Panel a hover highlight. Entering the parent panel or its optional child control sets
 * the panel's BackColor to colorIn, and leaving either sets it to colorOut. The child handlers are
 * needed because WinForms raises MouseLeave on the parent when the pointer moves onto a child; the
 * child's MouseEnter then restores the highlight.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CyneVex.util
{
    class MenuHandler
    {
        private Control parentControl;
        private Control childControl;
        private Color parentColorIn = Color.White;
        private Color parentColorOut = Color.GhostWhite;

        /// <summary>
        /// parent must be a Panel, because every handler casts to Panel and would throw
        /// InvalidCastException otherwise. A null control only skips the child hooks.
        /// </summary>
        public MenuHandler(Control parent, Control control, Color colorIn, Color colorOut)
        {
            parentControl = parent;
            childControl = control;
            if (control != null)
            {
                childControl.MouseEnter += Child_MouseEnter;
            }

            if (control != null)
            {
                childControl.MouseLeave += Child_MouseLeave;

            }

            parent.MouseEnter += Parent_MouseEnter;
            parent.MouseLeave += Parent_MouseLeave;

            parentColorIn = colorIn;
            parentColorOut = colorOut;
        }
        public void Child_MouseLeave(object sender, EventArgs e)
        {
            ((Panel)parentControl).BackColor = parentColorOut;
        }
        public void Child_MouseEnter(object sender, EventArgs e)
        {
            ((Panel)parentControl).BackColor = parentColorIn;
        }
        public void Parent_MouseLeave(object sender, EventArgs e)
        {
            ((Panel)sender).BackColor = parentColorOut;

        }
        public void Parent_MouseEnter(object sender, EventArgs e)
        {
            ((Panel)sender).BackColor = parentColorIn;

        }
    }
}
