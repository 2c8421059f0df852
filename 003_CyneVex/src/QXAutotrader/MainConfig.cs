/*
 * Keeps every QXAutotrader profile in one static list and moves that list to and from a JSON file
 * in the program's folder with Newtonsoft.Json. LoadMainConfigs replaces the list from the file
 * and makes sure at least one profile exists. AddConfig, CopyConfig and RemoveConfig change the
 * list in memory only, so a change reaches disk only after SaveMainConfig or SaveAllConfigs writes
 * the whole list. Index-based helpers and Id lookups address the same list, so an index holds only
 * until the list next changes. Each profile also carries its own time-sorted queue of scheduled
 * runs and its run-status text.
 */
using Newtonsoft.Json;
using QXAutotrader_net47.Helpers;
using QXAutotrader_net47.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace QXAutotrader
{
    /// <summary>
    /// One profile of QXAutotrader: the IB/TWS connection, the CyneVex paths, the scheduler and the order
    /// settings. All profiles are kept in mainConfigs and saved together as a JSON list in the config file
    /// beside the program (mainConfigFilePath).
    /// </summary>
    public class MainConfig
    {
        /// <summary>
        /// Shared by all callers; LoadMainConfigs replaces this reference, so a reference taken
        /// before a load still points at the old list.
        /// </summary>
        public static List<MainConfig> mainConfigs = new List<MainConfig>();

        public Guid Id { get; set; } = Guid.NewGuid();
        public string Name { get; set; } = "";

        // Interactive Brokers / TWS
        public string IBAccount { get; set; } = "";
        public int IBClientID { get; set; } = 1;
        public string IBIP { get; set; } = "127.0.0.1";
        public int IBClientPort { get; set; } = 7497;
        public string TraderWorkstationPath { get; set; } = "";
        public string TraderWorkstationLogin { get; set; } = "";
        /// <summary>AES text of EncryptionHelper.</summary>
        public string TraderWorkstationPassword { get; set; } = "";
        public bool IsPasswordEncrypted { get; set; }
        public bool AllowTWSToRestart { get; set; }
        public int minutesBeforeReRun { get; set; } = 5;
        public int counterMaxNumOfRetriesTWS { get; set; } = 3;
        public int counterMaxNumOfRetriesAutotrader { get; set; } = 5;
        public bool IsShowOnlySelectedAccountInReport { get; set; }

        // Paths
        public string QXPath { get; set; } = "";
        public string QXSuiteToRun { get; set; } = "";
        public string PrimaryExchangePath { get; set; } = "";
        public string NorgatePath { get; set; } = "";
        public string PolygonIOAPIKey { get; set; } = "";
        public string BrokerType { get; set; } = "";
        public string schwabAccountNumber { get; set; } = "";
        public bool schwabSafeMode { get; set; }

        // Last orders
        public string lastGeneratedOrderFile { get; set; } = "";
        public QXOrders lastLoadedQXOrders { get; set; }
        public bool CheckForSuiteNameOnLoadingOrders { get; set; }
        public bool CheckForNorgateLastUpdateTime { get; set; }

        // Scheduler
        public bool AllowRunScheduler { get; set; }
        /// <summary>
        /// Today is read when a profile is constructed, so a new profile's default times fall on
        /// the day it was made; values read from the file replace these defaults.
        /// </summary>
        public DateTime QXStartTime { get; set; } = DateTime.Today.AddHours(17);
        public DateTime RunIntradayTime { get; set; } = DateTime.Today.AddHours(9).AddMinutes(45);
        public int schedulerRetryDelayMinutes { get; set; } = 5;
        public bool allowAutomaticExecutionOnRestart { get; set; }
        public bool? Task1SchedulerRunQX { get; set; }
        public bool? Task2SchedulerSendOrdersToTWS { get; set; }
        public bool Task1ManualRunQX { get; set; }
        public bool Task2ManualSendOrdersToTWS { get; set; }
        /// <summary>
        /// Saved with the profile, so queued runs survive a restart; AddToScheduledRuns keeps the
        /// queue in time order.
        /// </summary>
        public List<TradingScheduler.ScheduledRun> ScheduledQueue { get; set; } = new List<TradingScheduler.ScheduledRun>();
        /// <summary>Futures symbols grouped by the time of day their run starts.</summary>
        public Dictionary<TimeSpan, List<string>> FuturesSymbols { get; set; } = new Dictionary<TimeSpan, List<string>>();

        // Orders
        public SumbitOrdersFor AutoSubitOrdersFor { get; set; } = SumbitOrdersFor.All;
        public bool AutoTransmitOrders { get; set; }
        public bool CancelExistingOrders { get; set; }
        public bool AutoAdjustments { get; set; }
        public float AdjustmentsPercent { get; set; }
        public bool ShortCancelAdjustOrdersEntry { get; set; }
        public bool LongCancelAdjustOrdersEntry { get; set; }
        public float AdjustmentsCancellingPercentShort { get; set; }
        public float AdjustmentsCancellingPercentLong { get; set; }
        public bool UseEmulatedMOC { get; set; }
        public DateTime MOCEmulatedTime { get; set; } = DateTime.Today.AddHours(15).AddMinutes(45);
        public string MOCEmulatedTimeZone { get; set; } = "US/Eastern";
        public bool CancelDTOrderBeforeMarketClose { get; set; }
        public DateTime CancelDTOrderBeforeMarketCloseTime { get; set; } = DateTime.Today.AddHours(15).AddMinutes(50);
        public string CancelDTOrderBeforeMarketCloseTimeZone { get; set; } = "US/Eastern";
        public bool SendDTOrdersNext { get; set; }
        public bool AllowCrossOrderCheck { get; set; }
        public decimal CrossRelatedDelayAfterOpen { get; set; }
        public bool checkCancelledOrdersOnMarket { get; set; }
        public List<string> ExcludedSymbolsFromCancelAdjustment { get; set; } = new List<string>();

        // Application
        public bool AllowQXAutotraderToRestart { get; set; }
        public bool autoUpdate { get; set; }
        public int minutesIntervalEmailCheck { get; set; } = 10;
        public bool isCheckNorgateAvailability { get; set; }
        public bool isQXAHourlyRestart { get; set; }
        public bool enableBetaVersion { get; set; }
        public bool enableDisableUI { get; set; } = true;
        public bool wasQXARestarted { get; set; }

        // Run state
        public string failedRunning { get; set; } = "";
        public string runStatusRunning { get; set; } = "";
        public string statusText { get; set; } = "";
        /// <summary>
        /// JsonIgnore keeps these two flags out of the file and out of the JSON copy that
        /// CopyConfig makes, so they start false after a load or a copy.
        /// </summary>
        [JsonIgnore]
        public bool doneWithTheTask { get; set; }
        [JsonIgnore]
        public bool isRunAllTaskRunning { get; set; }

        public override string ToString() => Name;

        /// <summary>
        /// Reads the profiles from the file beside the program; with none, one new profile is made.
        /// </summary>
        public static void LoadMainConfigs(string filePathToReadFrom)
        {
            // Path.Combine returns its second part unchanged when that part is rooted, so an
            // absolute path is used as given and a bare name lands in the program folder.
            string filePath = GetFilePath(filePathToReadFrom);

            // A file whose JSON deserializes to null gives an empty list rather than a null one.
            if (File.Exists(filePath))
                mainConfigs = JsonConvert.DeserializeObject<List<MainConfig>>(File.ReadAllText(filePath)) ?? new List<MainConfig>();
            else
                mainConfigs = new List<MainConfig>();

            if (mainConfigs.Count == 0)
                AddConfig();
        }

        public static MainConfig AddConfig()
        {
            // The number comes from the current count, not from existing names, so names can
            // repeat: with three profiles, removing the first and then adding one gives a second
            // "Config 3".
            var config = new MainConfig { Name = "Config " + (mainConfigs.Count + 1) };
            mainConfigs.Add(config);
            return config;
        }

        public static MainConfig CopyConfig(int index)
        {
            // A JSON round trip yields a separate deep copy; members marked JsonIgnore are not
            // carried over and keep their defaults.
            var config = JsonConvert.DeserializeObject<MainConfig>(JsonConvert.SerializeObject(mainConfigs[index]));
            // Without this, the copy would carry the source's Id from the JSON, and the Id lookups
            // would then match both profiles.
            config.Id = Guid.NewGuid();
            config.Name = mainConfigs[index].Name + " Copy";
            mainConfigs.Add(config);
            return config;
        }

        public static void RemoveConfig(int index)
        {
            mainConfigs.RemoveAt(index);
        }

        public static MainConfig GetConfigById(Guid id) => mainConfigs.FirstOrDefault(config => config.Id == id);

        public static int GetConfigIndexById(Guid id) => mainConfigs.FindIndex(config => config.Id == id);

        public static string GetConfigName(int index) => mainConfigs[index].Name;

        /// <summary>
        /// Puts the profile in the list (in place of another one with its Id) and saves all profiles; the list is
        /// left as it is when the profile is already in it, so that a read of the list on another thread goes on.
        /// </summary>
        public static void SaveMainConfig(string filePathToSaveTo, MainConfig config)
        {
            // Locks the list object itself; SaveAllConfigs takes the same lock again on the same
            // thread, which the reentrant C# lock allows.
            lock (mainConfigs)
            {
                int index = GetConfigIndexById(config.Id);
                // An unknown Id is appended, while a different object with a known Id replaces the
                // stored one at the same position.
                if (index == -1)
                    mainConfigs.Add(config);
                else if (mainConfigs[index] != config)
                    mainConfigs[index] = config;

                SaveAllConfigs(filePathToSaveTo);
            }
        }

        public static void SaveAllConfigs(string filePathToSaveTo)
        {
            lock (mainConfigs)
                File.WriteAllText(GetFilePath(filePathToSaveTo), JsonConvert.SerializeObject(mainConfigs, Formatting.Indented));
        }

        private static string GetFilePath(string fileName) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);

        /// <summary>
        /// IndexOf matches by reference here because Equals is not overridden, so a JSON copy with
        /// the same Id gives -1.
        /// </summary>
        public int GetConfigIndex() => mainConfigs.IndexOf(this);

        /// <summary>
        /// OrderBy leaves the queue unchanged; the result is null when the queue is empty.
        /// </summary>
        public TradingScheduler.ScheduledRun GetFirstScheduledRun() => ScheduledQueue.OrderBy(run => run.Time).FirstOrDefault();

        /// <summary>
        /// Time of the first queued run, DateTime.MinValue when nothing is queued.
        /// </summary>
        public DateTime GetFirstFromScheduledRuns() => GetFirstScheduledRun()?.Time ?? DateTime.MinValue;

        public void AddToScheduledRuns(TradingScheduler.ScheduledRun run)
        {
            if (!ScheduledQueue.Contains(run))
                ScheduledQueue.Add(run);
            // List.Sort is not stable, so runs with the same Time may swap places on each call.
            ScheduledQueue.Sort((a, b) => a.Time.CompareTo(b.Time));
        }

        public void RemoveFromScheduledRuns(TradingScheduler.ScheduledRun run)
        {
            // Removes the first matching run; a run that is not in the queue is ignored.
            ScheduledQueue.Remove(run);
        }

        public void SetFailedRunning(string message)
        {
            // Null becomes an empty string, so this setter never stores null.
            failedRunning = message ?? "";
        }

        public void ResetFailedRunnig()
        {
            failedRunning = "";
        }

        public void SetRunStatusRunning(string status)
        {
            // Unlike SetFailedRunning, a null status is stored as null.
            runStatusRunning = status;
        }
    }
}
