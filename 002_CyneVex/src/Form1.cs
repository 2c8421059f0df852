/*
 * Main window of a trading-system tool. The constructor builds the settings and screen managers,
 * applies the skin and shows the file version. It fills symbol dictionaries from the market
 * database when that can be read, and from the futures metadata. It then reads command-line
 * switches, loads a suite, and for --orders queues an order run on first display. Key handlers
 * send function keys and Ctrl shortcuts to the same click handlers the buttons use.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AutoUpdaterDotNET;
using CyneVex.backend;
using CyneVex.Helpers;
using CyneVex.Indicators;
using CyneVex.Managers;
using CyneVex.Models;
using IBApi;

namespace CyneVex
{
    public partial class Form1 : Form
    {
        private SettingsManager settingsManager;
        private ScreenManager screenManager;
        private Suite suite;
        private List<Suite> viewResultsList = new List<Suite>();
        /// <summary>
        /// Nullable, yet it starts at 0 rather than null.
        /// </summary>
        private int? nextResultsID = 0;
        private string currentSuitePath;
        private string saveToDirectory = "SavedSuites/";
        private string backupDirectory = "SavedSuites/Backup/";
        private string currentSoftwareVersion;
        /// <summary>
        /// Volatile, so a thread reading this flag sees the latest value written by another thread.
        /// </summary>
        private volatile bool isSerializeRunning;
        private bool _ellaRelAPIavailable;
        private bool _showDebug;
        private bool runFromSystemRun;
        private bool runAt100Percent;
        private bool isConnected;
        private bool IsGenerateOrders;
        private bool IsExitAfterRun;
        private bool IsSuppressMessages;
        private Dictionary<string, Dictionary<string, List<StockDataStruct>>> StockDataCacheDictionary = new Dictionary<string, Dictionary<string, List<StockDataStruct>>>();
        private Dictionary<string, Dictionary<string, List<StockDataStruct>>> StockDataDividendsCacheDictionary = new Dictionary<string, Dictionary<string, List<StockDataStruct>>>();
        private ConcurrentDictionary<int, string> AllStocksSymbols = new ConcurrentDictionary<int, string>();
        private ConcurrentDictionary<int, string> AllStocksSymbolsOLD = new ConcurrentDictionary<int, string>();
        private ConcurrentDictionary<int, string> AllFuturesSymbols = new ConcurrentDictionary<int, string>();
        private ConcurrentDictionary<int, string> AllNonFuturesSymbols = new ConcurrentDictionary<int, string>();
        private ConcurrentDictionary<int, string> AllNonFuturesSymbols_CA = new ConcurrentDictionary<int, string>();
        private ConcurrentDictionary<int, string> AllNonFuturesSymbols_AU = new ConcurrentDictionary<int, string>();
        private EReaderMonitorSignal signal = new EReaderMonitorSignal();
        private IBClient ibClient;
        private SendEmails sendEmailsSettings = EmailConfiguration.LoadSettings();
        private IsFormClosedClass isFormClosedClass = new IsFormClosedClass();
        private ListViewColumnSorter lvwColumnSorter = new ListViewColumnSorter();
        private ListViewColumnSorter lvwViewResultsColumnSorter = new ListViewColumnSorter();
        private object ordersManager;
        private System.Windows.Forms.Timer coalesceTimer;

        /// <summary>
        /// Command line (QXAutotrader's Task 1 uses it): --suite "path" loads that suite instead of
        /// the last workable one, --orders generates orders once the window is shown (as F7 does),
        /// --exit closes the program after that run, --quiet suppresses the loaded/saved boxes.
        /// </summary>
        public Form1(string[] args)
        {
            InitializeComponent();
            form = this;
            settingsManager = new SettingsManager { UIHelperClass = new UIHelperClass(this) };
            screenManager = new ScreenManager(this);

            // KeyPreview lets the form see key presses before the focused child control, so the
            // shortcuts work whatever has focus.
            KeyPreview = true;
            KeyDown += ShortcutKeys_KeyDown;
            SetToolTips();
            SetInitSkinControls();
            SetSkin();
            lvTestResults.ListViewItemSorter = lvwViewResultsColumnSorter;

            currentSoftwareVersion = Assembly.GetEntryAssembly()?.GetCustomAttribute<AssemblyFileVersionAttribute>()?.Version ?? "0.0.0.0";
            lbVersion.Text = "Version " + currentSoftwareVersion;

            // Symbol dictionaries (asset id -> symbol) come from the Norgate database when it can
            // be read; otherwise they stay empty and the runs read CSV files.
            try
            {
                NorgateManager.LoadAllUSEquities();
                NorgateManager.LoadAllCAEquities();
                NorgateManager.LoadAllAUEquities();
                AllNonFuturesSymbols = new ConcurrentDictionary<int, string>(NorgateManager.AllNonFutures_US);
                AllNonFuturesSymbols_CA = new ConcurrentDictionary<int, string>(NorgateManager.AllNonFutures_CA);
                AllNonFuturesSymbols_AU = new ConcurrentDictionary<int, string>(NorgateManager.AllNonFutures_AU);
                // Ids must be unique across the three markets: the ConcurrentDictionary
                // constructor throws ArgumentException on a duplicate key, and that lands in the
                // catch below.
                AllStocksSymbols = new ConcurrentDictionary<int, string>(AllNonFuturesSymbols.Concat(AllNonFuturesSymbols_CA).Concat(AllNonFuturesSymbols_AU));
                _ellaRelAPIavailable = true;
            }
            catch (Exception)
            {
                // Any market dictionaries assigned before the failure keep their contents; only
                // the availability flag is cleared.
                _ellaRelAPIavailable = false;
            }
            // Futures are keyed by their position in the metadata list, not by an asset id. For
            // example, three instruments get keys 0, 1 and 2. A null list gives an empty
            // dictionary.
            AllFuturesSymbols = new ConcurrentDictionary<int, string>((StockDataAccess.ReadMetaData(true) ?? new List<Instrument>())
                .Select((i, idx) => new KeyValuePair<int, string>(idx, i.Symbol)));

            string suitePath = null;
            // Unknown switches are ignored. A repeated --suite keeps the last path given, and a
            // trailing --suite with no value is skipped.
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--suite": if (i + 1 < args.Length) suitePath = args[++i]; break;
                    case "--orders": IsGenerateOrders = true; break;
                    case "--exit": IsExitAfterRun = true; break;
                    // The chained assignment sets both this form's flag and the settings manager's
                    // flag to true.
                    case "--quiet": IsSuppressMessages = settingsManager.IsSuppressMessages = true; break;
                }
            }
            // The saved last workable suite is used only when no --suite path was given; if that
            // is null too, no suite is loaded.
            suitePath = suitePath ?? settingsManager.LoadLastWorkableSuite();
            if (suitePath != null)
            {
                LoadSuite(suitePath);
            }
            // Load is wired after Shown here, but WinForms still raises Load before Shown, so the
            // order run sees a fully loaded form.
            if (IsGenerateOrders)
            {
                // With --exit the program also closes when the run does not start (its run button stays enabled).
                Shown += (s, e) => { RunOrders_Click(null, null); if (IsExitAfterRun && runTestButton.Enabled) Close(); };
            }

            Load += Form1_Load;
            AutoUpdater.CheckForUpdateEvent += AutoUpdaterOnCheckForUpdateEvent;
        }

        private void RecordLastTimeRunStockGeneration()
        {
            // Uses local time in a sortable year-first format.
            Log.Instance.AddToLog("Stock sets generated at " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), null);
        }

        private void ShortcutKeys_KeyDown(object sender, KeyEventArgs e)
        {
            // Function keys call the click handlers with the key handler's sender and null event
            // args.
            switch (e.KeyCode)
            {   //shortcuts          
                case Keys.F10:  //build
                    RunSuite_Click(sender, null);
                    break;
                case Keys.F5:   //run suite
                    RunCurrentSystem_Click(sender, null);
                    break;
                case Keys.F7:   //run pending orders
                    RunOrders_Click(sender, null);
                    break;
                case Keys.F9:   //run 100% of suite
                    RunCurrentSystem100Percent_Click(sender, null);
                    break;
            }

            if (e.Control && e.KeyCode == Keys.O)
            {
                loadSavedSuiteToolStripMenuItem_Click(null, null);
            }
            // This test also matches Ctrl+Shift+S, so that chord saves the settings first and then
            // the suite below.
            if (e.Control && e.KeyCode == Keys.S)
            {
                // Save current Admin Tab 
                SaveSettings_Click(null, null);
            }
            if (e.Control && e.Shift && e.KeyCode == Keys.S)
            {
                saveCurrentSuiteToolStripMenuItem_Click(null, null);
            }
        }

        void control_MouseWheel(object sender, MouseEventArgs e)
        {
            // The cast throws if the event args are a plain MouseEventArgs. Setting Handled stops
            // the control's own wheel handling.
            var hme = (HandledMouseEventArgs)e;
            hme.Handled = true;
        }

        private void PicSendToObject_Click(object sender, EventArgs e)
        {
            // The tab is brought forward first because a control on a hidden tab page cannot take
            // focus.
            tabAddEditSystem.Select();
            tabControl.SelectedTab = tabAddEditSystem;
            // The picture box's Tag must hold the target Control; any other Tag makes the cast
            // throw.
            var ctrl = (Control)((PictureBox)sender).Tag;
            ctrl.Select();
        }
    }
}
