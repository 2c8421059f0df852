/*
 * Restarts the Trader Workstation (TWS) desktop client and this application, and checks whether
 * the TWS API port is reachable. startTraderWorkstation kills whatever process netstat reports on
 * the configured API port, along with any leftover "tws" login windows. It then launches TWS and
 * polls for its Login window. When credentials are configured it types them with SendKeys, then
 * dismisses a post-login dialog by PID. GetNetStatPorts and TryParsePort turn netstat output into
 * a port-to-PID map, which is used both before launch and after login.
 * restartTraderWorkstationAndAutotrader runs the TWS start to completion before relaunching the
 * application.
 */
using IBApi;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using CyneVex.backend;
using QXAutotrader.backend;
using QXAutotrader_net47.Helpers;
using CyneVex.Helpers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Configuration;
using System.Windows.Forms;

// Resources
// https://ib-insync.readthedocs.io/api.html#position

namespace QXAutotrader
{
    public partial class MainForm : Form
    {
        #region Private fields

        private ContextMenuStrip contextMenu;
        /// <summary>
        /// CancellationToken is a struct, so an unassigned field holds default(CancellationToken),
        /// which can never be cancelled.
        /// </summary>
        private CancellationToken _cancellationTokenRunQX;
        private CancellationToken _cancellationTokenLoadOrders;
        private CancellationToken _cancellationTokenSendOrders;
     
        private System.Threading.Timer verifySendingEmail;
        PolygonManager plotPolygonManager;

        #endregion

        #region Public fields
        /// <summary>
        /// As a public const, the value 5 is copied into every compiled use site, including other
        /// assemblies that reference it.
        /// </summary>
        public  const int MinutesBeforeStartFuturesRun = 5;
        public string mainConfigFilePath;
        public string mainPersistedDataFilePath;
        private HashSet<string> initialSettings;
        private HashSet<string> currentSettings;

       
        public  AutoUpdateHelper updateHelper;
        private static Process _process;

        /// <summary>
        /// Win32 call that gives the target window focus, so the SendKeys keystrokes in
        /// startTraderWorkstation go to the TWS window and not to whatever window is active.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int SetForegroundWindow(IntPtr hwnd);

