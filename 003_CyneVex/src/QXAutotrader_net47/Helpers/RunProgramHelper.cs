/*
 * Starts, waits on, stops and finds processes, wrapping Process calls so that failures are written
 * to the console instead of thrown.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace QXAutotrader_net47.Helpers
{
    class RunProgramHelper
    {
        /// <summary>
        /// The working directory is the exe's own folder, and a hidden window is requested when
        /// isShowWindow is false.
        /// </summary>
        public static Process Run(string programExePath, string arguments, bool isShowWindow)
        {
            var startInfo = new ProcessStartInfo
            {
                FileName = programExePath,
                Arguments = arguments,
                WorkingDirectory = Path.GetDirectoryName(programExePath),
                WindowStyle = isShowWindow ? ProcessWindowStyle.Normal : ProcessWindowStyle.Hidden,
                CreateNoWindow = !isShowWindow,
            };

            return Run(startInfo);
        }

        public static Process Run(ProcessStartInfo startInfo)
        {
            return Process.Start(startInfo);
        }

        /// <summary>
        /// Returns true only when the process starts and exits with code 0. A failed start, any
        /// exception or a nonzero exit code gives false, and the process is disposed in every case.
        /// </summary>
        public static bool RunAndWaitFor(ProcessStartInfo startInfo)
        {

            Process process = null;

            try
            {
                process = Run(startInfo);
                if (process == null) throw new System.Exception("Failed to start the process.");
                process.WaitForExit();
                int exitCode = process.ExitCode;
                return exitCode == 0;
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine("Error: " + ex.Message);
            }
            finally
            {
                process?.Dispose();
            }
            return false;
        }

        /// <summary>
        /// Kills the process and waits for it, then disposes it even on error, so the caller must
        /// not use that Process object afterward.
        /// </summary>
        public static void Stop(Process process)
        {
            try
            {
                if (process != null && !process.HasExited)
                {
                    process.Kill();
                    process.WaitForExit();
                    System.Console.WriteLine("Process stopped successfully.");
                }
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine("Error stopping the process: " + ex.Message);
            }
            finally
            {
                process?.Dispose();
            }
        }

        /// <summary>
        /// Keeps processes with the same name and exe path but a different id. Processes whose
        /// MainModule cannot be read are dropped and disposed, while the returned ones are left for
        /// the caller to dispose. The filter runs when ToArray is called.
        /// </summary>
        public static Process[] GetOtherProcessInstances(Process currentProcess)
        {
            var result = Process.GetProcessesByName(currentProcess.ProcessName)
                .Where(p =>
                {
                    try
                    {
                        if (p.MainModule.FileName == currentProcess.MainModule.FileName && p.Id != currentProcess.Id) return true;
                    }
                    catch (System.Exception)
                    {
                    }
                    p.Dispose();
                    return false;
                });
            return result.ToArray();
        }
    }
}
