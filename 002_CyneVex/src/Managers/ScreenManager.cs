using System.Linq;
using System.Windows.Forms;
using CyneVex.License;

namespace CyneVex.Managers
{
    /// <summary>
    /// What the main window hands the engine and its own code: the licence manager, the system
    /// tab's global controls and the allocation of the selected suite combo.
    /// </summary>
    public class ScreenManager
    {
        public ScreenManager(Form form)
        {
            SystemGlobalSettings = new SystemGlobalSettings
            {
                SystemStockSetList = form.Controls.Find("comSystemStockSetList", true).FirstOrDefault() as ComboBox
            };
            SuiteAllocationSuiteComboModel = new SuiteAllocationSuiteComboModel
            {
                GroupSuiteComboSystems = form.Controls.Find("groupSuiteComboSystems", true).FirstOrDefault()
            };
        }

        public LicenseManagerQX LicenseManagerQX => LicenseManagerQX.Instance;
        public SystemGlobalSettings SystemGlobalSettings { get; }
        public SuiteAllocationSuiteComboModel SuiteAllocationSuiteComboModel { get; }
    }

    public class SystemGlobalSettings
    {
        /// <summary>The stock set of the system being edited.</summary>
        public ComboBox SystemStockSetList { get; set; }
    }

    /// <summary>
    /// The allocation of the selected suite combo and the total of the combos that run in the suite,
    /// shown in the title of the combo's systems group.
    /// </summary>
    public class SuiteAllocationSuiteComboModel
    {
        public Control GroupSuiteComboSystems { get; set; }
        public float TotalSuiteAllocation { get; private set; }

        public void SetSuiteAllocations(Settings settings, SuiteCombo suiteCombo)
        {
            TotalSuiteAllocation = settings.SuiteCombinations?.Where(c => c.isRunInSuite).Sum(c => c.ComboAllocation) ?? 0;
            if (GroupSuiteComboSystems != null && suiteCombo != null)
                GroupSuiteComboSystems.Text = suiteCombo.Name + " - allocation " + suiteCombo.ComboAllocation + "% of the suite (all combos run in the suite: " + TotalSuiteAllocation + "%)";
        }
    }
}