        // Task status constants
        private const string STATUS_READY = "Ready";
        /// <summary>
        /// Fixed status texts; being const, each use site holds its own copy of the literal.
        /// </summary>
        private const string STATUS_FAILED = "Failed";
        private const string STATUS_WAITING = "Waiting";
        private const string STATUS_CANCELLED = "Cancelled";
        private const string STATUS_PENDING = "Pending...";
        
        
        private const string STATUS_SCHEDULED = "Scheduled";
        private const string STATUS_STARTED = "Started";
        private const string STATUS_RUNNING = "Running";
        private const string STATUS_COMPLETED = "Completed";
        private const string STATUS_BTNRUNALL = "RunAll running";
        private const string STATUS_RUNQX = "Starting QX";
        private const string STATUS_LOAD_ORDERS = "Loading orders from QX";
        private const string STATUS_SEND_ORDERS = "Sending orders to TWS";
        #endregion
        #region controls
        private ListView lvActiveSymbolsList;
        private ColumnHeader colSymbol;
        private ColumnHeader colActivePosition;
        private ColumnHeader colPositionType;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel toolStripConnectionLabel;
        private ColumnHeader colSymbolType;
        private ColumnHeader colStatus;
        private ToolStripStatusLabel toolStripStatus;
        private TabControl tabMainTabControl;
        private TabPage tabSettings;
        private TabPage tabOrdersProcessing;
        private GroupBox groupBox1;
        private ToolStripStatusLabel toolStripStatusLabelLicenseExpirationDate;
        private Label labelSuiteToRunPath;
        private TextBox textQXSuiteToRun;
        private Label labelQXPath;
        private TextBox textQXPath;
        private CheckBox chEnableScheduler;
        private Button btnConfigureEmail;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem setupToolStripMenuItem;
        private ToolStripMenuItem configureEmailSettingsToolStripMenuItem;
        private ComboBox comIBAutoTransmitOrders;
        private Label label766;
        private ComboBox comIBCancelExistingOrders;
        private Label label764;
        private ComboBox comIBAutoSubmitOrders;
        private Label label762;
        private ComboBox comIBAutoadjustments;
        private Label label763;
        private GroupBox groupBox3;
        private PictureBox pictOrderManagementTooltip;
        private PictureBox pictGlobalsSettingsTooltip;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripMenuItem aboutToolStripMenuItem;
        private Label label5;
        private TextBox textRunIntradayTime;
        private Label labelSchedulerStartTime;
        private TextBox textQXStartTime;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem saveSettingsToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripMenuItem exitToolStripMenuItem;
        private CheckBox chAllowQXAutotraderToRestart;
        private TabPage tabPage1;
        private Button btnRunQXandGenerateOrders;
        private Button btnLoadLastQXOrders;
        private Button btnSendLastOrdersToTWS;
        private Label lbLastOrdersFileLoaded;
        private Label lbOrderFileCreationDate;
        private Label lbEmulatedMOCTime;
        private TextBox textMOCEmulatedTime;
        private ComboBox comMOCEmulatedTimeZone;
        private CheckBox chUseEmulatedMOC;
        private CheckBox chCancelDayTradingLIMITOrderBeforeMarketClose;
        private ComboBox comCancelTimeZoneDTOrderBeforeMarketClose;
        private Label lbCancelTimeDTOrderBeforeMarketClose;
        private TextBox textCancelTimeDTOrderBeforeMarketClose;
        private Label label10;
        private Label label9;
        private Button btnRunAllTasksNow;
        private WebBrowser webBrowserObject;
        private CheckBox chManualSendLastOrdersToTWS;
        private CheckBox chManualStartQXandGenerateOrders;
        private ListView lvTasksStatus;
        private ColumnHeader columnHeader1;
        private PictureBox picTasksManagmentTooltip;
        private TextBox textEODSchedulerLogging1;
        private Label label6;
        private CheckBox chSendDTOrdersNext;
        private PictureBox picCyneVexPathLoad;
        private PictureBox picSuiteToRunLoad;
        private Label labelAdjustTreshHold;
        private TextBox textAdjustmentThresholdPercent;
        private OxyPlot.WindowsForms.PlotView plotView1;
        private SplitContainer splitContainer1;
        private TabControl tabIntraday;
        private TabPage tabIntradaySymbols;
        private TabPage tabIntradayLog;
        private TextBox textBoxErrorMessages;
        private SplitContainer splitContainer2;
        private TableLayoutPanel tableLayoutPanel1;
        private Button btnRun;
        private Button btnAdd;
        private FlowLayoutPanel flowLayoutPanel1;
        private TableLayoutPanel tableLayoutPanel2;
        private FlowLayoutPanel flowLayoutPanel2;
        private ComboBox intradaySymbol;
        private ListView plotListView;
        private ColumnHeader plotListViewName;
        private ColumnHeader plotListViewValue;
        public DateTimePicker plotStartDate;
        private PictureBox picTraderWorkstationPathLoad;
        private Label labelTxtTWSPath;
        private TextBox textTraderWorkstationPath;
        private Label label12;
        private Label lbTWSLogin;
        private TextBox textTraderWorkstationLogin;
        private Label label14;
        private NumericUpDown counterMaxNumOfRetriesTWS;
        private NumericUpDown counterMaxNumOfRetriesAutotrader;
        private Label label13;
        private Label lbConfigName;
        private TextBox textConfigName;
        private RichTextBox textEODSchedulerLogging;
        private Label label16;
        private DataGridView dgMainConfigSelector;
        private GroupBox groupBox2;
        private GroupBox groupBox5;
        private TextBox textIBClientPort;
        private Label lbClientPort;
        private Label lbTWSClientIP;
        private TextBox textIBClientIP;
        private Label lbClientID;
        private TextBox textIBClientID;
        private PictureBox picLiveTradingSettingsTooltip;
        private Label lbConfirmationDaysOf;
        private TextBox textPolygonIOLicense;
        private Label lbIBAccount;
        private TextBox textIBAccount;
        private TableLayoutPanel taskManagerElementsLayout;
        private TableLayoutPanel tableLayoutPanel4;
        private TableLayoutPanel tableLayoutPanel6;
        private TextBox textTraderWorkstationPassword;
        private TableLayoutPanel tableLayoutPanel10;
        private TableLayoutPanel tableLayoutPanel11;
        private TableLayoutPanel tableLayoutPanel15;
        private TableLayoutPanel tableLayoutPanel14;
        private TableLayoutPanel tableLayoutPanel13;
        private TableLayoutPanel tableLayoutPanel12;
        private TableLayoutPanel tableLayoutPanel18;
        private Panel panel3;
        private Label lbStatusLabel;
        private GroupBox groupBox4;
        private TableLayoutPanel tableLayoutPanel19;
        private TabControl tabControlUserLog;
        private TabPage tabPage2;
        private TabPage tabPage3;
        private TableLayoutPanel tableLayoutPanel20;
        private TableLayoutPanel tableLayoutPanel21;
        private TableLayoutPanel tableLayoutPanel22;
        private TextBox textUserLogging;
        private TabControl tabUserConfigsLog;
        private TabPage tabPage4;
        private CheckBox cbRestartTws;
        private Panel panelHiddenElements;
        private GroupBox groupBoxPathSettings;
        private TableLayoutPanel tableLayoutPanel5;
        private TableLayoutPanel tableLayoutPanel7;
        private GroupBox groupBox6;
        private TableLayoutPanel tableLayoutPanel8;
        private TableLayoutPanel tableLayoutPanel16;
        private TableLayoutPanel tableLayoutPanel9;
        private TableLayoutPanel tableLayoutPanel17;
        private TableLayoutPanel tableLayoutPanel23;
        private TableLayoutPanel tableLayoutPanel24;
        private GroupBox groupBox7;
        private TableLayoutPanel tableLayoutPanel25;
        private TableLayoutPanel tableLayoutPanel26;
        private TableLayoutPanel tableLayoutPanel27;
        private TableLayoutPanel tableLayoutPanel28;
        private TableLayoutPanel tableLayoutPanel29;
        private TableLayoutPanel tableLayoutPanel30;
        private TableLayoutPanel tableLayoutPanel31;
        private TableLayoutPanel tableLayoutPanel32;
        private TableLayoutPanel tableSettings;
        private TableLayoutPanel tableLayoutPanel34;
        private Label lbCurrentVersion;
        private Label lbLicenseExpirationDate;
        private ToolStripMenuItem checkForUpdatesToolStripMenuItem;
        private Label lbNewVersionAvailable;
        private Label lbMinutesBeforeReRun;
        private NumericUpDown nmMinutesBeforeRerRun;
        private TableLayoutPanel tableLayoutPanel36;
        private Label label2;
        private NumericUpDown numCheckEmailInterval;
        private DataGridViewTextBoxColumn dgNameMainConfig;
        private DataGridViewTextBoxColumn dgStatusMainConfig;
        private DataGridViewTextBoxColumn twsStatusDgMainConfigSelector;
        private TableLayoutPanel tableLayoutPanel37;
        private Label label3;
        private NumericUpDown numSchedulerRetryDelayMinutes;
        private GroupBox groupBoxEmail;
        private Button btnCancelCompleting;
        private GroupBox groupBox8;
        private TableLayoutPanel tableLayoutPanel38;
        private Label label4;
        private Label label7;
        private Label label8;
        private Label textTask1RunTime;
        private Label textTask3RunTime;
        private Label textTotalRunTime;
        private TableLayoutPanel tableLayoutPanel3;
        private GroupBox groupBox9;
        private GroupBox groupBox10;
        private TableLayoutPanel tableLayoutPanel35;
        private TableLayoutPanel tableLayoutPanel39;
        private TableLayoutPanel tableLayoutPanel40;
        private CheckBox chAllowAutomaticExecutionOnRestart;
        private TableLayoutPanel tableLayoutPanel43;
        private GroupBox groupBox11;
        private TableLayoutPanel tableLayoutPanel44;
        private CheckBox chShortCancelAdjustOrdersEntry;
        private CheckBox chLongCancelAdjustOrdersEntry;
        private GroupBox groupBox12;
        private TableLayoutPanel tableLayoutPanel45;
        private PictureBox pictSchedulerSettingsToolTip;
        private TableLayoutPanel tableLayoutPanel42;
        private TableLayoutPanel tableLayoutPanel46;
        private GroupBox gbSchedulerTasks;
        private TableLayoutPanel tableLayoutPanel41;
        private CheckBox chSchedulerStartQXandGenerateOrders;
        private CheckBox chSchedulerSendLastOrdersToTWS;
        private TableLayoutPanel tableLayoutPanel47;
        private Label label1;
        private TableLayoutPanel tableLayoutPanel48;
        private CheckBox chAutoUpdate;
        private TableLayoutPanel tableLayoutPanel49;
        private Label labelAdjustmentTresholdCancellingShort;
        private TableLayoutPanel tableLayoutPanel50;
        private Label labelAdjustmentTresholdCancellingLong;
        private TextBox textAdjustmentTresholdCancellingShort;
        private TextBox textAdjustmentTresholdCancellingLong;
        private Button btnResetScheduler;
        private PictureBox picPrimaryExchangePathLoad;
        private TextBox textPrimaryExchangePath;
        private Label label11;
        private ToolStripStatusLabel toolStripResourcesLabel;
        private TableLayoutPanel tableLayoutPanel51;
        private Panel panel1;
        private TableLayoutPanel tableLayoutPanel52;
        private Button btnSaveSettings;
        private ToolStripMenuItem actionsToolStripMenuItem;
        private ToolStripMenuItem sendLogsToolStripMenuItem;
        private ToolStripMenuItem checkConnectToolStripMenuItem;
        private ToolStripMenuItem openApplicationFolderToolStripMenuItem;
        private GroupBox gbScwabTradingSettings;
        private TableLayoutPanel tableLayoutPanel54;
        private PictureBox pictureBox1;
        private Panel panel2;
        private GroupBox groupBox15;
        private TableLayoutPanel tableLayoutPanel59;
        private Label lbSchwabAccountNumber;
        private TextBox txtSchwabAccountNumber;
        private CheckBox chSchwabSafeMode;
        private TableLayoutPanel containerBrokerType;
        private Label labelBrokerType;
        private ComboBox cbBrokerType;
        private Button btnSchwabCancelOpenOrders;
        private ToolStripMenuItem symbolsMappingToolStripMenuItem;
        private MenuStrip advancedManualProcessingMenuStrip;
        private ToolStripMenuItem advancedToolStripMenuItem;
        private ToolStripMenuItem closeAllOpenIBPositionsToolStripMenuItem;
        private TableLayoutPanel tableLayoutPanel33;
        private CheckBox chAllowCheckCrossOrders;
        private TableLayoutPanel tableLayoutPanel55;
        private TableLayoutPanel tableLayoutPanel53;
        private Button btnTestRestartTWS;
        private Button btnTestTWSСommunication;
        private CheckBox chIsShowOnlySelectedAccountInReport;
        private ToolStripMenuItem closeAllOpenIBOrdersToolStripMenuItem;
        private ToolStripMenuItem editFuturesMetaDataToolStripMenuItem;
        private TableLayoutPanel tableLayoutPanel56;
        private CheckBox chCheckForQXAAvailability;
        private CheckBox chCheckForNorgateAvailability;
        private Label label15;
        private PictureBox picNorgatePathLoad;
        private TextBox textNorgatePath;
        private Label label17;
        private CheckBox chCheckSuiteConfigNameOnLoadOrders;
        private CheckBox chCheckForNorgateLastUpdateTime;
        private ToolStripMenuItem exculdeFromAdjustmentToolStripMenuItem;
        private Button btnRunFuturesManually;
        private LinkLabel lbSchedulerStatus;
        private Button btnExculdeFromCancelAdjustment;
        private TableLayoutPanel tableLayoutPanel57;
        private NumericUpDown numCrossRelatedDelayAfterOpen;
        private Label label18;
        private ToolStripMenuItem rollbackToolStripMenuItem;
        #endregion




