/*
 * Manages the trading configs that the main form shows as grid rows and log tabs, and holds
 * helpers for status display, task cancellation, run-time labels, e-mailing logs and an intraday
 * candlestick plot. The static list MainConfig.mainConfigs is the source for all of these. Grid
 * row i stands for list entry i, while log tabs are keyed by the config Id. The fields mainConfig
 * and mainPersistedDataConfig hold the current selection, and add, copy, delete and selection
 * handlers reassign them before calling RefreshUI. The isUpdatingDG flag is shared between the
 * grid rebuild and the selection handler, so that rebuilding rows does not switch the current
 * config.
 */
using NLog;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;
using CyneVex.backend;
using CyneVex.Helpers;
using QXAutotrader.Helpers;
using QXAutotrader.backend;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Reflection;
using System.Security.Policy;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;
using QXAutotrader_net47.Helpers;
using FormsTimer = System.Windows.Forms.Timer;


namespace QXAutotrader
{
    public partial class MainForm : Form
    {

        /// <summary>
        /// Start/bring TWS to foreground.
        /// </summary>
        private async Task StartTraderWorkstationAsync()
        {
            // When restarts are disabled, the method returns at once without logging, so the
            // awaiting caller continues immediately.
            if (!mainConfig.AllowTWSToRestart) return;

            AddToLog("Initiating Stable TWS Restart...");
            // The configured password is decrypted into a local only here, just before it is
            // handed to the restart helper.
            string decryptedPassword = QXAutotrader_net47.Helpers.EncryptionHelper.DecryptString(mainConfig.TraderWorkstationPassword);

            // Call the robust helper from indicator library
            bool success = await CyneVex.Helpers.TwsLifecycleHelper.RestartAndLoginAsync(
                mainConfig.TraderWorkstationPath,
                mainConfig.TraderWorkstationLogin,
                decryptedPassword
            );

            // The helper's boolean result decides the path. On success, the five-second delay
            // means an awaiting caller resumes about five seconds later. On failure, the method
            // only logs; it adds no delay and throws nothing.
            if (success)
            {
                AddToLog("TWS Restart Sequence Finished. Waiting for API connection...");
                // Give API ports a moment to open before QX tries to connect
                await Task.Delay(5000);
            }
            else
            {
                AddToLog("TWS Restart Sequence FAILED. Check logs.");
            }
        }


        /// <summary>
        /// Update datagrid on data change
        /// </summary>
        private void dgMainConfigSelectorUpdate()
        {
            // Re-entry guard. While it is set, dgMainConfigSelector_SelectionChanged also ignores
            // the selection events that Rows.Clear and Rows.Add raise.
            if (isUpdatingDG) return;
            isUpdatingDG = true;
            // Layout stays suspended for the whole rebuild and is resumed in the finally block,
            // together with clearing the guard.
            dgMainConfigSelector.SuspendLayout();

            try
            {
                // Rows are kept in the same order as mainConfigs. setStatusDg, DeleteConfig and
                // the selection handler all index rows and configs with the same number.
                int configCount = MainConfig.mainConfigs.Count;

                // If row count doesn't match, rebuild everything to be safe
                if (dgMainConfigSelector.Rows.Count != configCount)
                {
                    // A count mismatch (for example 3 rows against 4 configs after an add)
                    // triggers a full rebuild into 4 rows. The return below still runs the finally
                    // block, so layout resumes and the flag is cleared.
                    dgMainConfigSelector.Rows.Clear();
                    foreach (var config in MainConfig.mainConfigs)
                    {
                        // Rows.Add returns the new row's index, which is used for styling. The
                        // columns are name, scheduler status text and run status, in that order.
                        int index = dgMainConfigSelector.Rows.Add(
                            config.Name,
                            config.statusText,
                            config.runStatusRunning);

                        // A row is styled as failed only when its run status equals STATUS_FAILED
                        // exactly; every other status gets the normal colours.
                        UpdateRowStyle(index, config.runStatusRunning == STATUS_FAILED);
                    }
                    return;
                }

                // Update only changed values in place
                for (int i = 0; i < configCount; i++)
                {
                    // With equal counts, all three cells of every row are rewritten, whether or
                    // not their values changed.
                    var config = MainConfig.mainConfigs[i];

                    dgMainConfigSelector.Rows[i].Cells[0].Value = config.Name;
                    dgMainConfigSelector.Rows[i].Cells[1].Value = config.statusText;
                    dgMainConfigSelector.Rows[i].Cells[2].Value = config.runStatusRunning;

                    // The style is reapplied on every pass, so a row whose config left the failed
                    // state returns to black.
                    UpdateRowStyle(i, config.runStatusRunning == STATUS_FAILED);
                }
            }
            finally
            {
                dgMainConfigSelector.ResumeLayout();
                isUpdatingDG = false;
            }
        }


        /// <summary>
        /// The selection colours are set as well as the normal text colour, so a failed row stays
        /// red with a pink background while selected. Otherwise a selected row shows black on light
        /// gray.
        /// </summary>
        private void UpdateRowStyle(int rowIndex, bool isFailed)
        {
            var style = dgMainConfigSelector.Rows[rowIndex].DefaultCellStyle;

            style.ForeColor = isFailed ? Color.Red : Color.Black;
            style.SelectionForeColor = isFailed ? Color.Red : Color.Black;
            style.SelectionBackColor = isFailed ? Color.LightPink : Color.LightGray;
        }




