using NLog;
using CyneVex.Helpers;
using QXAutotrader;
using CyneVex.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace QXAutotrader_net47.Helpers
{
    /// <summary>
    /// The `TradingScheduler` class manages the scheduling and execution of trading configurations, 
    /// including handling retries, moving schedules to the next day, and determining task statuses. 
    /// </summary>
    public class TradingScheduler
    {
        private static volatile TradingScheduler singleton;
        /// <summary>
        /// The function is a singleton pattern implementation for the TradingScheduler class, ensuring only
        /// one instance is created and returned.
        /// </summary>
        public static TradingScheduler Instance
        {
            get
            {
                if (singleton == null)
                    singleton = new TradingScheduler();

                return singleton;
            }
        }

        public void AddToLog(string message)
        {
            var extraLog = "SCHEDULER " + (config == null ? "" : " - " + config.Name) + ": ";
            Log.Instance.AddToLog(extraLog + message);
        }
        public void SendEmail(string subject, string message, bool isError = false)
        {
            var extraLog = "SCHEDULER " + (config == null ? "" : " - " + config.Name) + ": ";
            subject = extraLog + subject;
            emailConfiguration?.SendEmailsSettings?.SendEmail(subject, message, true, null, isError);
        }

        public delegate void StatusChangeEvent(TradingScheduler scheduler, Status status);
        public event StatusChangeEvent onStatusChange;

        /// <summary>
        /// The variable `schedulerTask` is a volatile field that holds the task responsible for the scheduling of trading configuration execution.
        /// </summary>
        public volatile Task schedulerTask = null;
        /// <summary>
        /// The `config` variable holds the configuration settings for the trading software.
        /// </summary>
        public volatile MainConfig config;
        /// <summary>
        /// The `persistedConfig` variable holds the saved configuration settings for the trading software.
        /// </summary>
        public volatile MainPersistedData persistedConfig;
        public EmailConfiguration emailConfiguration = null;
        public bool restart = true;
        private int sleepTime = 1;
        /// <summary>
        /// a delegate function that will be used to execute a trading configuration.
        /// </summary>
        public RunCnfigurationDelegate runConfigurationAction = null;

        public enum ScheduledType
        {
            Futures = 0,
            Stock = 1
        }
        /// <summary>
        /// The ScheduledRun class represents a run with a scheduled time, queue type, and collection of
        /// strings to run.
        /// </summary>
        public class ScheduledRun
        {
            /// <summary>
            /// Gets or sets the timestamp indicating when the scheduled underlying will be executed.
            /// </summary>
            public DateTime Time { get; set; } = DateTime.MinValue;
            /// <summary>
            /// A list of strings that must be executed when calling QXA.
            /// </summary>
            public List<string> SymbolsToRun { get; set; } = new List<string>();
            /// <summary>
            /// Gets or sets the type of the scheduled run.
            /// </summary>
            public ScheduledType Type { get; set; } = ScheduledType.Stock;
        }
        /// <summary>
        /// Constructor is responsible for initializing an instance of the `TradingScheduler` class,
        /// which schedules and manages trading tasks.
        /// </summary>
        public TradingScheduler()
        {

        }
        public const int MAX_RETRY = 5;
        DateTime skipTill;
        /// <summary>
        /// The function checks if the scheduled run time is in the past and if the scheduled run was for the
        /// same day.
        /// </summary>
        private void restartValidations()
        {
            if (
                persistedConfig.nextRunTime != DateTime.MinValue &&
                DateTime.Now.TimeOfDay > persistedConfig.nextRunTime.TimeOfDay &&
                DateTime.Now.Date == persistedConfig.nextRunTime.Date
            )
            {
                var startNow = config.allowAutomaticExecutionOnRestart;
                if (config.allowAutomaticExecutionOnRestart)
                    AddToLog("Automatic execution on restart for config: $" + config.Name);

                if (!config.allowAutomaticExecutionOnRestart)
                {
                    var dr = CustomBox.Show(
                        $"The scheduler was set for {persistedConfig.nextRunTime:hh:mm tt}, but no execution occurred on that day. Would you like to run it now?",
                        "Scheduler - " + config.Name, 10, true, true, false
                    );
                    startNow = dr == DialogResult.Yes;
                }

                if (startNow)
                    persistedConfig.nextRunTime = DateTime.Now;
            }
        }

        /// <summary>
        /// The `calculateNextRunTime` function calculates and updates the next run time for the trading
        /// scheduler based on various conditions and settings.
        /// </summary>
        public void calculateNextRunTime()
        {
            var now = DateTime.Now;

            // Calculate the next tradable day in consideration with the StartTime
            DateTime availableTasksTime = DateManagement.GetNextTradableDate(now, config.QXStartTime);

            bool allTasksCompleted = persistedConfig.IsAllScheduledTasksCompleteOnDate(availableTasksTime);
            bool isFailed = config.failedRunning.Trim().Length > 0;
            bool maxReached = persistedConfig.retryErrorCountScheduler >= MAX_RETRY;

            bool moveToNextDay = allTasksCompleted || !isFailed || maxReached;

            if (moveToNextDay)
            {
                if (maxReached)
                {
                    string msg = $"Scheduler moved to the next day because of {MAX_RETRY} retries. Please check the QXAutotrader";
                    SendEmail($"Autotrader schedule moved to the next day", msg);
                    Log.Instance.AddToLog($"__{config.Name}__ {msg}");
                }

                if (allTasksCompleted && persistedConfig.nextRunTime.Date == now.Date)
                    availableTasksTime = DateManagement.GetNextTradableDate(now.AddDays(1), config.QXStartTime);

                config.failedRunning = "";

                if (config.ScheduledQueue.Count > 0)
                {
                    foreach (var _task in persistedConfig.TasksStatuses)
                        _task.Value.LastSuccessfulRunDate = DateTime.MinValue;
                }
                persistedConfig.retryErrorCountScheduler = 0;

                persistedConfig.nextRunTime = availableTasksTime;
            }
            else
            {
                if (persistedConfig.nextRunTime != DateTime.MinValue && isFailed)
                    persistedConfig.retryErrorCountScheduler++;

                var nextRunTime = now.AddMinutes(config.schedulerRetryDelayMinutes);

                if (CurrentRun != null && CurrentRun.Type != ScheduledType.Futures)
                {
                    DateTime dtClose = DateManagement.GetMaketClosingTime(nextRunTime);

                    if (nextRunTime.TimeOfDay > dtClose.TimeOfDay)
                    {
                        string msg = $"Scheduler moved to the next day because rerun will pass market working time";
                        config.failedRunning = "";
                        persistedConfig.retryErrorCountScheduler = 0;
                        persistedConfig.nextRunTime = DateManagement.GetNextTradableDate(now.AddDays(1), config.QXStartTime);
                        SendEmail($"Autotrader schedule moved to the next day", msg);
                        Log.Instance.AddToLog($"__{config.Name}__ {msg}");
                    }
                    else
                    {
                        if (availableTasksTime.TimeOfDay > nextRunTime.TimeOfDay)
                            persistedConfig.nextRunTime = now.Date + availableTasksTime.TimeOfDay;
                        else
                            persistedConfig.nextRunTime = nextRunTime;
                    }
                }
                else
                {
                    persistedConfig.nextRunTime = nextRunTime;
                }
            }

            var totalDays = (persistedConfig.nextRunTime.Date - now.Date).TotalDays;
            var holidays = new List<(DateTime date, string holidayName)>();
            if (totalDays > 0)
            {
                for (var dateCheck = now; dateCheck <= persistedConfig.nextRunTime; dateCheck = dateCheck.AddDays(1))
                {
                    var holidayName = DateManagement.getHolidayName(dateCheck);

                    if (!string.IsNullOrEmpty(holidayName))
                        holidays.Add((dateCheck, holidayName));
                }

                if (holidays.Any())
                {
                    var list = string.Join("\n", holidays.Select(d => $"{d.date:MM/dd/yyyy} ({d.date:dddd}) — {d.holidayName}"));

                    var msg = $"Autotrader skipped the following {(holidays.Count > 1 ? "dates" : "date")} due to {(holidays.Count > 1 ? "holidays" : "holiday")}:\n\n" +
                              $"{list}\n\n Next trading day is {persistedConfig.nextRunTime:MM/dd/yyyy}.";
                    SendEmail($"Autotrader schedule moved due to {(holidays.Count > 1 ? "holidays" : "holiday")}", msg);
                }
            }

            UpdateScheduledQueue(availableTasksTime);

            onStatusChange.Invoke(this, (persistedConfig.retryErrorCountScheduler > 0) ? Status.Failed : Status.Scheduled);
            AddToLog($"Saving persisted data with new nextRunTime={persistedConfig.nextRunTime}.");
            persistedConfig.Save();
        }

        public void UpdateScheduledQueue(DateTime nextRunTime)
        {
            if (persistedConfig.nextRunTime == DateTime.MinValue)
            {
                config.ScheduledQueue.Clear();
            }
            if (config.ScheduledQueue.Count > 0)
                config.RemoveFromScheduledRuns(CurrentRun);

            if (CurrentRun == null)
                CurrentRun = new ScheduledRun() { Time = nextRunTime, Type = ScheduledType.Stock };

            CurrentRun.Time = persistedConfig.nextRunTime;

            if ((CurrentRun.Type == ScheduledType.Futures && persistedConfig.retryErrorCountScheduler > 0) || CurrentRun.Type == ScheduledType.Stock)
            {
                config.AddToScheduledRuns(CurrentRun);
            }
            persistedConfig.nextRunTime = config.GetFirstFromScheduledRuns();
        }
        public ScheduledRun CurrentRun;

        /// <summary>
        /// The function checks for client special scenarios and returns a boolean value.
        /// </summary>
        /// <returns>
        /// `true` if a special scenario was found for today and the next run time was recalculated;
        /// otherwise `false`.
        /// </returns>
        public bool CheckClientSpecialScenarious()
        {
            if (persistedConfig.nextRunTime.Date != DateTime.Now.Date) return false;

            var QXDailyLimit = persistedConfig.TasksStatuses[0];
            var QXSchedule = persistedConfig.TasksStatuses[1];
            var currentDate = DateTime.Now;

            if (QXDailyLimit.Scheduled && QXSchedule.Scheduled
                && QXDailyLimit.LastSuccessfulRunDate.Date == currentDate.Date && QXSchedule.LastSuccessfulRunDate.Date == currentDate.Date
                && QXDailyLimit.LastSuccessfulRunDate < QXSchedule.LastSuccessfulRunDate)
            {

                calculateNextRunTime();
                return true;
            }
            else if (!QXSchedule.Scheduled && QXDailyLimit.LastSuccessfulRunDate.Date == currentDate.Date)
            {
                calculateNextRunTime();
                return true;
            }

            return false;
        }

        /// <summary>
        /// The function is a continuous loop that checks the time for scheduled events and executes them based on the
        /// configurations.
        /// </summary>
        public void SchedulerLoop()
        {
            var now = DateTime.Now;
            while (true)
            {
                lock (MainConfig.mainConfigs)
                {
                    foreach (MainConfig mainConfig in MainConfig.mainConfigs.ToList())
                    {
                        if (!mainConfig.AllowRunScheduler)
                            continue;

                        config = mainConfig;
                        persistedConfig = MainPersistedData.GetMainPersistedConfigById(config.Id);
                        CurrentRun = config.ScheduledQueue.FirstOrDefault();
                        persistedConfig.nextRunTime = config.GetFirstFromScheduledRuns();

                        onStatusChange.Invoke(this, Status.Checking);
                        if (restart)
                            restartValidations();

                        //Special scenario!!!!
                        if (CurrentRun != null && CurrentRun.Type == ScheduledType.Stock && CheckClientSpecialScenarious())
                        {
                            continue;
                        }

                        if (config.isRunAllTaskRunning)
                            continue;

                        var currentDate = DateTime.Now;

                        // calculate the difference between schedule time and now
                        var diff = persistedConfig.nextRunTime - currentDate;

                        if (diff.TotalMilliseconds <= 1700 && diff.TotalMilliseconds >= -1700)
                        {
                            runConfiguration();
                        }
                        else if (diff.TotalMilliseconds < -1700 || persistedConfig.IsAllScheduledTasksCompleteOnDate(persistedConfig.nextRunTime))
                        {
                            calculateNextRunTime();
                        }
                    }
                }


                if (restart)
                    restart = false;

                // Print information message every 30 minutes
                if ((DateTime.Now - now).TotalMinutes >= 30)
                {
                    AddToLog("Still alive, checking tasks.");
                    now = DateTime.Now;
                }

                // Sleep thread 
                Thread.Sleep(TimeSpan.FromSeconds(sleepTime));
            }
        }
        /// <summary>
        /// Delegate used to execute a trading configuration.
        /// </summary>
        /// <param name="scheduler"></param>
        public delegate void RunCnfigurationDelegate(TradingScheduler scheduler);

        /// <summary>
        /// The `runConfiguration` function checks if any tasks can be run and starts the task process if there are
        /// scheduled tasks.
        /// </summary>
        private void runConfiguration()
        {
            if (!persistedConfig.TasksStatuses[0].CanBeRun && !persistedConfig.TasksStatuses[1].CanBeRun)
            {
                config.doneWithTheTask = true;
                AddToLog("No tasks can be run, make sure to select path in the settings");
            }
            else
            if (!persistedConfig.IsAnyTaskScheduled())
                AddToLog("There was no scheduled tasks");
            else
            {
                persistedConfig.IsSchedulerRunning = true;
                SendEmail($"Scheduler Task Initiation", "The scheduler has started processing tasks.");
                AddToLog("Task process started");
                if (runConfigurationAction == null)
                    throw new InvalidOperationException("Scheduler runTask=null, it should be delegated");

                onStatusChange.Invoke(this, Status.Running);
                runConfigurationAction?.Invoke(this);
            }
        }

        public enum Status
        {
            Scheduled,
            Checking,
            Running,
            Failed,
            Waiting
        }

        public Task RunScheduler()
        {
            AddToLog("Running scheduler");
            if (schedulerTask == null)
                schedulerTask = TaskManager.Run(SchedulerLoop);
            return schedulerTask;
        }
    }
}
