/*
 * A GridDialog listing the copy's suite combos (none when its list is null) with editable
 * allocation and run-in-suite cells. On OK, Apply finds each row's live combo by SuiteID, writes
 * both values to it, and rebuilds the live list in grid order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace CyneVex.AddSuiteLab
{
    /// <summary>
    /// Orders the suite combos and sets each combo's allocation and whether it runs in the suite.
    /// The rows are the copy's combos; OK applies order, allocation and flag to the live combos.
    /// </summary>
    public class SortAndAllocationSuiteCombo : GridDialog
    {
        private readonly Settings currentSettings;

        public SortAndAllocationSuiteCombo(Settings currentSettings, Settings copySettings)
            : base("Sort and Allocation of Suite Combos", true)
        {
            this.currentSettings = currentSettings;
            Grid.Columns.Add("SuiteID", "ID");
            Grid.Columns.Add("Name", "Suite Combo");
            Grid.Columns.Add("ComboAllocation", "Allocation %");
            Grid.Columns.Add(new DataGridViewCheckBoxColumn { Name = "isRunInSuite", HeaderText = "Run in suite" });
            Grid.Columns[0].ReadOnly = Grid.Columns[1].ReadOnly = true;
            foreach (var combo in copySettings.SuiteCombinations ?? new List<SuiteCombo>())
            {
                Grid.Rows.Add(combo.SuiteID, combo.Name, combo.ComboAllocation, combo.isRunInSuite);
            }
        }

        protected override bool Apply()
        {
            var ordered = new List<SuiteCombo>();
            foreach (DataGridViewRow row in Grid.Rows)
            {
                // The live list must hold every ID shown, since First throws when no combo
                // matches.
                var combo = currentSettings.SuiteCombinations.First(c => c.SuiteID == (int)row.Cells[0].Value);
                combo.ComboAllocation = ParsePercent(row.Cells[2].Value);
                // The cast needs a bool in the cell; rows are filled from isRunInSuite and the
                // checkbox column keeps a bool.
                combo.isRunInSuite = (bool)row.Cells[3].Value;
                ordered.Add(combo);
            }
            // Live combos absent from the grid go after the shown ones, in their existing order.
            ordered.AddRange(currentSettings.SuiteCombinations.Where(c => !ordered.Contains(c)));
            currentSettings.SuiteCombinations.Clear();
            // Clearing and refilling keeps the same list object, so other holders of it see the
            // new order.
            currentSettings.SuiteCombinations.AddRange(ordered);
            return true;
        }
    }
}
