using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Windows.Forms;
using CyneVex.Helpers;
using CyneVex.Indicators;

namespace CyneVex.Managers
{
    /// <summary>
    /// Holds the suite being edited (CurrentSettings) and reads and writes suite files
    /// (SavedSuites/*.config, JSON) and system templates (one system as JSON).
    /// </summary>
    public class SettingsManager
    {
        private const string DefaultSuitePath = "SavedSuites/defaultSuite.config";

        private static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { WriteIndented = true };

        public Settings CurrentSettings { get; set; }

        /// <summary>Binds the main window's suite and system tabs to CurrentSettings (set by Form1).</summary>
        public UIHelperClass UIHelperClass { get; set; }

        /// <summary>The file beside the program that keeps the path of the last suite worked with.</summary>
        public static string LastWorkableSuiteFile
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "lastWorkableSuite.txt"); }
        }

        /// <summary>Makes the suite in the file the current one; Failed when it cannot be read.</summary>
        public Result LoadSettings(string path)
        {
            Settings settings = ReadSettings(path);
            if (settings == null)
            {
                return Result.Failed;
            }
            CurrentSettings = settings;
            return Result.Success;
        }

        /// <summary>
        /// A copy of the current suite for a run, checked first: GlobalError is set when there is
        /// no suite, the dates are the wrong way round or nothing is chosen to run. With
        /// runAt100Percent the systems marked RunOnlyThisSystem get all of the equity.
        /// </summary>
        public Settings LoadSettings(bool runAt100Percent)
        {
            if (CurrentSettings == null)
            {
                SetError("Please load a suite first");
                return null;
            }
            Settings settings = MakeCopy();
            GlobalSettings global = settings.GlobalSettings;
            if (global != null && global.StartDate > global.EndDate)
            {
                SetError("The start date is after the end date");
                return settings;
            }
            bool anyToRun = settings.Systems.Any(s => s.RunOnlyThisSystem || (s.SystemEnabled && s.StepID == 0))
                || (settings.SuiteCombinations != null && settings.SuiteCombinations.Any(c => c.isRunningThisCombo || (c.isRunInSuite && c.SystemsToRun.Count > 0)));
            if (!anyToRun)
            {
                SetError("No system is enabled to run");
                return settings;
            }
            if (runAt100Percent)
            {
                foreach (SystemSettings system in settings.Systems.Where(s => s.RunOnlyThisSystem))
                {
                    system.PercentEquity = 100;
                }
            }
            return settings;
        }

        /// <summary>Set for command-line runs with --quiet: the check errors go to the log, not to a box.</summary>
        public bool IsSuppressMessages { get; set; }

        private void SetError(string message)
        {
            ErrorCheck.GlobalError = true;
            if (IsSuppressMessages)
                CyneVex.Helpers.Log.Instance.AddToLog(message);
            else
                MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public void SaveSettings(string path, Settings settings)
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(folder);
            File.WriteAllText(path, JsonSerializer.Serialize(settings, jsonOptions));
        }

        /// <summary>The suite in the file, or null when it is missing or cannot be read.</summary>
        public Settings ReadSettings(string path)
        {
            try
            {
                return JsonSerializer.Deserialize<Settings>(File.ReadAllText(path));
            }
            catch (Exception ex)
            {
                CyneVex.Helpers.Log.Instance.AddToLog("Cannot read suite " + path + ": " + ex.Message);
                return null;
            }
        }

        public Settings MakeCopy()
        {
            return JsonSerializer.Deserialize<Settings>(JsonSerializer.Serialize(CurrentSettings));
        }

        public void SaveLastWorkableSuite(string path)
        {
            File.WriteAllText(LastWorkableSuiteFile, path);
        }

        /// <summary>The last suite worked with, or null when none is recorded or it is gone.</summary>
        public string LoadLastWorkableSuite()
        {
            if (!File.Exists(LastWorkableSuiteFile))
            {
                return null;
            }
            string path = File.ReadAllText(LastWorkableSuiteFile).Trim();
            return File.Exists(path.Replace('\\', '/')) ? path : null;
        }

        /// <summary>
        /// Makes the default suite current: SavedSuites/defaultSuite.config when it can be read
        /// (its path is returned), else a new suite with one system (null is returned).
        /// </summary>
        public string DefaultSystemSettings()
        {
            if (File.Exists(DefaultSuitePath) && LoadSettings(DefaultSuitePath) == Result.Success)
            {
                return DefaultSuitePath;
            }
            CurrentSettings = new Settings();
            CurrentSettings.GlobalSettings.StartDate = new DateTime(2000, 1, 1);
            CurrentSettings.GlobalSettings.EndDate = DateTime.Today;
            CurrentSettings.Systems.Add(new SystemSettings
            {
                SystemID = 1,
                SystemName = "System 1",
                SystemEnabled = true,
                PercentEquity = 100,
            });
            return null;
        }

        public SystemSettings GetSystemById(int systemID)
        {
            return CurrentSettings.Systems.FirstOrDefault(s => s.SystemID == systemID);
        }

        /// <summary>True when no system of the current suite has the name (case-insensitive).</summary>
        public bool IsSystemNameUnique(string name)
        {
            return !CurrentSettings.Systems.Any(s => string.Equals(s.SystemName, name, StringComparison.OrdinalIgnoreCase));
        }

        public void SaveSystemAsTemplate(SystemSettings system, string path)
        {
            File.WriteAllText(path, JsonSerializer.Serialize(system, jsonOptions));
        }

        /// <summary>The e-mail settings, kept where EmailConfiguration reads them (EmailSettings.xml).</summary>
        public static void SaveEmailsSettings(SendEmails settings)
        {
            EmailConfiguration.SaveSettings(settings);
        }

        /// <summary>
        /// Drops, in place, the combo members whose system is no longer in the suite and the
        /// combos left without members; the remaining combo objects stay the same objects.
        /// </summary>
        public void CleanupSuiteCombos(Settings settings)
        {
            if (settings.SuiteCombinations == null)
            {
                return;
            }
            HashSet<int> ids = new HashSet<int>(settings.Systems.Select(s => s.SystemID));
            foreach (SuiteCombo combo in settings.SuiteCombinations)
            {
                combo.SystemsToRun?.RemoveAll(c => !ids.Contains(c.SystemID));
            }
            settings.SuiteCombinations.RemoveAll(c => c.SystemsToRun == null || c.SystemsToRun.Count == 0);
        }
    }
}
