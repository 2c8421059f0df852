/*
 * Handles events on the main form for the results area and for suite and system editing. It
 * toggles groups of controls, re-docks panels as the window is resized, and opens configuration
 * dialogs, saving the current settings to currentSuitePath after most of them. Saved result
 * archives are loaded through ReadResults, and then initSuiteHelpers attaches the suite to the
 * form's list views, plots, progress controls and caches, and copies several form flags into it.
 * State is shared through the form fields settingsManager, suite, viewResultsList, nextResultsID
 * and RobustnessSuiteComboOn. ProgressChange can be called from any thread, because it moves
 * itself onto the progress bar's thread first.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing.Imaging;
using AutoUpdaterDotNET;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.WindowsForms;
using CyneVex;
using CyneVex.StartEndDate;
using CyneVex.ui;
using CyneVex.util;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using Point = System.Drawing.Point;
using CyneVex.Managers;

namespace CyneVex
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// The interest-rate label and both range boxes always share one state: shown and enabled
        /// while the box is checked, hidden and disabled otherwise.
        /// </summary>
        private void chApplyInterestRates_CheckedChanged(object sender, EventArgs e)
        {
            if (chApplyInterestRates.Checked == true)
            {
                lbDefaultInterestRate.Enabled = textDefaultInterestFrom.Enabled = textDefaultInterestTo.Enabled = true;
                lbDefaultInterestRate.Visible = textDefaultInterestFrom.Visible = textDefaultInterestTo.Visible = true;
            }
            else
            {
                lbDefaultInterestRate.Enabled = textDefaultInterestFrom.Enabled = textDefaultInterestTo.Enabled = false;
                lbDefaultInterestRate.Visible = textDefaultInterestFrom.Visible = textDefaultInterestTo.Visible = false;
            }
        }

        /// <summary>
        /// Only the first selected combo is run, and nothing is run without a selection.
        /// </summary>
        private void btnRobustnessComboRunMaxPositions1_Click(object sender, EventArgs e)
        {
            if (lvSuiteCombos.SelectedItems != null && lvSuiteCombos.SelectedItems.Count > 0)
            {
                // The item's Tag must hold a SuiteCombo, or the cast throws.
                SuiteCombo suiteCombo = (SuiteCombo)lvSuiteCombos.SelectedItems[0].Tag;
                // The combo's isRunningThisCombo flag is true only for the length of the
                // RunSuite_Click call.
                suiteCombo.isRunningThisCombo = true;

                // The flag is raised only for the duration of RunSuite_Click and cleared straight
                // after. Only code that reads it during that call sees it set, and a suite wired
                // in that window keeps the copied value.
                RobustnessSuiteComboOn = true;
                RunSuite_Click(null, null);
                RobustnessSuiteComboOn = false;

                suiteCombo.isRunningThisCombo = false;

                // Settings are saved only when the autosave combo reads exactly "Yes".
                if (comAutosaveConfig.Text == "Yes")
                {
                    settingsManager.SaveSettings(currentSuitePath, settingsManager.CurrentSettings);
                }
            }
            else
                CenteredMessageBox.Show(this, "Please select a Suite Combo to run first", "Error Running a Suite Combo");
        }

        private void splitContainer3_Panel1_Paint(object sender, PaintEventArgs e)
        {
        }

        /// <summary>
        /// Without the fields config and its Fields list, this handler does nothing and saves
        /// nothing.
        /// </summary>
        private void resultToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (settingsManager.CurrentSettings == null)
            {
                CenteredMessageBox.Show(this, "Please load a suite first to save it to the disk", "Error");
                return;
            }

            if (settingsManager.CurrentSettings.GlobalSettings.ViewResultsMainTableFieldsConfig != null && settingsManager.CurrentSettings.GlobalSettings.ViewResultsMainTableFieldsConfig.Fields != null)
            {
                // The dialog receives the live settings it edits and also a copy taken before any
                // edit.
                Settings initialSettings = settingsManager.MakeCopy();
                new ViewResultsTablesConfiguration(settingsManager.CurrentSettings, initialSettings)
                {
                    StartPosition = FormStartPosition.CenterParent,
                }.ShowDialog(this);

                // The settings are saved whatever result the dialog closes with, because that
                // result is not checked.
                settingsManager.SaveSettings(currentSuitePath, settingsManager.CurrentSettings);
            }
        }

        private void resultsGraphsConfigurationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (settingsManager.CurrentSettings == null)
            {
                MessageBox.Show(this, "Please load a suite first to save it to the disk");
                return;
            }

            new ViewResultsGraphConfiguration()
            {
                StartPosition = FormStartPosition.CenterParent,
            }.ShowDialog(this);

            // Calling the selection handler again redraws the selected result, so graph settings
            // changed in the dialog show at once.
            listAllResults_SelectedIndexChanged(null, null);
        }

        private void labelShowHideStats_Click(object sender, EventArgs e)
        {
            if (panelShowHideStats.Visible == true)
            {
                panelShowHideStats.Visible = false;
            }
            else
            {
                panelShowHideStats.Visible = true;
            }
        }

        private void labelShowHideBySuiteComboEquities_Click(object sender, EventArgs e)
        {
            if (chBoxListBySuiteCombos.Visible == true)
            {
                chBoxListBySuiteCombos.Visible = false;
            }
            else
            {
                chBoxListBySuiteCombos.Visible = true;
            }
        }

        private void lbShowHideSystemsPerformaceCurve_Click(object sender, EventArgs e)
        {
            chLbPerformanceCurveSystems.Visible = !chLbPerformanceCurveSystems.Visible;
        }

        private void splitContainer4_Panel2_Resize(object sender, EventArgs e)
        {
            // Panel2 fills its parent only above 360 px wide; the table fills only when the panel
            // is also taller than 820 px. For example, a 400 x 700 panel gives panel Fill and
            // table Top.
            bool isWide = splitContainer4.Panel2.Width > 360;
            bool isTall = splitContainer4.Panel2.Height > 820;
            panAllResultsSystemParams.Dock = isWide ? DockStyle.Fill : DockStyle.None;
            tableAllResultsSystemParams.Dock = isWide && isTall ? DockStyle.Fill : isWide ? DockStyle.Top : DockStyle.None;
        }

        private void splitContainer4_Panel1_Resize(object sender, EventArgs e)
        {
            bool isWide = splitContainer4.Panel1.Width > 1300;
            // Height is read from the whole split container, not from Panel1.
            bool isTall = splitContainer4.Height > 820;
            DockStyle dock = isWide ? DockStyle.Top : DockStyle.None;
            DockStyle dockInverse = isWide ? DockStyle.Fill : DockStyle.None;
            // With Panel1 at 1400 px wide and the container at 900 px tall, the tables dock Top,
            // the groups Fill and tableLayoutPanel3 Fill; at 800 px tall, tableLayoutPanel3 docks
            // Top instead.
            DockStyle plotDock = isTall ? DockStyle.Fill : DockStyle.Top;

            tableSuiteParams.Dock = dock;     // table Suite Params
            groupSuiteComboSystems.Dock = dockInverse;     // group Portfolio Methods + Correlations
            tableAddEditSystem.Dock = dock;   // table Add/Edit System
            groupBox18.Dock = dockInverse;    // group Global Parameters
            plotView2.Dock = DockStyle.Fill;
            tableLayoutPanel3.Dock = isWide ? plotDock : DockStyle.None;
            tableViewResults.Dock = dock;
            // When narrow, nothing is docked and the results table is pinned to 1300 px, the same
            // width used as the threshold.
            if (!isWide)
            {
                tableViewResults.Width = 1300;
            }
        }

        private void Form1_Resize(object sender, EventArgs e)
        {
            // The split container is kept 20 px narrower than the form.
            splitContainer4.Width = this.Width - 20;
        }

        private void configureExclusionListToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CyneVex.ExclusionList.ExclusionList exclusionList = new CyneVex.ExclusionList.ExclusionList();
            // Show, not ShowDialog, so the exclusion list stays open alongside the main form.
            exclusionList.Show(this);
        }

        private void btnSetSystemCalendar_Click(object sender, EventArgs e)
        {
            // With no systems or no selection, the handler returns silently.
            if (lvSystems.Items.Count == 0 ||
                lvSystems.SelectedItems.Count == 0)
                return;

            SystemSettings system = (SystemSettings)lvSystems.SelectedItems[0].Tag;

            new CyneVex.StartEndDate.StartEndDateSystems(system)
            {
                StartPosition = FormStartPosition.CenterParent,
            }.ShowDialog(this);

            // This check runs only after the calendar dialog has closed, so the dialog opens even
            // when no suite is loaded.
            if (settingsManager.CurrentSettings == null)
            {
                CenteredMessageBox.Show(this, "Please load a suite first to save it to the disk", "Error");
                return;
            }

            settingsManager.SaveSettings(currentSuitePath, settingsManager.CurrentSettings);

            // The button turns YellowGreen when the system has at least one start/end date entry
            // and Transparent otherwise, so its color shows whether a calendar is set.
            if (system != null && system.StartEndDateCollection != null && system.StartEndDateCollection.Count > 0)
            {
                btnSetSystemCalendar.BackColor = Color.YellowGreen;
            }
            else
            {
                btnSetSystemCalendar.BackColor = Color.Transparent;
            }
        }

        private void btnEditStockSet_Click(object sender, EventArgs e)
        {
            // The stock set file is looked up under "Stock Sets" next to the executable, with the
            // combo text as the file name.
            var stockSetsPath = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Stock Sets", comSystemStockSetList.Text);
            var textStockPath_directory = Path.GetDirectoryName(textStockPath.Text);

            if (!File.Exists(stockSetsPath))
            {
                CenteredMessageBox.Show(this, "Please select a valid stock set file.", "Invalid Selection", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            // Premium, ProPlus and Pro all count as premium here; any other license level does
            // not.
            bool isPremium = screenManager.LicenseManagerQX.CurrentLincenseLevel == CyneVex.Indicators.LicenseTypes.Premium || screenManager.LicenseManagerQX.CurrentLincenseLevel == CyneVex.Indicators.LicenseTypes.ProPlus || screenManager.LicenseManagerQX.CurrentLincenseLevel == CyneVex.Indicators.LicenseTypes.Pro;

            // The dialog pulls its data through callbacks, and all of them are assigned before
            // Initialize is called below.
            var dialog = new DialogStockSelector(stockSetsPath, isPremium)
            {
                OnGetPhantomSystems = () =>
                {
                    // Phantom system names are read from the current settings each time the dialog
                    // asks, not once.
                    return settingsManager.CurrentSettings.Systems.Where(sys => sys.PhantomSystem).Select(sys => sys.SystemName).ToList();
                }
            };

            dialog.OnCheckStockExportFolder = (stock) =>
            {
                StockDataAccess sd = new StockDataAccess();

                // The CSV is looked up across every data folder; the export folder found is
                // discarded and only LoadCSV's result is returned.
                return sd.LoadCSV(stock, sd.GetAllFoldersList(new List<string>(), null).ToArray(), out var exportFolder);
            };

            dialog.OnSetNameChange = (oldSetPath, newSetPath) =>
            {
                //replace the srockset paths for all systems
                foreach (var system in settingsManager.CurrentSettings.Systems)
                {
                    // Only exact path matches are renamed, so a system pointing at the same file
                    // through a different string keeps its old path.
                    if (system.SystemSetPath == oldSetPath)
                    {
                        system.SystemSetPath = newSetPath;
                    }
                }

                // refresh UI if the set is loaded in memory and set it as the current loaded set
                settingsManager.UIHelperClass.UIConverter.ReloadGlobalSetsMouseClick(null, null);
                comSystemStockSetList.Text = newSetPath;
                //save ths suite otherwise in the dialog the name is not saved giving error indexout of bounds(if there is no suite saved after the opening)
                SaveSettings_Click(null, null);
            };
            // binding event handlers with methods from UIHelperClass
            dialog.OnGetAllStockSets = () => settingsManager.UIHelperClass.UIConverter.GetAllStockSets();
            dialog.OnGetAllNDUSymbols = () => AllStocksSymbols;
            // Futures symbols are keyed by their position in the metadata list; null metadata
            // gives an empty dictionary.
            dialog.OnGetAllFuturesSymbols = () => new ConcurrentDictionary<int, string>(
                (StockDataAccess.ReadMetaData(true) ?? new List<CyneVex.Models.Instrument>())
                .Select((i, idx) => new KeyValuePair<int, string>(idx, i.Symbol))
            );
            // Initialize and RefreshPhantomSystems need the callbacks above and run before the
            // dialog is shown.
            dialog.Initialize();
            dialog.RefreshPhantomSystems();
            dialog.StartPosition = FormStartPosition.CenterParent;
            dialog.ShowDialog(this);
        }

        public void ProgressChange(int current, int total, string message = null)
        {
            if (progressFileLoad.InvokeRequired)
            {
                // BeginInvoke posts the call and returns without waiting, so a report from a
                // worker thread lands later on the UI thread.
                progressFileLoad.BeginInvoke(new Action(() => ProgressChange(current, total, message)));
            }
            else
            {
                // The bar's scale stays 0-100 (the other progress reports set percents): the value is
                // the share of total, clamped, so a late report of 12 of 10 shows the full bar.
                progressFileLoad.Value = Math.Min(current, total) * progressFileLoad.Maximum / total;
                // A null message gives the phantom count text. Any non-null message is shown after
                // the current and total counts.
                progressLabel.Text = message == null ? $"{current} of {total} Phantom Systems is working" : $"{current} of {total} {message}";
                // Refresh repaints the label at once instead of waiting for the next paint.
                progressLabel.Refresh();
            }
        }

        private void initSuiteHelpers(Suite suite)
        {
            //when loading from an archive that is referencing a result produced by by previous version of Suite (pre-json-support)
            //restore the rendering systems since json serializer/deserializer will keep the rendering systems referenced as
            //SQ5.Core.RenderingSystem and this will cause the plotting to crash as it will attempt to cast the json
            //rendering systems to SQX.Core.RenderingSystem
            if (viewResultsList.Count > 0)
            {
                // The most recent entry of viewResultsList supplies the rendering systems; with an
                // empty list the suite keeps its own.
                suite.RenderingSystems = viewResultsList.Last().RenderingSystems;
            }

            // The suite is handed the form's stock and dividend caches.
            suite.StockDataCacheDictionary = StockDataCacheDictionary;
            suite.StockDataDividendsCacheDictionary = StockDataDividendsCacheDictionary;

            // Ellarel is allowed only when the user chose "Yes" and the API was found
            // available. Either one alone is not enough.
            suite.IsAllowEllaRel = comIsAllowNDU.Text == "Yes" && _ellaRelAPIavailable;
            // The new IC path is always turned off for suites set up here.
            suite.IsUseNewIC = false;
            suite.FormSystemScreenManager = screenManager;

            // From here on, the suite's UI helper is given every form control it draws into or
            // reads from.
            suite.UIHelperInstance.ListViewTestResults = lvTestResults;
            suite.UIHelperInstance.MainForm = this;
            suite.UIHelperInstance.ListViewTrades = listTrades;
            suite.UIHelperInstance.PlotViewBySystem = plotView1;
            suite.UIHelperInstance.PlotViewBySuiteCombos = plotLogSuiteCombos;
            suite.UIHelperInstance.PlotViewFull = plotDD;
            suite.UIHelperInstance.PlotDailyOrders = plotDailyOrders;
            suite.UIHelperInstance.PlotDailyTrades = plotDailyTrades;
            suite.UIHelperInstance.PlotLinearViewBySystem = plotLinearAll;
            suite.UIHelperInstance.PlotLinearViewFull = plotLinearCombined;
            suite.UIHelperInstance.PlotTotalOvernightExposure = plotTotalOvernightExposure;
            suite.UIHelperInstance.PlotTotalExposure = plotTotalExposure;
            suite.UIHelperInstance.PlotFuturesDailyExposure = plotFuturesTotalExposure;
            suite.UIHelperInstance.PlotFuturesOvernightExposure = plotFuturesOvernightExposure;
            suite.UIHelperInstance.ProgressBar = progressFileLoad;
            suite.UIHelperInstance.ProgressPhantom = labPhantomCount;
            suite.UIHelperInstance.ProgressLabel = progressLabel;
            suite.UIHelperInstance.ExecutionTimeLabel = labExecutionTime;
            suite.UIHelperInstance.MainTabControl = tabControl;
            suite.UIHelperInstance.RunTestButton = runTestButton;
            suite.UIHelperInstance.RunSystemButton = picSuiteRunSystem;
            suite.UIHelperInstance.CancelTestButton = btnCancel;
            suite.UIHelperInstance.ListViewSuiteSystems = lvSystems;
            suite.UIHelperInstance.ListViewYearlySummary = lvYearlySummary;
            suite.UIHelperInstance.ListViewMonthlyPerformance = lvMonthlyPerformance;
            suite.UIHelperInstance.ListViewLastOrders = lvLastGeneratedOrders;
            suite.UIHelperInstance.ListViewFullTestResults = listFullResultsRecord;
            suite.UIHelperInstance.ComShowAllOrSomeExposures = comShowAllOrSomeExposures;
            suite.UIHelperInstance.BoxListShowBySuiteComboEquities = chBoxListBySuiteCombos;
            suite.UIHelperInstance.LabelShowHideBySuiteComboEquities = labelShowHideBySuiteComboEquities;
            suite.UIHelperInstance.StatsPanel = panelShowHideStats;
            suite.UIHelperInstance.StatsPanelListView = listViewStatsForSuite;
            suite.UIHelperInstance.ComShowAllOrSomeRollingReturns = comShowAllOrSomeRollingReturns;
            suite.UIHelperInstance.ComShowAllOrSomeRollingCAGR = comShowAllOrSomeRollingCAGR;
            suite.UIHelperInstance.ComShowCorrelationBy = comShowCorrelationBy;
            suite.UIHelperInstance.ComShowBenchmark = comShowBenchmark;
            suite.UIHelperInstance.ComShowHideDrawDown = comShowHideDrawDown;
            suite.UIHelperInstance.ComShowHideBenchmarkDrawDown = comShowHideBenchmarkDrawDown;
            suite.UIHelperInstance.ComSharpeSortino = comSharpeSortino;
            suite.UIHelperInstance.TableAddEditSystem = tableAddEditSystem;
            // Checked is a bool, so later toggles of the menu item do not reach this suite.
            suite.UIHelperInstance.saveSystemSettings = saveSystemSettingsToolStripMenuItem.Checked;
            suite.UIHelperInstance.TableResultsView = tableViewResults;
            suite.UIHelperInstance.ListViewAllResults = listAllResults;
            suite.UIHelperInstance.AllResultsList = viewResultsList;
            suite.UIHelperInstance.NextResultID = nextResultsID;
            suite.UIHelperInstance.CurrentSuite = suite;
            suite.UIHelperInstance.PlotRollingRerturns = plotRollingReturns;
            suite.UIHelperInstance.PlotSharpe = plotDailySharpeRatio;
            suite.UIHelperInstance.PlotHV100 = plotHV100;
            suite.UIHelperInstance.PlotRollingCandidatesSuiteCount = plotRollingCandidatesSuiteCount;
            suite.UIHelperInstance.PlotDailyCAGR = plotDailyCAGR;
            suite.UIHelperInstance.CorrelationMatrixLV = lvCorrelationMatrix;
            suite.UIHelperInstance.OrdersScreen = ordersManager;
            // The Monte Carlo model's controls are all assigned before SetDefaults runs.
            suite.UIHelperInstance.ResultsMonteCarloModel.AutostartOnBacktest = comMonteCarloAutostart;
            suite.UIHelperInstance.ResultsMonteCarloModel.ListViewResults = lvMonteCarloStatistics;
            suite.UIHelperInstance.ResultsMonteCarloModel.NumberOfEquityCurves = textMonteCarloNumerOfEquities;
            suite.UIHelperInstance.ResultsMonteCarloModel.NumberOfIterations = textMonteCarloIterations;
            suite.UIHelperInstance.ResultsMonteCarloModel.SampleGrouping = textMonteCarloDuration;
            suite.UIHelperInstance.ResultsMonteCarloModel.TypeOfSimulation = comMonteCarloTypeOfSimulation;
            suite.UIHelperInstance.ResultsMonteCarloModel.SimulationOn = comMonteCarloSimulationOn;
            suite.UIHelperInstance.ResultsMonteCarloModel.RunSimulationButton = btnRunMonteCarloSimulation;
            suite.UIHelperInstance.ResultsMonteCarloModel.SetDefaults();
            suite.UIHelperInstance.RobustnessIVPercentage = textRobustnessIVPercentage;
            suite.UIHelperInstance.RobustnessIVFatTailsFromBottom = chRobustnessIVRemoveFromBottom;
            suite.UIHelperInstance.LabelRobustnessIV_SelectedOptions = labRobustnessIV_SelectedOptions;
            suite.UIHelperInstance.PanelRobustnessIV = panRunRubustnessIV;
            suite.UIHelperInstance.RobustnessIV_Sensitivity = trackBarRobustnessIV_Sensitivity;
            suite.UIHelperInstance.RobustnesssIV_CAGR_MDD = lbAdjustedCAGR_MDD;
            suite.UIHelperInstance.EnableRobustnessTests = chEnableRobustnessTests;
            suite.UIHelperInstance.PlotMonteCarlo = plotViewMonteCarlo;
            // Both flags are copied at call time; a suite set up while RobustnessSuiteComboOn is
            // raised keeps true.
            suite.IsExitAfterRun = IsExitAfterRun;
            suite.RobustnessSuiteCombo = RobustnessSuiteComboOn;

            suite.UIHelperInstance.PlotDailyPositions = plotDailyPositions;

            suite.UIHelperInstance.ComShowAllOrSomeDailyPositions = comShowAllOrSomeDailyPositions;
            suite.UIHelperInstance.BoxListShowBySelectedSystems = chLbPerformanceCurveSystems;
            suite.UIHelperInstance.ButtonResetShowSystems = btnResetShowSystems;
        }

        private void loadResultsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The Results folder sits beside the assembly and is created when missing, so the
            // dialog can open there.
            string startPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? "", "Results");
            if (!Directory.Exists(startPath))
            {
                Directory.CreateDirectory(startPath);
            }

            using (var dialog = new OpenFileDialog
            {
                InitialDirectory = startPath,
                Filter = "Result archives (*.json.gz)|*.json.gz",
                DefaultExt = "json.gz",
                Title = "Load Results"
            })
            {
                // Cancelling the dialog loads nothing and leaves the list unchanged.
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                // The finally block restores the cursor even if reading fails; the exception
                // itself is not caught here.
                Cursor.Current = Cursors.WaitCursor;
                try
                {
                    // The loaded suite replaces the form's current suite and is wired to the form
                    // before it is listed.
                    suite = Suite.ReadResults(dialog.FileName);
                    initSuiteHelpers(suite);

                    // The label uses the counter before it is increased: a counter of 3 gives
                    // "Result #3" and then becomes 4. A null counter gives "Result #" with no
                    // number and stays null.
                    var lvItem = new ListViewItem("Result #" + nextResultsID)
                    {
                        Tag = suite
                    };
                    lvItem.SubItems.Add("X");
                    listAllResults.Items.Add(lvItem);

                    if (nextResultsID != null)
                    {
                        // The pre-increment raises the counter once; assigning it back adds
                        // nothing more.
                        nextResultsID = ++nextResultsID;
                    }

                    tableAllResultsSystemParams.RowStyles[0].SizeType = SizeType.AutoSize;
                    // The new item is selected, focused and scrolled into view.
                    lvItem.Selected = true;
                    lvItem.Focused = true;
                    listAllResults.EnsureVisible(lvItem.Index);
                }
                finally
                {
                    Cursor.Current = Cursors.Default;
                }
            }
        }

        private void textSystemName_TextChanged(object sender, EventArgs e)
        {
            TextBox tBox = (TextBox)sender;
            string currentSystemName = tBox.Text.Trim();
            // A name is flagged only when it differs from the selected system's own name, so
            // keeping the current name is always accepted.
            bool isDisabled = currentSystemName != lvSystems.SelectedItems[0].Text;
            bool isUnique = settingsManager.IsSystemNameUnique(currentSystemName);
            bool isEmpty = string.IsNullOrEmpty(currentSystemName);

            // An empty or duplicate new name turns the box red, disables the run and save buttons
            // and unhooks the keyboard shortcuts.
            if (isDisabled && (isEmpty || !isUnique))
            {
                tBox.ForeColor = Color.Red;
                tBox.BackColor = Color.LightCoral;
                EnableDisableRunButtons(false);
                EnableDisableSaveButtons(false);
                KeyDown -= ShortcutKeys_KeyDown;
            }
            else
            {
                tBox.ForeColor = SystemColors.ControlText;
                tBox.BackColor = SystemColors.Window;
                EnableDisableRunButtons(true);
                EnableDisableSaveButtons(true);
                // The handler is removed before it is added, so repeated valid edits leave exactly
                // one subscription; removing one that is not attached does nothing.
                KeyDown -= ShortcutKeys_KeyDown;
                KeyDown += ShortcutKeys_KeyDown;
            }
        }

        private void toolStripDebugTrades_Click(object sender, EventArgs e)
        {
            _showDebug = !_showDebug;
            // The trades list is refilled with or without debug rows, and the menu check and text
            // follow the same flag.
            suite.UIHelperInstance.FillTradesListView(_showDebug);

            toolStripDebugTrades.Checked = _showDebug;
            toolStripDebugTrades.Text = (_showDebug == true) ? "Hide Debug Rows" : "Show Debug Rows";
        }

        private void comPhantomSystem_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The advanced label shows only for "Yes", and the advanced panel is collapsed on
            // every change.
            lbPhantomAdvancedSettings.Visible = comPhantomSystem.Text == "Yes";
            panelPhantomAdvanced.Visible = false;
        }

        private void toolStripMenuItemSaveResult_Click(object sender, EventArgs e)
        {
            if (listAllResults.SelectedItems.Count > 0)
            {
                var item = listAllResults.SelectedItems[0];
                Suite suite =(Suite)item.Tag;
                // The first selected result is saved as "currentSuiteResults" in its suite's
                // result folder, together with its position in the list.
                Suite.SaveResults(Path.Combine(suite.ResultFolder, "currentSuiteResults"), suite, item.Index);
            }
        }

        private void listAllResults_Resize(object sender, EventArgs e)
        {
            // Column 1 fits its contents when there are rows and its header otherwise, and is
            // never narrower than the header text plus 16 px.
            if (listAllResults.Items.Count > 0)
            {
                listAllResults.AutoResizeColumn(1, ColumnHeaderAutoResizeStyle.ColumnContent);
            }
            else
            {
                listAllResults.AutoResizeColumn(1, ColumnHeaderAutoResizeStyle.HeaderSize);
            }

            int minSubWidth = TextRenderer.MeasureText(listAllResults.Columns[1].Text, listAllResults.Font).Width + 16;
            if (listAllResults.Columns[1].Width < minSubWidth)
            {
                listAllResults.Columns[1].Width = minSubWidth;
            }

            // Column 0 gets whatever width remains after column 1 and an allowance for the
            // scrollbar plus 6 px.
            int vScrollBarWidth = SystemInformation.VerticalScrollBarWidth + 6;
            int col0Width = listAllResults.ClientSize.Width - listAllResults.Columns[1].Width - vScrollBarWidth;
            // With a client width of 100, a 17 px scrollbar and column 1 at 80, column 0 would be
            // -3. Column 1 is then cut to max(30, 100 - 23 - 10) = 67, which leaves column 0
            // exactly 10.
            if (col0Width < 10)
            {
                listAllResults.Columns[1].Width = Math.Max(30, listAllResults.ClientSize.Width - vScrollBarWidth - 10);
                col0Width = listAllResults.ClientSize.Width - listAllResults.Columns[1].Width - vScrollBarWidth;
            }

            // BeginUpdate and EndUpdate wrap the column 0 width change so it is drawn once.
            listAllResults.BeginUpdate();
            listAllResults.Columns[0].Width = Math.Max(10, col0Width);
            listAllResults.EndUpdate();
        }
    }
}
