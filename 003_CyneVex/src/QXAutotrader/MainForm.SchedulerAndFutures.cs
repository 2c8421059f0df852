/*
 * Covers the form's scheduler wiring, a manual futures-run dialog and the settings save routine,
 * all of which work on the shared `mainConfig` and `mainPersistedDataConfig`. `InitScheduler`
 * gives the `TradingScheduler` singleton a callback that turns each due configuration into an
 * async Run-All task on `TasksQueue`, and routes its status changes to the UI. The futures dialog
 * and the force-run link edit `ScheduledRun` entries in `mainConfig.ScheduledQueue`: they add new
 * runs or move existing ones to a new time. `btnSaveSettings_Click` copies validated form fields
 * into `mainConfig` and mirrors them into `OrderGeneratorEOD` when one exists. It writes both
 * config files only when validation left no errors and the form is not closing.
 * `btnResetScheduler_Click` clears the queue and run history, then reuses that save routine before
 * rebuilding the form.
 */
using AutoUpdaterDotNET;
using Newtonsoft.Json;
using NLog;
using OxyPlot;
using OxyPlot.WindowsForms;
using CyneVex.Helpers;
using CyneVex.Indicators;
using QXAutotrader_net47.Helpers;
using QXAutotrader_net47.Models;
using CyneVex.backend;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;
using System.Xml;
using DataView = System.Data.DataView;
using Debug = System.Diagnostics.Debug;
using Font = System.Drawing.Font;
using File = System.IO.File;
using FormBorderStyle = System.Windows.Forms.FormBorderStyle;
using Formatting = Newtonsoft.Json.Formatting;
using FormWindowState = System.Windows.Forms.FormWindowState;
using Keys = System.Windows.Forms.Keys;
using Message = System.Windows.Forms.Message;
using Random = System.Random;
using Timer = System.Threading.Timer;
using IBApi;
using System.IO.MemoryMappedFiles;


namespace QXAutotrader
{
    public partial class MainForm
    {
        /// <summary>
        /// After the user confirms, moves the first queued run's time to now. Nothing is started
        /// here; the run becomes due and is left to the scheduler's own timing.
        /// </summary>
        private void lbSchedulerStatus_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            DialogResult dialog = MessageBox.Show("Do you want to force-run this task right now?", "Force Run Task", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (dialog == DialogResult.Yes)
            {
                mainConfig.GetFirstScheduledRun().Time = DateTime.Now;
            }
        }

        /// <summary>
        /// Wires the scheduler and then starts it. The callback, the status handler and the email
        /// settings are all assigned before `RunScheduler`, so the first run the scheduler triggers
        /// already sees them.
        /// </summary>
        public void InitScheduler()
        {
            // Invoked by the scheduler with itself as argument. It flags the configuration as
            // running and shows the Waiting status. The actual work is queued rather than run
            // inline, so this callback returns at once.
            TradingScheduler.Instance.runConfigurationAction = (scheduler) => {
                MainConfig configToExecute = scheduler.config;
                configToExecute.isRunAllTaskRunning = true;
                updateUIStatusBySchedulerConfigAndStatus(scheduler, TradingScheduler.Status.Waiting);

                // Wrapping the call in a `Func<Task>` lets `TasksQueue` decide when it starts.
                // `isFromScheduler: true` tells `ProcessRunAllButton` that this call did not come
                // from a button click.
                Func<Task> action = async () => {
                    await ProcessRunAllButton(configToExecute.Id, isFromScheduler: true);
                };


                // The task label uses the configuration name looked up by Id, not the name on
                // `configToExecute`.
                TasksQueue.AddTask(action, "[" + MainConfig.GetConfigById(configToExecute.Id).Name + "] - RunALL button click");
            };

            // `+=` adds to the event rather than replacing it. Each call to `InitScheduler`
            // attaches one more copy of the handler.
            TradingScheduler.Instance.onStatusChange += updateUIStatusBySchedulerConfigAndStatus;

            //Copy email configuration
            TradingScheduler.Instance.emailConfiguration = emailConfiguration;
            
            // Starts the scheduler only after the callback and status handler above are in place.
            TradingScheduler.Instance.RunScheduler();
        }









