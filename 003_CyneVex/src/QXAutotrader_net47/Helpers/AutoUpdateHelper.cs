/*
 * Checks a remote update feed for newer builds, drives AutoUpdater.NET to download and install
 * them, and adds side services: uploading a file, recording the install path in the registry, and
 * timing a daily check. The constructor reads the running build's file version. It then blocks
 * until the feed's latest version has been fetched and subscribes to the library's check event, so
 * each later AutoUpdater.Start call ends in AutoUpdaterOnCheckForUpdateEvent. Manual and timed
 * checks share checkForUpdatesToolStripMenuItem_Click, which backs up the main config before
 * starting the library; a null EventArgs marks a silent check through the shared showMessage flag.
 * StartAutoUpdater and StopAutoUpdater own a one-shot timer that PerformUpdate re-arms after each
 * check.
 */
using AutoUpdaterDotNET;
using AutoUpdaterDotNET.Helpers;
using Microsoft.Win32;
using NLog;
using CyneVex.Helpers;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.Button;
using Task = System.Threading.Tasks.Task;

namespace QXAutotrader_net47.Helpers
{
    public class AutoUpdateHelper
    {
        /// <summary>
        /// Registry path under HKEY_CURRENT_USER that SetRegistryPath creates or opens; it holds
        /// the InstallPath and Version values.
        /// </summary>
        private const string _registryKey = @"SOFTWARE\QX\Autotrader";
        private const string _registryValueName = "InstallPath";
        /// <summary>
        /// Base address of the update feed, taken from the appSettings key updateServer when
        /// present, otherwise the built-in default; each request appends a file name to it.
        /// </summary>
        private string updateServerPath { get; set; } = System.Configuration.ConfigurationManager.AppSettings["updateServer"] ?? "https://updates.example/";
        private Version currentSoftwareVersion { get; set; }
        /// <summary>
        /// Stays null until ReadLastUploadedVersion parses a version from the feed, and keeps its
        /// previous value when a later read fails, so callers of GetLastUploadedSoftwareVersion
        /// must handle null.
        /// </summary>
        private Version lastUploadedVersion { get; set; }
        public Version GetCurrentSoftwareVersion()
        {
            return currentSoftwareVersion;
        }

        public Version GetLastUploadedSoftwareVersion()
        {
            return lastUploadedVersion;
        }

        /// <summary>
        /// Repeats the feed read the constructor already did, replacing lastUploadedVersion only
        /// when the new read succeeds.
        /// </summary>
        public async Task InitializeAsync()
        {
            await ReadLastUploadedVersion();
        }
        /// <summary>
        /// One-shot timer armed by ScheduleNextUpdate; at most one exists at a time because each
        /// rescheduling disposes the previous one.
        /// </summary>
        private System.Threading.Timer _updateTimer;
        /// <summary>
        /// Keeps StartAutoUpdater from starting a second timer chain and lets a timer callback that
        /// fires after StopAutoUpdater return without checking.
        /// </summary>
        private bool _isRunning = false;

        /// <summary>
        /// When false, the next "no update available" box is suppressed; the check handler sets it
        /// back to true after each such result, so a silent check mutes only one message.
        /// </summary>
        public bool showMessage = true;
        public AutoUpdateHelper()
        {
            var _entryAssembly = Assembly.GetEntryAssembly();
            var _fileVersionAttribute = _entryAssembly?.GetCustomAttribute(typeof(AssemblyFileVersionAttribute));
            var _installVersion = _entryAssembly?.GetCustomAttribute<AssemblyFileVersionAttribute>();
            if (_installVersion != null)
                currentSoftwareVersion = Version.Parse(_installVersion.Version);
            else
                currentSoftwareVersion = new Version(0, 0, 0, 0);

            // Read the latest version from server
            Task.Run(() => ReadLastUploadedVersion()).GetAwaiter().GetResult();
            // From here on AutoUpdater.NET hands each check result to
            // AutoUpdaterOnCheckForUpdateEvent; the event belongs to the static AutoUpdater class,
            // so every additional AutoUpdateHelper adds another handler and another set of
            // dialogs.
            AutoUpdater.CheckForUpdateEvent += AutoUpdaterOnCheckForUpdateEvent;
        }

