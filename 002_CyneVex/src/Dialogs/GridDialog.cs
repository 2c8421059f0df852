/*
 * Shared frame for list dialogs: a subclass adds columns and rows to Grid, may add buttons to
 * Buttons, and overrides Apply to copy the grid into its settings. OK first commits any cell edit,
 * then calls Apply, and closes with DialogResult.OK only when Apply returns true. Cancel and the
 * Esc key close with DialogResult.Cancel without calling Apply.
 */
using System;
using System.Windows.Forms;

namespace CyneVex
{
    /// <summary>
    /// Base of the small list dialogs: a grid, optional Up/Down buttons that move the selected row,
    /// and OK/Cancel. OK calls Apply, which keeps the dialog open by returning false.
    /// </summary>
    public class GridDialog : Form
    {
        protected readonly DataGridView Grid = new DataGridView
        {
            Name = "grid",
            Dock = DockStyle.Fill,
            AllowUserToAddRows = false,
            AllowUserToDeleteRows = false,
            RowHeadersVisible = false,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect,
            MultiSelect = false,
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
        };
        /// <summary>
        /// Right-to-left flow puts the first control added at the right edge: Cancel, then OK, Down
        /// and Up, with buttons a subclass adds later placed further left.
        /// </summary>
        protected readonly FlowLayoutPanel Buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };

        public GridDialog(string title, bool canMoveRows)
        {
            Text = title;
            Width = 560;
            Height = 420;
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            var ok = new Button { Name = "btnOK", Text = "OK" };
            var cancel = new Button { Name = "btnCancel", Text = "Cancel", DialogResult = DialogResult.Cancel };
            ok.Click += (s, e) =>
            {
                Grid.EndEdit();
                if (Apply())
                {
                    DialogResult = DialogResult.OK;
                    Close();
                }
            };
            Buttons.Controls.AddRange(new Control[] { cancel, ok });
            if (canMoveRows)
            {
                var down = new Button { Name = "btnDown", Text = "Down" };
                var up = new Button { Name = "btnUp", Text = "Up" };
                down.Click += (s, e) => MoveSelected(1);
                up.Click += (s, e) => MoveSelected(-1);
                Buttons.Controls.AddRange(new Control[] { down, up });
            }
            CancelButton = cancel;
            Controls.Add(Grid);
            Controls.Add(Buttons);
        }

        protected virtual bool Apply() { return true; }

        /// <summary>Moves the selected row by offset (-1 up, +1 down).</summary>
        public void MoveSelected(int offset)
        {
            if (Grid.CurrentRow == null) return;
            int from = Grid.CurrentRow.Index, to = from + offset;
            // A missing selection or a move past either end does nothing; the top row with offset
            // -1 gives to = -1 and returns.
            if (to < 0 || to >= Grid.Rows.Count) return;
            var row = Grid.Rows[from];
            Grid.Rows.RemoveAt(from);
            Grid.Rows.Insert(to, row);
            // Moving the current cell onto the moved row keeps it selected, so repeated clicks
            // keep moving the same row.
            Grid.CurrentCell = row.Cells[0];
        }

        protected static float ParsePercent(object value)
        {
            // A trailing % is stripped, and text that does not parse, including null, leaves 0
            // through TryParse; "12.5%" gives 12.5 when the current culture uses a dot for
            // decimals.
            float.TryParse(Convert.ToString(value)?.TrimEnd('%'), out var percent);
            return percent;
        }
    }
}
