/*
 * Runs one profile's trading steps from the form. Task 1 launches the external program with the
 * suite and waits for it to exit. Loading reads the day's newest JSON order list and points the
 * browser at its HTML. Task 2 hands the loaded orders on for sending. ProcessRunAllButton drives
 * these steps through the button handlers in order. It stops after any step that leaves non-blank
 * failedRunning text or whose token was cancelled, and clears the shared isRunAllTasksRunning flag
 * in its finally block. While that flag is set, the single steps leave the final grid status to
 * the run. Steps pass results on through form fields such as qxOrders and LastHTMLOrderFile and
 * through the config.
 */
using CyneVex.Helpers;
using Newtonsoft.Json;
using QXAutotrader_net47.Helpers;
using QXAutotrader_net47.Models;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace QXAutotrader
{
    /// <summary>
    /// The task pipeline: task 1 starts CyneVex to generate the orders, the orders are loaded, task 2 sends them
    /// to TWS; "run all" runs the selected tasks in that order, manually or from the scheduler.
    /// </summary>
    public partial class MainForm : Form
    {
        /// <summary>
        /// Starts the profile's CyneVex with its suite in orders mode and waits until it ends; the task succeeds
        /// when CyneVex wrote today's order file of the suite.
        /// </summary>
        private void RunQXandGenerateOrders(CancellationToken cancellationToken, string configName = null)
        {
            // A configName that matches no profile, or a null one, falls back to the selected
            // mainConfig. The lambda tests configName != null, so a null name never matches a
            // profile whose Name is null.
            MainConfig config = MainConfig.mainConfigs.FirstOrDefault(c => configName != null && c.Name == configName) ?? mainConfig;
            int index = MainConfig.GetConfigIndexById(config.Id);
            MainPersistedData persisted = MainPersistedData.GetMainPersistedConfigById(config.Id);
            // Index 0 is task 1's status object; the send step uses index 1.
            TaskStatus taskStatus = persisted.TasksStatuses[0];
            try
            {
                // The suite path as QXOrders looks for it in the order file ("SuitePath: <path>").
                string suitePath = Path.GetExtension(config.QXSuiteToRun) != "" ? config.QXSuiteToRun
                    : Path.Combine(Path.GetDirectoryName(config.QXPath), @"SavedSuites\", config.QXSuiteToRun + ".config");
                // Example: QXSuiteToRun "Swing" with QXPath C:\QX\QX.exe gives
                // C:\QX\SavedSuites\Swing.config; a value that already has an extension passes
                // through unchanged. The path is quoted so spaces stay in one argument.
                string arguments = $"--suite \"{suitePath}\" --orders --exit --quiet";
                AddToLog($"[{config.Name}] Starting CyneVex: {config.QXPath} {arguments}", config.Name);
                // The returned process is kept in a form field rather than a local.
                QXApplication = RunProgramHelper.Run(config.QXPath, arguments, false);
                // Polls once a second, so a cancellation is noticed within about a second; an
                // uncancelled run waits as long as the program runs.
                while (!QXApplication.WaitForExit(1000))
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        // Cancelling stops the program and leaves the loop; the checks below then
                        // skip the exit code and the order-file lookup.
                        RunProgramHelper.Stop(QXApplication);
                        break;
                    }
                }
                if (!cancellationToken.IsCancellationRequested)
                {
                    string orderFile = QXOrders.GetLatestOrderFileForDate(config.QXPath, config.QXSuiteToRun, DateTime.Now, false);
                    // The exit code is checked first, so a non-zero code fails the task even if a
                    // file for today exists.
                    if (QXApplication.ExitCode != 0)
                        config.SetFailedRunning($"[{config.Name}] CyneVex ended with exit code {QXApplication.ExitCode}.");
                    else if (string.IsNullOrEmpty(orderFile))
                        config.SetFailedRunning($"[{config.Name}] CyneVex wrote no orders of today for the suite '{config.QXSuiteToRun}'.");
                    else
                    {
                        // Kept on the config, which is saved at the end of the method whatever the
                        // outcome.
                        config.lastGeneratedOrderFile = orderFile;
                        AddToLog($"[{config.Name}] CyneVex generated the orders: {orderFile}", config.Name);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from starting, waiting or the lookup becomes the failure text,
                // which the code below reads as the task outcome.
                config.SetFailedRunning($"[{config.Name}] Starting CyneVex failed: {ex.Message}");
            }

            // Any non-blank failedRunning text counts as failure; Trim is called on it, so it must
            // not be null here.
            bool failed = config.failedRunning.Trim().Length > 0;
            if (!failed)
            {
                // A cancelled run that did not fail is recorded as cancelled, not as successful.
                if (cancellationToken.IsCancellationRequested)
                    taskStatus.SetCancelledRun();
                else
                    taskStatus.SetSuccessfullRun();
            }
            // Called for failures too, with the failure text as the first argument.
            HandleTaskStatus(config.failedRunning, taskStatus, persisted, null);
            if (failed)
            {
                AddToLog(config.failedRunning, config.Name);
                setStatusDg(index, STATUS_FAILED, true);
                LogTaskCompletion(config, 0, 1, "Error while completing the task.", Color.Red);
            }
            else if (!cancellationToken.IsCancellationRequested)
            {
                LogTaskCompletion(config, 0, 1, "CyneVex generated the orders.", Color.Green);
                // During a run-all the final grid status is set by ProcessRunAllButton instead.
                if (!isRunAllTasksRunning)
                    setStatusDg(index, STATUS_COMPLETED);
            }
            MainConfig.SaveMainConfig(mainConfigFilePath, config);
        }

        /// <summary>
        /// Loads today's newest orders of the profile's suite (the JSON beside CyneVex's order HTML) and shows
        /// the HTML.
        /// </summary>
        private void LoadOrdersFromQX(CancellationToken cancellationToken, bool schedulerRun)
        {
            // Works on the selected profile, mainConfig, not on a profile passed in.
            MainConfig config = mainConfig;
            int index = MainConfig.GetConfigIndexById(config.Id);
            string errorMsg = null;
            try
            {
                // The file found here is parsed as JSON; its HTML twin is the same path with the
                // extension changed to .html.
                string jsonFile = QXOrders.GetLatestOrderFileForDate(config.QXPath, config.QXSuiteToRun, DateTime.Now);
                if (string.IsNullOrEmpty(jsonFile))
                    errorMsg = $"[{config.Name}] There are no CyneVex orders of today for the suite '{config.QXSuiteToRun}'.";
                else
                {
                    string htmlFile = Path.ChangeExtension(jsonFile, ".html");
                    var orders = new QXOrders { OrdersList = JsonConvert.DeserializeObject<SuiteLiveOrdersList>(File.ReadAllText(jsonFile)) };
                    // The last bar date comes from the HTML when GetLastBar finds one, otherwise
                    // from the JSON list. DateTime.MinValue means no date was found and leaves the
                    // other timestamp unset.
                    orders.LastOrdersListDateTime = QXOrders.GetLastBar(htmlFile) ?? orders.OrdersList.LastBarDate;
                    if (orders.LastOrdersListDateTime != DateTime.MinValue)
                        orders.LastSuccessfulTimestampNorgateUpdate = orders.LastOrdersListDateTime;

                    // Reduces the configured suite to a bare name, e.g. "C:\Suites\Swing.config"
                    // or "Swing" both give "Swing".
                    string suiteName = Path.GetFileNameWithoutExtension(config.QXSuiteToRun.Replace('\\', '/'));
                    // The comparison ignores case and is skipped when
                    // CheckForSuiteNameOnLoadingOrders is off.
                    if (config.CheckForSuiteNameOnLoadingOrders && !string.Equals(orders.OrdersList.SuiteName, suiteName, StringComparison.OrdinalIgnoreCase))
                        errorMsg = $"[{config.Name}] The last orders are of the suite '{orders.OrdersList.SuiteName}', not of '{suiteName}'.";
                    else if (!cancellationToken.IsCancellationRequested)
                    {
                        // Only here are the loaded orders handed to the form, the order engine and
                        // the config; a cancelled load changes none of them and reports no error.
                        qxOrders = orders;
                        LastHTMLOrderFile = htmlFile;
                        OrderGeneratorEOD.LastHTMLOrderFile = htmlFile;
                        config.lastGeneratedOrderFile = htmlFile;
                        config.lastLoadedQXOrders = orders;
                        DateTime creationTime = File.GetLastWriteTime(htmlFile);
                        // Invoke runs the label and browser updates on the controls' own thread.
                        lbLastOrdersFileLoaded.Invoke(new MethodInvoker(() => SupportLabelUpdate(htmlFile, creationTime)));
                        webBrowserObject.Invoke(new MethodInvoker(() => webBrowserObject.Navigate(htmlFile)));
                        AddToLog($"[{config.Name}] Orders loaded from {htmlFile} (data through {orders.LastOrdersListDateTime:yyyy-MM-dd}).", config.Name);
                    }
                }
            }
            catch (Exception ex)
            {
                errorMsg = $"[{config.Name}] Loading the CyneVex orders failed: {ex.Message}";
            }

            // On failure the label is reset and the row is marked failed even during a run-all;
            // success sets READY only outside one.
            if (errorMsg != null)
            {
                AddToLog(errorMsg, config.Name);
                config.SetFailedRunning(errorMsg);
                lbLastOrdersFileLoaded.Invoke(new MethodInvoker(() => lbLastOrdersFileLoaded.Text = "No file loaded"));
                setStatusDg(index, STATUS_FAILED, true);
            }
            else if (!isRunAllTasksRunning)
                setStatusDg(index, STATUS_READY);
            MainConfig.SaveMainConfig(mainConfigFilePath, config);
        }

        /// <summary>
        /// Hands the loaded orders to the order engine, which sends them on its own task.
        /// </summary>
        private void RunOrders()
        {
            // Needs a prior successful load, because qxOrders is dereferenced here.
            OrderGeneratorEOD.LastHTMLOrderFile = LastHTMLOrderFile;
            OrderGeneratorEOD.RunOrders(qxOrders.OrdersList, ibClient, signal);
        }

        /// <summary>
        /// Runs the profile's selected tasks (the scheduled ones for a scheduler run): task 1 generates and loads
        /// the orders, task 2 loads them (when task 1 did not) and sends them. A failed or cancelled step ends
        /// the run.
        /// </summary>
        private async Task ProcessRunAllButton(Guid configId, bool isFromScheduler)
        {
            // Selects the profile first, because the handlers below read mainConfig.
            await SelectConfig(configId);
            MainConfig config = MainConfig.GetConfigById(configId);
            MainPersistedData persisted = MainPersistedData.GetMainPersistedConfigById(configId);
            int index = MainConfig.GetConfigIndexById(configId);
            bool cancelled = false;

            // Both the form-wide and the per-profile flags are set; the form flag changes how the
            // step handlers set the grid status.
            isRunAllTasksRunning = true;
            config.isRunAllTaskRunning = true;
            resetErrors(config);
            ResetTextRunTime(persisted);
            setStatusDg(index, STATUS_BTNRUNALL);
            AddToLog($"[{config.Name}] Running the selected tasks{(isFromScheduler ? " (scheduler)" : "")}.", config.Name);
            try
            {
                // Each task's status object decides whether the task runs now, given the scheduler
                // flag and the next run time.
                bool runTask1 = persisted.TasksStatuses[0].ShouldProcessTask(isFromScheduler, persisted.nextRunTime);
                bool runTask2 = persisted.TasksStatuses[1].ShouldProcessTask(isFromScheduler, persisted.nextRunTime);
                if (runTask1 || runTask2)
                {
                    if (runTask1)
                    {
                        btnRunQXandGenerateOrders_Click(null, null);
                        // The token is read after the handler returns, to tell a cancelled step
                        // from a finished one.
                        cancelled = _cancellationTokenRunQX.IsCancellationRequested;
                        // The early return still runs the finally block, which sets the final grid
                        // status and saves the persisted data.
                        if (cancelled || config.failedRunning.Trim().Length > 0)
                            return;
                    }
                    // Loading runs whenever any task is selected. Task 2 alone therefore sends the
                    // newest orders already on disk, and after task 1 it loads what task 1 wrote.
                    btnLoadLastQXOrders_Click(null, null, isFromScheduler);
                    cancelled = _cancellationTokenLoadOrders.IsCancellationRequested;
                    if (cancelled || config.failedRunning.Trim().Length > 0)
                        return;
                    if (runTask2)
                    {
                        btnSendLastOrdersToTWS_Click(null, null, isFromScheduler);
                        cancelled = _cancellationTokenSendOrders.IsCancellationRequested;
                    }
                }
                else
                    AddToLog($"[{config.Name}] There are no selected tasks to run.", config.Name);
            }
            catch (Exception ex)
            {
                config.SetFailedRunning($"[{config.Name}] Running the tasks failed: {ex.Message}");
            }
            finally
            {
                isRunAllTasksRunning = false;
                config.isRunAllTaskRunning = false;
                if (isFromScheduler)
                {
                    // Only a scheduler run clears the scheduler flag and marks the profile done.
                    persisted.IsSchedulerRunning = false;
                    config.doneWithTheTask = true;
                }
                bool failed = config.failedRunning.Trim().Length > 0;
                // Failure wins over cancellation: a failed step with a cancelled token shows
                // STATUS_FAILED with the error flag set.
                setStatusDg(index, failed ? STATUS_FAILED : cancelled ? STATUS_CANCELLED : STATUS_COMPLETED, failed);
                MainPersistedData.SavePersistedData(mainPersistedDataFilePath, persisted);
            }
        }

        /// <summary>
        /// The run is queued, not started; the row shows STATUS_WAITING until the queue reaches it.
        /// The Id is captured now, so a later profile switch does not change which profile runs.
        /// </summary>
        private void btnRunAllTasksNow_Click(object sender, EventArgs e, bool isFromScheduler, bool isInnerCall)
        {
            Guid configId = mainConfig.Id;
            mainConfig.isRunAllTaskRunning = true;
            setStatusDg(MainConfig.GetConfigIndexById(configId), STATUS_WAITING);
            Func<Task> action = async () => { await ProcessRunAllButton(configId, isFromScheduler); };
            TasksQueue.AddTask(action, "[" + mainConfig.Name + "] - RunALL button click");
        }

        /// <summary>
        /// Task 2: sends the loaded orders to TWS; a click queues it, a call from a run waits for it.
        /// </summary>
        private void btnSendLastOrdersToTWS_Click(object sender, EventArgs e, bool schedulerRun)
        {
            // The profile is stored in form fields shared with other handlers before the send
            // starts.
            configRef = mainConfig;
            configRefName = mainConfig.Name;
            persistedConfig = MainPersistedData.GetMainPersistedConfigById(mainConfig.Id);
            isInnerCall = isRunAllTasksRunning;
            int index = MainConfig.GetConfigIndexById(mainConfig.Id);

            persistedConfig.TasksStatuses[1].SetStart();
            persistedConfig.TasksStatuses[1].UpdateLabelAction += UpdateTextRunTime;
            // Each send gets a fresh token source, so a cancel from an earlier send does not carry
            // over; ProcessRunAllButton reads this token after the send.
            _cancellationTokenSourceSendOrders = new CancellationTokenSource();
            _cancellationTokenSendOrders = _cancellationTokenSourceSendOrders.Token;
            MainPersistedData.SavePersistedData(mainPersistedDataFilePath, persistedConfig);

            // A click (non-null sender) queues the send with its token and returns. A null sender,
            // as in a run-all, blocks until the send ends.
            if (sender != null)
            {
                ResetTextRunTime(persistedConfig);
                resetErrors(mainConfig);
                Func<Task> action = async () => { await SendLiveOrdersWithErrorHandling(index, schedulerRun, sender); };
                TasksQueue.AddTask(action, $"[{mainConfig}] send orders to TWS", _cancellationTokenSendOrders);
            }
            else
            {
                SendLiveOrdersWithErrorHandling(index, schedulerRun, null).Wait();
            }
        }

        private void closeAllOpenIBPositionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddToLog($"[{mainConfig.Name}] Closing all open IB positions.", mainConfig.Name);
            // Runs off the UI thread; the engine connects, places and disconnects on its own.
            TaskManager.Run(() => OrderGeneratorEOD.CloseAllPositions(ibClient, signal));
        }

        private void closeAllOpenIBOrdersToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddToLog($"[{mainConfig.Name}] Closing all open IB orders.", mainConfig.Name);
            // Queued the same way as closing positions; the engine issues the cancel itself.
            TaskManager.Run(() => OrderGeneratorEOD.CloseAllOrders(ibClient, signal));
        }
    }
}
