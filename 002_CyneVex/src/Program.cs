/*
 * Starts the Windows Forms application, sending unhandled exceptions from both the UI thread and
 * other threads to the console and the shared log, then shows Form1 with the command-line
 * arguments.
 */
using System;
using CyneVex.Helpers;
using System.Windows.Forms;

namespace CyneVex
{
    internal static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // CatchException makes UI-thread exceptions raise ThreadException below instead of the
            // default error dialog, which is why the handlers are attached before Run.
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

            AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
            {
                handleException($"AppDomain Exception: {e.ExceptionObject}");
            };

            Application.Run(new Form1(args));
        }
    }
}
