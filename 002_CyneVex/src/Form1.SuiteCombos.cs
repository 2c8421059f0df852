/*
 * Manages the main form's saved backtest results and its suite combos. The results side clears
 * cached stock data, re-renders the selected result, and loads a saved JSON result into a new
 * Suite listed in listAllResults. The combo side adds, copies and sorts combos in
 * settingsManager.CurrentSettings and keeps three views in step: lvSuiteCombos on the left,
 * lvSuiteSuiteCombos on the right and tableSuiteAllSystems for the selected combo's systems. Each
 * list item carries its SuiteCombo or Suite in Tag, and handlers cast it back from there.
 * Selecting a combo recolours it at once and rebuilds the systems table after a 50 ms timer.
 */
using AutoUpdaterDotNET;
using Newtonsoft.Json;
using NLog;
using EllaRel.DataAccess;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Legends;
using OxyPlot.Series;
using CyneVex.backend;
using CyneVex.Models;
using CyneVex.Indicators;
using SkinFramework;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Windows.Forms;
using System.Xml.Linq;
using static System.Windows.Forms.AxHost;
using static System.Windows.Forms.DataFormats;
using static System.Windows.Forms.LinkLabel;
using static System.Windows.Forms.ListView;

namespace CyneVex
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Releases every cached stock dataset. Each cache key is matched against the DataHash of
        /// every result, and a match has its TestDataStruct nulled. The keys are gathered into a
        /// separate list and removed afterwards, because removing entries while enumerating
        /// StockDataCacheDictionary.Keys would throw InvalidOperationException.
        /// </summary>
        private void btnClearResultsCache_Click(object sender, EventArgs e)
        {
            List<string> clearedStockDataHashKey = new List<string>();
            foreach (var stockdataDictionaryKey in StockDataCacheDictionary.Keys)
            {
                clearedStockDataHashKey.Add(stockdataDictionaryKey);
                // ToList takes a snapshot of the matching results before any of them is changed.
                foreach (var suiteResult in viewResultsList.Where(x => x.stockDataAccessPublic.DataHash==stockdataDictionaryKey).ToList())
                {
                    suiteResult.stockDataAccessPublic.TestDataStruct = null;               
                }
            }

            foreach (var key in clearedStockDataHashKey)
                StockDataCacheDictionary.Remove(key);

            // Forces a collection right away so the memory from the datasets just released is
            // reclaimed now.
            GC.Collect(1000,GCCollectionMode.Forced);
        }
/// <summary>
/// Does nothing when no result is selected. Otherwise the selected item's Tag must be a Suite. It
/// becomes the form's suite field and is re-rendered with the same flags the load path uses.
/// </summary>
private void comShowHideDrawDown_SelectedIndexChanged(object sender, EventArgs e)
{
    if (listAllResults.SelectedItems.Count > 0)
    {
        Suite dataSuite = (Suite)listAllResults.SelectedItems[0].Tag;
        suite = dataSuite;
        dataSuite.UIHelperInstance.RenderResults(true, true, false, false);
    }
}

/// <summary>
/// Behaves the same as the drawdown handler, but is triggered by the benchmark drawdown selector.
/// </summary>
private void comShowHideBenchmarkDrawDown_SelectedIndexChanged(object sender, EventArgs e)
{
    if (listAllResults.SelectedItems.Count > 0)
    {
        Suite dataSuite = (Suite)listAllResults.SelectedItems[0].Tag;
        suite = dataSuite;
        dataSuite.UIHelperInstance.RenderResults(true, true, false, false);
    }
}