        private void handleCellRightClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Only right-clicks on data rows open the menu. Header clicks arrive with RowIndex -1
            // and are ignored.
            if (e.Button != MouseButtons.Right || e.RowIndex < 0) return;

            var contextMenuStrip = new ContextMenuStrip();
            // A new menu is built on every click. Its disposal is posted through BeginInvoke, so
            // the menu is not disposed while its own Closed event is still being raised.
            contextMenuStrip.Closed += (s, args) => BeginInvoke(new Action(contextMenuStrip.Dispose));

            // The Copy and Delete lambdas capture the row index of the clicked cell at the time
            // the menu opened.
            contextMenuStrip.Items.Add("Add New", null, (s, args) => AddConfig());
            contextMenuStrip.Items.Add("Copy Selected", null, (s, args) => CopyConfig(e.RowIndex));
            contextMenuStrip.Items.Add("Delete Selected", null, (s, args) => DeleteConfig(e.RowIndex));

            contextMenuStrip.Show(Cursor.Position);
        }

        /// <summary>
        /// Makes the new config current and creates its persisted data under the new config's Id.
        /// RefreshUI then sees one more config than rows and rebuilds the grid and tabs.
        /// </summary>
        private void AddConfig()
        {
            mainConfig = MainConfig.AddConfig();
            mainPersistedDataConfig = MainPersistedData.AddPersistedDataConfig(mainConfig.Id);
            RefreshUI();
        }

        private void CopyConfig(int index)
        {
            // The source is the current config, located by its Id. The persisted data is copied
            // first because the next line replaces mainConfig with the copy. Reversing the two
            // lines would make the persisted-data lookup find the copy's index instead of the
            // source's.
            mainPersistedDataConfig = MainPersistedData.CopyConfig(MainConfig.GetConfigIndexById(mainConfig.Id));
            mainConfig = MainConfig.CopyConfig(MainConfig.GetConfigIndexById(mainConfig.Id));
            // Relinks the copied persisted data to the new config's Id, so that
            // GetMainPersistedConfigById can find it later.
            mainPersistedDataConfig.Id = mainConfig.Id;
            // Both the new config and its persisted data are saved before the UI is rebuilt.
            MainConfig.SaveMainConfig(mainConfigFilePath, mainConfig);
            MainPersistedData.SavePersistedData(mainPersistedDataFilePath, mainPersistedDataConfig);
            RefreshUI();
        }


