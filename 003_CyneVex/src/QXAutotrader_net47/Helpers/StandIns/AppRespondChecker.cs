// Stand-in for AppRespondChecker of the outside helper library (Windows UI automation and crash dumps),
// which is not available here. It finds no TWS warning dialog to acknowledge, and sends the dump files
// it finds in the "Dumps" folder beside the program.
using System;
using System.IO;

namespace CyneVex.Helpers
{
    public static class AppRespondChecker
    {
        public static event Func<string> OnGetLicense;
        public static event Action<string, string> OnSendFileWithMessage;

        /// <summary>
        /// Would press the button of TWS's warning dialog of that process; without UI automation no dialog is found.
        /// </summary>
        public static bool AckTwsWarningByPid(int pid)
        {
            return false;
        }

        public static void CheckDumpFilesToSend()
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Dumps");
            if (!Directory.Exists(folder))
                return;

            foreach (string file in Directory.GetFiles(folder, "*.dmp"))
                OnSendFileWithMessage?.Invoke($"Dump file of {OnGetLicense?.Invoke()}: {Path.GetFileName(file)}", file);
        }
    }
}
