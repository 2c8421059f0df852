/*
 * Runs backtests and order runs for a loaded suite and lets the user load, save, import, export,
 * sort, add, delete and lock the systems inside it. Every run button first commits pending UI
 * edits through SaveSettings_Click into settingsManager.CurrentSettings. RunSuite_Click then
 * builds a new Suite, adds it to viewResultsList and runs it on a background Task. Callers steer
 * that shared path through flags they set just before calling RunSuite_Click and clear just after:
 * RunOnlyThisSystem on systems, runFromSystemRun, runAt100Percent and IsGenerateOrders. Loading a
 * suite sets currentSuitePath before BackupSelectedSystems moves old checkbox-enabled systems into
 * a suite combo and saves to that path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using IBApi;
using System.Threading;
using CyneVex.ImportExport;
using CyneVex.Indicators;
using CyneVex.backend;
using CyneVex.Wizard;
using CyneVex.util;
using CyneVex.Helpers;
using CyneVex.Managers;
using CyneVex.Models;

namespace CyneVex
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Passes null sender and args to the trade-list selection handler, so a chart-type change
        /// redraws the chart by replaying that handler.
        /// </summary>
        private void ComChartType_SelectedIndexChanged(object sender, EventArgs e)
        {
            listTrades_SelectedIndexChanged(null, null);
        }

        public bool IsConnected
        {
            get
            {
                return isConnected;
            }
            set
            {
                isConnected = value;
            }
        }

        /// <summary>
        /// Other classes can read or replace ibClient here; each run's task copies ibClient into
        /// its Suite only when the task starts, so a replacement reaches every run whose task has
        /// not yet copied it.
        /// </summary>
        public IBClient IBClientPublic
        {
            get
            {
                return ibClient;
            }

            set
            {
                ibClient = value;
            }
        }

        /// <summary>
        /// Same pattern as IBClientPublic: the suite task copies signal into its Suite when the
        /// task starts.
        /// </summary>
        public EReaderMonitorSignal signal_Public
        {
            get
            {
                return signal;
            }

            set
            {
                signal = value;
            }
        }

        private void btnLockUnlockSystem(object sender, EventArgs e)
        {
            // Returns silently with nothing selected; this also guards
            // ChangeSystemEditingPermission, which indexes SelectedItems[0].
            if (lvSystems.SelectedItems.Count == 0 || lvSystems.SelectedItems[0] == null) return;

            SystemSettings systemEdit = (SystemSettings)lvSystems.SelectedItems[0].Tag;
            systemEdit.LockedForEdition = !systemEdit.LockedForEdition;
            // The UI is switched to the new lock state before the list is refilled and the
            // settings are saved.
            ChangeSystemEditingPermission(systemEdit.LockedForEdition);

            settingsManager.UIHelperClass.FillSystems(settingsManager.CurrentSettings);
            // Written through SaveSettings directly, without checking comAutosaveConfig, so a lock
            // toggle always reaches the suite file.
            settingsManager.SaveSettings(currentSuitePath, settingsManager.CurrentSettings);

        }

        public void ChangeSystemEditingPermission(bool locked)
        {
            // Precondition: lvSystems has a selected item, because the last line indexes
            // SelectedItems[0]; with no selection that indexer throws ArgumentOutOfRangeException.
            tableAddEditSystem.Enabled = !locked;
            picLockUnlockSystem.Image = locked ? Properties.Resources.locked : Properties.Resources.unlocked;
            picLockUnlockSystemList.Image = locked ? Properties.Resources.locked : Properties.Resources.unlocked;
            lbLockUnlockSystem.Text = locked ?  "Unlock system" : "Lock system";
            // The second column of the selected row carries the lock glyph; it is set to an empty
            // string when the system is unlocked.
            lvSystems.SelectedItems[0].SubItems[1].Text = locked ? "🔒" : "";
        }

        private void RunCurrentSystem_Click(object sender, EventArgs e)
        {
            // With no suite loaded, SaveSettings_Click only shows its "load a suite first"
            // message, so the call just reports that and the run stops here.
            if (settingsManager.CurrentSettings == null)
            {
                SaveSettings_Click(sender, e);
                return;
            }
            //Disable other systems ad-hoc added systems, and run only currently selected one
            foreach (SystemSettings system in settingsManager.CurrentSettings.Systems)
            {
                system.RunOnlyThisSystem = false;
            }

            // The error flag is reset right before the save, so only errors raised while
            // committing the UI can cancel this run.
            ErrorCheck.ResetError();
            SaveSettings_Click(sender, e); //Make sure we saved our changes
            if(ErrorCheck.GlobalError ) { return; }         

            // Checked after the save on purpose: with no selection SaveSettings_Click still
            // commits suite-level fields, but there is no system to run alone.
            if (lvSystems.Items.Count == 0 || lvSystems.SelectedItems.Count == 0)
            {
                return;
            }

            ((SystemSettings)lvSystems.SelectedItems[0].Tag).RunOnlyThisSystem = true;
            // Stops RunSuite_Click from clearing RunOnlyThisSystem on the system flagged just
            // above.
            runFromSystemRun = true; //Disable error checking
            // A single-system run is always a backtest; RunOrders_Click is the only handler in
            // this file that sets IsGenerateOrders to true.
            IsGenerateOrders = false;
            // RunSuite_Click returns as soon as it has started the background task, so the resets
            // below run right after launch, not after the backtest ends.
            RunSuite_Click(sender, e);
            runFromSystemRun = false; //Enable error checking

            foreach (SystemSettings system in settingsManager.CurrentSettings.Systems)
            {
                system.RunOnlyThisSystem = false;
            }

            // Autosave, gated on the combo text being exactly "Yes", persists the cleared
            // RunOnlyThisSystem flags.
            if (comAutosaveConfig.Text == "Yes")
            {
                settingsManager.SaveSettings(currentSuitePath, settingsManager.CurrentSettings);
            }
        }

        /// <summary>
        /// Same sequence as RunCurrentSystem_Click; the only difference is runAt100Percent, which
        /// RunSuite_Click passes to settingsManager.LoadSettings.
        /// </summary>
        private void RunCurrentSystem100Percent_Click(object sender, EventArgs e)
        {
            if (settingsManager.CurrentSettings == null)
            {
                SaveSettings_Click(sender, e);
                return;
            }
            //Disable other systems ad-hoc added systems, and run only currently selected one
            foreach (SystemSettings system in settingsManager.CurrentSettings.Systems)
            {
                system.RunOnlyThisSystem = false;
            }

            ErrorCheck.ResetError();
            SaveSettings_Click(sender, e); //Make sure we saved our changes
            if (ErrorCheck.GlobalError) { return; }


            if (lvSystems.Items.Count == 0 || lvSystems.SelectedItems.Count == 0)
            {
                return;
            }

            ((SystemSettings)lvSystems.SelectedItems[0].Tag).RunOnlyThisSystem = true;
            runFromSystemRun = true; //Disable error checking
            IsGenerateOrders = false;
            // Only affects the settings load inside RunSuite_Click, which happens before that call
            // returns.
            runAt100Percent = true;
            RunSuite_Click(sender, e);
            // Safe to clear at once: RunSuite_Click has either returned early or already called
            // LoadSettings by the time control comes back here.
            runAt100Percent = false;
            runFromSystemRun = false; //Enable error checking


            foreach (SystemSettings system in settingsManager.CurrentSettings.Systems)
            {
                system.RunOnlyThisSystem = false;
            }


            if (comAutosaveConfig.Text == "Yes")
            {
                settingsManager.SaveSettings(currentSuitePath, settingsManager.CurrentSettings);
            }
        }

        /// <summary>
        /// Commits the UI into the model: suite-level fields are always read, the systems tab only
        /// when a system is selected, and the file is written only when autosave is "Yes". Errors
        /// found while reading are reported through ErrorCheck, which the run handlers check
        /// afterwards.
        /// </summary>
        private void SaveSettings_Click(object sender, EventArgs e)
        {
            if (settingsManager.CurrentSettings == null)
            {
                CenteredMessageBox.Show(this,"Please load a suite first before adding a system.","Information", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
                return;
            }

            // Read before the selection check so suite-level edits are kept even when no system is
            // selected.
            settingsManager.UIHelperClass.ReadSuiteSettings(settingsManager.CurrentSettings);

            if (lvSystems.Items.Count == 0 || lvSystems.SelectedItems.Count == 0)
            {
                return;
            }

            SystemSettings system = (SystemSettings)lvSystems.SelectedItems[0].Tag;
            settingsManager.UIHelperClass.ReadSystemsTab(settingsManager.CurrentSettings, system);

            if (comAutosaveConfig.Text == "Yes")
            {
                settingsManager.SaveSettings(currentSuitePath, settingsManager.CurrentSettings);
            }

            // Refilling after the read makes the list and suite fields show what the model now
            // holds, such as a renamed system.
            settingsManager.UIHelperClass.FillSystems(settingsManager.CurrentSettings);
            settingsManager.UIHelperClass.FillSuiteSettings(settingsManager.CurrentSettings);
        }

        private void RunOrders_Click(object sender, EventArgs e)
        {
            // Only the Student license level is blocked; every other level falls through to an
            // order run of the whole suite.
            if (screenManager.LicenseManagerQX.CurrentLincenseLevel == LicenseTypes.Student )
            {
                CenteredMessageBox.Show(this, "Running orders is not available for Student license. Please upgrade to TMS Elite or higher license type.", "Information", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
                return;
            }
            else
            {
                // Set here and read by the suite task when it starts; the task sets it back to
                // false after Run returns.
                IsGenerateOrders = true;
                // runFromSystemRun is false outside the two system-run handlers, so this clears
                // every RunOnlyThisSystem flag and runs the full suite.
                RunSuite_Click(null, null);
            }
        }

        /// <summary>
        /// The suite task resets this to false before calling Run, so a true value lasts for one
        /// run start only.
        /// </summary>
        private Boolean RobustnessSuiteComboOn { get; set; } = false;

        /// <summary>
        /// Newest suite started by RunSuite_Click; btnCancel_Click uses it because suite can be
        /// replaced by a past result picked in listAllResults.
        /// </summary>
        private Suite liveRunSuite;

        /// <summary>
        /// Kept so the next Add click can dispose the previous dropdown before building a new one.
        /// </summary>
        private ContextMenuStrip addSystemMenu;

        /// <summary>
        /// Order matters: commit UI edits, load run settings, stop on error, lock the run buttons,
        /// build and configure a new Suite, probe the optional data updater, register the suite in
        /// viewResultsList, then start Run on a background task.
        /// </summary>
        private void RunSuite_Click(object sender, EventArgs e)
        {
            if (settingsManager.CurrentSettings == null)
            {
                SaveSettings_Click(sender, e);
                return;
            }
            // The system-run handlers set runFromSystemRun so this loop does not wipe the
            // RunOnlyThisSystem flag they just put on the selected system.
            if (!runFromSystemRun)
            {
                //Disable other systems ad-hoc added systems, and run only currently selected one
                foreach (SystemSettings system in settingsManager.CurrentSettings.Systems)
                {
                    system.RunOnlyThisSystem = false;
                }
            }

            ErrorCheck.ResetError();
            SaveSettings_Click(sender, e);
            // Both the save and this load can raise errors; the single check below covers both,
            // and it comes before any button state changes, so an aborted run leaves the run
            // buttons enabled.
            Settings settings = settingsManager.LoadSettings(runAt100Percent);
            if (ErrorCheck.GlobalError) { return; }

            //Run button enabled or disabled depending if we are running one system or all systems
            runTestButton.Enabled = false;
            this.runTestButton.Tag = 1;
            picSuiteRunSystem.Enabled = false;
            this.picSuiteRunSystem.Tag = 1;
            btnCancel.Enabled = true;
            this.btnCancel.Tag = 1;

            // A fresh Suite for each run; earlier suites stay in viewResultsList for comparison.
            suite = new Suite(AllStocksSymbols, AllStocksSymbolsOLD, AllFuturesSymbols, AllNonFuturesSymbols);

            //If comparison mode, we must transfer our view of systems from first view, to all remaining view
            if (viewResultsList.Count > 0)
                suite.RenderingSystems = viewResultsList.Last().RenderingSystems;

            //Initialize our UI helper
            initSuiteHelpers(suite);
            // The order files name the suite they came from (QXOrders matches on it).
            suite.SuitePath = currentSuitePath;

            //We must pass this asynchronously as well
            suite.onProgressChange = (cur, total) =>
            {
                // The suite calls this with current and total counts, and the call is forwarded to
                // ProgressChange.
                ProgressChange(cur, total);
            };

            suite.SuiteSettings = settings;


            // Any non-blank text becomes a stock benchmark. comShowBenchmark is held to 20
            // entries: at 20 items the one at index 19 is removed and the new text added, giving
            // 20 again; at 19 items nothing is removed and the count becomes 20.
            if (textCustomBenchmarkSymbol.Text.Trim().Length > 0)
            {
                suite.CustomBenchmark = new InstrumentKey(textCustomBenchmarkSymbol.Text, InstrumentType.STK);
                if (comShowBenchmark.Items.Count > 19)
                    comShowBenchmark.Items.RemoveAt(19);
                comShowBenchmark.Items.Add(textCustomBenchmarkSymbol.Text);
            }

            suite.IsRunEnabled = true;

            //Download EllaRel Updater definition symbols
            if (comIsAllowNDU.Text == "Yes" && _ellaRelAPIavailable == true)
            {
                // Probe of the data updater: one symbol is fetched over the run's start and end
                // dates. A null record or an exception turns the updater off for this run and for
                // later runs in the session.
                bool isNorgateAvailable = true;
                try
                {
                    DivData dataRecord = NorgateManager.AnalyzeStock("AAPL", suite.SuiteSettings.GlobalSettings.StartDate, suite.SuiteSettings.GlobalSettings.EndDate, EllaRel.DataAccess.AdjustmentType.CapitalSpecial);
                    if (dataRecord == null)
                    {
                        isNorgateAvailable = false;
                    }
                    //Load Dividents
                    NorgateManager.AnalyzeStockDividents("AAPL", suite.SuiteSettings.GlobalSettings.StartDate, suite.SuiteSettings.GlobalSettings.EndDate);
                }
                catch (Exception err)
                {
                    // An exception also leaves isNorgateAvailable false, so the block below runs
                    // too and clears suite.IsAllowEllaRel.
                    isNorgateAvailable = false;
                    comIsAllowNDU.Text = "No";
                    // Only a warning: the run goes on with file data.
                    CenteredMessageBox.Show(this, "Error using Norgate Updater! Backtesting will continue with files instead of dynamic Norgate Updater. Please try to restart an application. \nError message provided: " + err.Message, "Error!", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                }

                // Clears all three switches: the UI combo, the form's _ellaRelAPIavailable and
                // this suite's IsAllowEllaRel.
                if (!isNorgateAvailable)
                {
                    isNorgateAvailable = false;
                    comIsAllowNDU.Text = "No";
                    _ellaRelAPIavailable = false;
                    suite.IsAllowEllaRel = false;

                }

            }


            //Add the suite to the results viewing list
            nextResultsID++;
            // Added before the task starts, so the suite shows up in the results list even if its
            // run is cancelled or fails.
            viewResultsList.Add(suite);
            // The lambda captures this local, so later reassignment of suite, for example in
            // listFullResultsRecord_Click, does not change which suite the task runs.
            Suite runSuite = suite;
            liveRunSuite = suite;


            //Run the processing on a background thread to keep the UI thread responsive

            Task suiteTask = new Task(() =>
            {
                //Wait for the last serialization to complete before running the suite
                while (isSerializeRunning)
                {
                    // Polls once per second on the task's thread, not the UI thread.
                    Thread.Sleep(1000);
                }
                settingsManager.UIHelperClass.CurrentSuite = runSuite;
                runSuite.SystemHandler = screenManager;
                // Read when the task starts, not when the button was clicked.
                runSuite.IsGenerateOrders = IsGenerateOrders;

                //Pass all necessary interop forms to our Suite
                runSuite.signal = signal;
                // signal and ibClient are also read at task start.
                runSuite.IBClientObject = ibClient;
                runSuite.isFormClosedClass = isFormClosedClass;
                runSuite.SendEmailsSettings = sendEmailsSettings;

                if(RobustnessSuiteComboOn)
                {
                    RobustnessSuiteComboOn = false;
                }

                // Run executes synchronously on this task's thread; IsGenerateOrders is reset only
                // after it returns.
                runSuite.Run();
                IsGenerateOrders = false;
            });
            // Start queues the task on TaskScheduler.Current, which in a UI event handler outside
            // any task is the thread-pool scheduler.
            suiteTask.Start();
        }
        
        /// <summary>
        /// Falls back to suite while liveRunSuite is still null, that is, before any run has been
        /// started by RunSuite_Click.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Clears the flag on the last run started, even if a past run has since been picked
            // in the results list.
            (liveRunSuite ?? suite).IsRunEnabled = false;
        }

        /// <summary>The after-run menu checks show the loaded suite's flags.</summary>
        private void CheckAfterRunMenuItems()
        {
            // Needs a loaded suite, since CurrentSettings is dereferenced; both callers in this
            // file call it right after settings are filled.
            saveSystemSettingsToolStripMenuItem.Checked = settingsManager.CurrentSettings.GlobalSettings.IsSaveSystemSettingsAfterRun;
            enableSavingSuiteConfigAfterRunToolStripMenuItem.Checked = settingsManager.CurrentSettings.GlobalSettings.IsSaveSuiteConfigAfterRun;
            enableSavingResultAfterRunToolStripMenuItem.Checked = settingsManager.CurrentSettings.GlobalSettings.IsSaveResultAfterRun;
        }

        private void loadDefaultSystemsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // A null result selects the relative fallback path "SavedSuites/defaultSuite.config"
            // below.
            string defaultSuitePath = settingsManager.DefaultSystemSettings();
            settingsManager.UIHelperClass.FillSuiteSettings(settingsManager.CurrentSettings);
            CheckAfterRunMenuItems();

            // The path has to be set before BackupSelectedSystems, which saves to
            // currentSuitePath.
            if (defaultSuitePath == null) { currentSuitePath = "SavedSuites/" + "defaultSuite.config"; }
            else { currentSuitePath = defaultSuitePath; }
            BackupSelectedSystems(settingsManager.CurrentSettings);

            this.settingsManager.SaveLastWorkableSuite(currentSuitePath);
            if (lvSystems.Items != null && lvSystems.Items.Count > 0)
            {
                // Selecting the first system raises the list's SelectedIndexChanged event.
                lvSystems.Items[0].Selected = true;
            }
            this.Text = "CyneVex by samplevendor.example" + "                     Currently working with Suite Config File: " + currentSuitePath;

            // Runs even when BackupSelectedSystems returned early without migrating, which is the
            // case where it did not refresh the combos itself.
            LoadCurrentlySelectedSettingsForSuiteCombos();
        }

        private void saveCurrentSuiteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveFileDialog saveFileDialog1 = new SaveFileDialog();

            // The folder is created before the loaded-suite check, so it exists even when that
            // check fails.
            if (!System.IO.Directory.Exists(saveToDirectory))
                System.IO.Directory.CreateDirectory(saveToDirectory);

            if (settingsManager.CurrentSettings == null)
            {
                CenteredMessageBox.Show(this, "Please load a suite first to save it to the disk", "Error", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
                return;
            }

            saveFileDialog1.InitialDirectory = saveToDirectory;
            saveFileDialog1.DefaultExt = "config";
            saveFileDialog1.Filter = "config files (*.config)|*.config";

            // SaveFileDialog's OverwritePrompt defaults to true, so it still asks before replacing
            // an existing file.
            saveFileDialog1.CheckFileExists = false;
            //Display dialog to select file
            if (saveFileDialog1.ShowDialog() == DialogResult.Cancel)
            {
                return;
            }

            settingsManager.SaveSettings(saveFileDialog1.FileName, settingsManager.CurrentSettings);
            // From here on, autosaves and migrations write to the newly chosen file.
            currentSuitePath = saveFileDialog1.FileName;
            this.Text = "CyneVex by samplevendor.example" + "                     Currently working with Suite Config File: " + currentSuitePath;

            this.settingsManager.SaveLastWorkableSuite(currentSuitePath);

            if (!IsSuppressMessages)
            {
                CenteredMessageBox.Show(this, "Successfully saved file: " + saveFileDialog1.FileName, "Information", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
            }
        }

        //..< SortSystems//INITIALIZE
        private void LbSortSystems_Click(object sender, EventArgs e)
        {
            if (settingsManager.CurrentSettings == null)
            {
                CenteredMessageBox.Show(this, "Please load a suite first to reorganize", "Information", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
                return;
            }
            // True only for TMSPro, TMSProPlus and TMSElite; every other license level passes
            // false to the sorting dialog.
            bool isMainScreenLicenseUserCheck = screenManager.LicenseManagerQX.CurrentLincenseLevel == LicenseTypes.TMSPro || screenManager.LicenseManagerQX.CurrentLincenseLevel == LicenseTypes.TMSProPlus || screenManager.LicenseManagerQX.CurrentLincenseLevel == LicenseTypes.TMSElite;

            // The dialog receives both the live settings and a copy from MakeCopy.
            Settings newSettings = settingsManager.MakeCopy();
            SortAndAllocation SortAndAllocationFormObject = new SortAndAllocation(settingsManager.CurrentSettings,newSettings, isMainScreenLicenseUserCheck);
            SortAndAllocationFormObject.StartPosition = FormStartPosition.CenterParent;
            SortAndAllocationFormObject.ShowDialog(this);
            lvSuiteCombos_SelectedIndexChanged(sender, null);
            // Saved after the dialog closes whatever its result, then the systems list is rebuilt.
            settingsManager.SaveSettings(currentSuitePath, settingsManager.CurrentSettings);
            settingsManager.UIHelperClass.FillSystems(settingsManager.CurrentSettings);
        }
        //..< ExportSystem
        private void butExportSystem_Click(object sender, EventArgs e)
        {
            if (settingsManager.CurrentSettings == null)
            {
                CenteredMessageBox.Show(this, "Please load a suite first to save it to the disk", "Information", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
                return;
            }

            ExportChoiceDialog choiceDia = new ExportChoiceDialog();
            // Yes exports the selected system as a JSON template, No exports chosen systems to a
            // .config file, and any other result does nothing.
            DialogResult choice = choiceDia.ShowDialog(this);

            if (choice == DialogResult.Yes)
            {
                if (lvSystems.Items.Count == 0 || lvSystems.SelectedItems.Count == 0)
                {
                    CenteredMessageBox.Show(this, "Please select a system to export as a template.", "Information", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
                    return;
                }
                SystemSettings selected = (SystemSettings)lvSystems.SelectedItems[0].Tag;
                string folder = WizardManager.GetTemplatesFolder();
                if (!System.IO.Directory.Exists(folder)) System.IO.Directory.CreateDirectory(folder);
                // The system name becomes the file name as it stands; a system named Alpha is
                // written to Alpha.json in the templates folder.
                string path = System.IO.Path.Combine(folder, selected.SystemName + ".json");
                settingsManager.SaveSystemAsTemplate(selected, path);
                CenteredMessageBox.Show(this, "Template saved successfully:\n" + path, "Export Template", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
            }
            else if (choice == DialogResult.No)
            {
                Settings newSettings = settingsManager.MakeCopy();
                ExportSystems ExportSystemsFormObject = new ExportSystems(settingsManager.CurrentSettings, newSettings, false, settingsManager);
                ExportSystemsFormObject.StartPosition = FormStartPosition.CenterParent;
                ExportSystemsFormObject.ShowDialog(this);
                // No systems left in the copy means nothing to export, so the file dialog is
                // skipped.
                if (newSettings.Systems.Count == 0) return;
                lvSuiteCombos_SelectedIndexChanged(sender, null);

                SaveFileDialog saveFileDialog1 = new SaveFileDialog();

                if (!System.IO.Directory.Exists(saveToDirectory))
                    System.IO.Directory.CreateDirectory(saveToDirectory);

                saveFileDialog1.InitialDirectory = saveToDirectory;
                saveFileDialog1.DefaultExt = "config";
                saveFileDialog1.Filter = "config files (*.config)|*.config";
                saveFileDialog1.CheckFileExists = false;

                if (saveFileDialog1.ShowDialog(this) == DialogResult.Cancel)
                {
                    return;
                }

                // Writes only the copy; the live suite and currentSuitePath are not changed.
                settingsManager.SaveSettings(saveFileDialog1.FileName, newSettings);
            }
        }
        //..< ImportSystem //INITIALIZE
        private void butImportSystem_Click(object sender, EventArgs e)
        {
            OpenFileDialog OpenFileDialog1 = new OpenFileDialog();

            if (!System.IO.Directory.Exists(saveToDirectory))
                System.IO.Directory.CreateDirectory(saveToDirectory);

            if (settingsManager.CurrentSettings == null)
            {
                CenteredMessageBox.Show(this, "Please load a suite first to save it to the disk", "Information", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
                return;
            }

            OpenFileDialog1.InitialDirectory = saveToDirectory;
            OpenFileDialog1.DefaultExt = "config";
            OpenFileDialog1.Filter = "config files (*.config)|*.config";
            OpenFileDialog1.CheckFileExists = false;
            //Display dialog to select file
            if (OpenFileDialog1.ShowDialog(this) == DialogResult.Cancel)
            {
                return;
            }
            // A null result means the file cannot be imported, and the handler ends without a
            // message.
            Settings selectedFileSettings = settingsManager.ReadSettings(OpenFileDialog1.FileName);
            //Proceed only if import is possible
            if (selectedFileSettings != null)
            {

                //Import new systems
                int beforeCount = settingsManager.CurrentSettings.Systems.Count;
                ImportSystems ImportSystemsFormObject = new ImportSystems(settingsManager.CurrentSettings, selectedFileSettings, true);
                ImportSystemsFormObject.StartPosition = FormStartPosition.CenterParent;
                ImportSystemsFormObject.ShowDialog(this);

                // Only a change in system count triggers a save; an import that leaves the count
                // unchanged is not written here.
                if (beforeCount != settingsManager.CurrentSettings.Systems.Count) //Save only if some systems are imported
                {
                    settingsManager.SaveSettings(currentSuitePath, settingsManager.CurrentSettings);
                    settingsManager.UIHelperClass.FillSystems(settingsManager.CurrentSettings);
                }
            }
        }
        //..<  LoadSharedSuite or LoadSuite
        private void loadSavedSuiteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog OpenFileDialog1 = new OpenFileDialog();

            if (!System.IO.Directory.Exists(saveToDirectory))
                System.IO.Directory.CreateDirectory(saveToDirectory);

            OpenFileDialog1.InitialDirectory = saveToDirectory;
            OpenFileDialog1.DefaultExt = "config";
            OpenFileDialog1.Filter = "config files (*.config)|*.config";
            // CheckFileExists is off, so a missing file reaches LoadSuite and fails through its
            // Result.Failed check.
            OpenFileDialog1.CheckFileExists = false;
            //Display dialog to select file
            if (OpenFileDialog1.ShowDialog(this) == DialogResult.Cancel)
            {
                return;
            }
            LoadSuite(OpenFileDialog1.FileName);
        }
        //..< LoadSuite
        private void LoadSuite(string fileName)
        {
            // On failure nothing in the UI changes, and currentSuitePath still points at the
            // previous suite.
            if (settingsManager.LoadSettings(fileName) == Result.Failed)
            {
                return;
            }
            else
            {
                settingsManager.UIHelperClass.FillSuiteSettings(settingsManager.CurrentSettings);
                CheckAfterRunMenuItems();
                // Set before BackupSelectedSystems so any migration is saved into the file that
                // was just loaded.
                currentSuitePath = fileName;
                this.Text = "CyneVex by samplevendor.example"+ "                     Currently working with Suite Config File: " + currentSuitePath;
                if (lvSystems.Items != null && lvSystems.Items.Count > 0)
                {
                    lvSystems.Items[0].Selected = true;
                }

                this.settingsManager.SaveLastWorkableSuite(currentSuitePath);

                if (!IsSuppressMessages)
                {
                    CenteredMessageBox.Show(this, "Successfully loaded file: " + fileName, "Information", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
                }

                //Auto-migrate old checkbox-based suites into a serialized MySelectedSystems suite combo.
                BackupSelectedSystems(settingsManager.CurrentSettings);

                LoadCurrentlySelectedSettingsForSuiteCombos();
                settingsManager.UIHelperClass.ManagePanelsVisibility();
            }
        }

        /// <summary>
        /// Converts systems that were marked with the old Enabled checkbox in the systems list
        /// into a serialized suite combo. This is a one-way migration: the systems are moved into
        /// the <see cref="Settings.SuiteCombinations"/> list under a default name and their old
        /// check states are reset.
        /// </summary>
        private void BackupSelectedSystems(Settings settings, string suiteComboName = "MySelectedSystems")
        {
            //Collect enabled systems with stepID == 0, sorted by SystemID so the order is deterministic
            //and matches the order they appear in the systems list.
            var checkedSystems = settings.Systems
                .Where(x => x.SystemEnabled && x.StepID == 0)
                .OrderBy(y => y.SystemID)
                .ToList();

            // Migrated systems have SystemEnabled cleared and saved, so loading the same suite
            // again finds none and returns here without changes. Example: IDs 3 (enabled, step 0,
            // 40%) and 1 (enabled, step 0, 60%) plus ID 2 (enabled, StepID 1) produce a combo of
            // [1:60%, 3:40%], and system 2 is left as it was.
            if (checkedSystems.Count == 0)
                return;

            //Build a new suite combo from the checked systems...
            SuiteCombo combo = new SuiteCombo
            {
                SuiteID = AddSuiteLab.AddSuiteComboNew.LatestSuiteComboID(settings),
                Name = suiteComboName, //Default serialized name
                isRunInSuite = true, //Run this combo by default, consistent with new combos
                ComboAllocation = 100f,
                SystemsToRun = new List<SystemCombo>()
            };

            //...add each of them to the combo, and turn off the old checkbox so the
            //deprecated flag no longer has to be honored elsewhere.
            foreach (SystemSettings system in checkedSystems)
            {
                // Clearing the flag on each system is what makes the migration one-way.
                system.SystemEnabled = false;
                combo.SystemsToRun.Add(new SystemCombo
                {
                    SystemID = system.SystemID,
                    PercentEquity = system.PercentEquity
                });
            }

            if (settings.SuiteCombinations == null)
                settings.SuiteCombinations = new List<SuiteCombo>();

            // Always appended as a new combo; an existing combo with the same name is not merged
            // or replaced.
            settings.SuiteCombinations.Add(combo);

            //Refresh the UI so the change is visible and persist it to disk.
            settingsManager.UIHelperClass.FillSuiteSettings(settings);
            settingsManager.UIHelperClass.FillSystems(settings);
            LoadCurrentlySelectedSettingsForSuiteCombos();
            // Saves to currentSuitePath, which is why both loaders set that path before calling
            // this method.
            settingsManager.SaveSettings(currentSuitePath, settings);

            if (!IsSuppressMessages)
            {
                CenteredMessageBox.Show(
                    "Your currently selected systems using the old check box functionality were transferred over to the MySelectedSystems Suite Combo.\n\n" +
                    "The suite has been automatically saved for your convenience.",
                    "Systems Transferred", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        //..< SystemUsedSelection  //BACKGROUND, cLICK on systems and read the OBJECT and populate fields
        private void lvSystems_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Layout is suspended during the refill and resumed in finally, so it resumes even if
            // the cast or the fill throws.
            tableAddEditSystem.SuspendLayout();
            try
            {
                ListView lvSender = (ListView)sender;
                if (lvSender.SelectedItems.Count > 0)
                {
                    if (picSuiteRunSystem.Enabled == false)  //Do not overwrite in case running backtest is happening
                    {
                        picSuiteRunSystem.Enabled = true;
                    }

                    SystemSettings settings = (SystemSettings)lvSender.SelectedItems[0].Tag;

                    // YellowGreen marks a system whose StartEndDateCollection holds at least one
                    // entry; otherwise the button is transparent.
                    if (settings != null && settings.StartEndDateCollection != null && settings.StartEndDateCollection.Count > 0) //Colorize Set Calendar Button if calendar was previously set at least once
                    {
                        btnSetSystemCalendar.BackColor = System.Drawing.Color.YellowGreen;
                    }
                    else
                    {
                        btnSetSystemCalendar.BackColor = System.Drawing.Color.Transparent;
                    }

                    settingsManager.UIHelperClass.FillSystemsTab(settingsManager.CurrentSettings, settings);
                    settingsManager.UIHelperClass.FillSuiteSettings(settingsManager.CurrentSettings);
                    
                    // Lock state is applied after the fill, so a locked system leaves the edit
                    // panel disabled even after it has been repopulated.
                    ChangeSystemEditingPermission(settings.LockedForEdition);
                }
                else
                {
                    // Deselection also raises this event, and with nothing selected there is no
                    // system to run, so the run-system button is disabled.
                    if (picSuiteRunSystem.Enabled == true)
                    {
                        picSuiteRunSystem.Enabled = false;
                    }
                }
            }
            finally
            {
                tableAddEditSystem.ResumeLayout();
            }
        }

        //..< SystemParametersChange //BACKGROUND all the parameters on left hand side, on LEAVE EVENT
        private void textKeltnerDays_Leave(object sender, EventArgs e)
        {
            // The only validation is on textSystemName: an empty name or one already used by
            // another system is refused, the old name is restored, focus returns to the box, and
            // nothing is read into the model. Keeping the current name, such as leaving "A" as
            // "A", passes the check because it equals SystemName.
            if (lvSystems.Items.Count == 0 || lvSystems.SelectedItems.Count == 0)
            {
                return;
            }
            SystemSettings system = (SystemSettings)lvSystems.SelectedItems[0].Tag;
            if (sender is TextBox tb && tb.Name == "textSystemName")
            {
                string newName = tb.Text.Trim();
                string errorMsg = null;
                if (string.IsNullOrWhiteSpace(newName))
                {
                    errorMsg = "System name cannot be empty.";
                }
                else if (newName != system.SystemName && !settingsManager.IsSystemNameUnique(newName))
                {
                    errorMsg = "A system named “" + newName + "” already exists.";
                }

                if (errorMsg != null)
                {
                    CenteredMessageBox.Show(this, errorMsg, "Invalid name",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    tb.Text = system.SystemName;
                    tb.Focus();
                    return;
                }
                system.SystemName = newName;
            }
            // Other controls skip validation; the whole systems tab and the suite fields are read
            // into the model on each Leave.
            settingsManager.UIHelperClass.ReadSystemsTab(settingsManager.CurrentSettings, system);
            settingsManager.UIHelperClass.ReadSuiteSettings(settingsManager.CurrentSettings);
        }
        private void textSuiteGlobalParams_Leave(object sender, EventArgs e)
        {
            // Suite-level fields only; the selected system is not read.
            settingsManager.UIHelperClass.ReadSuiteSettings(settingsManager.CurrentSettings);
        }
        //..< SystemAdd//INITIALIZE
        private void butAddSystem_Click(object sender, EventArgs e)
        {
            if (settingsManager.CurrentSettings == null)
            {
                CenteredMessageBox.Show(this,"Please load a Suite first before Adding a system.", "Information", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
                return;
            }

            // Offer a dropdown: blank system or guided wizard.
            if (addSystemMenu != null)
                addSystemMenu.Dispose();
            // A new menu on each click; the previous one is disposed above, so only one is alive
            // at a time.
            ContextMenuStrip menu = new ContextMenuStrip();
            addSystemMenu = menu;

            ToolStripMenuItem addBlank = new ToolStripMenuItem("Blank System", null, (s, args) =>
            {
                settingsManager.UIHelperClass.AddNewSystem(settingsManager);
                settingsManager.UIHelperClass.FillSystems(settingsManager.CurrentSettings);
                // The new system is taken to be the last list item, which is selected and scrolled
                // into view.
                if (lvSystems.Items.Count > 0)
                {
                    ListViewItem last = lvSystems.Items[lvSystems.Items.Count - 1];
                    last.Selected = true;
                    last.EnsureVisible();
                }
            });

            ToolStripMenuItem addWizard = new ToolStripMenuItem("Use Wizard...", null, (s, args) =>
            {
                OpenNewSystemWizard();
            });

            menu.Items.Add(addBlank);
            menu.Items.Add(addWizard);

            Control ctrl = sender as Control;
            if (ctrl != null)
            {
                // Opened just under the clicked control; without a control sender, at the cursor.
                menu.Show(ctrl, new Point(0, ctrl.Height));
            }
            else
            {
                menu.Show(Cursor.Position);
            }
        }

        private void OpenNewSystemWizard()
        {
            // The using block disposes the wizard form once it closes.
            using (WizardForm wiz = new WizardForm(settingsManager.CurrentSettings))
            {
                if (wiz.ShowDialog(this) == DialogResult.OK && wiz.CreatedSystem != null)
                {
                    // Added only on OK with a non-null CreatedSystem, and only to CurrentSettings;
                    // there is no SaveSettings call here.
                    settingsManager.CurrentSettings.Systems.Add(wiz.CreatedSystem);
                    settingsManager.UIHelperClass.FillSystems(settingsManager.CurrentSettings);
                    if (lvSystems.Items.Count > 0)
                    {
                        ListViewItem last = lvSystems.Items[lvSystems.Items.Count - 1];
                        last.Selected = true;
                        last.EnsureVisible();
                    }
                }
            }
        }

        //..< AutomaticallyCheckNewVersion
        private void TimerEventProcessor(Object sender,EventArgs e)
        {
            CheckForProgramUpdate();
        }

        private void InititalizeNewVersionAutoCheck()
        {
            System.Windows.Forms.Timer myTimer = new System.Windows.Forms.Timer();
            // 1 * 24 * 60 * 60 * 1000 = 86,400,000 ms, within Int32 range; a Windows Forms timer
            // raises Tick on the UI thread.
            myTimer.Interval = 1 * 24 * 60 * 60 * 1000; //Once per day

            myTimer.Tick += new EventHandler(TimerEventProcessor);
            myTimer.Start();

            //Also check this when loaded
            CheckForProgramUpdate();
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            string folderDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "CyneVexfolder\\Data");
            // The data folder under CommonApplicationData marks that the license form was accepted
            // before. It is created only after OK, so a declined form appears again at the next
            // start.
            if (!Directory.Exists(folderDir))
            {
                License.LicenseForm licenceForm = new License.LicenseForm();
                DialogResult result = licenceForm.ShowDialog();
                if (result != DialogResult.OK)
                {
                    Close();
                }
                else
                {
                    Directory.CreateDirectory(folderDir);
                    License.FileManager file = new License.FileManager();
                    // The accepted email from LicenseForm is stored through License.FileManager.
                    file.WriteData(License.LicenseForm.email);
                }

            }
            else
            {
                License.FileManager file = new License.FileManager();
                file.ReadData().Trim();
            }

            // Also runs an update check right away, so the first check does not wait a day.
            InititalizeNewVersionAutoCheck();

        }
        //..< btwQXTBacktester
        private void btwQTXBacktester_Click(object sender, EventArgs e)
        {
            tabResearchBacktest.Select();
            tabMainTabControl.SelectedTab = tabResearchBacktest;
        }
        //..< aboutToolStripMenuItem_Click
        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CyneVex.About.About about = new CyneVex.About.About(currentSoftwareVersion);

            // With an Owner set, CenterParent centers the dialog over this form.
            about.Owner = this;
            about.StartPosition = FormStartPosition.CenterParent;
            about.ShowDialog();
        }

        private void butDeleteSystem_Click(object sender, EventArgs e)
        {
            if (lvSystems.Items.Count == 0 || lvSystems.SelectedItems.Count == 0)
            {
                CenteredMessageBox.Show(this, "Please select at least one System to Delete.", "Error", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
                return;
            }

            // The count taken before the dialog is compared with the count after it to detect
            // whether anything was deleted.
            int systemCountBeforeDelete = settingsManager.CurrentSettings.Systems.Count;

            DeleteSystems DeleteSystemsFormObject = new DeleteSystems(settingsManager);
            DeleteSystemsFormObject.StartPosition = FormStartPosition.CenterParent;
            // The dialog receives both suite-combo lists along with the settings manager.
            DeleteSystemsFormObject.ListViewSuiteCombos = lvSuiteCombos;
            DeleteSystemsFormObject.ListViewSuiteSuiteCombos = lvSuiteSuiteCombos;
            DeleteSystemsFormObject.ShowDialog(this);

            //Check if something was indeed deleted, and fill in system list, save settings
            if (systemCountBeforeDelete > settingsManager.CurrentSettings.Systems.Count)
            {
                lvSuiteCombos_SelectedIndexChanged(sender, null);

                RefreshSuiteCombosFullListOnTheRight(settingsManager.CurrentSettings);

                settingsManager.UIHelperClass.EnableDisableSystem(settingsManager.CurrentSettings);
                settingsManager.SaveSettings(currentSuitePath, settingsManager.CurrentSettings);
                settingsManager.UIHelperClass.FillSystems(settingsManager.CurrentSettings);
            }

        }
        //..< Show and load all trading records for comparison or record keeping
        private void listFullResultsRecord_Click(object sender, EventArgs e)
        {
            lvTestResults.SelectedItems.Clear();
            // Only the first selected result is shown, and lvTestResults is cleared first.
            if (this.listAllResults.SelectedItems.Count > 0)
            {
                Suite selectedSuite = (Suite)this.listAllResults.SelectedItems[0].Tag;
                // Replacing suite here does not change which run the Cancel button acts on.
                suite = selectedSuite;
                // RunSuite_Click copies RenderingSystems from viewResultsList.Last(), not from
                // suite, so picking an older result here does not change what the next run
                // inherits.
                suite.UIHelperInstance.RenderResults(false, false, false, false);
            }
        }
    }
}