        /// <summary>
        /// Turns the library's check result into dialogs: it offers the update, downloads it and
        /// ends the process on success, or else reports that the build is current or that the check
        /// failed.
        /// </summary>
        public void AutoUpdaterOnCheckForUpdateEvent(UpdateInfoEventArgs args)
        {

            if (args.Error == null)
            {

                if (args.IsUpdateAvailable)
                {
                    DialogResult dialogResult;
                    // Mandatory carries the feed's mandatory flag; both branches pass the same box
                    // arguments and differ only in wording.
                    if (args.Mandatory.Value)
                    {
                        dialogResult =
                            CustomBox.Show($"There is new version {args.CurrentVersion} available. You are using version {args.InstalledVersion}. This is required update. Press Ok to begin updating the application.",
                            "Update Available", 10, true, true, false);
                    }
                    else
                    {
                        dialogResult =
                            CustomBox.Show($"There is new version {args.CurrentVersion} available. You are using version {args.InstalledVersion}. Do you want to update the application now?", "Update Available",
                            10, true, true, false);
                    }

                    // Either Yes or OK counts as consent, whichever button set CustomBox shows.
                    if (dialogResult.Equals(DialogResult.Yes) || dialogResult.Equals(DialogResult.OK))
                    {
                        try
                        {
                            // A true result means the update was downloaded and its installer
                            // started, so the process ends to free the running files.
                            // Application.Exit only closes message loops; Environment.Exit(0) also
                            // stops other foreground threads from keeping the process alive.
                            if (AutoUpdater.DownloadUpdate(args))
                            {
                                Application.Exit();
                                Environment.Exit(0);
                            }
                        }
                        catch (Exception exception)
                        {
                            // Download errors are shown with the exception type as the title and
                            // do not end the process.
                            CustomBox.Show(exception.Message, exception.GetType().ToString(),
                                10, false, true, false);
                        }
                    }
                }
                else
                {
                    // Reached only when the feed's version is not newer than the installed build.
                    if (showMessage)
                        CustomBox.Show($"You have the latest version of CyneVex: version:{args.InstalledVersion}", "No update available", 10, false, true, false);
                    showMessage = true;
                }
            }
            else
            {
                // A WebException means the feed could not be fetched, so a connectivity message
                // replaces the raw error text.
                if (args.Error is WebException)
                {
                    CustomBox.Show(
                        "There is a problem reaching update server. Please check your internet connection and try again later.",
                        "Update Check Failed", 10, false, true, false);
                }
                else
                {
                    CustomBox.Show(args.Error.Message,
                        args.Error.GetType().ToString(), 10, false, true, false);
                }
            }
        }

        /// <summary>
        /// Runs a check in two steps. It first snapshots the main config, then hands the feed URL
        /// to AutoUpdater.Start, whose answer arrives later through
        /// AutoUpdaterOnCheckForUpdateEvent. Timed callers pass null EventArgs, which turns off the
        /// "no update available" box for that check.
        /// </summary>
        public void checkForUpdatesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var ConfigBackupFolder = $"\\";
            var ConfigTimeStampFolder = "ConfigBackup/";
            var mainConfigPath = "mainConfig.config";
            if (e == null)
                showMessage = false;

            var ms = new SaveFileDialog();
            if (!Directory.Exists(ConfigBackupFolder))
                Directory.CreateDirectory(ConfigBackupFolder);

            // back up the main config with a timestamp
            var path = mainConfigPath.Split('\\').Last();

