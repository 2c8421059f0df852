/*
 * Sets up the main window's startup state. InitForm first checks the license level. It then copies
 * each setting of the current mainConfig into its control, builds OrderGeneratorEOD with
 * connection values, callbacks and events, and finally restores the last generated orders page.
 * RefreshIBClient replaces the shared ibClient and signal fields and attaches retry handlers.
 * These handlers escalate from a workstation restart to an app restart and save mainConfig between
 * steps. The button handlers queue their work through TasksQueue when a sender is present and
 * otherwise run it inline. GetDTEntryDate supplies the Eastern-time date used in the order time
 * strings.
 */
using IBApi;
using NLog;
using OxyPlot;
using CyneVex.Helpers;
using QXAutotrader_net47.Helpers;
using CyneVex.backend;
using CyneVex.Indicators;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Channels;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;
using static System.Net.Mime.MediaTypeNames;

namespace QXAutotrader
{
    public partial class MainForm
    {
        /// <summary>
        /// Reads licenseManagerQX, mainConfig, mainPersistedDataConfig and emailConfiguration
        /// directly, so all of them must be set before this runs. Three separate license outcomes
        /// end the process before the window is usable.
        /// </summary>
        public void InitForm()
		{
            Cursor.Current = Cursors.WaitCursor;
            // The plot start defaults to midnight two days back, e.g. a run on a Wednesday
            // afternoon gives Monday 00:00.
            plotStartDate.Value = DateTime.Now.Date.AddDays(-2);

            Control.CheckForIllegalCrossThreadCalls = false;

            // An expired license exits with code 0 and shows no message, before any control is
            // filled.
            if (licenseManagerQX.CurrentLincenseLevel == LicenseTypes.EXPIRED)
            {
                Environment.Exit(0);

            }
            // The futures metadata menu entry stays visible only at the PRO level.
            if (licenseManagerQX.CurrentLincenseLevel != LicenseTypes.PRO)
                editFuturesMetaDataToolStripMenuItem.Visible = false;

            // Unlike the expired case, this exit first shows a message box.
            if (!licenseManagerQX.IsAllowAutotrader)
            {
                MessageBox.Show("Your current lincese doesn't allow to run QXAutotrader. Please contract your support contact to clarify the issue.\r\nThe application will exit.");
                Environment.Exit(0);
            }

            // The orders processing tab is removed on every start, so this code never shows it.
            tabMainTabControl.Controls.Remove(tabOrdersProcessing);

            // The call writes the expiry into the status label. A false return ends the process.
            bool issuesWithLicense_UpdateLabel = licenseManagerQX.UpdateLicenseExpirationDate(toolStripStatusLabelLicenseExpirationDate);
            if (!issuesWithLicense_UpdateLabel)
            {
                Environment.Exit(0);
            }

            // ToolTipHelper must exist before SetToolTips, which calls its Initialize and
            // AssignTooltip.
            ToolTipHelper = new ToolTipHelper();
            SetToolTips();

            // Stays false while the controls below are filled and OrderGeneratorEOD is wired. It
            // is set true just before StartConnectionStatusUpdater.
            isFinishedInitializing = false;

            // Both time zone combos get fixed text here. The order time strings built later read
            // mainConfig's own zone fields instead.
            comMOCEmulatedTimeZone.Text = "US/Eastern";
            comCancelTimeZoneDTOrderBeforeMarketClose.Text = "US/Eastern";
                        



            textIBAccount.Text = mainConfig.IBAccount;
            textIBClientID.Text = mainConfig.IBClientID.ToString();
            textIBClientIP.Text = mainConfig.IBIP;
            textIBClientPort.Text = mainConfig.IBClientPort.ToString();
            textTraderWorkstationPath.Text = mainConfig.TraderWorkstationPath;
            textConfigName.Text = mainConfig.Name;
            textTraderWorkstationLogin.Text = mainConfig.TraderWorkstationLogin;
            nmMinutesBeforeRerRun.Value = mainConfig.minutesBeforeReRun;
            string enryptedPassword = mainConfig.TraderWorkstationPassword;
            // The config stores the password encrypted; it is decrypted here only to fill the text
            // box.
            string decryptedPassword = EncryptionHelper.DecryptString(enryptedPassword);
            textTraderWorkstationPassword.Text = decryptedPassword;
            counterMaxNumOfRetriesTWS.Value = mainConfig.counterMaxNumOfRetriesTWS;
            counterMaxNumOfRetriesAutotrader.Value = mainConfig.counterMaxNumOfRetriesAutotrader;
            textQXPath.Text = mainConfig.QXPath;
            // ToShortTimeString follows the current culture, while the two fields below use a
            // fixed 24-hour HH:mm:ss format.
            textQXStartTime.Text = mainConfig.QXStartTime.ToShortTimeString();
            textRunIntradayTime.Text = mainConfig.RunIntradayTime.ToShortTimeString();

            textMOCEmulatedTime.Text = mainConfig.MOCEmulatedTime.ToString("HH:mm:ss");
            textCancelTimeDTOrderBeforeMarketClose.Text = mainConfig.CancelDTOrderBeforeMarketCloseTime.ToString("HH:mm:ss");

            textQXSuiteToRun.Text = mainConfig.QXSuiteToRun;
            textPolygonIOLicense.Text = mainConfig.PolygonIOAPIKey;
            chEnableScheduler.Checked = mainConfig.AllowRunScheduler;
            // With the scheduler off, the status label gets a fixed message. When it is on, the
            // label is left as it was.
            if (!chEnableScheduler.Checked)
                lbSchedulerStatus.Text = "Nothing is scheduled to run.";

            chShortCancelAdjustOrdersEntry.Checked = mainConfig.ShortCancelAdjustOrdersEntry;
            chLongCancelAdjustOrdersEntry.Checked = mainConfig.LongCancelAdjustOrdersEntry;

            // updateUIElementDisabling toggles each threshold label and box with its checkbox, so
            // they match the loaded state before the user changes anything.
            updateUIElementDisabling(chShortCancelAdjustOrdersEntry.Checked, labelAdjustmentTresholdCancellingShort, textAdjustmentTresholdCancellingShort);
            updateUIElementDisabling(chLongCancelAdjustOrdersEntry.Checked, labelAdjustmentTresholdCancellingLong, textAdjustmentTresholdCancellingLong);


            updateUIElementDisabling(chEnableScheduler.Checked, labelSchedulerStartTime, textQXStartTime);

            comIBAutoadjustments.Text = mainConfig.AutoAdjustments ? "Yes" : "No";
            // Index 0 is read as Yes. This matches the Yes/No text set just above only if the
            // combo lists Yes first.
            updateUIElementDisabling(comIBAutoadjustments.SelectedIndex == 0, labelAdjustTreshHold, textAdjustmentThresholdPercent);
            chAllowQXAutotraderToRestart.Checked = mainConfig.AllowQXAutotraderToRestart;

            

            cbRestartTws.Checked = mainConfig.AllowTWSToRestart;
            chIsShowOnlySelectedAccountInReport.Checked = mainConfig.IsShowOnlySelectedAccountInReport;
            chUseEmulatedMOC.Checked = mainConfig.UseEmulatedMOC;
            chCancelDayTradingLIMITOrderBeforeMarketClose.Checked = mainConfig.CancelDTOrderBeforeMarketClose;
            chSendDTOrdersNext.Checked = mainConfig.SendDTOrdersNext;




            // f3 gives three decimals, e.g. 0.5 shows as 0.500. The general percent is divided by
            // 100 only when it is passed to OrderGeneratorEOD.
            textAdjustmentThresholdPercent.Text = mainConfig.AdjustmentsPercent.ToString("f3");
            textAdjustmentTresholdCancellingShort.Text = mainConfig.AdjustmentsCancellingPercentShort.ToString("f3");
            textAdjustmentTresholdCancellingLong.Text = mainConfig.AdjustmentsCancellingPercentLong.ToString("f3");
            numCheckEmailInterval.Value = mainConfig.minutesIntervalEmailCheck;
            numSchedulerRetryDelayMinutes.Value = mainConfig.schedulerRetryDelayMinutes;

            // Entry 0 feeds task 1 and entry 1 feeds task 3. Both strings must parse as TimeSpan
            // or Parse throws. Example: 00:05:30 and 00:02:15 give a total of 00:07:45.
            textTask1RunTime.Text = mainPersistedDataConfig.TasksStatuses[0].RunTime;
            textTask3RunTime.Text = mainPersistedDataConfig.TasksStatuses[1].RunTime;
            textTotalRunTime.Text = (TimeSpan.Parse(textTask1RunTime.Text) + TimeSpan.Parse(textTask3RunTime.Text)).ToString();

            chAllowAutomaticExecutionOnRestart.Checked = mainConfig.allowAutomaticExecutionOnRestart;
            chAutoUpdate.Checked = mainConfig.autoUpdate;

            textPrimaryExchangePath.Text = mainConfig.PrimaryExchangePath;
            textNorgatePath.Text = mainConfig.NorgatePath;

            chCheckForNorgateAvailability.Checked = mainConfig.isCheckNorgateAvailability;
            chCheckForQXAAvailability.Checked = mainConfig.isQXAHourlyRestart;

            chAllowCheckCrossOrders.Checked = mainConfig.AllowCrossOrderCheck;
            chCheckSuiteConfigNameOnLoadOrders.Checked = mainConfig.CheckForSuiteNameOnLoadingOrders;
            chCheckForNorgateLastUpdateTime.Checked = mainConfig.CheckForNorgateLastUpdateTime;
            numCrossRelatedDelayAfterOpen.Value = mainConfig.CrossRelatedDelayAfterOpen;

            // When disabled, this also clears mainConfig.BrokerType in memory, so the check below
            // selects the first broker entry.
            EnableDisableBetaTesting(mainConfig.enableBetaVersion);

            txtSchwabAccountNumber.Text = mainConfig.schwabAccountNumber;
            chSchwabSafeMode.Checked = mainConfig.schwabSafeMode;


            if (string.IsNullOrEmpty(mainConfig.BrokerType))
            {
                cbBrokerType.SelectedIndex = 0;
            }
            else
            {
                cbBrokerType.SelectedItem = mainConfig.BrokerType;
            }

            // Maps each listed SumbitOrdersFor value to the combo's display text. Any value
            // without a case shows None.
            switch (mainConfig.AutoSubitOrdersFor)
            {
                case SumbitOrdersFor.ALL:
                    comIBAutoSubmitOrders.Text = "All";
                    break;
                case SumbitOrdersFor.FUTURES:
                    comIBAutoSubmitOrders.Text = "Futures Only";
                    break;
                case SumbitOrdersFor.STOCKS:
                    comIBAutoSubmitOrders.Text = "Stocks Only";
                    break;
                case SumbitOrdersFor.FOREX:
                    comIBAutoSubmitOrders.Text = "FOREX Only";
                    break;
                case SumbitOrdersFor.STOCKS_FUTURES:
                    comIBAutoSubmitOrders.Text = "Futures and Stocks";
                    break;
                case SumbitOrdersFor.FUTURES_FOREX:
                    comIBAutoSubmitOrders.Text = "Futures and FOREX";
                    break;
                case SumbitOrdersFor.STOCKS_FOREX:
                    comIBAutoSubmitOrders.Text = "Stocks and FOREX";
                    break;
                default:
                    comIBAutoSubmitOrders.Text = "None";
                    break;
            }

            // A single Compare instance is captured by both report delegates below.
            Compare compare = new Compare();
           
            // A new generator replaces any earlier one. RefreshIBClient then builds a fresh
            // ibClient and signal before the generator's fields are filled.
            OrderGeneratorEOD = new OrderGeneratorEOD();

            RefreshIBClient();

            OrderGeneratorEOD.isAllowStoringAccountSummary = licenseManagerQX.IsAllowRetrieveAccountInfo;
            OrderGeneratorEOD.isAllowStoringPositions = licenseManagerQX.IsAllowRetrievePositionsInfo;
            OrderGeneratorEOD._minutesBeforeReRun = mainConfig.minutesBeforeReRun;
            OrderGeneratorEOD.configIdx = MainConfig.mainConfigs.IndexOf(mainConfig);
            OrderGeneratorEOD.dgSelector = dgMainConfigSelector;

            OrderGeneratorEOD._mainConfigName = mainConfig.Name;
            // Wraps the config name in double underscores, e.g. config A with message x logs as
            // __A__x. A null name logs the message alone, and every entry is logged at Trace
            // level.
            OrderGeneratorEOD._addToLogFile = (configName, message) => Log.Instance.AddToLog((configName != null ? "__" + configName + "__" : "") + message, LogLevel.Trace);
            // These are the per-config user log and the general debug log. The same two files are
            // attached to the restart emails in RefreshIBClient.
            OrderGeneratorEOD._userLogFilePath = Log.Instance.GetLogFilePath(mainConfig.Name);
            OrderGeneratorEOD._debugLogFilePath = Log.Instance.GetLogFilePath();            
            
            OrderGeneratorEOD.setFailedRunning = mainConfig.SetFailedRunning;
            OrderGeneratorEOD.resetFailedRunning = mainConfig.ResetFailedRunnig;

            OrderGeneratorEOD._generateCompareReport = (filePathAutotrader, filePathCyneVex) => compare.GenerateCompareReport(filePathAutotrader, filePathCyneVex);
            OrderGeneratorEOD._generateCompareFile = (filePathAutotrader, filePathCyneVex) => compare.GenerateCompareFile(filePathAutotrader, filePathCyneVex);
            OrderGeneratorEOD._setRunStatusRunning = mainConfig.SetRunStatusRunning;
            // After a successful cross order check, stamps LastCrossOrderCheck on the persisted
            // record, saves it, and stops the timer registered under that config's name. Every
            // lookup uses the id passed in, not the current mainConfig.
            OrderGeneratorEOD._setSuccessfullCrossOrderCheck = delegate (Guid configId)
            {
                MainPersistedData mainPersistedData = MainPersistedData.GetMainPersistedConfigById(configId);
                mainPersistedData.LastCrossOrderCheck = DateTime.Now;
                MainPersistedData.SavePersistedData(mainPersistedDataFilePath, mainPersistedData);
                TaskManager.StopTimer(MainConfig.GetConfigById(configId).Name);
            };

            OrderGeneratorEOD.OnRestartTWS = StartTraderWorkstationAsync;
            OrderGeneratorEOD.configID = mainConfig.Id;
            OrderGeneratorEOD.CheckCancelledBySystemOrdersOnMaket = mainConfig.checkCancelledOrdersOnMarket;

            OrderGeneratorEOD.IBPort = mainConfig.IBClientPort;
            OrderGeneratorEOD.IBHost = mainConfig.IBIP;
            OrderGeneratorEOD.IBClientID = mainConfig.IBClientID;
            OrderGeneratorEOD.IBAccount = mainConfig.IBAccount;
            // Set to true from here whatever the config holds.
            OrderGeneratorEOD.IBAuthorizeLiveTrading = true;

            OrderGeneratorEOD.IBAutoSubmitOrders = mainConfig.AutoSubitOrdersFor;
            OrderGeneratorEOD.IBAutoTransmit = mainConfig.AutoTransmitOrders;
            OrderGeneratorEOD.IBAutoAdjustment = mainConfig.AutoAdjustments;
            // Only the general adjustment percent becomes a fraction, e.g. 0.5 becomes 0.005. The
            // short and long cancel percents pass through unchanged.
            OrderGeneratorEOD.AdjustmentsPercent = mainConfig.AdjustmentsPercent / 100;
            OrderGeneratorEOD.ShortAdjustmentsPercent = mainConfig.AdjustmentsCancellingPercentShort;
            OrderGeneratorEOD.LongAdjustmentsPercent = mainConfig.AdjustmentsCancellingPercentLong;
            OrderGeneratorEOD.IBCancelOrders = mainConfig.CancelExistingOrders;
            // Produces yyyyMMdd HH:mm:ss followed by the zone name. The date comes from
            // GetDTEntryDate, so it moves to the next weekday when SendDTOrdersNext applies. The
            // date is fixed at the moment InitForm runs.
            OrderGeneratorEOD.MOCEmulatedTime = $"{GetDTEntryDate().ToString("yyyyMMdd")} {mainConfig.MOCEmulatedTime.ToString("HH:mm:ss")} {mainConfig.MOCEmulatedTimeZone}";
            OrderGeneratorEOD.CancelDTOrderBeforeMarketCloseTime = $"{GetDTEntryDate().ToString("yyyyMMdd")} {mainConfig.CancelDTOrderBeforeMarketCloseTime.ToString("HH:mm:ss")} {mainConfig.CancelDTOrderBeforeMarketCloseTimeZone}";
            OrderGeneratorEOD.IsCancelDTOrderBeforeMarketClose = mainConfig.CancelDTOrderBeforeMarketClose;
            OrderGeneratorEOD.UseEmulatedMOC = mainConfig.UseEmulatedMOC;
            OrderGeneratorEOD.sendEmailsSettings = emailConfiguration.SendEmailsSettings;
            OrderGeneratorEOD.SendDTOrdersNextDay = mainConfig.SendDTOrdersNext;
            OrderGeneratorEOD.LastHTMLOrderFile = null;
            OrderGeneratorEOD.AllowCancelAdjustmentShort = mainConfig.ShortCancelAdjustOrdersEntry;
            OrderGeneratorEOD.AllowCancelAdjustmentLong = mainConfig.LongCancelAdjustOrdersEntry;
            OrderGeneratorEOD.ShowOnlyCurrentAccountInReport = mainConfig.IsShowOnlySelectedAccountInReport;
            // Both events are subscribed on this new instance. OnRefreshIBClient points back to
            // RefreshIBClient, which rebuilds ibClient and signal.
            OrderGeneratorEOD.CatchError += handleErrorCatching;
            OrderGeneratorEOD.OnRefreshIBClient += RefreshIBClient;

            // The generator supplies a config id, and SelectConfig switches mainConfig and the
            // grid selection on the UI thread.
            OrderGeneratorEOD.onCheckSelectedConfig += async (configId) =>
            {
                await SelectConfig(configId);
            };

            // The lambda reads the mainConfig field at call time, not at wiring time. A later
            // switch of mainConfig, as SelectConfig performs, therefore changes the answer.
            OrderGeneratorEOD.IsSymbolExcludedFromAdjustment += (string symbol) =>
            {
                return mainConfig.ExcludedSymbolsFromCancelAdjustment.Contains(symbol);
            };
            // Like the exclusion check, this reads the current mainConfig each time it is called.
            OrderGeneratorEOD.onGetCrossRelatedDelayAfterOpen = () =>
            {
                return mainConfig.CrossRelatedDelayAfterOpen;
            };

            // The handler runs with null sender and args to apply its UI effects. The checkbox and
            // the generator flag are then set again from mainConfig, so the stored value wins over
            // anything the handler changed.
            chUseEmulatedMOC_CheckedChanged(null, null);
            chUseEmulatedMOC.Checked = mainConfig.UseEmulatedMOC;
            if (OrderGeneratorEOD != null)
                OrderGeneratorEOD.UseEmulatedMOC = mainConfig.UseEmulatedMOC;

            // Same pattern as the emulated MOC block: run the handler, then restore the stored
            // value on the checkbox and the generator.
            chCancelDayTradingLIMITOrderBeforeMarketClose_CheckedChanged(null, null);
            chCancelDayTradingLIMITOrderBeforeMarketClose.Checked = mainConfig.CancelDTOrderBeforeMarketClose;
            if (OrderGeneratorEOD != null)
                OrderGeneratorEOD.IsCancelDTOrderBeforeMarketClose = mainConfig.CancelDTOrderBeforeMarketClose;

            comIBAutoTransmitOrders.Text = mainConfig.AutoTransmitOrders ? "Yes" : "No";
            comIBCancelExistingOrders.Text = mainConfig.CancelExistingOrders ? "Yes" : "No";

            // The four checkbox updates are bracketed by SuspendLayout and ResumeLayout. The
            // scheduler flags are nullable and count as unchecked when null.
            chManualStartQXandGenerateOrders.SuspendLayout();
            chManualSendLastOrdersToTWS.SuspendLayout();
            chManualStartQXandGenerateOrders.Checked = mainConfig.Task1ManualRunQX;
            chManualSendLastOrdersToTWS.Checked = mainConfig.Task2ManualSendOrdersToTWS;
            chSchedulerStartQXandGenerateOrders.Checked = mainConfig.Task1SchedulerRunQX.HasValue && mainConfig.Task1SchedulerRunQX.Value;
            chSchedulerSendLastOrdersToTWS.Checked = mainConfig.Task2SchedulerSendOrdersToTWS.HasValue && mainConfig.Task2SchedulerSendOrdersToTWS.Value;
            chManualStartQXandGenerateOrders.ResumeLayout();
            chManualSendLastOrdersToTWS.ResumeLayout();

            isFinishedInitializing = true;
            StartConnectionStatusUpdater();
            // A stored path longer than one character counts as a loaded file.
            // lastGeneratedOrderFile must not be null here.
            if (mainConfig.lastGeneratedOrderFile.Length > 1)
            {
                // File.GetLastWriteTime does not throw for a missing file, so this step alone does
                // not prove the file exists.
                DateTime lastCreationTime = File.GetLastWriteTime(mainConfig.lastGeneratedOrderFile);
                MethodInvoker action = new MethodInvoker(() => SupportLabelUpdate(mainConfig.lastGeneratedOrderFile, lastCreationTime));
                // Invoke waits until the UI thread has updated the labels.
                lbLastOrdersFileLoaded.Invoke(action);
                LastHTMLOrderFile = mainConfig.lastGeneratedOrderFile;
                qxOrders = mainConfig.lastLoadedQXOrders;


                // new Uri throws if the stored path is not a valid absolute path or URI. The
                // browser is then given the file both through Url and through Navigate.
                var _url = new Uri(LastHTMLOrderFile);
                webBrowserObject.Url = _url;
                webBrowserObject.Navigate(LastHTMLOrderFile);
            }
            else
            {
                lbLastOrdersFileLoaded.Text = "No file loaded";
                lbOrderFileCreationDate.Text = "None";
                qxOrders = null;

                // With no stored file, qxOrders is cleared and the browser shows a blank page.
                webBrowserObject.Navigate("about:blank");
            }

            // Applies mainConfig.enableDisableUI to the checkboxes once every value has been
            // loaded.
            SupportEnableCheckBoxes(mainConfig, mainConfig.enableDisableUI);
            AdjustRunAllTasksButtonState();
            // initialSettings is captured last, after every control holds its loaded value.
            initialSettings = GenerateSettingsHashSet();
            Cursor.Current = Cursors.Default;

        }
        /// <summary>
        /// Each call replaces the shared signal and ibClient fields with new instances and attaches
        /// new retry handlers to the new client.
        /// </summary>
        public void RefreshIBClient(IBApi.IBClient client = null, EReaderMonitorSignal sign = null)
        {
            // Gives the calling thread a plain SynchronizationContext if it has none, e.g. a
            // worker thread, before the client is created.
            if (SynchronizationContext.Current == null)
                SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());

