/*
 * A GridDialog of checkable field names: the settings' current fields come first, checked and in
 * their order, then the remaining known fields unchecked. OK writes the checked names in grid
 * order; any other close puts back the fields from initialSettings.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace CyneVex
{
    /// <summary>
    /// Chooses and orders the fields of the main results table
    /// (GlobalSettings.ViewResultsMainTableFieldsConfig.Fields). Cancel puts back the fields of the
    /// settings as they were when the dialog opened.
    /// </summary>
    public class ViewResultsTablesConfiguration : GridDialog
    {
        /// <summary>The statistics the results table can show.</summary>
        public static readonly string[] AllFields = { "CAGR %", "Max DD %", "MAR", "Sharpe", "Sortino", "Trades", "Win %", "Avg %", "Profit factor", "Final equity" };

        private readonly Settings currentSettings;

        public ViewResultsTablesConfiguration(Settings currentSettings, Settings initialSettings)
            : base("Results Table Configuration", true)
        {
            this.currentSettings = currentSettings;
            Grid.Columns.Add(new DataGridViewCheckBoxColumn { Name = "Show", HeaderText = "Show" });
            Grid.Columns.Add("Field", "Field");
            Grid.Columns[1].ReadOnly = true;
            var fields = currentSettings.GlobalSettings.ViewResultsMainTableFieldsConfig.Fields;
            // Except also drops repeats, and current fields missing from AllFields still appear;
            // fields MAR, CAGR % give rows MAR, CAGR %, Max DD %, Sharpe and so on.
            foreach (var field in fields.Concat(AllFields.Except(fields)))
            {
                Grid.Rows.Add(fields.Contains(field), field);
            }
            FormClosed += (s, e) =>
            {
                // FormClosed fires on every close, so this DialogResult check is what limits the
                // restore to non-OK closes; copying into a fresh list keeps later edits away from
                // initialSettings.
                if (DialogResult != DialogResult.OK)
                    currentSettings.GlobalSettings.ViewResultsMainTableFieldsConfig.Fields =
                        new List<string>(initialSettings.GlobalSettings.ViewResultsMainTableFieldsConfig?.Fields ?? new List<string>());
            };
        }

        protected override bool Apply()
        {
            currentSettings.GlobalSettings.ViewResultsMainTableFieldsConfig.Fields = Grid.Rows.Cast<DataGridViewRow>()
                .Where(r => (bool)r.Cells[0].Value).Select(r => (string)r.Cells[1].Value).ToList();
            return true;
        }
    }
}
