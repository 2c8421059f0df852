// Stand-in for AutoUpdater.NET (namespace AutoUpdaterDotNET; the library is not served by the package
// registry), with the members CyneVex and QXAutotrader call: Start fetches the update XML
// (<item><version/><url/><changelog/><mandatory/></item>) at the given address and raises
// CheckForUpdateEvent with what it found; DownloadUpdate fetches the installer at <url> and starts it.
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

namespace AutoUpdaterDotNET
{
    public delegate void CheckForUpdateEventHandler(UpdateInfoEventArgs args);

    public class Mandatory
    {
        public bool Value { get; set; }
        public string MinimumVersion { get; set; }
    }

    public class UpdateInfoEventArgs : EventArgs
    {
        public Exception Error { get; set; }
        public bool IsUpdateAvailable { get; set; }
        public string CurrentVersion { get; set; }
        public Version InstalledVersion { get; set; }
        public string DownloadURL { get; set; }
        public string ChangelogURL { get; set; }
        public Mandatory Mandatory { get; set; } = new Mandatory();
    }

    public static class AutoUpdater
    {
        public static event CheckForUpdateEventHandler CheckForUpdateEvent;

        /// <summary>Folder where downloaded installers are kept; the one before the last is what Reversion runs.</summary>
        internal static string DownloadFolder => Path.Combine(Path.GetTempPath(), "AutoUpdater.NET");

        public static void Start(string appCast, Assembly myAssembly = null)
        {
            var installed = (myAssembly ?? Assembly.GetEntryAssembly())?.GetName().Version ?? new Version(0, 0, 0, 0);
            var context = SynchronizationContext.Current;
            Task.Run(() =>
            {
                var args = Check(appCast, installed);
                if (context != null)
                    context.Post(_ => CheckForUpdateEvent?.Invoke(args), null);
                else
                    CheckForUpdateEvent?.Invoke(args);
            });
        }

        private static UpdateInfoEventArgs Check(string appCast, Version installed)
        {
            var args = new UpdateInfoEventArgs { InstalledVersion = installed };
            try
            {
                string xml;
                using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) })
                {
                    xml = client.GetStringAsync(appCast).GetAwaiter().GetResult();
                }
                var doc = new XmlDocument { XmlResolver = null };
                doc.LoadXml(xml);
                var item = doc.SelectSingleNode("/item");
                args.CurrentVersion = item?.SelectSingleNode("version")?.InnerText.Trim();
                args.DownloadURL = item?.SelectSingleNode("url")?.InnerText.Trim();
                args.ChangelogURL = item?.SelectSingleNode("changelog")?.InnerText.Trim();
                bool.TryParse(item?.SelectSingleNode("mandatory")?.InnerText.Trim(), out var mandatory);
                args.Mandatory.Value = mandatory;
                args.IsUpdateAvailable = Version.Parse(args.CurrentVersion) > installed;
            }
            catch (HttpRequestException e)
            {
                // The real library reports an unreachable server as a WebException.
                args.Error = new System.Net.WebException(e.Message, e);
            }
            catch (TaskCanceledException e)
            {
                args.Error = new System.Net.WebException(e.Message, e);
            }
            catch (Exception e)
            {
                args.Error = e;
            }
            return args;
        }

        /// <summary>Downloads the installer named in the update XML and starts it; true when it started,
        /// so that the caller exits.</summary>
        public static bool DownloadUpdate(UpdateInfoEventArgs args)
        {
            Directory.CreateDirectory(DownloadFolder);
            var fileName = Path.Combine(DownloadFolder, args.CurrentVersion + "_" + Path.GetFileName(new Uri(args.DownloadURL).LocalPath));
            using (var client = new HttpClient())
            {
                File.WriteAllBytes(fileName, client.GetByteArrayAsync(args.DownloadURL).GetAwaiter().GetResult());
            }
            return Process.Start(new ProcessStartInfo(fileName) { UseShellExecute = true }) != null;
        }
    }
}

namespace AutoUpdaterDotNET.Helpers
{
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>Rolls back to the previous version: runs the installer downloaded before the last one.</summary>
    public class Reversion
    {
        public static Reversion Instance { get; } = new Reversion();

        public void reversionProcess()
        {
            var installers = Directory.Exists(AutoUpdater.DownloadFolder)
                ? new DirectoryInfo(AutoUpdater.DownloadFolder).GetFiles().OrderByDescending(f => f.LastWriteTimeUtc).ToList()
                : new System.Collections.Generic.List<FileInfo>();
            if (installers.Count < 2)
            {
                MessageBox.Show("There is no previous version to roll back to.", "Roll back", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (Process.Start(new ProcessStartInfo(installers[1].FullName) { UseShellExecute = true }) != null)
                Application.Exit();
        }
    }
}
