/*
 * Keeps scheduler state for each configuration in one static list that the whole process shares,
 * and reads and writes that list as JSON in a file beside the executable. The state covers start
 * and run timestamps, a retry count and a status record for each task. LoadPersistedData fills the
 * list from disk and returns the entry for a given id, adding a default entry if none matches. The
 * instance Save and the static save methods then rewrite the whole list, so every loaded or added
 * entry is written back together. Instance helpers read the task statuses to tell whether
 * scheduled work is done for a day and which scheduled tasks changed between calls.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Windows.Forms;

namespace QXAutotrader
{
    [Serializable]
    public class MainPersistedData
    {
        /// <summary>
        /// Excluded from JSON, but the initializer still sets it on every new or deserialized
        /// instance, so Save always has a file name.
        /// </summary>
        [JsonIgnore]
        private string mainPersistedDataFile = "mainpersisteddata.dat";
        /// <summary>
        /// Loading replaces this list, the add methods append to it, and each save serializes all
        /// of it, not just one entry.
        /// </summary>
        public static volatile List<MainPersistedData> mainPersistantConfigs = new List<MainPersistedData>();
        public Guid Id { get; set; }
        public DateTime LastQXStartTime { get; set; } = DateTime.MinValue;
        public DateTime LastRunIntradayTime { get; set; } = DateTime.MinValue;
        public DateTime LastAutotraderFinishedTask { get; set; } = DateTime.MinValue;
        public DateTime? LastCrossOrderCheck { get; set; }
        public DateTime FirstlySelectedTime { get; set; } = DateTime.MinValue;
        public int retryErrorCountScheduler { get; set; } = 0;
        public DateTime nextRunTime { get; set; } = DateTime.MinValue;
        public bool IsSchedulerRunning { get; set; } = false;
        /// <summary>
        /// By default there are two entries: key 0 has TaskIdx 1 and key 1 has TaskIdx 2, with
        /// every flag false.
        /// </summary>
        public Dictionary<int, TaskStatus> TasksStatuses { get; set; } = new Dictionary<int, TaskStatus> { { 0, new TaskStatus(1, false, false, false, false, false, false) }, { 1, new TaskStatus(2, false, false, false, false, false, false) } };
        /// <summary>
        /// Holds the scheduled-only snapshot from the previous SelectionChanged call and stays null
        /// until the first call.
        /// </summary>
        private Dictionary<int, TaskStatus> copy = null;



        public static MainPersistedData LoadPersistedData(string filePathToReadFrom, Guid idMainConfig)
        {
            try
            {
                // Calculate the full path to the file located at the same location as the executable
                string exeLocation = AppDomain.CurrentDomain.BaseDirectory;
                // BaseDirectory ends in a separator, so GetDirectoryName returns that directory
                // itself rather than its parent.
                string filePath = Path.Combine(Path.GetDirectoryName(exeLocation), filePathToReadFrom);

                if (File.Exists(filePath))
                {
                    string jsonString = File.ReadAllText(filePath);

                    try
                    {
                        // Attempt to deserialize the string to a List<MainPersistedData>
                        mainPersistantConfigs = JsonSerializer.Deserialize<List<MainPersistedData>>(jsonString);
                    }
                    catch (JsonException)
                    {
                        // If deserialization to List<MainPersistedData> fails, try handling it as a single MainPersistedData object
                        MainPersistedData singleConfig = JsonSerializer.Deserialize<MainPersistedData>(jsonString);
                        // The single object is appended to whatever the list already holds rather
                        // than replacing it; if this second parse also fails, the exception
                        // reaches the outer catch.
                        mainPersistantConfigs.Add(singleConfig);
                    }
                }
            }
            catch (Exception)
            {
                // Keep a copy of the unreadable file so the next save does not destroy its contents.
                try
                {
                    // The path is rebuilt here because filePath is scoped to the try block.
                    string corruptFilePath = Path.Combine(Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory), filePathToReadFrom);
                    if (File.Exists(corruptFilePath))
                        File.Copy(corruptFilePath, corruptFilePath + ".corrupt", true);
                }
                catch (Exception)
                {
                }
                // After the dialog, execution continues with whatever the list held before
                // loading, so the caller still receives an entry.
                MessageBox.Show("Incorrect or corrupted configuration file!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            MainPersistedData persistedConfig = mainPersistantConfigs.FirstOrDefault(config => config.Id == idMainConfig);
            // Whether the file was missing, unreadable or loaded, an id with no match gets a new
            // default entry added to the shared list.
            return persistedConfig == null ? AddPersistedDataConfig(idMainConfig) : persistedConfig;
        }
        public static MainPersistedData AddPersistedDataConfig(Guid idMainConfig)
        {
            MainPersistedData persistanteDataConfig = new MainPersistedData { Id = idMainConfig };
            mainPersistantConfigs.Add(persistanteDataConfig);
            return persistanteDataConfig;
        }

        /// <summary>
        /// Works like AddPersistedDataConfig but only adds when the id is absent, and returns
        /// nothing; the two times set here equal their defaults.
        /// </summary>
        public static void CheckPersistantConfigExist(Guid idMainConfig)
        {
            MainPersistedData persistedConfig = mainPersistantConfigs.Find(config => config.Id == idMainConfig);
            if (persistedConfig == null)
            {
                MainPersistedData persistanteDataConfig = new MainPersistedData { Id = idMainConfig, LastQXStartTime = DateTime.MinValue, LastRunIntradayTime = DateTime.MinValue };
                mainPersistantConfigs.Add(persistanteDataConfig);
            }
        }
        public static void SavePersistedData(string filePathToSaveTo, MainPersistedData persistanteConfig)
        {
            // An entry with the same Id is replaced by reference, otherwise the object is
            // appended; the whole list is then written, overwriting the file.
            int persistedConfigIndex = mainPersistantConfigs.FindIndex(config => config.Id == persistanteConfig.Id);
            if (persistedConfigIndex != -1)
            {
                mainPersistantConfigs[persistedConfigIndex] = persistanteConfig;
            }
            else
            {
                // If it doesn't, add the new object to the collection
                mainPersistantConfigs.Add(persistanteConfig);
            }
            // Calculate the full path to the file located at the same location as the executable
            string exeLocation = AppDomain.CurrentDomain.BaseDirectory;
            string filePath = Path.GetDirectoryName(exeLocation);
            filePath += "\\" + filePathToSaveTo;
            // Use JsonSerializer to serialize the list of MainPersistedData objects to JSON
            File.WriteAllText(filePath, JsonSerializer.Serialize(mainPersistantConfigs));
        }
        /// <summary>
        /// Writes the list as it stands without merging any object in, for entries that were
        /// changed in place.
        /// </summary>
        public static void SaveAllConfigs(string filePathToSaveTo)
        {
            string exeLocation = AppDomain.CurrentDomain.BaseDirectory;
            string filePath = Path.GetDirectoryName(exeLocation) + "\\" + filePathToSaveTo;
            File.WriteAllText(filePath, System.Text.Json.JsonSerializer.Serialize(mainPersistantConfigs));
        }
        public static MainPersistedData GetMainPersistedConfigById(Guid id)
        {
            return mainPersistantConfigs.FirstOrDefault(pc => pc.Id == id);
        }
        /// <summary>
        /// Because Clone goes through JSON, the copy carries the original's Id, so lookups by that
        /// id find whichever of the two comes first in the list.
        /// </summary>
        public static MainPersistedData CopyConfig(int index)
        {
            MainPersistedData originalConfig = mainPersistantConfigs[index];
            MainPersistedData newConfig = Clone(originalConfig);
            mainPersistantConfigs.Add(newConfig);
            return newConfig;
        }
        /// <summary>
        /// The JSON round trip keeps only serialized public properties: private fields such as
        /// copy, and the TaskStatus timers and label callbacks, are not carried over.
        /// </summary>
        public static MainPersistedData Clone(MainPersistedData source)
        {
            string json = JsonSerializer.Serialize(source);
            return JsonSerializer.Deserialize<MainPersistedData>(json);
        }
        public static void RemoveConfig(Guid id)
        {
            mainPersistantConfigs.RemoveAll(p => p.Id == id);
        }
        public bool IsAnyTaskScheduled()
        {
            return TasksStatuses.Any(t => t.Value.Scheduled);
        }
        /// <summary>
        /// Returns false when no task is scheduled, and otherwise true only if each scheduled task
        /// has no error and succeeded on date's calendar day. For example, a success yesterday at
        /// 23:59 checked against today gives different Date parts, so the result is false.
        /// </summary>
        public bool IsAllScheduledTasksCompleteOnDate(DateTime date)
        {
            if (!TasksStatuses.Values.Any(task => task.Scheduled))
                return false;

            foreach (var tasksStatus in TasksStatuses)
            {
                if (tasksStatus.Value.Scheduled && (tasksStatus.Value.LastSuccessfulRunDate == DateTime.MinValue || tasksStatus.Value.IsError || tasksStatus.Value.LastSuccessfulRunDate.Date != date.Date))
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Compares the scheduled subset of statuses with the previous call's snapshot and returns
        /// the TaskIdx of tasks newly scheduled, whose status object is a different instance, or no
        /// longer scheduled. The first call only stores the snapshot and returns an empty list.
        /// </summary>
        public List<int> SelectionChanged(Dictionary<int, TaskStatus> statuses)
        {
            List<int> changedStatuses = new List<int>();

            // Filter schedule true.
            if (copy == null)
            {
                Dictionary<int, TaskStatus> scheduledTasksStatuses = statuses.Where(kv => kv.Value.Scheduled).ToDictionary(kv => kv.Key, kv => kv.Value);
                copy = scheduledTasksStatuses;

            }
            else
            {
                Dictionary<int, TaskStatus> scheduledTasksStatuses = copy.Where(kv => kv.Value.Scheduled).ToDictionary(kv => kv.Key, kv => kv.Value);
                Dictionary<int, TaskStatus> currentStatuses = statuses.Where(kv => kv.Value.Scheduled).ToDictionary(kv => kv.Key, kv => kv.Value);

                foreach (int key in currentStatuses.Keys)
                {
                    // TaskStatus does not override Equals, so this compares references, not flag
                    // values.
                    if (!scheduledTasksStatuses.ContainsKey(key) || !scheduledTasksStatuses[key].Equals(currentStatuses[key]))
                    {
                        changedStatuses.Add(currentStatuses[key].TaskIdx);
                    }
                }

                foreach (int key in scheduledTasksStatuses.Keys)
                {
                    if (!currentStatuses.ContainsKey(key))
                    {
                        changedStatuses.Add(scheduledTasksStatuses[key].TaskIdx);
                    }
                }
                // The snapshot keeps references to the caller's TaskStatus objects, so later
                // changes made in place to those objects also show up in it.
                copy = currentStatuses;
            }

            return changedStatuses;
        }
        /// <summary>
        /// Writes to mainpersisteddata.dat beside the executable, and the file includes every other
        /// entry in the shared list.
        /// </summary>
        public void Save()
        {
            SavePersistedData(mainPersistedDataFile, this);
        }
    }
}