        private void DeleteConfig(int index)
        {

            // Deleting is refused when one config is left, because the code below picks a
            // neighbour from the list after removal and needs at least one entry.
            if (MainConfig.mainConfigs.Count == 1)
            {
                MessageBox.Show("You cannot remove the last config",
                   "Remove Config", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            };

            // Any answer other than Yes leaves everything unchanged.
            if (MessageBox.Show("Are you sure?",
                        "Remove Config", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) != DialogResult.Yes)
            {
                return;
            }

            // The config is read before it is removed from the list, so its Id is still available
            // for removing the matching persisted data.
            MainConfig config = MainConfig.mainConfigs[index];
            MainPersistedData.RemoveConfig(config.Id);
            MainConfig.RemoveConfig(index);

            // The previous row becomes current. Deleting index 2 selects index 1. Deleting index 0
            // is clamped to 0 by Math.Max, which is now the config that used to sit at index 1.
            mainConfig = MainConfig.mainConfigs[Math.Max(0, index - 1)];
            mainPersistedDataConfig = MainPersistedData.GetMainPersistedConfigById(mainConfig.Id);

            // The newly current config and its persisted data are saved.
            MainConfig.SaveMainConfig(mainConfigFilePath, mainConfig);
            MainPersistedData.SavePersistedData(mainPersistedDataFilePath, mainPersistedDataConfig);

            RefreshUI();

        }


        /// <summary>
        /// The order matters: the grid is synced to the list first, then the form is reinitialised
        /// from the current config, then the log tabs are matched to the list.
        /// </summary>
        private void RefreshUI()
        {
            dgMainConfigSelectorUpdate();
            InitForm();
            CreateConfigTabs();
        }


        private void dgMainConfigSelector_SelectionChanged(object sender, EventArgs e)
        {
            // Selection changes raised during a grid rebuild, or with no row selected, are
            // ignored.
            if (isUpdatingDG || dgMainConfigSelector.SelectedRows.Count == 0) return;

            int index = dgMainConfigSelector.SelectedRows[0].Index;

            // The bounds check skips a selected row that has no matching config, for example while
            // rows and list are briefly out of step.
            if (index >= 0 && index < MainConfig.mainConfigs.Count)
            {
                mainConfig = MainConfig.mainConfigs[index];
                mainPersistedDataConfig = MainPersistedData.GetMainPersistedConfigById(mainConfig.Id);

                InitForm();
                // Relies on the log tabs being in the same order as the configs, with the general
                // log tab last, as CreateConfigTabs lays them out.
                if (index < tabControlUserLog.TabPages.Count)
                    tabControlUserLog.SelectedIndex = index;
            }
        }



        /// <summary>
        /// Writes the run status to the list entry and, when the Ids match, to mainConfig. It then
        /// updates grid cell 2 and the row colours, and saves the config. configIdx must be valid
        /// for both the list and the grid rows, because neither is bounds-checked.
        /// </summary>
        private void setStatusDg(int configIdx, string status, bool error = false)
        {
            var fg = error ? Color.Red : Color.Black;
            var bg = error ? Color.LightPink : Color.LightGray;

            // Update Objects
            MainConfig.mainConfigs[configIdx].runStatusRunning = status;
            // mainConfig is also set when it is this config, because it may be a different
            // object from the one at configIdx.
            if (object.Equals(mainConfig.Id, MainConfig.mainConfigs[configIdx].Id))
                mainConfig.runStatusRunning = status;

            // Update Visuals
            dgMainConfigSelector.Rows[configIdx].Cells[2].Value = status;
            // These are the same colours UpdateRowStyle uses, but here they are chosen by the
            // error flag rather than by comparing the status string.
            dgMainConfigSelector.Rows[configIdx].DefaultCellStyle.ForeColor = fg;
            dgMainConfigSelector.Rows[configIdx].DefaultCellStyle.SelectionForeColor = fg;
            dgMainConfigSelector.Rows[configIdx].DefaultCellStyle.SelectionBackColor = bg;

            // Save State
            MainConfig.SaveMainConfig(mainConfigFilePath, MainConfig.mainConfigs[configIdx]);

        }

        /// <summary>
        /// Stores the scheduler text on the config. The grid cell is written only when the grid has
        /// rows, and a non-empty grid is assumed to contain row configIdx.
        /// </summary>
        private void setSchedulerStatus(int configIdx, string schedulerStatus, bool error = false)
        {
            var config = MainConfig.mainConfigs[configIdx];
            config.statusText = schedulerStatus;

            // Safety check: ensure table is populated before trying to access rows
            if (dgMainConfigSelector.Rows.Count > 0)
                dgMainConfigSelector.Rows[configIdx].Cells[1].Value = schedulerStatus;
        }




        /// <summary>
        /// Create and show a log TabPage for each config.
        /// Tabs are identified by the config Id.
        /// </summary>
        public void CreateConfigTabs()
        {
            // Reading Handle creates the tab control's native window. TabPages.Insert into a
            // TabControl without a handle is a known WinForms case where the insert does not take
            // effect.
            var h = tabControlUserLog.Handle; // Forces creation of the tab control handle
            tabControlUserLog.SuspendLayout();

            // 1. Find which tabs already exist and map them by their name
            var existingTabs = new Dictionary<string, TabPage>();
            // The loop stops one short, so the last page (the general log) never enters the
            // dictionary and is never removed below. Tabs are keyed by Name, which holds the
            // config Id.
            for (int i = 0; i < tabControlUserLog.TabPages.Count - 1; i++) // -1 to skip the fixed "General Log"
            {
                var tab = tabControlUserLog.TabPages[i];
                existingTabs[tab.Name] = tab;
            }

            // 2. Clear the dictionary of TextBoxes because we will rebuild it based on visible tabs
            configTextBoxes.Clear();

            // Rebuilding configTextBoxes inside the same loop guarantees that it holds exactly one
            // text box per current config Id.
            int count = MainConfig.mainConfigs.Count;
            for (int i = 0; i < count; i++)
            {
                var config = MainConfig.mainConfigs[i];

                // Determine what the tab should look like
                string identifier = string.IsNullOrEmpty(config.Name) ? $"[ Config {i} ]" + " Log" : $"[ " + config.Name + " ] Log";
                // Tabs are matched by Id rather than by display name. A renamed config therefore
                // keeps its tab, text box and existing log text, and only the caption changes.
                var id = config.Id.ToString();

                TabPage tp;
                TextBox tb;

                // 3. REUSE LOGIC: Check if a tab with this specific name already exists
                if (existingTabs.TryGetValue(id, out tp))
                {
                    // Tab exists! Just update the title (in case name changed)
                    tp.Text = identifier;
                    // A reused tab's first control is taken to be its log TextBox, which is how
                    // the else branch builds every config tab.
                    tb = (TextBox)tp.Controls[0];

                    // Remove it from the list so we know it is being used
                    existingTabs.Remove(id);
                }
                else
                {
                    // Tab doesn't exist (New or Copied) -> Create fresh
                    tp = new TabPage(identifier) { Name = id };
                    // The text box is read-only and multiline with a vertical scrollbar. It
                    // carries the config Id as its Name, like its page.
                    tb = new TextBox
                    {
                        Name = id,
                        Dock = DockStyle.Fill,
                        Multiline = true,
                        ScrollBars = ScrollBars.Vertical,
                        ReadOnly = true
                    };
                    // Inserting at Count - 1 keeps the general log as the last page, so new config
                    // tabs appear in list order before it.
                    tp.Controls.Add(tb);

                    // Insert BEFORE the last tab (System Log)
                    tabControlUserLog.TabPages.Insert(tabControlUserLog.TabPages.Count - 1, tp);
                }

                // 4. Update the registry so the logger knows where to write
                configTextBoxes[id] = tb;
            }

            // 5. CLEANUP: Any tabs still left in 'existingTabs' are for deleted configs. Remove them.
            foreach (var staleTabName in existingTabs.Keys)
            {
                // RemoveByKey finds the page by its Name, which is the Id. Dispose then releases
                // the page and the text box inside it. Only TabPages changes during the loop,
                // never the dictionary being enumerated.
                tabControlUserLog.TabPages.RemoveByKey(staleTabName);
                existingTabs[staleTabName].Dispose();
            }

            // ResumeLayout(false) re-enables layout without forcing an immediate layout pass.
            tabControlUserLog.ResumeLayout(false);
        }



        /// <summary>
        /// handle the Clear log tabs click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void tabControlUserLog_MouseDown(object sender, MouseEventArgs e)
        {
            // Check if right-click
            if (e.Button == MouseButtons.Right)
            {
                // Loop through all tabs
                for (int i = 0; i < tabControlUserLog.TabCount; i++)
                {
                    // Check if the click position is within this tab's rectangle
                    if (tabControlUserLog.GetTabRect(i).Contains(e.Location))
                    {
                        // Create the context menu dynamically
                        ContextMenuStrip clearLogMenu = new ContextMenuStrip();
                        // As with the grid menu, disposal is posted to the message loop so that it
                        // runs after the Closed event has finished.
                        clearLogMenu.Closed += (send, ev) => BeginInvoke(new Action(clearLogMenu.Dispose));
                        ToolStripMenuItem clearLog = new ToolStripMenuItem("Clear Log");
                        // The tab under the cursor is captured now, so Clear Log acts on the
                        // right-clicked tab even if it is not the selected one.
                        TabPage clickedTab = tabControlUserLog.TabPages[i];

                        // Add event handler to clear all the TextBoxes in the clicked tab
                        clearLog.Click += (send, ev) =>
                        {
                            TabPage tab = clickedTab;
                            if (tab != null)
                            {
                                // Iterate through all controls inside the tab
                                foreach (Control ctrl in tab.Controls)
                                {
                                    // If the control is a TextBox, clear its content
                                    if (ctrl is TextBox textBox)
                                    {
                                        // Every TextBox directly inside the tab is cleared. For
                                        // config tabs built by CreateConfigTabs, that is the
                                        // single log box.
                                        textBox.Clear();
                                    }
                                }
                            }
                        };

                        // Add the "Clear Log" item to the context menu
                        clearLogMenu.Items.Add(clearLog);

                        // Display the context menu at the location of the right-click
                        clearLogMenu.Show(tabControlUserLog, e.Location);

                        // Break out of the loop once we have found and handled the tab
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Removing the handler before adding it means repeated calls leave one subscription per
        /// event instead of stacking duplicates.
        /// </summary>
        private void InitResourcesStatus()
        {
            // Unsubscribe to prevent duplicate subscriptions
            TaskManager.TaskRunEvent -= TaskManager_Event;
            TaskManager.TaskFinishEvent -= TaskManager_Event;

            // Subscribe
            TaskManager.TaskRunEvent += TaskManager_Event;
            TaskManager.TaskFinishEvent += TaskManager_Event;
        }

        /// <summary>
        /// Task events may arrive off the UI thread, so the label update is marshalled through the
        /// owning ToolStrip. A ToolStripItem has no window handle of its own.
        /// </summary>
        private void TaskManager_Event(Task e)
        {
            ToolStrip hostStrip = toolStripResourcesLabel?.Owner;

            // Validate both disposal and handle creation states
            if (hostStrip == null || hostStrip.IsDisposed || !hostStrip.IsHandleCreated)
                return;

            try
            {
                // BeginInvoke queues the update and returns without waiting, so the label changes
                // later on the UI thread.
                hostStrip.BeginInvoke((MethodInvoker)(() =>
                {
                    // Inner check prevents exception if control state changed during queue dispatch
                    if (toolStripResourcesLabel != null && !toolStripResourcesLabel.IsDisposed && toolStripResourcesLabel.Owner != null && !toolStripResourcesLabel.Owner.IsDisposed)
                    {
                        // Private bytes are converted to megabytes by two integer divisions, for
                        // example 157,286,400 / 1024 / 1024 = 150 MB. The task count is read when
                        // the queued update runs, not when the event fired.
                        toolStripResourcesLabel.Text = $"Background Tasks: {TaskManager.getTasksCount()}, Memory Used: {Process.GetCurrentProcess().PrivateMemorySize64 / 1024 / 1024}MB";
                    }
                }));
            }
            catch (ObjectDisposedException) { /* ToolStrip destroyed during cross-thread dispatch, safe to ignore */ }
            catch (InvalidOperationException) { /* Handle destroyed mid-call, safe to ignore */ }
        }

        public void handleErrorCatching(int configIdx, string message)
        {
            // Only the config object records the failure here. The grid row is restyled later, by
            // dgMainConfigSelectorUpdate or setStatusDg.
            MainConfig.mainConfigs[configIdx].SetFailedRunning(message);
        }

        public void resetErrors(MainConfig maincofig)
        {
            // IndexOf compares by reference, so the argument must be the same instance held in
            // mainConfigs for a matching grid row to be found.
            int configIdx = MainConfig.mainConfigs.IndexOf(maincofig);
            maincofig.ResetFailedRunnig();
            // Restores the normal row colours that UpdateRowStyle uses for non-failed rows.
            dgMainConfigSelector.Rows[configIdx].DefaultCellStyle.ForeColor = Color.Black;
            dgMainConfigSelector.Rows[configIdx].DefaultCellStyle.SelectionForeColor = Color.Black;
            dgMainConfigSelector.Rows[configIdx].DefaultCellStyle.SelectionBackColor = Color.LightGray;
        }

        private void btnCancelCompleting_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;

            var Id = mainConfig.Id;
            MainConfig maincofnig = MainConfig.GetConfigById(Id);
            MainPersistedData mainPersistedDataConfig = MainPersistedData.GetMainPersistedConfigById(Id);

            // Every task of the current config is marked not started and has its timer stopped
            // before the running operations are cancelled.
            foreach (var task in mainPersistedDataConfig.TasksStatuses) { task.Value.IsStarted = false; task.Value.StopTimer(); };

            // Each of the three token sources is cancelled, disposed and set to null. A second
            // click finds them null and skips them.
            if (_cancellationTokenSourceRunQX != null)
            {
                _cancellationTokenSourceRunQX.Cancel();
                _cancellationTokenSourceRunQX.Dispose();
                _cancellationTokenSourceRunQX = null;
            }

            if (_cancellationTokenSourceLoadOrders != null)
            {
                _cancellationTokenSourceLoadOrders.Cancel();
                _cancellationTokenSourceLoadOrders.Dispose();
                _cancellationTokenSourceLoadOrders = null;
            }

            if (_cancellationTokenSourceSendOrders != null)
            {
                _cancellationTokenSourceSendOrders.Cancel();
                _cancellationTokenSourceSendOrders.Dispose();
                _cancellationTokenSourceSendOrders = null;
            }

            // The TaskManager timer is stopped by config name, after which the QX application and
            // the end-of-day order generator are stopped.
            TaskManager.StopTimer(maincofnig.Name);
            RunProgramHelper.Stop(QXApplication);
            OrderGeneratorEOD.Stop();
            isRunAllTasksRunning = false;

            // The config ends in the cancelled status with normal colours, not the failed style,
            // and setStatusDg also saves it.
            setStatusDg(MainConfig.GetConfigIndexById(Id), STATUS_CANCELLED, false);
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// This method is passed as a task status's UpdateLabelAction and may be called off the UI
        /// thread. In that case it reposts itself there with the same arguments.
        /// </summary>
        private void UpdateTextRunTime(int taskIndex, string time)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(() => UpdateTextRunTime(taskIndex, time)));
            }
            else
            {
                // taskIndex 1 writes the first run-time box, and any other value writes the second
                // one.
                if (taskIndex == 1)
                {
                    textTask1RunTime.Text = time;
                }
                else
                {
                    textTask3RunTime.Text = time;
                }

                // The total is recomputed from both boxes after each update.
                UpdateTotalRunTime();
            }
        }

        private void ResetTextRunTime(MainPersistedData persistedConfig)
        {
            // Both persisted run times (entries 0 and 1) are set to zero text. Both entries must
            // exist in TasksStatuses.
            persistedConfig.TasksStatuses[0].RunTime = "00:00:00";
            persistedConfig.TasksStatuses[1].RunTime = "00:00:00";
            textTask1RunTime.Text = persistedConfig.TasksStatuses[0].RunTime;
            textTask3RunTime.Text = persistedConfig.TasksStatuses[0].RunTime;

            UpdateTotalRunTime();
        }


        private void UpdateTotalRunTime()
        {

            // For example, "01:30:00" plus "00:45:10" gives "02:15:10". If either box holds text
            // that TimeSpan.Parse rejects, the FormatException is swallowed and the total keeps
            // its previous text.
            try
            {
                TimeSpan time1 = TimeSpan.Parse(textTask1RunTime.Text);
                TimeSpan time3 = TimeSpan.Parse(textTask3RunTime.Text);
                TimeSpan totalTime = time1 + time3;
                textTotalRunTime.Text = totalTime.ToString(@"hh\:mm\:ss");
            }
            catch (FormatException)
            {

            }

        }

        /// <summary>
        /// Returns true to tell the caller to stop. With failure text it marks the task failed,
        /// detaches the run-time callback, saves and returns true. With no failure but a cancelled
        /// token, it returns true without detaching or saving. Otherwise it detaches, saves and
        /// returns false. A null token counts as not cancelled.
        /// </summary>
        bool HandleTaskStatus(string failedRunning, TaskStatus taskStatus, MainPersistedData persistedConfig, CancellationTokenSource tokenSource)
        {


            // Whitespace-only failure text counts as no failure.
            if (string.IsNullOrWhiteSpace(failedRunning))
            {
                if (tokenSource != null && tokenSource.IsCancellationRequested)
                {
                    return true;
                }

            }
            else
            {
                // The failure is recorded on the task status before the save, so the saved data
                // includes it.
                taskStatus.SetFailedRun();
                taskStatus.UpdateLabelAction -= UpdateTextRunTime;
                MainPersistedData.SavePersistedData(mainPersistedDataFilePath, persistedConfig);
                return true;
            }

            // The run-time callback is detached so that the finished task no longer writes to the
            // form's labels.
            taskStatus.UpdateLabelAction -= UpdateTextRunTime;
            MainPersistedData.SavePersistedData(mainPersistedDataFilePath, persistedConfig);
            return false;
        }

        /// <summary>
        /// The checkbox is mirrored in two stores: IsSelected of persisted task entry 0, and
        /// Task1ManualRunQX on the config. Both are saved on every toggle.
        /// </summary>
        private void chManualStartQXandGenerateOrders_CheckedChanged(object sender, EventArgs e)
        {
            if (mainPersistedDataConfig.TasksStatuses[0] != null)
                mainPersistedDataConfig.TasksStatuses[0].IsSelected = chManualStartQXandGenerateOrders.Checked;
            MainPersistedData.SavePersistedData(mainPersistedDataFilePath, mainPersistedDataConfig);

            mainConfig.Task1ManualRunQX = chManualStartQXandGenerateOrders.Checked;
            MainConfig.SaveMainConfig(mainConfigFilePath, mainConfig);

            // The Run All button state is re-evaluated after either manual-task checkbox changes.
            AdjustRunAllTasksButtonState();
        }

        private void chManualSendLastOrdersToTWS_CheckedChanged(object sender, EventArgs e)
        {
            // This is the same pattern for the second task: persisted entry 1 and
            // Task2ManualSendOrdersToTWS are both updated and saved.
            if (mainPersistedDataConfig.TasksStatuses[1] != null)
                mainPersistedDataConfig.TasksStatuses[1].IsSelected = chManualSendLastOrdersToTWS.Checked;
            MainPersistedData.SavePersistedData(mainPersistedDataFilePath, mainPersistedDataConfig);

            mainConfig.Task2ManualSendOrdersToTWS = chManualSendLastOrdersToTWS.Checked;
            MainConfig.SaveMainConfig(mainConfigFilePath, mainConfig);

            AdjustRunAllTasksButtonState();
        }

        /// <summary>
        /// Must be assigned before the email handlers or mailLogs run, because they dereference it
        /// directly.
        /// </summary>
        public EmailConfiguration emailConfiguration { get; set; }

        private void btnConfigureEmail_Click(object sender, EventArgs e)
        {
            // The dialog is modal. The form is reinitialised only when it closes with OK, so
            // cancelled edits leave the form unchanged.
            this.emailConfiguration.ShowDialog(this);
            if (this.emailConfiguration.DialogResult == DialogResult.OK)
            {
                InitForm();

            }
        }

        private void configureEmailSettingsToolStripMenuItem_Click(object sender, EventArgs e)
        {

            // The menu item reuses the button handler, so both open the same dialog.
            btnConfigureEmail_Click(sender, e);
        }

        private void sendLogsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The manual menu path always shows the confirmation box.
            mailLogs(true);
        }

        /// <summary>
        /// Collects one log path per config, looked up by config name, plus the general log path
        /// looked up with null. All of them go out in a single zipped email. The ?. skips sending
        /// when no email settings object exists.
        /// </summary>
        public void mailLogs(bool showCustomBox = true)
        {
            // 1. Gather ALL log files (Per Config + General)
            List<string> logPaths = new List<string>();

            // A. Per-Config Logs (mainConfigs)
            foreach (var config in MainConfig.mainConfigs)
            {
                logPaths.Add(CyneVex.Helpers.Log.Instance.GetLogFilePath(config.Name));
            }

            // B. General Log (mainConfig == null)
            logPaths.Add(CyneVex.Helpers.Log.Instance.GetLogFilePath(null));

            // The licensed e-mail address identifies the sender in both the subject and the body.
            string email = licenseManagerQX.GetEmail();

            // 2. Send all logs in one email
            emailConfiguration.SendEmailsSettings?.SendEmailTo(
                $"{email} log files by {DateManagement.GetFormattedTime()}",
                $"Sending current logs files from {email}",
                true,
                logPaths,
                zipFile: true,
                100000
            );

            // 3. Optional UI Feedback
            if (showCustomBox)
            {
                // Shown only when showCustomBox is true, so automated callers can send logs
                // silently.
                CustomBox.Show("Log files have been send to support team", "Email Notification", 20, false, false, false);
            }
        }

        private void CheckAndResendFailedEmails(SendEmails emailSender)
        {
            // Pending emails are XML files in a PendingEmails folder under the application's base
            // directory. A missing folder means there is nothing to resend.
            string failedEmailFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PendingEmails");

            if (Directory.Exists(failedEmailFolder))
            {
                var failedEmailFiles = Directory.GetFiles(failedEmailFolder, "*.xml");
                foreach (string failedEmailFile in failedEmailFiles)
                {
                    try
                    {
                        // A file is deleted only when the resend returns without throwing. On an
                        // exception it is kept for a later call, and the error is logged.
                        emailConfiguration.SendEmailsSettings.ResendFailedEmail(failedEmailFile);
                        File.Delete(failedEmailFile); // Remove after successful resend
                    }
                    catch (Exception ex)
                    {
                        Log.Instance.AddToLog($"!!! Failed to resend email from {failedEmailFile}: {ex.Message}");
                    }
                }
            }
        }


        private void InitPlot()
        {
            // The chart model consists of a bottom date axis titled "date", a candlestick series
            // titled "stock" and a vertical annotation tagged "now". IntradayPlot finds these by
            // title, type and tag, so those values must stay in step.
            var plotModel = new OxyPlot.PlotModel();
            var dateAxis = new OxyPlot.Axes.DateTimeAxis();

            // Standard OxyPlot properties without nested initializers
            plotModel.Axes.Add(dateAxis);
            dateAxis.Position = OxyPlot.Axes.AxisPosition.Bottom;
            // The newline splits each tick label into two lines: day/month on top and hour:minute
            // below.
            dateAxis.StringFormat = "dd/MM\nHH:mm";
            // FindSystemTimeZoneById throws TimeZoneNotFoundException when the system has no zone
            // with this id. Axis labels are shown in that zone.
            dateAxis.TimeZone = TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time");
            dateAxis.MinorIntervalType = OxyPlot.Axes.DateTimeIntervalType.Minutes;
            dateAxis.IntervalType = OxyPlot.Axes.DateTimeIntervalType.Minutes;
            dateAxis.MajorGridlineStyle = OxyPlot.LineStyle.Solid;
            dateAxis.MinorGridlineStyle = OxyPlot.LineStyle.None;
            dateAxis.Title = "date";

            plotModel.Series.Add(new OxyPlot.Series.CandleStickSeries { Title = "stock" });

            var verticalLine = new OxyPlot.Annotations.LineAnnotation();
            plotModel.Annotations.Add(verticalLine);
            verticalLine.StrokeThickness = 2.0;
            verticalLine.Color = OxyPlot.OxyColors.Green;
            verticalLine.Type = OxyPlot.Annotations.LineAnnotationType.Vertical;
            verticalLine.TextColor = OxyPlot.OxyColors.White;
            // The green line starts at the current UTC time and is moved by the websocket handler
            // in IntradayPlot.
            verticalLine.X = OxyPlot.Axes.DateTimeAxis.ToDouble(DateTime.UtcNow);
            verticalLine.Tag = "now";

            plotView1.Model = plotModel;
        }

        private void IntradayPlot()
        {
            // Loads historical bars into the "stock" series, extends the date axis, then starts a
            // live per-minute subscription whose messages move the "now" line and append bars.
            // InitPlot must have run first.
            WebClient client = new WebClient();
            // The manager is also kept in the plotPolygonManager field, which a later call
            // replaces with a new instance.
            this.plotPolygonManager = new PolygonManager();
            PolygonManager polygonManager = this.plotPolygonManager;

            string symbol = this.intradaySymbol.Text;
            DateTime startDate = this.plotStartDate.Value;
            DateTime endDate = DateTime.Now;

            CandleStickSeries stockSeries = null;

            // Takes the first series that is either titled "stock" or is a candlestick series. If
            // none exists, stockSeries stays null, and the bar additions below depend on it.
            foreach (var series in this.plotView1.Model.Series)
            {
                if (series.Title == "stock" || series is CandleStickSeries)
                {
                    stockSeries = (CandleStickSeries)series;
                    break;
                }
            }

            AggregateBarsCollection closePrice = polygonManager.ReadClosePriceForCurrentDate(
                symbol,
                startDate,
                endDate,
                default(BarType),
                1,
                true,
                client);

            // A null collection or a zero result count loads no historical bars, and the live
            // subscription still starts.
            if (closePrice != null && closePrice.resultsCount > 0)
            {
                foreach (PolygonStockData result in closePrice.results)
                {
                    // result.t is taken as milliseconds since the Unix epoch.
                    // FromUnixTimeMilliseconds yields a zero offset, so the DateTime carries the
                    // UTC clock value.
                    DateTime dateTime = DateTimeOffset.FromUnixTimeMilliseconds((long)result.t).DateTime;
                    stockSeries.Items.Add(new HighLowItem(
                        DateTimeAxis.ToDouble(dateTime),
                        result.h,
                        result.l,
                        result.o,
                        result.c));
                }
            }

            foreach (var axis in this.plotView1.Model.Axes)
            {
                // When the axis's hard maximum lies before endDate, it is pushed to the start of
                // the next UTC day, so the rest of the day can be panned to.
                if (axis.Title == "date" && axis.AbsoluteMaximum < DateTimeAxis.ToDouble(endDate))
                {
                    axis.AbsoluteMaximum = DateTimeAxis.ToDouble(DateTime.UtcNow.Date.AddDays(1.0));
                }
            }

            polygonManager.Start();
            polygonManager.SubscribeAggregatesPerMinuteStock(symbol);
            polygonManager.onWebsocketMessage += (sender, o) =>
            {
                // First() throws if no annotation is tagged "now", which relies on InitPlot having
                // added one.
                LineAnnotation lineAnnotation = (LineAnnotation)this.plotView1.Model.Annotations
                    .Where(x => x.Tag.ToString() == "now")
                    .First();

                // On every websocket message, whatever its type, the "now" line moves to the
                // current UTC time and the view redraws.
                double currentTime = DateTimeAxis.ToDouble(DateTime.UtcNow);
                lineAnnotation.X = currentTime;
                this.plotView1.Refresh();

                foreach (var axis in this.plotView1.Model.Axes)
                {
                    // As the line advances past the axis maximum, for example after UTC midnight,
                    // the limit moves to the start of the following UTC day.
                    if (axis.Title == "date" && axis.AbsoluteMaximum < lineAnnotation.X)
                    {
                        axis.AbsoluteMaximum = DateTimeAxis.ToDouble(DateTime.UtcNow.Date.AddDays(1.0));
                    }
                }

                // Only aggregate messages add a bar, placed at its end timestamp e, in
                // milliseconds since the epoch.
                if (o is WebSocketAggregate)
                {
                    WebSocketAggregate aggregate = (WebSocketAggregate)o;
                    DateTime dateTime = DateTimeOffset.FromUnixTimeMilliseconds(aggregate.e).DateTime;

                    stockSeries.Items.Add(new HighLowItem(
                        DateTimeAxis.ToDouble(dateTime),
                        aggregate.h,
                        aggregate.l,
                        aggregate.o,
                        aggregate.c));
                }
            };
        }

        private void intradaySymbol_TextChanged(object sender, EventArgs e)
        {
        }

        private void plotStartDate_ValueChanged(object sender, EventArgs e)
        {
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
        }

        private void redrawPlot()
        {
        }


        /// <summary>
        /// Runs only when the config allows the scheduler. It writes the next run time into grid
        /// cell 1. When this config's row is selected, it also fills the link label with one line
        /// per queued run, and Futures lines get clickable Run Now links.
        /// </summary>
        public void updateFromSchedulerStatus(MainConfig config, MainPersistedData persistedConfig)
        {
            var configIdx = config.GetConfigIndex();
            if (config.AllowRunScheduler)
            {
                // The text is the long date, the long time and the UTC offset, which ToString("
                // zzz") renders with a leading space, such as " -05:00".
                var nextingSchedulerRunTime = persistedConfig.nextRunTime.ToLongDateString() + " " +
                                             persistedConfig.nextRunTime.ToLongTimeString() +
                                             persistedConfig.nextRunTime.ToString(" zzz");

                setSchedulerStatus(configIdx, nextingSchedulerRunTime);

                if (dgMainConfigSelector.SelectedRows.Count > 0 && dgMainConfigSelector.SelectedRows[0].Index == configIdx)
                {
                    // A sorted copy is used for display, so the config's own queue order is left
                    // unchanged.
                    var displayQueue = config.ScheduledQueue.OrderBy(r => r.Time).ToList();

                    var uiLines = new List<string>();

                    foreach (var run in displayQueue)
                    {
                        // Any type other than Futures is labelled Stock in the header.
                        string catName = run.Type == QXAutotrader_net47.Helpers.TradingScheduler.ScheduledType.Futures ? "Futures" : "Stock";
                        string taskHeader = $"[{config.Name}] [{catName}]";
                        string timeStr = run.Time.ToLongDateString() + " " + run.Time.ToLongTimeString() + run.Time.ToString(" zzz");

                        if (run.Type == QXAutotrader_net47.Helpers.TradingScheduler.ScheduledType.Stock)
                        {
                            // Determine which scheduled tasks will run
                            var tasksToRun = persistedConfig.TasksStatuses
                                .Where(pair =>
                                    pair.Value.Scheduled &&
                                    pair.Value.CanBeRun &&
                                    // If Task 1 already ran successfully on the run date, exclude it from the list
                                    (pair.Value.TaskIdx != 1 || pair.Value.LastSuccessfulRunDate.Date != run.Time.Date)
                                )
                                .OrderBy(pair => pair.Value.TaskIdx)
                                .Select(pair => $"Task {pair.Value.TaskIdx}")
                                .ToList();

                            // "re-run" is used while the scheduler's retry error count is above
                            // zero.
                            string runVerb = (persistedConfig.retryErrorCountScheduler > 0) ? "re-run" : "run";
                            // For example, tasks 1 and 2 give "(Task 1, Task 2)", and an empty
                            // list gives "(no tasks to run)".
                            string tasksStr = tasksToRun.Count > 0 ? $"({string.Join(", ", tasksToRun)})" : "(no tasks to run)";

                            uiLines.Add($"{taskHeader} - next {runVerb} scheduled for: {timeStr} {tasksStr}");
                        }
                        else if (run.Type == QXAutotrader_net47.Helpers.TradingScheduler.ScheduledType.Futures)
                        {
                            string symbols = string.Join(", ", run.SymbolsToRun);
                            // Futures lines list their symbols and end with the Run Now marker
                            // that the link pass below searches for.
                            uiLines.Add($"{taskHeader} - next run scheduled for: {timeStr} ({symbols}) [Run Now]");
                        }
                    }

                    string tooltip = string.Join(Environment.NewLine, uiLines);

                    // The label text is replaced and its links rebuilt only when the text changed,
                    // so repeated calls with the same queue keep the existing links.
                    if (lbSchedulerStatus != null && lbSchedulerStatus.Text != tooltip)
                    {
                        lbSchedulerStatus.Text = tooltip;
                        lbSchedulerStatus.Links.Clear();

                        // The loop walks displayQueue in the same order the lines were built. Each
                        // Futures run is matched to the next marker after the previous match, so
                        // the nth Futures run gets the nth marker, and the run object is stored as
                        // the link's data.
                        int searchStart = 0;
                        string marker = "[Run Now]";
                        foreach (var run in displayQueue)
                        {
                            // Only futures lines carry the marker
                            if (run.Type != QXAutotrader_net47.Helpers.TradingScheduler.ScheduledType.Futures) continue;

                            int idx = tooltip.IndexOf(marker, searchStart);
                            if (idx != -1)
                            {
                                lbSchedulerStatus.Links.Add(idx, marker.Length, run);
                                // Searching resumes just past the matched marker, so the same
                                // marker is never matched twice.
                                searchStart = idx + marker.Length;
                            }
                        }
                    }
                }
            }
        }
    }
}