        /// <summary>
        /// Returns the scheduler to a clean state: retry count zero, next run time
        /// `DateTime.MinValue`, an empty queue, failed flags reset and status READY. It then saves
        /// and reloads the form. If `btnSaveSettings_Click` stops early on an invalid numeric
        /// field, these in-memory resets are not written to disk, but `InitForm` still runs.
        /// </summary>
        void btnResetScheduler_Click(object sender, EventArgs e)
        {
            mainPersistedDataConfig.retryErrorCountScheduler = 0;
            mainPersistedDataConfig.nextRunTime = DateTime.MinValue;
            mainConfig.ScheduledQueue.Clear();
            mainConfig.ResetFailedRunnig();
            mainConfig.SetRunStatusRunning(STATUS_READY);

            // `DateTime.MinValue` is used here as the marker for a task with no recorded
            // successful run.
            foreach (var entry in mainPersistedDataConfig.TasksStatuses)
                entry.Value.LastSuccessfulRunDate = DateTime.MinValue;

            // Passes `formClosing` false so the save takes the normal path and writes the files
            // when there are no validation errors.
            btnSaveSettings_Click(null, null, false);
            InitForm();
        }
        /// <summary>
        /// The manual futures button is enabled only when futures are supported for the configured
        /// QX path and CSI is installed. If either check fails, it is disabled.
        /// </summary>
        public void ChechForFuturesAvailability()
        {
            //check if we have futures subscription
            bool isav = FuturesHelper.Instance.isFuturesSupported(mainConfig.QXPath);
            bool isCsiInstalled = CSIUpdateManager.Instance.IsCsiInstalled();
            btnRunFuturesManually.Enabled = isav && isCsiInstalled;
        }

