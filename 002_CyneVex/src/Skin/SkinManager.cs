/*
 * Paints the main window's tab strips itself. SetSkin switches each TabControl named
 * tabMainTabControl or tabControl under Form1.form to OwnerDrawFixed. From then on, the two
 * DrawItem handlers must be attached to those controls, or the tabs are drawn without any text.
 * Both handlers paint through DrawTab; the main strip's labels are bold.
 */
using System.Drawing;
using System.Windows.Forms;
using CyneVex;

namespace SkinFramework
{
    /// <summary>
    /// The main window's look: its two tab strips are owner-drawn, the selected tab highlighted.
    /// </summary>
    public static class SkinManager
    {
        private static readonly Color SelectedBack = Color.FromArgb(0, 122, 204);
        private static readonly Color Back = Color.FromArgb(230, 230, 230);

        public static void SetSkin()
        {
            foreach (var name in new[] { "tabMainTabControl", "tabControl" })
            {
                // Find with true also searches nested controls, so a tab strip inside a panel is
                // found. The cast assumes every control with that name is a TabControl.
                foreach (var control in Form1.form.Controls.Find(name, true))
                {
                    ((TabControl)control).DrawMode = TabDrawMode.OwnerDrawFixed;
                }
            }
        }

        public static void tabMainTabControl_DrawItem(object sender, DrawItemEventArgs e)
        {
            // The bold font is built from the event's font on each draw and disposed right after
            // painting.
            using (var bold = new Font(e.Font, FontStyle.Bold))
            {
                DrawTab((TabControl)sender, e, bold);
            }
        }

        public static void tabControl_DrawItem(object sender, DrawItemEventArgs e)
        {
            DrawTab((TabControl)sender, e, e.Font);
        }

        private static void DrawTab(TabControl tabs, DrawItemEventArgs e, Font font)
        {
            // The selected tab gets a blue fill and white text; every other tab is light grey with
            // black text.
            bool selected = e.Index == tabs.SelectedIndex;
            using (var brush = new SolidBrush(selected ? SelectedBack : Back))
            {
                e.Graphics.FillRectangle(brush, e.Bounds);
            }
            TextRenderer.DrawText(e.Graphics, tabs.TabPages[e.Index].Text, font, e.Bounds,
                selected ? Color.White : Color.Black, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }
}