/// <summary>
/// Loads a saved result in this order: build a Suite from the form's symbol lists, wire its
/// helpers, give it run settings, apply any custom benchmark, probe Norgate, fill it from the JSON
/// file and render it. Last, it is added to both viewResultsList and listAllResults.
/// </summary>
private void LoadSavedResult_Click(object sender, EventArgs e)
{
    OpenFileDialog dlgLoadConfig = new OpenFileDialog();
    // Creates the save folder so that the dialog's InitialDirectory exists.
    if (!Directory.Exists(saveToDirectory))
        Directory.CreateDirectory(saveToDirectory);

    // CurrentSettings is required because LoadSettings and the RunOnlyThisSystem loop below both
    // read it.
    if (settingsManager.CurrentSettings == null)
    {
        util.CenteredMessageBox.Show(this, "Please load a suite first to save it to the disk", "Error", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
        return;
    }

    dlgLoadConfig.InitialDirectory = saveToDirectory; 
    dlgLoadConfig.DefaultExt = "json";
    dlgLoadConfig.Filter = "config files (*.json)|*.json";
    // With CheckFileExists off, the dialog can return a name that does not exist. The File.Exists
    // check below then skips populating the suite, but the suite is still added to the results
    // list.
    dlgLoadConfig.CheckFileExists = false;

    if (dlgLoadConfig.ShowDialog(this) != DialogResult.Cancel)
    {
        Suite newSuite = new Suite(AllStocksSymbols, AllStocksSymbolsOLD, AllFuturesSymbols, AllNonFuturesSymbols);

        // The same wiring as a new run; the settings are a run copy of the loaded suite.
        initSuiteHelpers(newSuite);
        newSuite.SuiteSettings = settingsManager.LoadSettings(runAt100Percent);



        // A non-blank custom benchmark symbol is added to comShowBenchmark, with its text
        // untrimmed. When the list holds more than 19 entries, index 19 is removed first. For
        // example, 20 entries become 19 after RemoveAt and 20 again after Add, so index 19 keeps
        // being replaced by the newest custom symbol.
        if (textCustomBenchmarkSymbol.Text.Trim().Length > 0)
        {
            newSuite.CustomBenchmark = new InstrumentKey(textCustomBenchmarkSymbol.Text, InstrumentType.Default);
            if (comShowBenchmark.Items.Count > 19)
            {
                comShowBenchmark.Items.RemoveAt(19);
            }
            comShowBenchmark.Items.Add(textCustomBenchmarkSymbol.Text);
        }

        newSuite.IsRunEnabled = true;





        // Probes the data source with one symbol over the test's date range. A null result or an
        // exception turns Norgate off for this suite and, through _ellaRelAPIavailable, for
        // later loads too. Only the exception path tells the user.
        if (comIsAllowNDU.Text == "Yes" && _ellaRelAPIavailable)
        {

            bool usingNorgate = true;

            try
            {
                    // A null result means the data source could not be used
                    var ct = backend.NorgateManager.AnalyzeStock("AAPL", newSuite.SuiteSettings.GlobalSettings.StartDate, newSuite.SuiteSettings.GlobalSettings.EndDate, AdjustmentType.CapitalSpecial);
                if (ct == null)
                {
                    usingNorgate = false;
                }
            }
            catch (Exception ex)
            {
                usingNorgate = false;
                // The exception path sets the selector to "No" before it shows the message, so the
                // UI already reflects the fallback to files.
                comIsAllowNDU.Text = "No";

                util.CenteredMessageBox.Show(this, "Error using Norgate Updater! Backtesting will continue with files instead of dynamic Norgate Updater. Please try to restart an application. \nError message provided: " + ex.Message, "Error!", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);

            }

            if (!usingNorgate)
            {
                usingNorgate = false;
                comIsAllowNDU.Text = "No";
                _ellaRelAPIavailable = false;

                // Only this suite's IsAllowEllaRel flag is cleared here; the form-wide flag was
                // cleared on the line above.
                newSuite.IsAllowEllaRel = false;
            }
        }




        if (System.IO.File.Exists(dlgLoadConfig.FileName))
        {
            string path = dlgLoadConfig.FileName;
            var x = System.IO.File.ReadAllText(path);

            // CurrentSuite is set before PopulateObject. PopulateObject writes onto the existing
            // object only the members present in the JSON, so values the constructor set survive
            // unless the file overrides them.
            newSuite.UIHelperInstance.CurrentSuite = newSuite;
            JsonConvert.PopulateObject(x, newSuite);

            // Called after population and before rendering, so the helper renders a suite that
            // JsonInitialize has already processed.
            newSuite.JsonInitialize();

            newSuite.UIHelperInstance.RenderResults(true, true, false, false);
        }




        // Unless the load came from a system run, RunOnlyThisSystem is cleared on every system in
        // the current settings.
        if (!runFromSystemRun)
        {
            foreach (var strategy in settingsManager.CurrentSettings.Systems)
            {
                strategy.RunOnlyThisSystem = false;
            }
        }
        // The label uses the value after the increment. The Tag links the list entry to the suite,
        // so the selection handlers can cast it back.
        nextResultsID++;

        viewResultsList.Add(newSuite);
        listAllResults.Items.Add("saved result " + nextResultsID.ToString()).Tag = newSuite;
    }
}

        /// <summary>
        /// AddSuiteComboNew receives the current settings and null. A non-null SuiteCombo after the
        /// modal closes means a combo was produced. That combo is added to the left list,
        /// highlighted yellow when it runs in the suite, and selected, and then the right list is
        /// rebuilt from settings.
        /// </summary>
        private void butSuiteAddCombo_Click(object sender, EventArgs e)
        {
            if (settingsManager.CurrentSettings == null)
            {
                util.CenteredMessageBox.Show(this, "Please load a suite first to save it to the disk", "Error", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
                return;
            }

            var dialog = new CyneVex.AddSuiteLab.AddSuiteComboNew(settingsManager.CurrentSettings, null) { StartPosition = FormStartPosition.CenterParent };
            dialog.ShowDialog(this);


            if (dialog.SuiteCombo != null)
            {
                var combo = dialog.SuiteCombo;

                var lvItem = new ListViewItem(combo.Name);
                lvItem.Tag = combo;


                if (combo.isRunInSuite)
                {
                    lvItem.BackColor = Color.Yellow;
                    // The group box colour follows the new combo: bisque for a suite-run combo,
                    // light grey otherwise.
                    groupSuiteComboSystems.BackColor = Color.Bisque;

                }
                else
                {
                    lvItem.BackColor = Color.White;
                    groupSuiteComboSystems.BackColor = Color.FromArgb(224, 224, 224);
                }

                lvSuiteCombos.Items.Add(lvItem);



                // Selecting the item raises lvSuiteCombos_SelectedIndexChanged, which recolours it
                // and schedules the delayed rebuild of the systems table.
                lvItem.Selected = true;
                RefreshSuiteCombosFullListOnTheRight(settingsManager.CurrentSettings);

                // Saves to currentSuitePath only when autosave is set to "Yes".
                if (comAutosaveConfig.Text == "Yes")
                {
                    settingsManager.SaveSettings(this.currentSuitePath, settingsManager.CurrentSettings);
                }
                settingsManager.UIHelperClass.EnableDisableSystem(settingsManager.CurrentSettings);

            }
        }

        /// <summary>
        /// Opens the sort-and-allocate dialog with both the live settings and a copy from MakeCopy.
        /// Whatever the dialog returns, the whole combo UI is then rebuilt from CurrentSettings and
        /// the settings are saved, without checking the autosave selector.
        /// </summary>
        private void SortAllocateCombos_Click(object sender, EventArgs e)
        {
            if (settingsManager.CurrentSettings == null)
            {
                util.CenteredMessageBox.Show(this, "Please load a suite first to save it to the disk", "Information", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
                return;
            }
            if (settingsManager.CurrentSettings.SuiteCombinations != null)
            {
                if (settingsManager.CurrentSettings.SuiteCombinations.Count > 0)
                {
                    var copySettings = this.settingsManager.MakeCopy();
                    var dialog = new CyneVex.AddSuiteLab.SortAndAllocationSuiteCombo(settingsManager.CurrentSettings, copySettings) { StartPosition = FormStartPosition.CenterParent };
                    dialog.ShowDialog(this);

                    // The group is hidden and its layout suspended so that clearing and re-adding
                    // many controls does not repaint step by step.
                    groupSuiteComboSystems.SuspendLayout();
                    groupSuiteComboSystems.Visible = false;
                    LoadCurrentlySelectedSettingsForSuiteCombos();
                    groupSuiteComboSystems.Visible = true;
                    groupSuiteComboSystems.ResumeLayout();

                    settingsManager.SaveSettings(this.currentSuitePath, settingsManager.CurrentSettings);
                }
            }
        }



        /// <summary>
        /// Copies the selected combo under a new SuiteID and appends "_COPY" to its name. Both
        /// missing-selection cases show the same message.
        /// </summary>
        private void butCopySuiteCombo_Click(object sender, EventArgs e)
        {
            if (settingsManager.CurrentSettings == null)
            {
                util.CenteredMessageBox.Show(this, "Please load a suite first to save it to the disk", "Error", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
                return;
            }
            if (lvSuiteCombos.SelectedItems != null && lvSuiteCombos.SelectedItems.Count > 0)
            {
                var combo = (SuiteCombo)lvSuiteCombos.SelectedItems[0].Tag;
                if (combo != null)
                {


                    SuiteCombo newCombo = new SuiteCombo();

                    // The new ID is one more than the largest existing SuiteID, whatever the
                    // order. For IDs 0, 3, 1, maxID goes 1, then 4, then stays 4 because 4 <= 1 is
                    // false. With no combos it is 0.
                    int maxID = 0;
                    if (settingsManager.CurrentSettings.SuiteCombinations != null)
                    {
                        foreach (var newIDCombo in settingsManager.CurrentSettings.SuiteCombinations)
                        {

                            if (maxID <= newIDCombo.SuiteID)
                            {
                                maxID = newIDCombo.SuiteID + 1;
                            }
                        }
                    }

                    newCombo.SuiteID = maxID;


                    newCombo.BackupSuiteID = combo.BackupSuiteID;
                    newCombo.isRunInSuite = combo.isRunInSuite;
                    newCombo.isBackupCombo = combo.isBackupCombo;
                    newCombo.isRunningThisCombo = combo.isRunningThisCombo;
                    newCombo.ComboAllocation = combo.ComboAllocation;
                    newCombo.Name = combo.Name + "_COPY";

                    // The copy gets its own list of new SystemCombo objects, so editing its
                    // percentages does not change the original. Only SystemID and PercentEquity
                    // are carried over.
                    newCombo.SystemsToRun = new List<SystemCombo>();

                    foreach (var systemCombo in combo.SystemsToRun)
                    {
                        SystemCombo newSysCombo = new SystemCombo();

                        newSysCombo.SystemID = systemCombo.SystemID;
                        newSysCombo.PercentEquity = systemCombo.PercentEquity;

                        newCombo.SystemsToRun.Add(newSysCombo);
                    }

                    settingsManager.CurrentSettings.SuiteCombinations.Add(newCombo);


                    var lvItem = new ListViewItem(newCombo.Name);
                    lvItem.Tag = newCombo;


                    if (newCombo.isRunInSuite)
                    {
                        lvItem.BackColor = Color.Yellow;
                        groupSuiteComboSystems.BackColor = Color.Bisque;
                    }
                    else
                    {
                        lvItem.BackColor = Color.White;
                        groupSuiteComboSystems.BackColor = Color.FromArgb(224, 224, 224);
                    }

                    // Layout is suspended while the item is added, selected and the right list is
                    // rebuilt, then resumed once.
                    lvSuiteCombos.SuspendLayout();
                    lvSuiteCombos.Items.Add(lvItem);



                    lvItem.Selected = true;
                    RefreshSuiteCombosFullListOnTheRight(settingsManager.CurrentSettings);
                    lvSuiteCombos.ResumeLayout();
                    if (comAutosaveConfig.Text == "Yes")
                    {
                        settingsManager.SaveSettings(this.currentSuitePath, settingsManager.CurrentSettings);
                    }
                    settingsManager.UIHelperClass.EnableDisableSystem(settingsManager.CurrentSettings);

                }
                else
                {
                    util.CenteredMessageBox.Show(this, "Please select a Suite Combo to copy a Suite Combo first", "Error Copying a Suite Combo", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
                }
            }
            else
            {
                util.CenteredMessageBox.Show(this, "Please select a Suite Combo to copy a Suite Combo first", "Error Copying a Suite Combo", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Rebuilds the left list from CurrentSettings ordered by SuiteID, clears the systems table
        /// and rebuilds the right list. It then selects the first combo, which triggers the
        /// selection handler and its delayed table refresh. CurrentSettings must be non-null.
        /// </summary>
        private void LoadCurrentlySelectedSettingsForSuiteCombos()
        {
            tableSuiteAllSystems.Visible = false;

            this.tableSuiteAllSystems.SuspendLayout();
            lvSuiteCombos.SuspendLayout();
            lvSuiteSuiteCombos.SuspendLayout();



            this.tableSuiteAllSystems.AutoSize = true;
            this.tableSuiteAllSystems.RowStyles.Clear();
            this.tableSuiteAllSystems.RowCount = 0;

            tableSuiteAllSystems.Controls.Clear();

            lvSuiteCombos.Items.Clear();


            if (settingsManager.CurrentSettings.SuiteCombinations != null && settingsManager.CurrentSettings.SuiteCombinations.Count() > 0)
            {
                // Order by suite id

                foreach (var combo in settingsManager.CurrentSettings.SuiteCombinations.OrderBy(x => x.SuiteID))
                {
                    ListViewItem lvItem = new ListViewItem(combo.Name);
                    // Turning off UseItemStyleForSubItems lets subitems keep their own styling
                    // instead of copying the item's colours.
                    lvItem.UseItemStyleForSubItems = false;
                    lvItem.Tag = combo;

                    if (combo.isRunInSuite)
                    {
                        lvItem.BackColor = Color.Yellow;
                    }
                    else
                    {
                        lvItem.BackColor = Color.White;
                    }

                    lvSuiteCombos.Items.Add(lvItem);
                }
            }
            RefreshSuiteCombosFullListOnTheRight(settingsManager.CurrentSettings);

            lvSuiteCombos.ResumeLayout();
            lvSuiteSuiteCombos.ResumeLayout();


            tableSuiteAllSystems.Visible = true;
            this.tableSuiteAllSystems.ResumeLayout();

            // The first item is selected only after both lists resume layout, so the handler it
            // triggers sees the rebuilt lists.
            if (lvSuiteCombos.Items.Count > 0)
            {
                lvSuiteCombos.Items[0].Selected = true;
            }
        }

        private void lvSuiteCombos_SelectedIndexChanged(object sender, EventArgs e)
        {

            if (lvSuiteCombos.SelectedItems.Count > 0)
            {
                var combo = lvSuiteCombos.SelectedItems[0].Tag as SuiteCombo;
                if (combo != null)
                {
                    // A combo is flagged when any of its systems has PhantomSystem set, and such a
                    // combo is shown red whatever its run flag. The "== true" turns a null
                    // SystemsToRun into false.
                    bool hasPhantomSystems = combo.SystemsToRun?.Any(s =>
                        settingsManager.GetSystemById(s.SystemID).PhantomSystem) == true;

                    // The suite-run checkbox follows the combo, and the allocation box is editable
                    // only for combos that run in the suite.
                    if (combo.isRunInSuite)
                    {
                        chSuiteComboSuiteRun.Checked = true;
                        textSuiteComboSuiteAllocation.Enabled = true;
                        lvSuiteCombos.SelectedItems[0].BackColor = hasPhantomSystems ? Color.Red : Color.Yellow;
                        groupSuiteComboSystems.BackColor = Color.Bisque;
                    }
                    else
                    {
                        chSuiteComboSuiteRun.Checked = false;
                        textSuiteComboSuiteAllocation.Enabled = false;
                        lvSuiteCombos.SelectedItems[0].BackColor = hasPhantomSystems ? Color.Red : Color.White;
                        groupSuiteComboSystems.BackColor = Color.FromArgb(224, 224, 224);
                    }
                }
            }

            // Debounce a bit so that on a switch we don't do the list view as well.
            if (coalesceTimer == null)
            {
                // The timer and its Tick handler are created once, so repeated selection events
                // never stack handlers. Tick stops the timer and re-reads the current selection
                // instead of capturing one, so the table shows whatever is selected when it fires.
                coalesceTimer = new System.Windows.Forms.Timer();
                coalesceTimer.Interval = 50; // ms
                coalesceTimer.Tick += (s, ev) =>
                {
                    coalesceTimer.Stop();
                    if (lvSuiteCombos.SelectedItems.Count > 0)
                    {
                        var combo = lvSuiteCombos.SelectedItems[0].Tag as SuiteCombo;
                        if (combo != null)
                        {
                            RefreshSystemsList(combo, lvSuiteCombos.SelectedItems[0] );
                        }
                    }
                };
            }

            // Stop then Start restarts the 50 ms countdown. During rapid selection changes, only
            // the last change reaches RefreshSystemsList.
            coalesceTimer.Stop();
            coalesceTimer.Start();





        }
        /// <summary>
        /// Clears the systems table and adds one row per system in the combo, passing its settings,
        /// PercentEquity and phantom flag to AddRow. It then updates the combo's row in the right
        /// list, the allocation text and the screen manager's allocation model. A null combo leaves
        /// the table empty, but the allocation model is still updated with null.
        /// </summary>
        private void RefreshSystemsList(SuiteCombo suiteCombo, ListViewItem listViewItem)
        {
            tableSuiteAllSystems.Visible = false;
            this.tableSuiteAllSystems.SuspendLayout();

            this.tableSuiteAllSystems.RowStyles.Clear();
            this.tableSuiteAllSystems.RowCount = 0;

            tableSuiteAllSystems.Controls.Clear();

            if (suiteCombo != null)
            {
                List<SystemCombo> systemsToRemove = new List<SystemCombo>();


                foreach (var systemCombo in suiteCombo.SystemsToRun)
                {
                    var systemSettings = settingsManager.CurrentSettings.Systems.Where(x => x.SystemID == systemCombo.SystemID)
                                                 .FirstOrDefault();
                    if (systemSettings != null)
                    {
                        this.AddRow(systemSettings, systemCombo.PercentEquity, systemSettings.PhantomSystem);
                    }
                    else
                    {
                        // A SystemCombo whose SystemID matches no system in CurrentSettings is
                        // collected here. After the loop it is removed from the combo itself,
                        // which changes the settings. Removing inside the foreach would throw.
                        systemsToRemove.Add(systemCombo);
                    }
                }

                // Remove systems that are not in Settings file
                if (systemsToRemove.Count > 0)
                {
                    foreach (var systemCombo in systemsToRemove)
                        suiteCombo.SystemsToRun.Remove(systemCombo);
                }
            }
            this.RefreshSuiteComboOnTheRight(suiteCombo);
            settingsManager.UIHelperClass.EnableDisableSystem(settingsManager.CurrentSettings);

            if (suiteCombo != null)
            {
                this.textSuiteComboSuiteAllocation.Text = suiteCombo.ComboAllocation.ToString();
            }
            this.screenManager.SuiteAllocationSuiteComboModel.SetSuiteAllocations(settingsManager.CurrentSettings, suiteCombo);


            tableSuiteAllSystems.Visible = true;
            this.tableSuiteAllSystems.ResumeLayout();
        }


        /// <summary>
        /// For each item in the given list whose SuiteCombo has the same SuiteID, sets Selected and
        /// calls the left-list handler directly. That handler reads lvSuiteCombos whichever list is
        /// passed. Checked is set from isRunInSuite unless dontUseChecked is true. suiteCombo must
        /// be non-null.
        /// </summary>
        private void SelectSuiteComboInTheList(SuiteCombo suiteCombo, ListView listView, bool selected, bool dontUseChecked)
        {
            foreach (ListViewItem viewItem in listView.Items)
            {
                SuiteCombo comboInList = viewItem.Tag as SuiteCombo;

                if (comboInList != null && suiteCombo.SuiteID == comboInList.SuiteID)
                {
                    viewItem.Selected = selected;
                    lvSuiteCombos_SelectedIndexChanged(null, null);
                    if (!dontUseChecked)
                    {
                        viewItem.Checked = suiteCombo.isRunInSuite;
                    }

                }
            }
        }

        /// <summary>
        /// Updates only the right-list row whose SuiteID matches: the check mark, the name and the
        /// allocation, shown as for example "25%". Phantom combos get white italic text on red, and
        /// others get the default colours with italic removed.
        /// </summary>
        private void RefreshSuiteComboOnTheRight(SuiteCombo suiteCombo)
        {

            if (suiteCombo == null)
            {
                return;
            }

            bool hasPhantomSystems = suiteCombo.SystemsToRun?.Any(s =>
                settingsManager.GetSystemById(s.SystemID).PhantomSystem) == true;

            foreach (ListViewItem viewItem in lvSuiteSuiteCombos.Items)
            {
                SuiteCombo comboInList = viewItem.Tag as SuiteCombo;

                if (comboInList != null && suiteCombo.SuiteID == comboInList.SuiteID)
                {
                    viewItem.Checked = suiteCombo.isRunInSuite;
                    viewItem.SubItems[0].Text = suiteCombo.Name;
                    // SubItems[1] exists because RefreshSuiteCombosFullListOnTheRight builds each
                    // row from three strings.
                    viewItem.SubItems[1].Text = suiteCombo.ComboAllocation.ToString() + "%";

                    if (hasPhantomSystems)
                    {
                        viewItem.BackColor = Color.Red;
                        viewItem.ForeColor = Color.White;
                        // Each change builds a new Font from the old one, ORing in or masking out
                        // only the italic bit. For example, Bold|Italic with ~Italic applied
                        // becomes Bold.
                        viewItem.Font = new Font(viewItem.Font, viewItem.Font.Style | FontStyle.Italic);
                    }
                    else
                    {
                        viewItem.BackColor = Control.DefaultBackColor;
                        viewItem.ForeColor = Control.DefaultForeColor;
                        viewItem.Font = new Font(viewItem.Font, viewItem.Font.Style & ~FontStyle.Italic);
                    }
                }
            }
        }


        /// <summary>
        /// Clears and rebuilds the right list in SuiteID order, one row per combo, with the name,
        /// the allocation plus "%", and a "; " column. Each row is ticked from isRunInSuite and
        /// styled like RefreshSuiteComboOnTheRight. A null SuiteCombinations leaves the list empty.
        /// </summary>
        private void RefreshSuiteCombosFullListOnTheRight(Settings settings)
        {
            lvSuiteSuiteCombos.SuspendLayout();

            lvSuiteSuiteCombos.Items.Clear();

            if (settings.SuiteCombinations != null)
            {
                foreach (var combo in settings.SuiteCombinations.OrderBy(x => x.SuiteID))
                {
                    var comboStuff = new string[] {
                    combo.Name,
                    combo.ComboAllocation.ToString() + "%",
                    "; "
                     };

                    bool hasPhantomSystems = combo.SystemsToRun?.Any(s =>
                        settingsManager.GetSystemById(s.SystemID).PhantomSystem) == true;

                    // The Tag holds the combo so that RefreshSuiteComboOnTheRight and
                    // SelectSuiteComboInTheList can find the row by SuiteID.
                    var itemComboInList = new ListViewItem(comboStuff);
                    itemComboInList.Tag = combo;
                    itemComboInList.Checked = combo.isRunInSuite;

                    if (hasPhantomSystems)
                    {
                        itemComboInList.BackColor = Color.Red;
                        itemComboInList.ForeColor = Color.White;
                        itemComboInList.Font = new Font(itemComboInList.Font, itemComboInList.Font.Style | FontStyle.Italic);
                    }
                    else
                    {
                        itemComboInList.BackColor = Control.DefaultBackColor;
                        itemComboInList.ForeColor = Control.DefaultForeColor;
                        itemComboInList.Font = new Font(itemComboInList.Font, itemComboInList.Font.Style & ~FontStyle.Italic);
                    }

                    lvSuiteSuiteCombos.Items.Add(itemComboInList);
                }
            }

            lvSuiteSuiteCombos.ResumeLayout();
        }

    }


}
