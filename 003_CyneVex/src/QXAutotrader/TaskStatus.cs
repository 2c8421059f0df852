/*
 * Tracks one task's lifecycle flags, its last successful run and a live elapsed-time string, and
 * decides whether the task should run. The Set methods move the flags between started, completed
 * and failed, and start or stop a one-second timer that refreshes RunTime and reports it through
 * UpdateLabelAction.
 */
using System;
using System.Text.Json.Serialization;
using System.Timers;

namespace QXAutotrader
{
    public class TaskStatus
    {
        public bool IsSelected { get; set; }
        public bool Scheduled { get; set; }
        public bool IsCompleted { get; set; }
        public bool IsError { get; set; }
        public bool IsStarted { get; set; }
        public int TaskIdx { get; set; }
        public string RunTime { get; set; } = "00:00:00";
        public DateTime LastSuccessfulRunDate { get; set; } = DateTime.MinValue;
        public bool CanBeRun { get; set; }
        /// <summary>
        /// Not serialized, so after loading from JSON this is null until set again, and
        /// UpdateTaskRuntime skips the call.
        /// </summary>
        [JsonIgnore]
        public Action<int, string> UpdateLabelAction { get; set; }
        private System.Timers.Timer timer { get; set; }
        private DateTime _taskStart { get; set; }
        public TaskStatus() { }
        public TaskStatus(int index, bool isSelected, bool scheduled, bool isCompleted, bool isError, bool isStarted, bool canBeRun)
        {
            TaskIdx = index;
            IsSelected = isSelected;
            Scheduled = scheduled;
            IsCompleted = isCompleted;
            IsError = isError;
            IsStarted = isStarted;
            CanBeRun = canBeRun;
        }
        public void SetFailedRun()
        {
            IsStarted = false;
            IsCompleted = true;
            IsError = true;
            StopTimer();
        }
        /// <summary>
        /// Unlike SetFailedRun, this leaves IsError as it was.
        /// </summary>
        public void SetCancelledRun()
        {
            IsStarted = false;
            IsCompleted = true;
            StopTimer();
        }
        public void SetStart()
        {
            IsStarted = true;
            IsCompleted = false;
            IsError = false;
            StartTimer();
        }
        public void SetSuccessfullRun()
        {
            IsStarted = false;
            IsCompleted = true;
            IsError = false;
            // Stores local time; the date checks compare only its Date part.
            LastSuccessfulRunDate = DateTime.Now;
            StopTimer();
        }
        public void StartTimer()
        {
            // The timer and its handler are created once and reused, so repeated starts do not
            // attach extra Elapsed handlers.
            if (timer == null)
            {
                timer = new System.Timers.Timer();
                timer.Interval = 1000; // 1000 milliseconds = 1 seconds
                timer.AutoReset = true;
                // Elapsed is raised on a thread-pool thread, so UpdateLabelAction runs off the UI
                // thread.
                timer.Elapsed += (s, e) => UpdateTaskRuntime();
            }
            _taskStart = DateTime.Now;
            RunTime = "00:00:00";
            timer.Start();
            Console.WriteLine($"Timer started for Task {TaskIdx}");
        }
        public void UpdateTaskRuntime()
        {
            TimeSpan timeSinceLastTrigger = DateTime.Now - _taskStart;
            // The hh format drops whole days, so a run of 25 hours shows 01:00:00.
            RunTime = timeSinceLastTrigger.ToString(@"hh\:mm\:ss");
            UpdateLabelAction?.Invoke(TaskIdx, RunTime);
        }
        public void StopTimer()
        {
            if (timer != null)
                timer.Stop();
        }
        public bool ShouldProcessTask(bool schedulerRun, DateTime nextRunTime)
        {
            if (schedulerRun)
            {
                // For scheduler runs, task index 1 is skipped if it already succeeded on
                // nextRunTime's day, and other indices need only CanBeRun and Scheduled. Manual
                // runs need CanBeRun and IsSelected.
                return CanBeRun && Scheduled && (TaskIdx == 1 ? LastSuccessfulRunDate.Date != nextRunTime.Date : true);
            }
            return CanBeRun && IsSelected;
        }
    }
}