        /// <summary>
        /// Shows a modal dialog listing each futures time-of-day group and its symbols. Each row
        /// lets the user run the group now, queue it at its next valid time, or queue it at a
        /// custom time. Row indexes are used directly as indexes into `futuresList`, because rows
        /// are added in the same order as that list. All queue changes are saved to disk once the
        /// dialog closes.
        /// </summary>
        private void btnRunFuturesManually_Click(object sender, EventArgs e)
        {
            Form popup = new Form()
            {
                Text = "Manual Futures Scheduler",
                Width = 850,
                Height = 600,
                BackColor = System.Drawing.SystemColors.Control,
                ForeColor = System.Drawing.SystemColors.ControlText,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                StartPosition = FormStartPosition.CenterParent,
                MaximizeBox = false,
                MinimizeBox = false
            };

            // ---- Top: Custom time picker ----
            Panel panelCustom = new Panel
            {
                Dock = DockStyle.Top,
                Height = 60,
                BorderStyle = BorderStyle.FixedSingle,
            };

            Label lblCustom = new Label
            {
                Text = "Custom Execution Time:",
                AutoSize = true,
                Location = new System.Drawing.Point(15, 22),
            };

            // The picker starts five minutes ahead of the current time.
            DateTimePicker dtpCustom = new DateTimePicker
            {
                Format = DateTimePickerFormat.Custom,
                CustomFormat = "ddd MM/dd/yyyy HH:mm",
                Width = 200,
                Location = new System.Drawing.Point(160, 18),
                Value = DateTime.Now.AddMinutes(5),
            };

            Button btnCustomSchedule = new Button()
            {
                Text = "Schedule Selected at Custom Time",
                Location = new System.Drawing.Point(370, 15),
                Size = new System.Drawing.Size(220, 30),
                UseVisualStyleBackColor = true
            };

            panelCustom.Controls.AddRange(new Control[] { lblCustom, dtpCustom, btnCustomSchedule });

            // --- DATA GRID VIEW ---
            DataGridView dgv = new DataGridView
            {
                Dock = DockStyle.Fill,
                BackgroundColor = System.Drawing.SystemColors.Window,
                BorderStyle = BorderStyle.None,
                AllowUserToAddRows = false,
                RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                EnableHeadersVisualStyles = true,
                GridColor = System.Drawing.SystemColors.ControlLight
            };

            // The two text columns come first and the button columns after. The click handler
            // tells the buttons apart by the column `Name` values "btnRunNow" and "btnSchedule".
            dgv.Columns.Add("Time", "Auto Scheduled Time");
            dgv.Columns.Add("Symbols", "Symbols");

            // With `UseColumnTextForButtonValue` set, every row's button shows the column `Text`
            // instead of a per-cell value.
            DataGridViewButtonColumn btnRunNowCol = new DataGridViewButtonColumn
            {
                HeaderText = "Action",
                Text = "Run Now",
                Name = "btnRunNow",
                UseColumnTextForButtonValue = true
            };

            DataGridViewButtonColumn btnScheduleCol = new DataGridViewButtonColumn
            {
                HeaderText = "Queue",
                Text = "Schedule",
                Name = "btnSchedule",
                UseColumnTextForButtonValue = true
            };

            dgv.Columns.AddRange(btnRunNowCol, btnScheduleCol);

            // Takes a list snapshot of the futures map. Each key is passed as a time of day to
            // `GetNextValidFuturesRunFromTimeOfDay`, and each value is the symbol list run at that
            // time.
            var futuresList = mainConfig.FuturesSymbols.ToList();
            foreach (var entry in futuresList)
            {
                // The displayed time is the next valid futures run for that entry's time of day,
                // worked out when the dialog opens.
                DateTime nextRun = DateManagement.GetNextValidFuturesRunFromTimeOfDay(entry.Key);
                dgv.Rows.Add(nextRun.ToString("ddd MM/dd/yyyy HH:mm"), string.Join(", ", entry.Value));
            }

            // --- SCHEDULE SELECTION ROW ---
            btnCustomSchedule.Click += (s, args) => {
                // Custom scheduling needs a selected row, which supplies the symbol list. Only the
                // time comes from the picker.
                if (dgv.SelectedRows.Count == 0) {
                    MessageBox.Show("Please select a row from the list to get the symbols.");
                    return;
                }
                // Full-row selection means the first selected row identifies one futures entry.
                int selectedIndex = dgv.SelectedRows[0].Index;
                var symbols = futuresList[selectedIndex].Value;
                DateTime customTime = dtpCustom.Value;
                // Looks for a queued futures run with the same symbols, compared as sets and
                // ignoring case. For example, {"ES","nq"} matches {"NQ","es"}. The equal counts
                // plus `Except` in both directions rule out subset matches. The run's date is not
                // compared, so the first matching run is moved whatever day it was on.
                var existing = mainConfig.ScheduledQueue.FirstOrDefault(x =>
            x.Type == TradingScheduler.ScheduledType.Futures &&
            x.SymbolsToRun != null &&
            symbols != null &&
            x.SymbolsToRun.Count == symbols.Count &&
            !x.SymbolsToRun.Except(symbols, StringComparer.OrdinalIgnoreCase).Any() &&
            !symbols.Except(x.SymbolsToRun, StringComparer.OrdinalIgnoreCase).Any());
                // With no matching run, a new one is added. With a match, only its time changes,
                // so the queue never holds two runs for the same set from this button.
                if (existing == null)
                {
                    // No exact match found — create new
                    mainConfig.ScheduledQueue.Add(new TradingScheduler.ScheduledRun
                    {
                        SymbolsToRun = symbols,
                        Time = customTime,
                        Type = TradingScheduler.ScheduledType.Futures,
                    });
                    MessageBox.Show($"Successfully scheduled for {customTime:ddd MM/dd HH:mm}");
                }
                else
                {
                    // Exact same symbols — just update the time
                    existing.Time = customTime;
                    MessageBox.Show($"Updated existing run to {customTime:ddd MM/dd HH:mm}");
                }

                    // Closes the dialog right after scheduling. Saving happens in the outer method
                    // once `ShowDialog` returns.
                    popup.Close();
            };

            // --- EXECUTION ROW ---
            dgv.CellContentClick += (s, args) =>
            {
                // Header clicks report `RowIndex` -1, and the upper bound keeps the index inside
                // `futuresList`.
                if (args.RowIndex < 0 || args.RowIndex >= futuresList.Count) return;

                var targetEntry = futuresList[args.RowIndex];

                // Run Now uses the same set match as the custom button. It either adds a run due
                // now or pulls an existing matching run forward to now, then closes the dialog.
                if (dgv.Columns[args.ColumnIndex].Name == "btnRunNow")
                {
                    var existing = mainConfig.ScheduledQueue.FirstOrDefault(x =>
                x.Type == TradingScheduler.ScheduledType.Futures &&
                x.SymbolsToRun != null &&
                targetEntry.Value != null &&
                x.SymbolsToRun.Count == targetEntry.Value.Count &&
                !x.SymbolsToRun.Except(targetEntry.Value, StringComparer.OrdinalIgnoreCase).Any() &&
                !targetEntry.Value.Except(x.SymbolsToRun, StringComparer.OrdinalIgnoreCase).Any());
                    // The new run holds the same list object as the config entry, unlike
                    // `UpsertFuturesRun`, which copies it.
                    if (existing == null) {
                        mainConfig.ScheduledQueue.Add(new TradingScheduler.ScheduledRun
                        {
                            SymbolsToRun = targetEntry.Value,
                            Time = DateTime.Now,
                            Type = TradingScheduler.ScheduledType.Futures,

                        });
                    } else {
                        existing.Time = DateTime.Now;
                    }
                    MessageBox.Show("Executing immediately.");
                    popup.Close();
                }
                else if (dgv.Columns[args.ColumnIndex].Name == "btnSchedule")
                {
                    // Schedule queues the group at its next valid time and leaves the dialog open
                    // so more rows can be queued.
                    List<string> symbols = targetEntry.Value;
                    DateTime scheduledTime = DateManagement.GetNextValidFuturesRunFromTimeOfDay(targetEntry.Key);

                    UpsertFuturesRun(mainConfig, scheduledTime, symbols);

                    // A run falling on a Friday also gets a copy one day later. For example,
                    // Friday at 17:00 also adds Saturday at 17:00. `UpsertFuturesRun` matches by
                    // date, so these become two separate entries.
                    if (scheduledTime.DayOfWeek == DayOfWeek.Friday)
                    {
                        DateTime saturdayTime = scheduledTime.AddDays(1);
                        UpsertFuturesRun(mainConfig, saturdayTime, symbols);
                    }

                    // Orders the queue by time, earliest first, after the one or two upserts.
                    mainConfig.ScheduledQueue.Sort((TradingScheduler.ScheduledRun a, TradingScheduler.ScheduledRun b) => a.Time.CompareTo(b.Time));

                    MessageBox.Show(scheduledTime.DayOfWeek == DayOfWeek.Friday
                        ? "Friday and Saturday (Pre-load) scheduled/updated." : "Run scheduled/updated.");
                }
            };

            // The fill-docked grid is added before the top-docked panel. WinForms docks the
            // last-added control first, so the panel takes its strip and the grid fills the rest.
            popup.Controls.Add(dgv);
            popup.Controls.Add(panelCustom);
            // Blocks until the dialog closes. The form is then disposed, since `ShowDialog` does
            // not dispose it.
            popup.ShowDialog();
            popup.Dispose();

            // Persist the queue changes made in the dialog
            MainConfig.SaveMainConfig(mainConfigFilePath, mainConfig);
            // Both files are written every time the dialog closes, even when nothing was
            // scheduled.
            MainPersistedData.SavePersistedData(mainPersistedDataFilePath, mainPersistedDataConfig);
        }
        /// <summary>
        /// Adds a futures run or moves an existing one. A match needs the same calendar date, the
        /// futures type, the same symbol count, and no queued symbol missing from `symbols`
        /// (case-insensitive). For example, a queued {"ES","NQ"} at 16:00 and a call for
        /// {"nq","es"} at 17:00 on the same day moves that run to 17:00. A call on another date
        /// adds a new entry.
        /// </summary>
        private void UpsertFuturesRun(MainConfig config, DateTime time, List<string> symbols)
        {
            var existing = config.ScheduledQueue.FirstOrDefault(x =>
            x.Time.Date == time.Date &&
            x.Type == TradingScheduler.ScheduledType.Futures &&
            x.SymbolsToRun != null &&
            x.SymbolsToRun.Count == symbols.Count &&
            !x.SymbolsToRun.Except(symbols, StringComparer.OrdinalIgnoreCase).Any());

            if (existing != null)
            {
                existing.Time = time;
            }
            else
            {
                // Copies the symbol list, so later edits to the caller's list do not change the
                // queued run.
                config.ScheduledQueue.Add(new TradingScheduler.ScheduledRun
                {
                    Time = time,
                    SymbolsToRun = new List<string>(symbols),
                    Type = TradingScheduler.ScheduledType.Futures
                });
            }
        }