            signal = new IBApi.EReaderMonitorSignal();

            ibClient = new IBApi.IBClient(signal);

            if (client != null && sign != null)
            {
                client = ibClient;
                sign = signal;
            }
            // twsRetryCount is captured by both handlers and belongs to this client only. It
            // starts at 1, returns to 1 on a successful connection, and grows by one with each
            // workstation restart.
            int twsRetryCount = 1;
            ibClient.OnDoneConnectionTWS += (connect) =>
             {
                 if (connect)
                 {
                     twsRetryCount = 1;
                 }
             };
            
            // On each retry count the handler checks in order. If an app restart has already
            // happened and a workstation restart has too, it clears and saves the flag, sends an
            // email and cancels completion. Otherwise it restarts the app once the autotrader
            // limit is reached, and restarts the workstation once count passes its limit times
            // twsRetryCount, but only while twsRetryCount is below 2.
            ibClient.OnConnectionRetry += (count) =>
            { 
                if(mainConfig.wasQXARestarted && twsRetryCount >= 2)
                {
                    mainConfig.wasQXARestarted = false;
                    MainConfig.SaveMainConfig(mainConfigFilePath, mainConfig);
                    // SendEmailsSettings may be null, in which case no mail is sent and the cancel
                    // still runs.
                    emailConfiguration.SendEmailsSettings?.SendEmail("( " + mainConfig.Name + " ) - Both apps (QXA and TWS was restarted)",
                              "Apps were restarted, but still there is an issue with the connection. Please check your TWS application.",
                              true, new List<string>() { Log.Instance.GetLogFilePath(mainConfig.Name), Log.Instance.GetLogFilePath() }, true);
                    btnCancelCompleting_Click(null, null);
                }
                else
                {
                    // wasQXARestarted is saved to the config file before restartAutotrader. The
                    // flag therefore survives the restart and sends later retries into the first
                    // branch once twsRetryCount reaches 2.
                    if (count >= mainConfig.counterMaxNumOfRetriesAutotrader && !mainConfig.wasQXARestarted)
                    { 
                        emailConfiguration.SendEmailsSettings?.SendEmail("( " + mainConfig.Name + " ) - Autotrader Restart", $"Autotrader is restarting after reaching the maximum retry limit of {mainConfig.counterMaxNumOfRetriesAutotrader}.",
                            true, new List<string>() { Log.Instance.GetLogFilePath(mainConfig.Name), Log.Instance.GetLogFilePath() }, true);
                        mainConfig.wasQXARestarted = true;
                        MainConfig.SaveMainConfig(mainConfigFilePath, mainConfig);
                        restartAutotrader();
                    }
                    // Example with counterMaxNumOfRetriesTWS set to 3: count 4 exceeds 3 × 1, so
                    // the workstation restarts and twsRetryCount becomes 2. That blocks further
                    // workstation restarts until a connection resets the counter.
                    if (count > mainConfig.counterMaxNumOfRetriesTWS * twsRetryCount && twsRetryCount < 2)
                    {
                        emailConfiguration.SendEmailsSettings?.SendEmail("( " + mainConfig.Name + " ) - TWS Restart", $"TWS is restarting after reaching the maximum retry limit of {mainConfig.counterMaxNumOfRetriesTWS}.",
                            true, new List<string>() { Log.Instance.GetLogFilePath(mainConfig.Name), Log.Instance.GetLogFilePath() }, true);
                        startTraderWorkstation(true, 1);
                        twsRetryCount++;
                    }    
                }
            
            };

        }
        /// <summary>
        /// All the work runs synchronously on the UI thread through Invoke and nothing is awaited,
        /// so the returned task is complete once the selection is done.
        /// </summary>
        public async Task SelectConfig(Guid configId)
        {
            this.Invoke(new MethodInvoker(delegate
            {
                mainConfig = MainConfig.GetConfigById(configId);
                int rowIndex = MainConfig.GetConfigIndexById(configId);
                // SelectedRows[0] requires at least one selected row. The target row is selected
                // only when it differs from the current one.
                if (rowIndex != dgMainConfigSelector.SelectedRows[0].Index)
                    dgMainConfigSelector.Rows[rowIndex].Selected = true;
            }));


        }