        #region Handle Sleep on QX Start

        /// <summary>
        /// The TWS start finishes, retries included, before the application restarts, because
        /// startTraderWorkstation blocks with Thread.Sleep calls. If AllowTWSToRestart is false,
        /// TWS is left alone but the application still restarts.
        /// </summary>
        private void restartTraderWorkstationAndAutotrader()
        {
            startTraderWorkstation();
            restartAutotrader();
        }

        /// <summary>
        /// Wraps each SendKeys metacharacter in braces so it is typed literally instead of being
        /// read as Shift, Ctrl, Alt, Enter or a grouping. For example, "a+b{" becomes "a{+}b{{}",
        /// and "x(1)" becomes "x{(}1{)}". Null returns null and an empty string returns empty.
        /// </summary>
        private static string EscapeSendKeys(string text)
        {
            return text == null ? null : Regex.Replace(text, @"[+^%~(){}\[\]]", "{$0}");
        }

        /// <summary>
        /// Blocks the calling thread for at least 2 seconds, and for more than 20 seconds once
        /// credentials are typed, because it waits only with Thread.Sleep. The attempt number is
        /// carried into each recursive retry, so the timeout path and the exception path together
        /// allow at most three attempts: 1, 2 and 3. When restart is false, no existing process is
        /// killed before launch.
        /// </summary>
        private void startTraderWorkstation(bool restart = true, int attempt = 1)
        {
            // This check sits outside the try block, so an exception here is not logged or
            // retried.
            if (!mainConfig.AllowTWSToRestart)
                return;

            try
            {
                AddToLog($"Starting TWS. Attempt #{attempt}.");

                if (restart)
                {
                    // Kill any existing TWS process on the configured port
                    var iBClientPort = mainConfig.IBClientPort;
                    // The map is keyed by local port only. Whatever process owns the configured
                    // API port is killed, whatever its name.
                    var netStatRows = GetNetStatPorts();
                    if (netStatRows.ContainsKey(iBClientPort))
                    {
                        try
                        {
                            // GetProcessById throws if the PID has already exited, and Kill throws
                            // if access is denied. Both cases are only logged, and startup
                            // continues.
                            Process.GetProcessById(netStatRows[iBClientPort]).Kill();
                            AddToLog($"Killed TWS process on port {iBClientPort}.");
                        }
                        catch (Exception ex)
                        {
                            AddToLog($"Could not kill TWS process on port {iBClientPort}: {ex.Message}");
                        }
                    }

                    // Kill any leftover 'tws' process that still displays a Login screen.
                    var oldTwsProcesses = Process.GetProcessesByName("tws");
                    // Only tws processes whose main window title contains "Login" are killed. A
                    // tws process showing another window, or no window (an empty title), is left
                    // running.
                    foreach (var proc in oldTwsProcesses)
                    {
                        try
                        {
                            if (proc.MainWindowTitle.Contains("Login"))
                            {
                                proc.Kill();
                                AddToLog($"Killed TWS process (ID={proc.Id}) with 'Login' title.");
                            }
                        }
                        catch (Exception ex)
                        {
                            AddToLog($"Could not kill TWS process '{proc.Id}': {ex.Message}");
                        }
                    }
                }

                // Begin the TWS start process
                Process twsStartProcess = Process.Start(mainConfig.TraderWorkstationPath);
                if (twsStartProcess == null)
                {
                    AddToLog("Failed to start TWS process. Check TraderWorkstationPath.");
                    return;
                }

                AddToLog("TWS process started successfully.");

                // Give TWS a slight moment to launch its Login window
                Thread.Sleep(2000);

                // Wait up to 60s for a "Login" window to appear
                var waitMs = 0;
                Process loginProcess = null;
                while (waitMs < 60000)
                {
                    // Searches every process named "tws", so the matched window may belong to a
                    // different process than the one returned by Process.Start.
                    loginProcess = Process.GetProcessesByName("tws")
                        .FirstOrDefault(p => p.MainWindowTitle.Contains("Login"));
                    if (loginProcess != null)
                        break;

                    Thread.Sleep(1000);
                    waitMs += 1000;
                }

                // If no login window found, kill the process and retry if attempts remain
                if (loginProcess == null)
                {
                    AddToLog("TWS did not present a 'Login' window within 60 seconds.");

                    // Kill the stuck TWS process
                    try
                    {
                        // Only the launched process is killed here. A separate tws process found
                        // later by name is left to the kill step of the retry.
                        twsStartProcess.Kill();
                    }
                    catch (Exception ex)
                    {
                        AddToLog("Could not kill stuck TWS process: " + ex.Message);
                    }

                    // Retry if we haven't reached 3 attempts
                    if (attempt < 3)
                    {
                        AddToLog("Retrying StartTraderWorkstation...");
                        startTraderWorkstation(restart, attempt + 1);
                    }
                    else
                    {
                        AddToLog("Maximum TWS startup attempts reached. Giving up.");
                    }

                    return; // Exit this method now
                }

                // If we found the login window, handle the login
                if (!string.IsNullOrEmpty(mainConfig.TraderWorkstationLogin) &&
                    !string.IsNullOrEmpty(mainConfig.TraderWorkstationPassword))
                {
                    // The keystroke order assumes the login field has focus when the window opens:
                    // login, Tab to the password field, password, then Enter to submit.
                    SetForegroundWindow(loginProcess.MainWindowHandle);
                    Thread.Sleep(500);
                    SendKeys.SendWait(EscapeSendKeys(mainConfig.TraderWorkstationLogin));
                    SendKeys.SendWait("{TAB}");
                    // The stored password goes through EncryptionHelper.DecryptString before it is
                    // escaped and typed, so the config holds the encrypted form.
                    SendKeys.SendWait(EscapeSendKeys(EncryptionHelper.DecryptString(mainConfig.TraderWorkstationPassword)));
                    SendKeys.SendWait("{ENTER}");
                    // The 15-second pause gives the sign-in time to finish before the title search
                    // below. A "Simulated Trading" window that appears later is not handled.
                    Thread.Sleep(15000);

                    // If a tws window titled "Simulated Trading" is found, it is brought forward
                    // and confirmed with a single Enter.
                    var simuProcess = Process.GetProcessesByName("tws")
                        .FirstOrDefault(p => p.MainWindowTitle.Contains("Simulated Trading"));
                    if (simuProcess != null)
                    {
                        SetForegroundWindow(simuProcess.MainWindowHandle);
                        Thread.Sleep(500);
                        SendKeys.SendWait("{ENTER}");
                        Thread.Sleep(1000);
                    }
                }

                // Now wait for TWS to reach inner/post-login state
                Thread.Sleep(5000);

                // Click the new TWS warning/confirmation button before it traps/blocks this thread
                // Resolve TWS PID deterministically: port -> PID mapping first, then fallback to launch PID.
                int twsPid = -1;
                try
                {
                    var currentPortPids = GetNetStatPorts();
                    // A fresh netstat read is taken because TWS may now own the API port under a
                    // PID different from the Login window process.
                    if (currentPortPids.TryGetValue(mainConfig.IBClientPort, out int pid)) twsPid = pid;
                }
                catch (Exception ex)
                {
                    AddToLog("startTraderWorkstation: port->PID lookup failed: " + ex.Message);
                }

                // Fallback: if port lookup didn't return a PID but we have the launch process and it's still alive,
                // use its Id directly. This avoids depending on a successful netstat read at T+5s post-login when
                // TWS may still be initializing the API listener.
                if (twsPid <= 0 && loginProcess != null && !loginProcess.HasExited)
                {
                    twsPid = loginProcess.Id;
                }

                // Used only to choose the log message. Startup is reported as done whether or not
                // a dialog was acknowledged.
                bool warningAcked = false;

                if (twsPid > 0)
                {
                    // Dismiss the "Warning/Message" banner that TWS V20 emits AFTER click Sign In
                    // (failed-reconnect notice). Without dismissing it, the user's "Reconnect" click
                    // lands on the Warning button instead of the real reconnect button, and the
                    // timeout-alarm guard sees an Active window (Warning) and never fires its click.
                    warningAcked = CyneVex.Helpers.AppRespondChecker.AckTwsWarningByPid(twsPid);
                    AddToLog(warningAcked
                        ? $"TWS startup: Warning/Message dialog acknowledged (PID {twsPid})."
                        : $"TWS startup: no Warning/Message dialog detected (PID {twsPid}).");
                }
                else
                {
                    AddToLog("TWS startup: no PID available to dismiss Warning dialog.");
                }

                AddToLog("TWS is now started and (optionally) logged in.");
            }
            catch (Exception ex)
            {
                // Exceptions thrown inside a recursive retry are caught by that call's own
                // handler, so each failure is logged and retried only once, by the innermost call.
                AddToLog($"Error in StartTraderWorkstation (attempt #{attempt}): {ex.Message}");

      

                // Retry if attempts remain
                if (attempt < 3)
                {
                    AddToLog("Retrying due to exception...");
                    startTraderWorkstation(restart, attempt + 1);
                }
                else
                {
                    AddToLog("Maximum TWS startup attempts reached after an exception. Aborting.");
                }
            }
        }