        /// <summary>
        /// Copies form fields into `mainConfig` one by one. Each field whose check fails keeps its
        /// old value and records a validation error. A non-positive numeric spinner aborts the
        /// whole save with a message, but fields assigned before it stay changed in memory and are
        /// not written to disk. Disk writes and UI refreshes happen only at the end, when no
        /// validation errors remain and `formClosing` is false.
        /// </summary>
        void btnSaveSettings_Click(object sender, EventArgs e, bool formClosing = false)
        {
            Log.Instance.AddToLog($"BtnSAVE - {mainConfig.Name} : Clicked");

            Cursor.Current = Cursors.WaitCursor;

            // Clears errors from any earlier save, so only failures from this pass stop the write
            // at the end.
            if (controlsErrorValidation != null)
                controlsErrorValidation.Clear();

            if (!HasSpecialSymbols(textIBAccount.Text, lbIBAccount))
            {
                RemoveValidationError(lbIBAccount);
                mainConfig.IBAccount = textIBAccount.Text;
            }

            // The value is parsed only after both the empty check and the numeric check pass, so
            // `int.Parse` does not see rejected text.
            if (!IsEmpty(textIBClientID.Text, lbClientID) && IsNumeric(textIBClientID.Text, lbClientID, 1))
            {
                RemoveValidationError(lbClientID);
                mainConfig.IBClientID = int.Parse(textIBClientID.Text);
            }

            if (!IsEmpty(textIBClientIP.Text, lbTWSClientIP) && IsValidIPAddress(textIBClientIP.Text, lbTWSClientIP))
            {
                RemoveValidationError(lbTWSClientIP);
                mainConfig.IBIP = textIBClientIP.Text;
            }

            if (!IsEmpty(textIBClientPort.Text, lbClientPort) && IsNumeric(textIBClientPort.Text, lbClientPort, 7947))
            {
                RemoveValidationError(lbClientPort);
                mainConfig.IBClientPort = int.Parse(textIBClientPort.Text);
            }


            mainConfig.QXPath = textQXPath.Text;


            // Scheduler start time is read only while the scheduler checkbox is ticked. Otherwise
            // the stored time stays as it was.
            if (chEnableScheduler.Checked && !IsEmpty(textQXStartTime.Text.Trim(), labelSchedulerStartTime) && IsValidTime(textQXStartTime.Text.Trim(), "yyyy-MM-dd", labelSchedulerStartTime, out DateTime validTime))
            {
                RemoveValidationError(labelSchedulerStartTime);
                mainConfig.QXStartTime = validTime;
            }

            if (chUseEmulatedMOC.Checked && !IsEmpty(textMOCEmulatedTime.Text.Trim(), lbEmulatedMOCTime) && IsValidTime(textMOCEmulatedTime.Text.Trim(), "yyyy-MM-dd", lbEmulatedMOCTime, out validTime))
            {
                RemoveValidationError(lbEmulatedMOCTime);
                mainConfig.MOCEmulatedTime = validTime;
            }




            if (chCancelDayTradingLIMITOrderBeforeMarketClose.Checked && !IsEmpty(textCancelTimeDTOrderBeforeMarketClose.Text.Trim(), lbCancelTimeDTOrderBeforeMarketClose) && IsValidTime(textCancelTimeDTOrderBeforeMarketClose.Text.Trim(), "yyyy-MM-dd", lbCancelTimeDTOrderBeforeMarketClose, out validTime))
            {
                RemoveValidationError(lbCancelTimeDTOrderBeforeMarketClose);
                mainConfig.CancelDTOrderBeforeMarketCloseTime = validTime;
            }


            // The name is taken only when it is non-empty and passes the special-symbol check.
            if (!HasSpecialSymbols(textConfigName.Text, lbConfigName) && !IsEmpty(textConfigName.Text, lbConfigName))
            {
                RemoveValidationError(lbConfigName);
                mainConfig.Name = textConfigName.Text;
            }

            mainConfig.TraderWorkstationPath = textTraderWorkstationPath.Text;

            if (!HasSpecialSymbols(textTraderWorkstationLogin.Text, lbTWSLogin))
            {
                RemoveValidationError(lbTWSLogin);
                mainConfig.TraderWorkstationLogin = textTraderWorkstationLogin.Text;
            }

            // This and the following spinner checks return early. The cursor reset and the disk
            // write at the end of the method are then skipped.
            if (numCheckEmailInterval.Value <= 0)
            {
                MessageBox.Show(
                    "Email Check Interval must be greater than zero.",
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return; // Stop saving if it's not greater than 0
            }
            mainConfig.minutesIntervalEmailCheck = (int)numCheckEmailInterval.Value;

            if (numSchedulerRetryDelayMinutes.Value <= 0)
            {
                MessageBox.Show(
                    "Scheduler Retry Delay must be greater than zero.",
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return; // Stop saving if it's not greater than 0
            }
            mainConfig.schedulerRetryDelayMinutes = (int)numSchedulerRetryDelayMinutes.Value;

            mainConfig.AllowTWSToRestart = cbRestartTws.Checked;

            mainConfig.IsShowOnlySelectedAccountInReport = chIsShowOnlySelectedAccountInReport.Checked;

            if (nmMinutesBeforeRerRun.Value <= 0)
            {
                MessageBox.Show(
                    "Minutes Before ReRun must be greater than zero.",
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return; // Stop saving if it's not greater than 0
            }
            mainConfig.minutesBeforeReRun = (int)nmMinutesBeforeRerRun.Value;

            if (counterMaxNumOfRetriesTWS.Value <= 0 )
            {
                MessageBox.Show(
                    "Max Retries for TWS must be greater than zero.",
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return; // Stop saving if it's not greater than 0
            }
            mainConfig.counterMaxNumOfRetriesTWS = (int)counterMaxNumOfRetriesTWS.Value;

            if (counterMaxNumOfRetriesAutotrader.Value <= 0)
            {
                MessageBox.Show(
                    "Max Retries for Autotrader must be greater than zero.",
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return; // Stop saving if it's not greater than 0
            }
            mainConfig.counterMaxNumOfRetriesAutotrader = (int)counterMaxNumOfRetriesAutotrader.Value;


            mainConfig.QXSuiteToRun = textQXSuiteToRun.Text;
            mainConfig.PolygonIOAPIKey = textPolygonIOLicense.Text;
            mainConfig.AllowRunScheduler = chEnableScheduler.Checked;
            mainConfig.PrimaryExchangePath = textPrimaryExchangePath.Text;

            // When the scheduler is enabled on a normal save, the queue is cleared and the next
            // run time is set to `MinValue`. This also drops any futures runs added through the
            // manual dialog. On form closing, the queue is left untouched and only a log line is
            // written.
            if (mainConfig.AllowRunScheduler)
            {
                if (!formClosing)
                {
                    MainPersistedData mainPersistedData = MainPersistedData.GetMainPersistedConfigById(this.mainConfig.Id);
                    mainConfig.ScheduledQueue.Clear();
                    mainPersistedData.nextRunTime = DateTime.MinValue;
                }
                else
                {
                    Log.Instance.AddToLog($"SCHEDULER - {mainConfig.Name} : Currently Running, cannot change the time");
                }
            }
            else
            {
                // Disabling the scheduler marks the task as done and blanks the status label, this
                // config's status text, and cell 1 of its row in the selector grid. The row is
                // found by the config's position in `mainConfigs`.
                mainConfig.doneWithTheTask = true;
                lbSchedulerStatus.Text = "Nothing is scheduled to run.";
                dgMainConfigSelector.Rows[MainConfig.mainConfigs.IndexOf(mainConfig)].Cells[1].Value = "";
                mainConfig.statusText = "";
            }


            // Only the exact combo text "Yes" gives true; any other text gives false.
            mainConfig.AutoAdjustments = comIBAutoadjustments.Text == "Yes";

            if (!IsEmpty(textAdjustmentThresholdPercent.Text, labelAdjustTreshHold) && IsValidFloat(textAdjustmentThresholdPercent.Text.Trim(), labelAdjustTreshHold, 0))
            {
                RemoveValidationError(labelAdjustTreshHold);
                // A comma is turned into a dot before parsing with the invariant culture, so "2,5"
                // and "2.5" both give 2.5.
                mainConfig.AdjustmentsPercent = float.Parse(textAdjustmentThresholdPercent.Text.Trim().Replace(',', '.'), CultureInfo.InvariantCulture);
            }

            if (chShortCancelAdjustOrdersEntry.Checked && !IsEmpty(textAdjustmentTresholdCancellingShort.Text, labelAdjustmentTresholdCancellingShort) && IsValidFloat(textAdjustmentTresholdCancellingShort.Text.Trim(), labelAdjustmentTresholdCancellingShort, 0))
            {
                RemoveValidationError(labelAdjustmentTresholdCancellingShort);
                mainConfig.AdjustmentsCancellingPercentShort = float.Parse(textAdjustmentTresholdCancellingShort.Text.Trim().Replace(',', '.'), CultureInfo.InvariantCulture);
            }

            if (chLongCancelAdjustOrdersEntry.Checked && !IsEmpty(textAdjustmentTresholdCancellingLong.Text, labelAdjustmentTresholdCancellingLong) && IsValidFloat(textAdjustmentTresholdCancellingLong.Text.Trim(), labelAdjustmentTresholdCancellingLong, 0))
            {
                RemoveValidationError(labelAdjustmentTresholdCancellingLong);
                mainConfig.AdjustmentsCancellingPercentLong = float.Parse(textAdjustmentTresholdCancellingLong.Text.Trim().Replace(',', '.'), CultureInfo.InvariantCulture);
            }


            mainConfig.AutoTransmitOrders = comIBAutoTransmitOrders.Text == "Yes";
            mainConfig.CancelExistingOrders = comIBCancelExistingOrders.Text == "Yes";
            mainConfig.AllowTWSToRestart = cbRestartTws.Checked;

            // Text matching none of the cases leaves `AutoSubitOrdersFor` at its previous value.
            switch (comIBAutoSubmitOrders.Text)
            {
                case "All":
                    mainConfig.AutoSubitOrdersFor = SumbitOrdersFor.All;
                    break;
                case "Futures Only":
                    mainConfig.AutoSubitOrdersFor = SumbitOrdersFor.Futures;
                    break;
                case "Stocks Only":
                    mainConfig.AutoSubitOrdersFor = SumbitOrdersFor.Stocks;
                    break;
                case "FOREX Only":
                    mainConfig.AutoSubitOrdersFor = SumbitOrdersFor.FOREX;
                    break;
                case "Futures and Stocks":
                    mainConfig.AutoSubitOrdersFor = SumbitOrdersFor.FuturesAndStocks;
                    break;
                case "Futures and FOREX":
                    mainConfig.AutoSubitOrdersFor = SumbitOrdersFor.FuturesAndFOREX;
                    break;
                case "Stocks and FOREX":
                    mainConfig.AutoSubitOrdersFor = SumbitOrdersFor.StocksAndFOREX;
                    break;
                case "None":
                    mainConfig.AutoSubitOrdersFor = SumbitOrdersFor.None;
                    break;
            }

            mainConfig.MOCEmulatedTimeZone = comMOCEmulatedTimeZone.Text;
            mainConfig.UseEmulatedMOC = chUseEmulatedMOC.Checked;
            mainConfig.CancelDTOrderBeforeMarketClose = chCancelDayTradingLIMITOrderBeforeMarketClose.Checked;
            mainConfig.CancelDTOrderBeforeMarketCloseTimeZone = comCancelTimeZoneDTOrderBeforeMarketClose.Text;
            mainConfig.SendDTOrdersNext = chSendDTOrdersNext.Checked;
            // The password box text is encrypted on every save, and the flag records that the
            // stored value is encrypted.
            mainConfig.TraderWorkstationPassword = EncryptionHelper.EncryptString(textTraderWorkstationPassword.Text);
            mainConfig.IsPasswordEncrypted = true;

            mainConfig.UseEmulatedMOC = chUseEmulatedMOC.Checked;
            if (OrderGeneratorEOD != null)
                OrderGeneratorEOD.UseEmulatedMOC = mainConfig.UseEmulatedMOC;


            mainConfig.CancelDTOrderBeforeMarketClose = chCancelDayTradingLIMITOrderBeforeMarketClose.Checked;
            if (OrderGeneratorEOD != null)
                OrderGeneratorEOD.IsCancelDTOrderBeforeMarketClose = mainConfig.CancelDTOrderBeforeMarketClose;

            mainConfig.allowAutomaticExecutionOnRestart = chAllowAutomaticExecutionOnRestart.Checked;

            mainConfig.ShortCancelAdjustOrdersEntry = chShortCancelAdjustOrdersEntry.Checked;
            mainConfig.LongCancelAdjustOrdersEntry = chLongCancelAdjustOrdersEntry.Checked;

            mainConfig.AllowCrossOrderCheck = chAllowCheckCrossOrders.Checked;

            mainConfig.CrossRelatedDelayAfterOpen = numCrossRelatedDelayAfterOpen.Value;

            if (chEnableScheduler.Checked)
            {
                mainConfig.Task1SchedulerRunQX = chSchedulerStartQXandGenerateOrders.Checked;
                mainConfig.Task2SchedulerSendOrdersToTWS = chSchedulerSendLastOrdersToTWS.Checked;
            }

            // Slots 0 and 1 of `TasksStatuses` follow the two task checkboxes even when the
            // scheduler is disabled. The `mainConfig` task flags above change only when it is
            // enabled.
            mainPersistedDataConfig.TasksStatuses[0].Scheduled = chSchedulerStartQXandGenerateOrders.Checked;
            mainPersistedDataConfig.TasksStatuses[1].Scheduled = chSchedulerSendLastOrdersToTWS.Checked;

            mainConfig.CheckForSuiteNameOnLoadingOrders = chCheckSuiteConfigNameOnLoadOrders.Checked;

            mainConfig.CheckForNorgateLastUpdateTime = chCheckForNorgateLastUpdateTime.Checked;

            // A generator that already exists gets the new settings straight away instead of
            // waiting for a reload.
            if (OrderGeneratorEOD != null)
            {
            OrderGeneratorEOD.IBPort = mainConfig.IBClientPort;
            OrderGeneratorEOD.IBHost = mainConfig.IBIP;
            OrderGeneratorEOD.IBClientID = mainConfig.IBClientID;
            OrderGeneratorEOD.IBAccount = mainConfig.IBAccount;
            OrderGeneratorEOD.IBAuthorizeLiveTrading = true;
            OrderGeneratorEOD.IBAutoSubmitOrders = mainConfig.AutoSubitOrdersFor;
            OrderGeneratorEOD.IBAutoTransmit = mainConfig.AutoTransmitOrders;
            OrderGeneratorEOD.IBCancelOrders = mainConfig.CancelExistingOrders;
            OrderGeneratorEOD.IBAutoAdjustment = mainConfig.AutoAdjustments;
            // The config keeps the adjustment threshold as a percentage, and the generator gets a
            // fraction: 2.5 becomes 0.025. The short and long cancel percentages are passed as
            // stored.
            OrderGeneratorEOD.AdjustmentsPercent = mainConfig.AdjustmentsPercent / 100;
            OrderGeneratorEOD.ShortAdjustmentsPercent = mainConfig.AdjustmentsCancellingPercentShort;
            OrderGeneratorEOD.LongAdjustmentsPercent = mainConfig.AdjustmentsCancellingPercentLong;
            // Builds "yyyyMMdd HH:mm:ss zone" from the date returned by `GetDTEntryDate` and only
            // the time-of-day of the stored MOC time.
            OrderGeneratorEOD.MOCEmulatedTime = GetDTEntryDate().ToString("yyyyMMdd") + " " + mainConfig.MOCEmulatedTime.ToString("HH:mm:ss") + " " + mainConfig.MOCEmulatedTimeZone;
            OrderGeneratorEOD.CancelDTOrderBeforeMarketCloseTime = GetDTEntryDate().ToString("yyyyMMdd") + " " + mainConfig.CancelDTOrderBeforeMarketCloseTime.ToString("HH:mm:ss") + " " + mainConfig.CancelDTOrderBeforeMarketCloseTimeZone;
            OrderGeneratorEOD.UseEmulatedMOC = mainConfig.UseEmulatedMOC;
            OrderGeneratorEOD.IsCancelDTOrderBeforeMarketClose = mainConfig.CancelDTOrderBeforeMarketClose;


            OrderGeneratorEOD.sendEmailsSettings = emailConfiguration.SendEmailsSettings;
            OrderGeneratorEOD.LastHTMLOrderFile = LastHTMLOrderFile;
            OrderGeneratorEOD.SendDTOrdersNextDay = mainConfig.SendDTOrdersNext;
            OrderGeneratorEOD.AllowCancelAdjustmentShort = mainConfig.ShortCancelAdjustOrdersEntry;
            OrderGeneratorEOD.AllowCancelAdjustmentLong = mainConfig.LongCancelAdjustOrdersEntry;
            OrderGeneratorEOD.IsAllowCheckCrossRelatedOrders = mainConfig.AllowCrossOrderCheck;
            OrderGeneratorEOD._mainConfigName = mainConfig.Name;
            OrderGeneratorEOD.ShowOnlyCurrentAccountInReport = mainConfig.IsShowOnlySelectedAccountInReport;
            }


            mainConfig.TraderWorkstationPassword = EncryptionHelper.EncryptString(textTraderWorkstationPassword.Text);
            mainConfig.IsPasswordEncrypted = true;


            // `SelectedItem` is converted with `ToString`, so the combo must have an item selected
            // here.
            mainConfig.BrokerType = cbBrokerType.SelectedItem.ToString();
            mainConfig.schwabAccountNumber = txtSchwabAccountNumber.Text;
            mainConfig.schwabSafeMode = chSchwabSafeMode.Checked;

            // The final step runs only if every validated field passed and the form is not
            // closing. In that case it takes a settings snapshot, refreshes the config selector,
            // tabs and task states, and then writes both files.
            if (controlsErrorValidation.Count == 0 && !formClosing)
            {
                initialSettings = GenerateSettingsHashSet(); // For future comparison
                SupportEnableCheckBoxes(mainConfig, true); //Activate Sequence Panel customize


                dgMainConfigSelectorUpdate(); //Update highlight
                CreateConfigTabs();

                // Task states are updated from the current paths before saving, so the persisted
                // data written next includes them.
                UpdateTasksStateBasedOnPaths(MainPersistedData.GetMainPersistedConfigById(mainConfig.Id), mainConfig);


                MainConfig.SaveMainConfig(mainConfigFilePath, mainConfig);
                MainPersistedData.SavePersistedData(mainPersistedDataFilePath, mainPersistedDataConfig);

                MessageBox.Show("Saved successfully!", "Success", MessageBoxButtons.OK,
                                MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
            }

            // Restores the normal cursor on every path that reaches the end, including saves
            // blocked by validation errors.
            Cursor.Current = Cursors.Default;
        }
    }
}