        /// <summary>
        /// Shows or hides the broker type container and the trading settings group. Turning them
        /// off also clears BrokerType in memory without saving it.
        /// </summary>
        private void EnableDisableBetaTesting(bool enabled) 
        {
            containerBrokerType.Visible = enabled;
            gbScwabTradingSettings.Visible = enabled;
            if (!enabled)
                mainConfig.BrokerType = "";
        }

        

        /// <summary>
        /// Initialize must run before the four tooltip assignments.
        /// </summary>
        private void SetToolTips()
        {
            ToolTipHelper.Initialize(this);

            ToolTipHelper.AssignTooltip(pictGlobalsSettingsTooltip, ToolTipHelper.QXATGlobalsSettingsTooltip);
            ToolTipHelper.AssignTooltip(pictOrderManagementTooltip, ToolTipHelper.QXATOrderManagementTooltip);
            ToolTipHelper.AssignTooltip(picLiveTradingSettingsTooltip, ToolTipHelper.QXATLiveTradingSettingsTooltip);
            ToolTipHelper.AssignTooltip(picTasksManagmentTooltip, ToolTipHelper.QXATEODTasksTooltip);


        }

        /// <summary>
        /// Returns the current time converted to the Windows Eastern Standard Time zone, so that
        /// zone must be installed. With SendDTOrdersNext it is pushed to the next weekday.
        /// </summary>
        private DateTime GetDTEntryDate()
        {
            DateTime result = DateTime.Now.ToUniversalTime();
            result = TimeZoneInfo.ConvertTime(DateTime.Now, TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time"));

            if (mainConfig.SendDTOrdersNext)
            {
                // Hour above 16 means 17:00 or later, so 16:30 keeps the same day. Example: Friday
                // 18:00 Eastern moves to Saturday, and the Saturday rule then adds two days to
                // give Monday.
                if (result.Hour > 16) // market is closed
                {
                    result = result.AddDays(1);
                }

                if (result.DayOfWeek == DayOfWeek.Sunday) result = result.AddDays(1);
                if (result.DayOfWeek == DayOfWeek.Saturday) result = result.AddDays(2);
            }
            return result;
        }
        /// <summary>
        /// A non-null sender marks a user click: run times and errors are reset and the run is
        /// queued on TasksQueue. A null sender calls RunQXandGenerateOrders directly. Each call
        /// replaces the token source field.
        /// </summary>
        private void btnRunQXandGenerateOrders_Click(object sender, EventArgs e)
        {
            var persistedConfig = MainPersistedData.GetMainPersistedConfigById(mainConfig.Id);
            var config = MainConfig.GetConfigById(mainConfig.Id);
            var index = MainConfig.GetConfigIndexById(mainConfig.Id);
            // Task 0 is marked started and saved before the run. Each call adds UpdateTextRunTime
            // to its label event again.
            persistedConfig.TasksStatuses[0].SetStart();
            persistedConfig.TasksStatuses[0].UpdateLabelAction += UpdateTextRunTime;
            _cancellationTokenSourceRunQX = new CancellationTokenSource();
            _cancellationTokenRunQX = _cancellationTokenSourceRunQX.Token;

            setStatusDg(index, STATUS_RUNQX);
            MainPersistedData.SavePersistedData(mainPersistedDataFilePath, persistedConfig);

            if (sender != null) //means run all tasks not running
            {
                ResetTextRunTime(persistedConfig);
                resetErrors(config);
                // The queued call passes a config name looked up by index when the task runs. The
                // direct call below passes no name.
                Func<Task> action = async () => { RunQXandGenerateOrders(_cancellationTokenRunQX, MainConfig.GetConfigName(index)); };
                TasksQueue.AddTask(action, $"[{config}] tws start", _cancellationTokenRunQX);
            }
            else
            {
                RunQXandGenerateOrders(_cancellationTokenRunQX);
            }
        }
        /// <summary>
        /// Uses the same queued-or-direct split on sender as the run button, and passes
        /// schedulerRun through to LoadOrdersFromQX.
        /// </summary>
        private void btnLoadLastQXOrders_Click(object sender, EventArgs e, bool schedulerRun)
        {
            _cancellationTokenSourceLoadOrders = new CancellationTokenSource();
            _cancellationTokenLoadOrders = _cancellationTokenSourceLoadOrders.Token;

            // BeginInvoke posts the Loading text to the UI thread without waiting for it.
            lbLastOrdersFileLoaded.BeginInvoke(new MethodInvoker(() => lbLastOrdersFileLoaded.Text = "Loading..."));

            int index = MainConfig.GetConfigIndexById(mainConfig.Id);
            setStatusDg(index, STATUS_SEND_ORDERS);

            // The message goes to both the general log and the config's own log, and is skipped
            // while isRunAllTasksRunning is true.
            if (!isRunAllTasksRunning)
            {
                AddToLog("Loading last orders from QX...");
                AddToLog("Loading last orders from QX...", mainConfig.Name);
            }

            if (sender != null)
            {
                ResetTextRunTime(mainPersistedDataConfig);
                resetErrors(mainConfig);
                Func<Task> action = async () => { LoadOrdersFromQX(_cancellationTokenLoadOrders, schedulerRun); };
                TasksQueue.AddTask(action, $"[{mainConfig}] QX start");
            }
            else
            {
                LoadOrdersFromQX(_cancellationTokenLoadOrders, schedulerRun);
            }
        }
        /// <summary>
        /// The user pastes the redirect URL, and the "code" query parameter is passed to the
        /// client. Text that is not an absolute URI is ignored; a URL without
        /// "code" passes null.
        /// </summary>
        private async void ScwabClient_RefreshTokenExpired(object sender, EventArgs e)
        {
            // The cast throws unless sender is a SchwabClient.
            SchwabClient scwabClient = (SchwabClient)sender;
            // The prompt is built in code and disposed by the using block after it closes.
            using (Form prompt = new Form())
            {
                prompt.Width = 300;
                prompt.Height = 150;
                prompt.FormBorderStyle = FormBorderStyle.FixedDialog;
                prompt.Text = "Client Code";
                prompt.StartPosition = FormStartPosition.CenterScreen;

                
                Label textLabel = new Label() { Left = 20, Top = 20, Text = "Enter the url" };
                TextBox textBox = new TextBox() { Left = 20, Top = 50, Width = 240 };
                // Because the button sets DialogResult OK, ShowDialog returns OK when it is
                // clicked or Enter is pressed. Closing the window returns Cancel and leaves the
                // client code unset.
                Button confirmation = new Button() { Text = "OK", Left = 160, Width = 100, Top = 80, DialogResult = DialogResult.OK };
                confirmation.Click += (sender2, e2) => { prompt.Close(); };
                prompt.Controls.Add(textLabel);
                prompt.Controls.Add(textBox);
                prompt.Controls.Add(confirmation);
                prompt.AcceptButton = confirmation;


                if (prompt.ShowDialog() == DialogResult.OK)
                {
                    if (!string.IsNullOrWhiteSpace(textBox.Text))
                    {
                        //get the client code from the pasted url
                        Uri uri;
                        if (Uri.TryCreate(textBox.Text, UriKind.Absolute, out uri))
                        {
                            // Example: a pasted url ending in ?code=abc&session=x yields abc.
                            // ParseQueryString also URL-decodes the value.
                            string code = HttpUtility.ParseQueryString(uri.Query)["code"];
                            scwabClient.SetClientCode(code);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns true only when CustomBox answers Yes; any other result gives false.
        /// </summary>
        private bool Schwab_WarningMessage(string message)
        {
            DialogResult allowCreatingOrdersPairResult =
            CustomBox.Show(message, "Warning", 10, true, true, false);
            if (allowCreatingOrdersPairResult == DialogResult.Yes)
            {
                return true;
            }
            return false;
        }








    }
}
