using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace CyneVex
{
    /// <summary>
    /// Orders the systems of the suite and sets each system's share of the equity. The rows are the
    /// copy's systems; OK puts the live systems in that order with those percents (steps follow
    /// after the systems). Changing the percents needs a TMS Pro, Pro Plus or Elite licence.
    /// </summary>
    public class SortAndAllocation : GridDialog
    {
        private readonly Settings currentSettings;

        public SortAndAllocation(Settings currentSettings, Settings copySettings, bool isMainScreenLicenseUser)
            : base("Sort and Allocation of Systems", true)
        {
            this.currentSettings = currentSettings;
            Grid.Columns.Add("SystemID", "ID");
            Grid.Columns.Add("SystemName", "System");
            Grid.Columns.Add("PercentEquity", "Allocation %");
            Grid.Columns[0].ReadOnly = Grid.Columns[1].ReadOnly = true;
            Grid.Columns[2].ReadOnly = !isMainScreenLicenseUser;
            foreach (var system in copySettings.Systems.Where(s => s.StepID == 0))
            {
                Grid.Rows.Add(system.SystemID, system.SystemName, system.PercentEquity);
            }
            var byName = new Button { Name = "btnSortByName", Text = "Sort by name", Width = 100 };
            byName.Click += (s, e) => Grid.Sort(Grid.Columns[1], System.ComponentModel.ListSortDirection.Ascending);
            Buttons.Controls.Add(byName);
        }

        protected override bool Apply()
        {
            var ordered = new List<SystemSettings>();
            foreach (DataGridViewRow row in Grid.Rows)
            {
                var system = currentSettings.Systems.First(s => s.StepID == 0 && s.SystemID == (int)row.Cells[0].Value);
                system.PercentEquity = ParsePercent(row.Cells[2].Value);
                ordered.Add(system);
            }
            ordered.AddRange(currentSettings.Systems.Where(s => !ordered.Contains(s)));
            currentSettings.Systems.Clear();
            currentSettings.Systems.AddRange(ordered);
            return true;
        }
    }
}
