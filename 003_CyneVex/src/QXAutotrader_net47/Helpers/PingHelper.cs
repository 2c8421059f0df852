/*
 * Sends a periodic status ping to a web service and reacts to the reply. StartPingTimer starts a
 * thread-pool timer whose callback runs PingNew synchronously under a lock, skipping a tick while
 * the previous ping still runs. PingNew posts license details, timezone, assembly version and any
 * config data from the GetConfigsInfo callback as JSON. Depending on the reply it may invoke
 * OnSendLogs or OnRestartQXA or show an expiry message. Errors are logged and swallowed, so the
 * timer keeps running.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json;
using CyneVex.Helpers;
using CyneVex.License;
using Timer = System.Threading.Timer;

namespace QXAutotrader_net47.Helpers
{
    public sealed class PingHelper
    {
        private static PingHelper _instance;
        /// <summary>
        /// Lazily creates the single instance with double-checked locking. The static lock object
        /// already exists here, because static field initializers run before the class is first
        /// used.
        /// </summary>
        public static PingHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_singleToneLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new PingHelper();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Read once from the pingServer app setting, falling back to the built-in address when the
        /// key is absent.
        /// </summary>
        private static string baseUrl = System.Configuration.ConfigurationManager.AppSettings["pingServer"] ?? "https://ping-service.example/";


        /// <summary>
        /// One HttpClient is shared by all pings, and each request gives up after 15 seconds.
        /// </summary>
        private static readonly HttpClient httpClient = new HttpClient
        {
            BaseAddress = new Uri(baseUrl),
            Timeout = TimeSpan.FromSeconds(15),
        };

        private static readonly object _singleToneLock = new object();
        public Func<List<Dictionary<string, string>>> GetConfigsInfo;
        public Action OnSendLogs;
        public Action OnRestartQXA;
        public async Task PingNew()
        {
            var clientsData = new Dictionary<string, string>
            {
                { "email", LicenseManagerQX.Instance.GetEmail() },
                { "license", LicenseManagerQX.Instance.GetLicense() },
            };

            if (clientsData.Count == 0)
                return;


            TimeSpan offset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
            // The hour uses a sign-aware format, so UTC+2 yields "(UTC02:00) …" and UTC-5 yields
            // "(UTC-05:00) …". Positive offsets get no plus sign.
            string localTimezone = $"(UTC{offset.Hours:00;-00}:{offset.Minutes:00}) {TimeZoneInfo.Local.StandardName}";
            string versionQXA = Assembly.GetExecutingAssembly().GetName().Version.ToString();

            var configsData = GetConfigsInfo?.Invoke();

            var dataToSend = new
            {
                Data = clientsData,
                LocalTimezone = localTimezone,
                VersionQXA = versionQXA,
                ConfigsData = configsData,
                Offset = offset,
            };

            string json = JsonConvert.SerializeObject(dataToSend);

            using (var content = new StringContent(json, System.Text.Encoding.UTF8, "application/json"))
            {
                try
                {
                    // An absolute URL is passed, which takes precedence over BaseAddress. A
                    // non-success status is thrown so that it reaches the logging catch below.
                    HttpResponseMessage response = await httpClient.PostAsync(baseUrl + "Client/PingNew", content);
                    if (!response.IsSuccessStatusCode)
                    {
                        throw new HttpRequestException($"Error: {response.StatusCode}, Response: {await response.Content.ReadAsStringAsync()}");
                    }

                    var action = JsonConvert.DeserializeObject<dynamic>(response.Content.ReadAsStringAsync().Result).message;
                    if (action == "sendLogsQXA")
                    {
                        OnSendLogs?.Invoke();
                    }
                    else if (action == "restartQXA")
                    {
                        OnRestartQXA?.Invoke();
                    }

                    // Read from the same body as message. If the field is missing, converting it
                    // to bool throws, and the error is logged instead.
                    bool licenseExpire = JsonConvert.DeserializeObject<dynamic>(response.Content.ReadAsStringAsync().Result).licenseExpire;
                    if (licenseExpire)
                    {
                        MessageBox.Show(
                            "Your current QXAutotrader license has expired. Please renew at your earliest convinience to continue. \r\n" +
                            "Program will shut down. Please contact your developer to renew your license.\n",
                            "Error",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                    }

                }

                catch (Exception ex)
                {
                    Log.Instance.AddToLog($"Error while sending ping: {ex}");
                }
            }
        }

        private Timer _timer;
        private readonly object _lockObject = new object();
        public void StartPingTimer(TimeSpan timeout = default)
        {
            // A default argument means one minute. The zero due time fires the first ping
            // immediately.
            if (timeout == default)
                timeout = TimeSpan.FromMinutes(1);

            _timer = new Timer(OnPingTimerElapsed, null, TimeSpan.Zero, timeout);
        }

        private void OnPingTimerElapsed(object state)
        {
            // Timer callbacks can overlap on pool threads. TryEnter drops this tick instead of
            // starting a second concurrent ping.
            if (!Monitor.TryEnter(_lockObject))
                return;
            try
            {
                // Blocking here keeps the lock held until the whole ping finishes.
                PingNew().GetAwaiter().GetResult();
            }
            finally
            {
                Monitor.Exit(_lockObject);
            }
        }
    }
}
