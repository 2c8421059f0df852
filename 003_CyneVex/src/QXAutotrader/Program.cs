using CyneVex.Helpers;
using QXAutotrader_net47.Helpers;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace QXAutotrader
{
    internal static class Program
    {
        /// <summary>
        /// Argument of the hourly Windows task "restart if closed or not responding": start only when no
        /// QXAutotrader of this folder runs.
        /// </summary>
        public const string WatchdogArgument = "-w";

        /// <summary>
        /// Argument of the hourly Norgate health check: start the Norgate updater of the profiles when it
        /// does not run, then end.
        /// </summary>
        public const string NorgateCheckArgument = "-n";

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Config, persisted data and reports are kept beside the program.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Sends UI-thread exceptions to ThreadException instead of the default error dialog;
            // this must run before any window is created.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);

            Action<string> handleException = message =>
            {
                Console.WriteLine(message);
                Log.Instance.AddToLog(message, null);
            };

            Application.ThreadException += (sender, e) =>
            {
                handleException($"Application Exception: {e.Exception}");
            };

            // Covers exceptions from other threads; this handler only logs and cannot keep the
            // process alive.
            AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
            {
                handleException($"AppDomain Exception: {e.ExceptionObject}");
            };

            if (args.Contains(NorgateCheckArgument))
            {
                MainConfig.LoadMainConfigs("mainConfig.config");
                string norgatePath = MainConfig.mainConfigs[0].NorgatePath;
                if (!string.IsNullOrEmpty(norgatePath) && Process.GetProcessesByName(Path.GetFileNameWithoutExtension(norgatePath)).Length == 0)
                    Process.Start(norgatePath);
                return;
            }

            if (args.Contains(WatchdogArgument) && RunProgramHelper.GetOtherProcessInstances(Process.GetCurrentProcess()).Length > 0)
                return;

            Application.Run(new MainForm());
        }
    }
}
