/*
 * Lists which systems run together in a suite and each one's share of the equity. The main window
 * greys out any system whose ID is in no combo with isRunInSuite set.
 */
using System.Collections.Generic;

namespace CyneVex
{
    /// <summary>A combination of systems run together, each with its share of the equity.</summary>
    public class SuiteCombo
    {
        public int SuiteID { get; set; }
        public int BackupSuiteID { get; set; }
        public string Name { get; set; }
        public bool isRunInSuite { get; set; }
        public bool isBackupCombo { get; set; }
        public bool isRunningThisCombo { get; set; }
        public bool isRunningThisComboOwnAllocation { get; set; }
        public float ComboAllocation { get; set; }
        public List<SystemCombo> SystemsToRun { get; set; } = new List<SystemCombo>();
    }

    public class SystemCombo
    {
        /// <summary>
        /// This must equal a SystemSettings.SystemID: a combo refers to its systems by ID, not by
        /// reference.
        /// </summary>
        public int SystemID { get; set; }
        public float PercentEquity { get; set; }
    }
}