        /// <summary>
        /// Runs "netstat -a -n -o" and maps each local port to the PID of the first row that lists
        /// it. TCP and UDP rows, and IPv4 and IPv6 rows, on the same port share one key, so the
        /// first row printed wins. Any exception, such as netstat failing to start, is written to
        /// the console, and the entries gathered so far (possibly none) are returned. It is static
        /// and touches no form state.
        /// </summary>
        public static Dictionary<int, int> GetNetStatPorts()
        {
            var netStatPorts = new Dictionary<int, int>();

            try
            {
                using (var p = new Process())
                {
                    var ps = new ProcessStartInfo
                    {
                        Arguments = "-a -n -o",
                        FileName = "netstat.exe",
                        UseShellExecute = false,
                        WindowStyle = ProcessWindowStyle.Hidden,
                        RedirectStandardInput = true,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true
                    };
                    p.StartInfo = ps;
                    p.Start();

                    var stdOutput = p.StandardOutput;
                    var stdError = p.StandardError;

                    // Stderr text is appended and parsed too. Its lines are dropped unless they
                    // look like TCP or UDP rows.
                    var content = stdOutput.ReadToEnd() + stdError.ReadToEnd();
                    p.WaitForExit();
                    var exitCode = p.ExitCode.ToString();

                    if (exitCode != "0")
                    {
                    }

                    // Splits on Windows CRLF line endings as netstat prints them. Lines ending in
                    // a bare LF would stay joined.
                    var rows = Regex.Split(content, "\r\n");
                    foreach (var row in rows)
                    {
                        if (string.IsNullOrWhiteSpace(row))
                        {
                            continue;
                        }

                        // Split on (near) whitespace
                        var tokens = row.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);

                        // Minimal number of tokens for either TCP or UDP:
                        // e.g. "TCP    127.0.0.1:7496    0.0.0.0:0    LISTENING    3236"
                        // or   "UDP    0.0.0.0:7496    *:*    3236"
                        if (tokens.Length < 4)
                        {
                            continue;
                        }

                        var protocol = tokens[0];
                        // Drops the "Active Connections" title, the "Proto" header and any other
                        // non-data line.
                        if (!protocol.Equals("TCP", StringComparison.OrdinalIgnoreCase) &&
                            !protocol.Equals("UDP", StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }


                        // tokens[1] is localAddress
                        var localAddress = tokens[1];
                        // e.g. "127.0.0.1:7496" or "[::]:7496"

                        if (!TryParsePort(localAddress, out var localPort))
                        {
                            continue;
                        }

                        int procId;

                        // The last token is typically the PID on Windows netstat -o
                        if (protocol.Equals("TCP", StringComparison.OrdinalIgnoreCase))
                        {
                            // TCP has 5 columns: proto, localAddr, remoteAddr, state, pid
                            if (tokens.Length < 5)
                            {
                                continue;
                            }

                            if (!int.TryParse(tokens[4], out procId))
                            {
                                continue;
                            }
                        }
                        else
                        {
                            // UDP has 4 columns: proto, localAddr, remoteAddr, pid
                            if (!int.TryParse(tokens[3], out procId))
                            {
                                continue;
                            }
                        }

                        // Keeps the first PID seen. Later rows for the same port, such as
                        // established connections, do not overwrite it.
                        if (!netStatPorts.ContainsKey(localPort)) netStatPorts.Add(localPort, procId);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            return netStatPorts;
        }

        public static bool TryParsePort(string endpoint, out int port)
        {
            port = 0;

            if (string.IsNullOrEmpty(endpoint))
                return false;

            int idx = endpoint.LastIndexOf(':');
            if (idx < 0 || idx == endpoint.Length - 1)
                return false;

            var portStr = endpoint.Substring(idx + 1);
            return int.TryParse(portStr, out port);
        }

        public bool checkTWSPort()
        {
            string host = mainConfig.IBIP;
            int port = mainConfig.IBClientPort;

            IPAddress ipAddress = Dns.GetHostAddresses(host)[0];
            Boolean isPortOpen = false;

            if (ipAddress.ToString() == "127.0.0.1")
            {
                // get all active connections to the localhost
                IPGlobalProperties ipgp = IPGlobalProperties.GetIPGlobalProperties();
                // Listeners on any local address match, because only the port number is compared
                // and not the bound address.
                IPEndPoint[] endpoints = ipgp.GetActiveTcpListeners();

                // if the port is in the list of active connections, return true
                foreach (IPEndPoint endpoint in endpoints)
                    if (endpoint.Port == port)
                        return true;

                // if not, return false
                return false;
            }
            else // non localhost, open the port
            {
                try
                {
                    // The socket uses the address family of the resolved address. A
                    // SocketException is reported as a closed port, but other exceptions are not
                    // caught here. Connect blocks until the OS connection timeout when the host
                    // does not answer.
                    using (Socket s = new Socket(ipAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp))
                    {
                        s.Connect(ipAddress, port);

                        // Connect throws on failure, so reaching this line already means the
                        // connection succeeded, and Connected is true.
                        if (s.Connected)
                            isPortOpen = true;

                        s.Close();
                    }
                }
                catch (SocketException)
                {
                    isPortOpen = false;
                }

                return isPortOpen;
            }
        }


        /// <summary>
        /// Application.Restart starts a new instance. Environment.Exit(0) then ends this process at
        /// once, so no code after a call to this method runs.
        /// </summary>
        private void restartAutotrader()
        {
            Application.Restart(); // Restart application
            Environment.Exit(0);  // Close current instance
        }

        /// <summary>
        /// Restarts only this application. TWS is not touched.
        /// </summary>
        private void btnRestartAutotraider_Click(object sender, EventArgs e)
        {
            restartAutotrader();
        }

        /// <summary>
        /// TWS start and login run on the thread that raised the click, so the form stays
        /// unresponsive until they finish, and then the application restarts.
        /// </summary>
        private void btnRestartAll_Click(object sender, EventArgs e)
        {
            restartTraderWorkstationAndAutotrader();
        }

        #endregion
    }
}
