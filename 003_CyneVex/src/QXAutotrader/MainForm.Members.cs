/*
 * Holds the form's shared state and its constructor, the logging route, the task-state helpers and
 * the designer event handlers. The constructor loads every profile, makes the first one current
 * with its persisted data, creates the window handle and then calls Init. AddToLog writes each
 * message to the log file and to a profile's log box from configTextBoxes, falling back to the
 * general box. Path and selection helpers fill the CanBeRun, IsSelected and Scheduled flags of
 * task statuses 0 and 1, which the check boxes and the run button then read. The global option
 * boxes write their value into every profile and save them all, but only after
 * isFinishedInitializing is set.
 */
using CyneVex.Helpers;
using CyneVex.Models;
using QXAutotrader_net47.Helpers;
using QXAutotrader_net47.Models;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace QXAutotrader
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// The profile and persisted data the running send task works on (set by the task pipeline).
        /// </summary>
        private MainConfig configRef = null;
        private string configRefName = null;
        private MainPersistedData persistedConfig = null;
        /// <summary>
        /// CheckInstrumentFilteringFutures has a parameter with the same name, which hides this
        /// field inside that method.
        /// </summary>
        private bool isInnerCall = false;

        /// <summary>
        /// Set once by StartConnectionStatusUpdater, so UpdateConnectionStatus is started from
        /// there at most once.
        /// </summary>
        private bool isConnectionStatusUpdaterStarted = false;

        public MainForm()
        {
            // Both paths are relative, so they resolve against the process's current working
            // directory.
            mainConfigFilePath = "mainConfig.config";
            mainPersistedDataFilePath = "mainpersisteddata.dat";

            MainConfig.LoadMainConfigs(mainConfigFilePath);
            // The first loaded profile becomes the current one, and its Id selects the persisted
            // data on the next line.
            mainConfig = MainConfig.mainConfigs[0];
            mainPersistedDataConfig = MainPersistedData.LoadPersistedData(mainPersistedDataFilePath, mainConfig.Id);

            emailConfiguration = new EmailConfiguration();
            // Made on a pool thread: its constructor waits for the update check, whose continuation would
            // otherwise wait for this thread's message loop, which is not running yet.
            updateHelper = TaskManager.Run(() => new AutoUpdateHelper()).Result;

            // The window handle first: InitForm shows the last orders file through Invoke.
            CreateHandle();
            // Init runs only after the email dialog, the update helper and the window handle
            // exist.
            Init();
        }

        protected override void Dispose(bool disposing)
        {
            // Owned objects are released only on an explicit Dispose, not from the finalizer; the
            // null checks cover fields that were never created.
            if (disposing)
            {
                verifySendingEmail?.Dispose();
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Writes to the log file and to the log tab of the named profile (the general tab when none is named).
        /// </summary>
        public void AddToLog(string message, string configName = null)
        {
            // The file line is tagged with the profile name, so profile "A" gives "__A__ message",
            // while the tab line below gets a timestamp instead.
            Log.Instance.AddToLog((configName != null ? "__" + configName + "__ " : "") + message);

            // Profiles are matched by name with FirstOrDefault, so when two profiles share a name
            // only the first one's tab gets the text.
            MainConfig config = configName == null ? null : MainConfig.mainConfigs.FirstOrDefault(c => c.Name == configName);
            // A null name, an unknown name or a profile whose tab has not been made yet all fall
            // back to the general log box.
            TextBox textBox = config != null && configTextBoxes.TryGetValue(config.Id.ToString(), out TextBox configTextBox) ? configTextBox : textEODSchedulerLogging1;
            // The file write above has already happened, so a disposed box only skips the
            // on-screen copy.
            if (textBox == null || textBox.IsDisposed)
                return;

            string line = $"{DateManagement.GetFormattedTime()} {message}{Environment.NewLine}";
            // Calls from other threads are queued to the UI thread without waiting; UI-thread
            // calls append at once.
            if (textBox.InvokeRequired && textBox.IsHandleCreated)
                textBox.BeginInvoke(new Action(() => textBox.AppendText(line)));
            else
                textBox.AppendText(line);
        }

        /// <summary>
        /// "Run Selected Tasks" is enabled when a selected task of the profile can run and no run is going on.
        /// </summary>
        private void AdjustRunAllTasksButtonState()
        {
            // Any is false when there are no statuses, so an empty profile keeps the button
            // disabled.
            bool canRun = mainPersistedDataConfig.TasksStatuses.Values.Any(task => task.IsSelected && task.CanBeRun);
            // The button also stays disabled while a run-all is in progress, even if tasks can
            // run.
            btnRunAllTasksNow.Enabled = canRun && !isRunAllTasksRunning;
        }

        private void StartConnectionStatusUpdater()
        {
            if (isConnectionStatusUpdaterStarted)
                return;
            // The flag is set before the call, so a call made again from within
            // UpdateConnectionStatus returns at once.
            isConnectionStatusUpdaterStarted = true;
            UpdateConnectionStatus();
        }

        /// <summary>
        /// The task check boxes of the profile are enabled as far as its paths let the tasks run.
        /// </summary>
        private void SupportEnableCheckBoxes(MainConfig config, bool enable)
        {
            // Status 0 is task 1 and status 1 is task 2; with enable false all four boxes are
            // disabled whatever the paths allow.
            MainPersistedData persisted = MainPersistedData.GetMainPersistedConfigById(config.Id);
            bool task1 = enable && persisted.TasksStatuses[0].CanBeRun;
            bool task2 = enable && persisted.TasksStatuses[1].CanBeRun;

            // The manual and scheduler boxes of one task always share the same enabled state.
            chManualStartQXandGenerateOrders.Enabled = task1;
            chSchedulerStartQXandGenerateOrders.Enabled = task1;
            chManualSendLastOrdersToTWS.Enabled = task2;
            chSchedulerSendLastOrdersToTWS.Enabled = task2;
        }

        private void SupportLabelUpdate(string orderFile, DateTime creationTime)
        {
            lbLastOrdersFileLoaded.Text = Path.GetFileName(orderFile);
            // The date is shown in the current culture's default format.
            lbOrderFileCreationDate.Text = creationTime.ToString();
        }

        /// <summary>
        /// Task 1 needs the CyneVex program and the suite; task 2 reads the orders beside the CyneVex program.
        /// </summary>
        private void UpdateTasksStateBasedOnPaths(MainPersistedData persisted, MainConfig config)
        {
            // Blank or whitespace-only values count as missing; with QXPath set and no suite, task
            // 1 is false and task 2 is true.
            persisted.TasksStatuses[0].CanBeRun = !string.IsNullOrWhiteSpace(config.QXPath) && !string.IsNullOrWhiteSpace(config.QXSuiteToRun);
            persisted.TasksStatuses[1].CanBeRun = !string.IsNullOrWhiteSpace(config.QXPath);
        }

        private void UpdateTasksStateBasedOnSelection(MainPersistedData persisted, MainConfig config)
        {
            persisted.TasksStatuses[0].IsSelected = config.Task1ManualRunQX;
            persisted.TasksStatuses[1].IsSelected = config.Task2ManualSendOrdersToTWS;
            // A null scheduler flag is stored as not scheduled.
            persisted.TasksStatuses[0].Scheduled = config.Task1SchedulerRunQX ?? false;
            persisted.TasksStatuses[1].Scheduled = config.Task2SchedulerSendOrdersToTWS ?? false;
        }

        private void updateUIElementDisabling(bool enabled, Label label, Control control)
        {
            label.Enabled = enabled;
            control.Enabled = enabled;
        }

        /// <summary>
        /// The stock run leaves futures to the futures runs: the instruments sent are the profile's choice
        /// without futures, and there must be loaded orders of them.
        /// </summary>
        private void CheckInstrumentFilteringFutures(QXOrders orders, MainConfig config, OrderGeneratorEOD orderGenerator, bool isInnerCall, out string errorMsg)
        {
            // Null means there are orders to send; callers read a non-null value as the reason to
            // stop.
            errorMsg = null;

            SumbitOrdersFor submitFor;
            // Futures are stripped from the profile's choice: All becomes StocksAndFOREX,
            // FuturesAndStocks becomes Stocks, FuturesAndFOREX becomes FOREX, Futures becomes
            // None, and any other value stays as it is.
            switch (config.AutoSubitOrdersFor)
            {
                case SumbitOrdersFor.All: submitFor = SumbitOrdersFor.StocksAndFOREX; break;
                case SumbitOrdersFor.FuturesAndStocks: submitFor = SumbitOrdersFor.Stocks; break;
                case SumbitOrdersFor.FuturesAndFOREX: submitFor = SumbitOrdersFor.FOREX; break;
                case SumbitOrdersFor.Futures: submitFor = SumbitOrdersFor.None; break;
                default: submitFor = config.AutoSubitOrdersFor; break;
            }
            // The generator gets the reduced choice even when the check below then reports an
            // error.
            orderGenerator.IBAutoSubmitOrders = submitFor;

            bool stocks = submitFor == SumbitOrdersFor.Stocks || submitFor == SumbitOrdersFor.StocksAndFOREX;
            bool forex = submitFor == SumbitOrdersFor.FOREX || submitFor == SumbitOrdersFor.StocksAndFOREX;
            // All live order lists are flattened; with FuturesAndStocks only Stock orders count,
            // so lists holding only Forex and futures orders give the error, and None never finds
            // anything.
            bool anyToSend = orders.OrdersList.LiveOrders.SelectMany(list => list.Orders).Any(order =>
                (stocks && order.instrumentType == InstrumentType.Stock) || (forex && order.instrumentType == InstrumentType.Forex));

            if (!anyToSend)
                errorMsg = $"[{config.Name}] None of the loaded orders is of the instruments set to be sent to TWS ({comIBAutoSubmitOrders.Text}); futures orders are sent by the futures runs.";
        }

        private void LogTaskCompletion(MainConfig config, int taskIndex, int taskNumber, string message, Color color)
        {
            // The same text goes to the profile's log tab and the status strip; the colour is
            // applied only to the strip.
            AddToLog($"[{config.Name}] Task {taskNumber}: {message}", config.Name);
            toolStripStatus.ForeColor = color;
            toolStripStatus.Text = $"[{config.Name}] Task {taskNumber}: {message}";
        }

        void control_MouseWheel(object sender, MouseEventArgs e)
        {
            // The wheel must not change a setting while the page is scrolled.
            ((HandledMouseEventArgs)e).Handled = true;
        }

        #region Designer handlers

        private void tabMainTabControl_Deselecting(object sender, TabControlCancelEventArgs e)
        {
            // Leaving the Settings tab is cancelled when CheckAndHandleUnsavedChanges returns
            // false; during startup the check is skipped.
            if (isFinishedInitializing && e.TabPage == tabSettings && !CheckAndHandleUnsavedChanges())
                e.Cancel = true;
        }

        private void tabMainTabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A snapshot of the settings is taken on entering the tab, for later comparison.
            if (tabMainTabControl.SelectedTab == tabSettings)
                initialSettings = GenerateSettingsHashSet();
        }

        private void tabMainTabControl_Leave(object sender, EventArgs e)
        {
            // The Leave event cannot be cancelled, so here the check's result is not used to stop
            // anything.
            if (isFinishedInitializing && tabMainTabControl.SelectedTab == tabSettings)
                CheckAndHandleUnsavedChanges();
        }

        private void chEnableScheduler_CheckedChanged(object sender, EventArgs e)
        {
            updateUIElementDisabling(chEnableScheduler.Checked, labelSchedulerStartTime, textQXStartTime);
            gbSchedulerTasks.Enabled = chEnableScheduler.Checked;
        }

        private void textQXStartTime_Leave(object sender, EventArgs e)
        {
            // The error mark is cleared only when the trimmed text is non-empty and passes
            // IsValidTime with the given format.
            if (!IsEmpty(textQXStartTime.Text.Trim(), labelSchedulerStartTime) && IsValidTime(textQXStartTime.Text.Trim(), "yyyy-MM-dd", labelSchedulerStartTime, out _))
                RemoveValidationError(labelSchedulerStartTime);
        }

        // The scheduler's task choice is stored with the settings (btnSaveSettings_Click).
        private void chSchedulerStartQXandGenerateOrders_CheckedChanged(object sender, EventArgs e)
        {
            // Toggling a scheduler box only refreshes the run button here.
            AdjustRunAllTasksButtonState();
        }

        private void chSchedulerSendLastOrdersToTWS_CheckedChanged(object sender, EventArgs e)
        {
            AdjustRunAllTasksButtonState();
        }

        private void chUseEmulatedMOC_CheckedChanged(object sender, EventArgs e)
        {
            updateUIElementDisabling(chUseEmulatedMOC.Checked, lbEmulatedMOCTime, textMOCEmulatedTime);
            comMOCEmulatedTimeZone.Enabled = chUseEmulatedMOC.Checked;
        }

        private void chCancelDayTradingLIMITOrderBeforeMarketClose_CheckedChanged(object sender, EventArgs e)
        {
            updateUIElementDisabling(chCancelDayTradingLIMITOrderBeforeMarketClose.Checked, lbCancelTimeDTOrderBeforeMarketClose, textCancelTimeDTOrderBeforeMarketClose);
            comCancelTimeZoneDTOrderBeforeMarketClose.Enabled = chCancelDayTradingLIMITOrderBeforeMarketClose.Checked;
        }

        private void chCheckForQXAAvailability_CheckedChanged(object sender, EventArgs e)
        {
            // The guard keeps the values loaded during startup from being written back or changing
            // the Windows scheduled tasks.
            if (!isFinishedInitializing) return;
            // This option is global, so every profile gets the same value before all of them are
            // saved.
            foreach (var config in MainConfig.mainConfigs)
                config.isQXAHourlyRestart = chCheckForQXAAvailability.Checked;
            // The scheduled Windows task is created or removed to match the box.
            WindowsScheduler.ManageMonitoringTask(WindowsScheduler.QXA_TaskName, Program.WatchdogArgument, chCheckForQXAAvailability.Checked);
            MainConfig.SaveAllConfigs(mainConfigFilePath);
        }

        private void chCheckForNorgateAvailability_CheckedChanged(object sender, EventArgs e)
        {
            if (!isFinishedInitializing) return;
            foreach (var config in MainConfig.mainConfigs)
                config.isCheckNorgateAvailability = chCheckForNorgateAvailability.Checked;
            WindowsScheduler.ManageMonitoringTask(WindowsScheduler.Norgate_TaskName, Program.NorgateCheckArgument, chCheckForNorgateAvailability.Checked);
            MainConfig.SaveAllConfigs(mainConfigFilePath);
        }

        private void chAutoUpdate_CheckedChanged(object sender, EventArgs e)
        {
            if (!isFinishedInitializing) return;
            foreach (var config in MainConfig.mainConfigs)
                config.autoUpdate = chAutoUpdate.Checked;
            // The updater is started or stopped right away, not at the next launch.
            if (chAutoUpdate.Checked)
                updateHelper.StartAutoUpdater();
            else
                updateHelper.StopAutoUpdater();
            MainConfig.SaveAllConfigs(mainConfigFilePath);
        }

        private void lbNewVersionAvailable_Click(object sender, EventArgs e)
        {
            updateHelper.checkForUpdatesToolStripMenuItem_Click(sender, e);
        }

        private void menuStrip1_Paint(object sender, PaintEventArgs e)
        {
        }

        private void editFuturesMetaDataToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The futures metadata lives beside CyneVex (MetaData\*.csv), edited with CyneVex's editor.
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                // When QXPath is null, GetDirectoryName gives null and the start folder is just
                // the relative "MetaData".
                dlg.InitialDirectory = Path.Combine(Path.GetDirectoryName(mainConfig.QXPath) ?? "", "MetaData");
                dlg.Filter = "CSV files (*.csv)|*.csv|All files (*.*)|*.*";
                dlg.Title = "Select FuturesMeta file";
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    new CyneVex.ui.FuturesMetaDataManager(dlg.FileName, false).Show();
            }
        }

        private void symbolsMappingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Symbols are mapped to broker symbols by CyneVex (Order.BrokerSymbol); its metadata holds them.
            editFuturesMetaDataToolStripMenuItem_Click(sender, e);
        }

        private void exculdeFromAdjustmentToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The dialog and its controls are built in code, and the using block disposes them
            // when it closes.
            using (Form prompt = new Form { Text = "Exclude from adjustment", Width = 360, Height = 300, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent })
            {
                TextBox symbols = new TextBox { Multiline = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill, Text = string.Join(Environment.NewLine, mainConfig.ExcludedSymbolsFromCancelAdjustment) };
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                // Docking is laid out from the last added control backwards, so the button and
                // label take their edges first and the Fill box gets the space left.
                prompt.Controls.Add(symbols);
                prompt.Controls.Add(new Label { Text = "Symbols whose orders are not adjusted or cancelled, one per line:", Dock = DockStyle.Top, Height = 30 });
                prompt.Controls.Add(ok);

                if (prompt.ShowDialog(this) != DialogResult.OK)
                    return;

                // Lines are trimmed, upper-cased, emptied lines dropped and duplicates removed, so
                // " aapl", "AAPL" and "" store just "AAPL".
                mainConfig.ExcludedSymbolsFromCancelAdjustment = symbols.Lines.Select(s => s.Trim().ToUpperInvariant()).Where(s => s.Length > 0).Distinct().ToList();
                // Only the current profile is saved.
                MainConfig.SaveMainConfig(mainConfigFilePath, mainConfig);
            }
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MessageBox.Show($"QXAutotrader{Environment.NewLine}Version {updateHelper.GetCurrentSoftwareVersion()}", "About", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void rollBackToolStripMenuItemToolStripMenuItem_Click(object sender, EventArgs e)
        {
            updateHelper.Rollback();
        }

        private void checkConnectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The address and port shown come from the current profile.
            bool isOpen = checkTWSPort();
            MessageBox.Show($"TWS at {mainConfig.IBIP}:{mainConfig.IBClientPort} is {(isOpen ? "listening" : "not reachable")}.", "Ping TWS", MessageBoxButtons.OK, isOpen ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
        }

        private void openApplicatoinFolder_Click(object sender, EventArgs e)
        {
            // The folder is opened through the shell, so it appears in the file explorer.
            Process.Start(AppDomain.CurrentDomain.BaseDirectory);
        }

        #endregion
    }
}
