using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CyneVex.util;

namespace CyneVex.AddSuiteLab
{
    /// <summary>
    /// Adds a suite combo (combo null) or edits one: its name, allocation, run-in-suite flag and the
    /// systems it runs, each with its percent. A new combo gets the next free SuiteID and is added
    /// to the suite; SuiteCombo is then the combo, and stays null when the dialog is cancelled.
    /// </summary>
    public class AddSuiteComboNew : GridDialog
    {
        private readonly Settings settings;
        private readonly SuiteCombo editedCombo;
        private readonly TextBox textName = new TextBox { Name = "textName", Width = 200 };
        private readonly TextBox textAllocation = new TextBox { Name = "textAllocation", Width = 60, Text = "100" };
        private readonly CheckBox chRunInSuite = new CheckBox { Name = "chRunInSuite", Text = "Run in suite", Checked = true, AutoSize = true };

        public SuiteCombo SuiteCombo { get; private set; }

        public AddSuiteComboNew(Settings settings, SuiteCombo combo)
            : base(combo == null ? "Add Suite Combo" : "Modify Suite Combo", false)
        {
            this.settings = settings;
            editedCombo = combo;
            var top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 34 };
            top.Controls.AddRange(new Control[] { new Label { Text = "Name:", AutoSize = true }, textName,
                new Label { Text = "Allocation %:", AutoSize = true }, textAllocation, chRunInSuite });
            Controls.Add(top);
            Grid.Columns.Add(new DataGridViewCheckBoxColumn { Name = "Include", HeaderText = "Include" });
            Grid.Columns.Add("SystemID", "ID");
            Grid.Columns.Add("SystemName", "System");
            Grid.Columns.Add("PercentEquity", "Percent %");
            Grid.Columns[1].ReadOnly = Grid.Columns[2].ReadOnly = true;
            if (combo != null)
            {
                textName.Text = combo.Name;
                textAllocation.Text = combo.ComboAllocation.ToString();
                chRunInSuite.Checked = combo.isRunInSuite;
            }
            foreach (var system in settings.Systems.Where(s => s.StepID == 0))
            {
                var inCombo = combo?.SystemsToRun.FirstOrDefault(x => x.SystemID == system.SystemID);
                Grid.Rows.Add(inCombo != null, system.SystemID, system.SystemName, inCombo?.PercentEquity ?? system.PercentEquity);
            }
        }

        protected override bool Apply()
        {
            var name = textName.Text.Trim();
            if (name.Length == 0)
            {
                CenteredMessageBox.Show(this, "Please enter a name for the Suite Combo.", "Suite Combo", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            var combo = editedCombo ?? new SuiteCombo { SuiteID = LatestSuiteComboID(settings) };
            combo.Name = name;
            combo.ComboAllocation = ParsePercent(textAllocation.Text);
            combo.isRunInSuite = chRunInSuite.Checked;
            combo.SystemsToRun = Grid.Rows.Cast<DataGridViewRow>()
                .Where(r => Convert.ToBoolean(r.Cells[0].Value))
                .Select(r => new SystemCombo { SystemID = (int)r.Cells[1].Value, PercentEquity = ParsePercent(r.Cells[3].Value) })
                .ToList();
            if (editedCombo == null)
            {
                if (settings.SuiteCombinations == null)
                    settings.SuiteCombinations = new List<SuiteCombo>();
                settings.SuiteCombinations.Add(combo);
            }
            SuiteCombo = combo;
            return true;
        }

        /// <summary>The SuiteID for a new combo: one above the highest in the suite, 0 when there is none.</summary>
        public static int LatestSuiteComboID(Settings settings)
        {
            var combos = settings.SuiteCombinations ?? new List<SuiteCombo>();
            return combos.Count == 0 ? 0 : Math.Max(0, combos.Max(c => c.SuiteID) + 1);
        }

        /// <summary>
        /// Keeps the suite's current selection (enabled systems with their percents) as a backup combo
        /// added to the suite; null when no system is enabled.
        /// </summary>
        public static SuiteCombo CreateBackupSuiteCombo(Settings settings)
        {
            var enabled = settings.Systems.Where(s => s.SystemEnabled && s.StepID == 0).ToList();
            if (enabled.Count == 0)
                return null;
            var backup = new SuiteCombo
            {
                SuiteID = LatestSuiteComboID(settings),
                Name = "Backup_" + DateTime.Now.ToString("yyyyMMdd_HHmmss"),
                isBackupCombo = true,
                ComboAllocation = 100f,
                SystemsToRun = enabled.Select(s => new SystemCombo { SystemID = s.SystemID, PercentEquity = s.PercentEquity }).ToList()
            };
            if (settings.SuiteCombinations == null)
                settings.SuiteCombinations = new List<SuiteCombo>();
            settings.SuiteCombinations.Add(backup);
            return backup;
        }
    }
}
