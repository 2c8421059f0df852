/*
 * A GridDialog for a system's trading date ranges: rows change only through the date pickers with
 * Add and Remove. Nothing reaches the system until OK, when Apply rebuilds the range list from the
 * rows.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace CyneVex.StartEndDate
{
    /// <summary>
    /// The date ranges a system may trade in (SystemSettings.StartEndDateCollection). OK writes the
    /// ranges to the system (none left = null); Cancel leaves it as it was.
    /// </summary>
    public class StartEndDateSystems : GridDialog
    {
        private readonly SystemSettings system;
        private readonly DateTimePicker pickStart = new DateTimePicker { Name = "pickStart", Format = DateTimePickerFormat.Short, Width = 110 };
        private readonly DateTimePicker pickEnd = new DateTimePicker { Name = "pickEnd", Format = DateTimePickerFormat.Short, Width = 110 };

        public StartEndDateSystems(SystemSettings system)
            : base("Calendar of " + system.SystemName, false)
        {
            this.system = system;
            Grid.Columns.Add(new CalendarColumn("StartDate", "Start"));
            Grid.Columns.Add(new CalendarColumn("EndDate", "End"));
            // Read-only cells keep every row exactly as Add or the loaded ranges put it, so each
            // cell holds a DateTime for Apply's casts.
            Grid.ReadOnly = true;
            foreach (var range in system.StartEndDateCollection ?? new List<StartEndDateRange>())
                Grid.Rows.Add(range.StartDate, range.EndDate);
            var add = new Button { Name = "btnAdd", Text = "Add" };
            var remove = new Button { Name = "btnRemove", Text = "Remove" };
            add.Click += (s, e) =>
            {
                // Only the dates count, and the end must not precede the start: 2020-03-01 to
                // 2020-02-28 adds nothing, while a one-day range is allowed. Overlaps and repeats
                // are not checked.
                if (pickEnd.Value.Date >= pickStart.Value.Date)
                    Grid.Rows.Add(pickStart.Value.Date, pickEnd.Value.Date);
            };
            remove.Click += (s, e) =>
            {
                // Removes the selected row; with none selected it does nothing.
                if (Grid.CurrentRow != null) Grid.Rows.Remove(Grid.CurrentRow);
            };
            var top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 34 };
            top.Controls.AddRange(new Control[] { pickStart, pickEnd, add, remove });
            Controls.Add(top);
        }

        protected override bool Apply()
        {
            var ranges = Grid.Rows.Cast<DataGridViewRow>()
                .Select(r => new StartEndDateRange { StartDate = (System.DateTime)r.Cells[0].Value, EndDate = (System.DateTime)r.Cells[1].Value })
                .ToList();
            // Zero rows store null rather than an empty list.
            system.StartEndDateCollection = ranges.Count > 0 ? ranges : null;
            return true;
        }

        /// <summary>
        /// A text column typed as DateTime and shown as yyyy-MM-dd.
        /// </summary>
        private class CalendarColumn : DataGridViewTextBoxColumn
        {
            public CalendarColumn(string name, string header)
            {
                Name = name;
                HeaderText = header;
                ValueType = typeof(System.DateTime);
                DefaultCellStyle.Format = "yyyy-MM-dd";
            }
        }
    }
}
