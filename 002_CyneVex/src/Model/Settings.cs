using System.Collections.Generic;

namespace CyneVex
{
    /// <summary>
    /// A suite (SavedSuites/*.config): the global settings, the systems and the suite combinations.
    /// Not CyneVex.Properties.Settings, which holds the application settings.
    /// </summary>
    public class Settings
    {
        public GlobalSettings GlobalSettings { get; set; } = new GlobalSettings();
        public List<SystemSettings> Systems { get; set; } = new List<SystemSettings>();
        // Older suite files have no combinations; the list is then null.
        public List<SuiteCombo> SuiteCombinations { get; set; } = new List<SuiteCombo>();
    }
}
