/*
 * Creates, removes and queries Windows Task Scheduler entries by running schtasks with arguments
 * built here. Each call starts the process hidden, waits for it to exit and reads its exit code.
 * Create and delete results go to the shared log and are never thrown, while IsTaskScheduled turns
 * the exit code into a bool. ManageMonitoringTask uses these calls to register the running
 * executable hourly, or to delete that task when disabled.
 */
using NLog;
using CyneVex.Helpers;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices.ComTypes;
using System.Threading.Tasks;

namespace QXAutotrader_net47.Helpers
{
    internal static class WindowsScheduler
    {
        /// <summary>
        /// Task names used by callers; schtasks finds tasks by name, so renaming one leaves any
        /// task registered under the old name in place.
        /// </summary>
        public static string QXA_TaskName = "QXAutotrader_Restart";
        public static string Norgate_TaskName = "Norgate_Health-Check";

        private const string WindowsSchedulerApp = "schtasks";

        /// <summary>
        /// Configures the system recurring execution of the task manager.
        /// </summary>
        public static void ManageMonitoringTask(string taskName, string argument, bool isEnabled)
        {
            if (isEnabled)
            {
                // Build command: "D:\path\QXAutotrader.exe" -w
                string exePath = Assembly.GetExecutingAssembly().Location;
                // The executable path is wrapped in backslash-escaped quotes so that, inside the
                // quoted /TR value, schtasks keeps a path containing spaces as one token, followed
                // by the argument.
                string fullCommand = $"\\\"{exePath}\\\" {argument}";

                // This do that occur every hour, at least in the future
                DateTime taskStartTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, 0, 0).AddHours(1);

                // The start is the next whole hour: at 14:37 it is 15:00, and at exactly 14:00 it
                // is also 15:00.
                ScheduleRecurringTask(taskName, taskStartTime, ScheduleFrequency.Hourly, fullCommand);
            }
            else
                DeleteScheduledTask(taskName);
        }

        /// <summary>
        /// Schedules a single run at a specific Date and Hour.
        /// </summary>
        public static void ScheduleAtSpecificTime(string taskName, DateTime runTime, string fullCommand)
        {
            // Literal '/' separators keep the date as MM/dd/yyyy whatever separator the current
            // culture uses; HH:mm is 24-hour time.
            string date = runTime.ToString("MM'/'dd'/'yyyy");
            string time = runTime.ToString("HH:mm");

            string quotedCommand = $"\\\"{fullCommand}\\\"";

            // /SC ONCE runs the task a single time; /F replaces an existing task with the same
            // name instead of failing.
            string arguments = $"/Create /SC ONCE /TN \"{taskName}\" /TR \"{quotedCommand}\" /SD {date} /ST {time} /F";

            ExecuteSchtasks(arguments, $"Task '{taskName}' scheduled for {date} {time}.");
        }

        /// <summary>
        /// Adds a recurring task to the Windows Scheduler.
        /// </summary>
        public static void ScheduleRecurringTask(string taskName, DateTime startTime, ScheduleFrequency frequency, string fullCommand)
        {
            string freqStr = frequency.ToString().ToUpper();
            string dateStr = startTime.ToString("MM/dd/yyyy");
            string timeStr = startTime.ToString("HH:mm");

            // Only the start time is passed, so schtasks supplies the start date itself; freqStr
            // is the enum name in upper case, so Hourly becomes HOURLY.
            string arguments = $"/Create /SC {freqStr} /TN \"{taskName}\" /TR \"{fullCommand}\" /ST {timeStr} /F";

            AddToLog($"WindowScheduler: Executing schtasks with: " + arguments);
            ExecuteSchtasks(arguments, $"Recurring task '{taskName}' ({frequency}) registered.");
        }

        public static void DeleteScheduledTask(string taskName)
        {
            string arguments = $"/Delete /TN \"{taskName}\" /F";
            ExecuteSchtasks(arguments, $"Task '{taskName}' removed.");
        }

        public static bool IsTaskScheduled(string taskName)
        {
            try
            {
                // Exit code 0 from /Query means a task with that name exists; any other code, or a
                // failure to start schtasks, gives false.
                var startInfo = new ProcessStartInfo(WindowsSchedulerApp, $"/Query /TN \"{taskName}\"")
                {
                    CreateNoWindow = true,
                    UseShellExecute = false
                };

                using (var process = Process.Start(startInfo))
                {
                    process.WaitForExit();
                    return process.ExitCode == 0;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Blocks the caller until schtasks exits; a non-zero code is logged with the full
        /// arguments and exceptions are logged too, so callers get no error signal.
        /// </summary>
        private static void ExecuteSchtasks(string arguments, string successLog)
        {
            try
            {
                var startInfo = new ProcessStartInfo(WindowsSchedulerApp, arguments)
                {
                    CreateNoWindow = true,
                    UseShellExecute = false
                };

                using (var process = Process.Start(startInfo))
                {
                    process.WaitForExit();
                    if (process.ExitCode == 0)
                        AddToLog(successLog);
                    else
                        AddToLog($"Schtasks rejected (Code: {process.ExitCode}). Arguments: {arguments}");
                }
            }
            catch (Exception ex)
            {
                AddToLog("Execution error: " + ex.Message);
            }
        }

        public static void AddToLog(string message)
        {
            Log.Instance.AddToLog("WindowScheduler: " + message);
        }
    }
}
