/*
 * Sends the loaded live orders to TWS for the selected configuration and records how the run
 * ended. SendLiveOrdersWithErrorHandling first checks that orders exist and that futures filtering
 * passes. If configured, it also checks that the last orders list is not older than the previous
 * tradable date. Any failure is logged and reported by message box or handleErrorCatching.
 * Otherwise it may restart TWS, marks the row as sending, calls RunOrders and waits until
 * OrderGeneratorEOD reports DoneSendingOrders. Its finally block sets the run's status to failed,
 * completed or cancelled, updates the label and saves the main config and persisted data. Two
 * helpers marshal an action to the UI thread and refresh the connection label every second.
 */
using CyneVex.Helpers;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace QXAutotrader
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// selectedIndex is the row in dgMainConfigSelector whose status cell is updated. A
        /// non-null sender takes the message-box path on validation errors; a null sender goes to
        /// handleErrorCatching.
        /// </summary>
        private async Task SendLiveOrdersWithErrorHandling(int selectedIndex, bool isRunningCommand, object sender)
        {
            try
            {
                List<CyneVex.Helpers.LiveOrdersList> liveOrders = null;

                // Start processing
                liveOrders = qxOrders?.OrdersList?.LiveOrders;

                // Check if orders exist
                bool hasNoOrders = (liveOrders == null || liveOrders.Count == 0);
                string errorMsg = null;

                if (hasNoOrders)
                {
                    errorMsg = $"[{configRefName}] There are no orders to send to TWS! Please load orders first.";
                }
                else
                {
                    // Fills errorMsg when the check fails. The date check below runs only if
                    // errorMsg stays empty.
                    CheckInstrumentFilteringFutures(qxOrders, mainConfig, OrderGeneratorEOD, this.isInnerCall, out errorMsg);

                    if (string.IsNullOrEmpty(errorMsg) && this.configRef.CheckForNorgateLastUpdateTime)
                    {
                        DateTime currentDate = DateManagement.GetPreviousTradableDate().Date;
                        DateTime lastUpdateDate = qxOrders.LastOrdersListDateTime;
                        // A MinValue date counts as not set and never as outdated. Example: with a
                        // previous tradable date of Friday, orders last generated Thursday are
                        // outdated, while orders generated Friday pass.
                        bool isLastUpdateOutdated = lastUpdateDate != DateTime.MinValue && lastUpdateDate.Date < currentDate;

                        if (isLastUpdateOutdated)
                        {
                            string outdatedMsg = $"[{this.configRefName}] Last updated data for this run is outdated. Either Norgate was not updated or the last order generation run failed. Please update your Ellarel, regenerate the orders in CyneVex, and try again.";
                            // Clears the last successful run date of the status at index 0, so
                            // that task reads as never completed.
                            MainPersistedData.GetMainPersistedConfigById(this.configRef.Id).TasksStatuses[0].LastSuccessfulRunDate = DateTime.MinValue;
                            errorMsg = outdatedMsg;
                        }
                    }
                }

                bool hasError = !string.IsNullOrEmpty(errorMsg);
                
                // Error handling section
                if (hasError)
                {
                    AddToLog(errorMsg, configRefName);
                    
                    // Only display MessageBox for non-scheduled operations
                    if (sender != null)
                    {
                        // The box is started through TaskManager.Run and not awaited, so the
                        // method goes on to the return without waiting for OK.
                        TaskManager.Run<DialogResult>(() =>
                            MessageBox.Show(
                                errorMsg,
                                "Attention Required",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning,
                                MessageBoxDefaultButton.Button1,
                                MessageBoxOptions.DefaultDesktopOnly
                            )
                        );
                        // A non-blank failedRunning is what sends the finally block into its
                        // failure branch.
                        configRef.failedRunning = errorMsg;
                    }
                    else
                    {
                        handleErrorCatching(selectedIndex, errorMsg);
                    }
                    
                    // The return still runs the finally block, so statuses, the label and the
                    // saved files are updated for validation errors too.
                    return;
                }


                // Check whether TWS Port is responding
                bool shouldRestartTWS = configRef.AllowTWSToRestart && !checkTWSPort();
                if (shouldRestartTWS)
                {
                    AddToLog("TWS Port not responding, starting TWS");
                    await StartTraderWorkstationAsync();
                }

                setStatusDg(selectedIndex, STATUS_SEND_ORDERS, false);
                
                // Initiate signal sending
                RunOrders();
                
                // Wait until signal transmission is complete
                while (!OrderGeneratorEOD.DoneSendingOrders)
                {
                    AddToLog($"[{configRefName}] {(this.isInnerCall ? "RUNALL" : "MANUALLY")} waiting for tws...");
                    Thread.Sleep(5000);
                }
                
                // Release resources
                liveOrders = null;
            }
            catch (Exception ex)
            {
                string errorLogMessage = $"[{configRefName}] Error sending orders to TWS: {ex.Message}\n{ex.StackTrace}";
                AddToLog(errorLogMessage);
                handleErrorCatching(selectedIndex, ex.Message);
            }
            finally
            {
                // Runs on every exit path and resets IBAutoSubmitOrders from the configuration.
                OrderGeneratorEOD.IBAutoSubmitOrders = configRef.AutoSubitOrdersFor;
                
                // Handle status updates on failure
                if (configRef.failedRunning.Trim().Length > 0)
                {
                    // Runs started by RUNALL (isInnerCall) skip the grid status, task log and
                    // email. The persisted status below is set either way.
                    if (!this.isInnerCall)
                    {
                        setStatusDg(selectedIndex, STATUS_FAILED, true);
                        LogTaskCompletion(configRef, 0, 2, "Error while completing the task.", System.Drawing.Color.Red);
                        if (emailConfiguration.SendEmailsSettings != null)
                        {
                            // Attaches the configuration's own log file and the general log file.
                            emailConfiguration.SendEmailsSettings.SendEmail(
                                $"[ {configRefName} ] - Autotrader Error",
                                configRef.failedRunning,
                                true,
                                new List<string>
                                {
                                    global::CyneVex.Helpers.Log.Instance.GetLogFilePath(configRefName),
                                    global::CyneVex.Helpers.Log.Instance.GetLogFilePath()
                                },
                                true,
                                100000
                            );
                        }
                    }
                    
                    persistedConfig.TasksStatuses[1].SetFailedRun();
                    // Removing a handler that is not subscribed has no effect, so the second
                    // removal below changes nothing after this one.
                    persistedConfig.TasksStatuses[1].UpdateLabelAction -= UpdateTextRunTime;
                }
                else
                {
                    // Without a failure, the run counts as cancelled when the cancellation token
                    // was triggered, and as completed otherwise.
                    if (!OrderGeneratorEOD._taskCancellationTokenSource.IsCancellationRequested)
                    {
                        persistedConfig.TasksStatuses[1].SetSuccessfullRun();
                        dgMainConfigSelector.Rows[selectedIndex].Cells[2].Value = STATUS_COMPLETED;
                        configRef.runStatusRunning = STATUS_COMPLETED;
                    }
                    else
                    {
                        persistedConfig.TasksStatuses[1].SetCancelledRun();
                    }
                }
                
                // Invoke runs the label update on the UI thread, since this block may run on
                // another thread after the awaits.
                lbLastOrdersFileLoaded.Invoke(new MethodInvoker(() =>
                {
                    lbLastOrdersFileLoaded.Text = $"LOADED - {qxOrders?.LastSuccessfulTimestampNorgateUpdate.LocalDateTime}";
                }));
                
                persistedConfig.TasksStatuses[1].UpdateLabelAction -= UpdateTextRunTime;
                
                // Update configuration file
                MainConfig.SaveMainConfig(mainConfigFilePath, mainConfig);
                
                // Update persistent data
                MainPersistedData.SavePersistedData(mainPersistedDataFilePath, persistedConfig);
            }
        }
        /// <summary>
        /// Wraps BeginInvoke in a Task with Task.Factory.FromAsync, so the caller resumes after the
        /// action has run on the UI thread. When already on that thread, the action runs inline.
        /// </summary>
        private async Task InvokeOnUIThreadAsync(Action action)
        {
            if (InvokeRequired)
            {
                await Task.Factory.FromAsync<object>(BeginInvoke(new MethodInvoker(action.Invoke)), EndInvoke);
            }
            else
            {
                action();
            }
        }
        /// <summary>
        /// Loops without end, and as async void it hands any exception straight to the
        /// synchronization context. When started on the UI thread, each await resumes there, so the
        /// label is set directly.
        /// </summary>
        private async void UpdateConnectionStatus()
        {
            while (true)
            {
                // A null ibClient counts as disconnected.
                if (ibClient != null && ibClient.ClientSocket.IsConnected())
                {
                    toolStripConnectionLabel.Text = "Connection to TWS: Connected";
                }
                else
                {
                    toolStripConnectionLabel.Text = "Connection to TWS: Disconnected";
                }
                
                // Async delay section (CPU-free waiting)
                await Task.Delay(1000);
            }
        }
    }
}