            // The backup is taken only if mainConfig.config exists in the working directory;
            // File.Copy is called without overwrite, so two checks within the same second produce
            // the same name and the second copy throws.
            if (File.Exists(mainConfigPath))
            {
                if (!Directory.Exists(ConfigTimeStampFolder))
                    Directory.CreateDirectory(ConfigTimeStampFolder);

                // The name is the text before the first dot, then a local timestamp, then .config
                // (mainConfig + _yyyyMMdd_HHmmss + .config), so backups sort by time.
                var path2 = path.Split('.').First() + DateTime.Now.ToString("_yyyyMMdd_HHmmss") + ".config";
                File.Copy(mainConfigPath, ConfigTimeStampFolder + path2);
            }


            if (updateServerPath == null)
                updateServerPath = "203.0.113.10:81";

            // The check runs inside the library, and its result handler fires after this call has
            // returned.
            AutoUpdater.Start(this.updateServerPath + "/AutotraderUpdater.xml");
        }

        /// <summary>
        /// Auto Check New version
        /// </summary>
        public async void AutoCheckNewVersion(Label lbNewVersionAvailable)
        {
            // Make a request to the API endpoint
            if (updateServerPath == null)
                updateServerPath = "203.0.113.10";
            // Fetches the feed directly instead of through the library, and only ever makes the
            // label visible, never hides it. Versions compare component by component, so 1.2.10 is
            // newer than 1.2.9.
            var url = updateServerPath + "/AutotraderUpdater.xml";
            using (var client = new HttpClient())
            {
                try
                {
                    var response = await client.GetAsync(url);
                    // A failing request, a non-success status, malformed XML or an unparsable
                    // /item/version value leaves the label unchanged, because every exception is
                    // swallowed below.
                    if (response.IsSuccessStatusCode)
                    {
                        var data = response.Content.ReadAsStringAsync();
                        var doc = new XmlDocument();
                        doc.LoadXml(data.Result);
                        var node = doc.SelectSingleNode("/item/version");
                        if (node != null)
                        {
                            var latest = Version.Parse(node.InnerText.Trim());

                            if (latest > currentSoftwareVersion)
                            {
                                lbNewVersionAvailable.Visible = true;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                }
            }
        }
        /// <summary>
        /// Upload file service
        /// </summary>
        /// <param name="filePath"></param>
        public bool UploadFileToServer(string filePath)
        {
            // Sends the file's bytes as a multipart form field named file, under the file's own
            // name, with an HTTP Basic header carrying user:password in Base64. It returns true
            // only for a success status, and false for any other status or any exception,
            // including a missing file.
            var serviceUrl = "http://203.0.113.10:81/Upload/UploadFile";
            string username = "<USERNAME>";
            string password = "<PASSWORD>";
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    // Setup basic authentication header
                    string authHeader = Convert.ToBase64String(Encoding.UTF8.GetBytes(username + ":" + password));
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", authHeader);

                    using (var content = new MultipartFormDataContent())
                    {
                        var fileContent = new ByteArrayContent(File.ReadAllBytes(filePath));
                        fileContent.Headers.ContentType = MediaTypeHeaderValue.Parse("multipart/form-data");
                        var filename = Path.GetFileName(filePath);
                        content.Add(fileContent, "file", filename);

                        Console.WriteLine($"Uploading file {filename}");
                        // Reading .Result makes the whole upload synchronous for the caller.
                        HttpResponseMessage response = TaskManager.Wait(client.PostAsync(serviceUrl, content)).Result;
                        if (response.IsSuccessStatusCode)
                        {
                            Console.WriteLine("File uploaded successfully.");
                            return true;
                        }
                        else
                        {
                            Console.WriteLine($"Failed to upload file. Status: {response.StatusCode}");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"An error occurred: {ex.Message}");
            }
            return false;
        }

        private async System.Threading.Tasks.Task ReadLastUploadedVersion()
        {
            if (updateServerPath == null)
                updateServerPath = "updates.example";
            // Uses the same feed request and /item/version lookup as AutoCheckNewVersion but
            // stores the result in lastUploadedVersion; any failure is swallowed and leaves the
            // previous value.
            var url = updateServerPath + "/AutotraderUpdater.xml";
            using (var client = new HttpClient())
            {
                try
                {
                    var response = await client.GetAsync(url);
                    if (response.IsSuccessStatusCode)
                    {
                        var data = response.Content.ReadAsStringAsync();
                        var doc = new XmlDocument();
                        doc.LoadXml(data.Result);
                        var node = doc.SelectSingleNode("/item/version");
                        if (node != null)
                            lastUploadedVersion = Version.Parse(node.InnerText.Trim());
                    }
                }
                catch (Exception ex)
                {
                }
            }

        }

        public void SetRegistryPath()
        {
            // CreateSubKey opens the key if it already exists, so repeated calls overwrite both
            // values. Version comes from the executing assembly's version, which can differ from
            // the file version the constructor reads.
            using (var key = Registry.CurrentUser.CreateSubKey(_registryKey))
            {
                key.SetValue(_registryValueName, AppDomain.CurrentDomain.BaseDirectory, RegistryValueKind.String);
                var version = Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? "0.0.0.0";
                key.SetValue("Version", version, RegistryValueKind.String);
            }
        }

        public void StartAutoUpdater()
        {
            // A repeat call while running returns at once, so only one timer chain exists.
            if (_isRunning) return;
            _isRunning = true;
            // An immediate silent check (null EventArgs) runs on the caller's thread before the
            // first timed one is armed.
            checkForUpdatesToolStripMenuItem_Click(null, null);
            ScheduleNextUpdate(TimeSpan.FromHours(2)); // 2 AM Central time
        }

        private void ScheduleNextUpdate(TimeSpan checkTime)
        {
            // Computes the delay to the next occurrence of checkTime's hour and minute on the
            // Central clock and arms a one-shot timer for it. Example: Central time 14:30 with
            // checkTime of 2 hours gives today 02:00, which has passed, so the target becomes
            // tomorrow 02:00 and the delay 11h30m. FindSystemTimeZoneById throws if the zone is
            // not registered on the machine.
            TimeZoneInfo centralTimeZone = TimeZoneInfo.FindSystemTimeZoneById("Central Standard Time");
            DateTime centralTimeNow = TimeZoneInfo.ConvertTime(DateTime.Now, TimeZoneInfo.Local, centralTimeZone);

            // Calculate the DateTime for the next check in Central time
            var nextCheckCentralTime = new DateTime(centralTimeNow.Year, centralTimeNow.Month, centralTimeNow.Day, checkTime.Hours, checkTime.Minutes, 0);
            // Using <= also rolls a target equal to now over to the next day, so the timer never
            // gets a zero delay.
            if (nextCheckCentralTime <= centralTimeNow)
            {
                // If the current time has passed the scheduled time, set for the next day.
                nextCheckCentralTime = nextCheckCentralTime.AddDays(1);
            }

            // Calculate the TimeSpan from now until the next check
            TimeSpan timeUntilNextCheck = nextCheckCentralTime - centralTimeNow;

            // Dispose any existing timer before setting a new one
            _updateTimer?.Dispose();

            // Schedule the next update
            _updateTimer = new System.Threading.Timer(PerformUpdate, null, timeUntilNextCheck, Timeout.InfiniteTimeSpan);
        }

        public void Rollback()
        {
            Reversion.Instance.reversionProcess();
        }

        private void PerformUpdate(object state)
        {
            // Runs on a thread-pool thread when the timer fires, and stops here if StopAutoUpdater
            // has cleared the flag.
            if (!_isRunning)
                return;
            checkForUpdatesToolStripMenuItem_Click(null, null);
            // The timer has no period, so this re-arming is what makes the check repeat every day.
            ScheduleNextUpdate(TimeSpan.FromHours(2)); // Reschedule for the next day
        }

        public void StopAutoUpdater()
        {
            if (_isRunning)
            {
                // Clearing the flag before disposing means a callback that starts after this point
                // returns without checking.
                _isRunning = false;
                _updateTimer?.Dispose();
                _updateTimer = null;
            }
        }
    }
}
