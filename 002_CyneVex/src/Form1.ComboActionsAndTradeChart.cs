/*
 * Lets the user edit, delete and run suite combos, sort the trade and result lists, and chart a
 * single trade with its entry and exit lines. Suite combo handlers read the SuiteCombo held in the
 * Tag of the first selected lvSuiteCombos item and change it or settingsManager.CurrentSettings in
 * place. They then rebuild the related views and save settings only when comAutosaveConfig reads
 * "Yes". Both run handlers set flags on the combo just around a synchronous RunSuite_Click call.
 * Selecting tab index 4 fills listTrades and selects its first row, which leads to
 * DrawTradesGraph; the menu scroll handlers then find that chart's annotations by their text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.Text.Json;
using System.Windows.Forms;
using System.Xml.Linq;
using AutoUpdaterDotNET;
using Newtonsoft.Json;
using NLog;
using NLog.Layouts;
using CyneVex.AddSuiteLab;
using CyneVex.Extensions;
using CyneVex.Helpers;
using CyneVex.Managers;
using CyneVex.Models;
using CyneVex.util;
using CyneVex;
using CyneVex.Indicators;
using SkinFramework;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.WindowsForms;

namespace CyneVex
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Appends one row of four controls for a system to tableSuiteAllSystems. Each control is
        /// named with a prefix plus the SystemID and tagged with the SystemSettings, because
        /// Control_Click and btnUpdateSystems_Click find controls by prefix and read the system
        /// from Tag. For example, SystemID 7 yields "textSystemAllocation7", and an allocation of
        /// 12.5 shows as "12.50".
        /// </summary>
        private void AddRow(SystemSettings system, float percentEquity, bool isPhantom)
        {
            // The row count grows before the controls are added, so the four controls added below
            // fill the new cells in the order they are added.
            this.tableSuiteAllSystems.RowCount++;
            this.tableSuiteAllSystems.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            tableSuiteAllSystems.CellBorderStyle = TableLayoutPanelCellBorderStyle.Single;

            // Phantom rows get white text and disabled controls, so their link can't be clicked
            // and their allocation box can't be edited.
            var color = isPhantom ? Color.White : DefaultForeColor;
            var enabled = !isPhantom;
            Label textSystemId = new Label { Height = 32, Width = 60, Text = system.SystemID.ToString(), Name = "textSystemID" + system.SystemID.ToString(), Tag = system, ForeColor = color, Enabled = enabled };
            this.tableSuiteAllSystems.Controls.Add(textSystemId);
            LinkLabel textSystemName = new LinkLabel { Height = 32, Width = 280, Text = system.SystemName, Name = "textSystemName" + system.SystemID.ToString(), Tag = system, ForeColor = color, Enabled = enabled };
            textSystemName.Click += Control_Click;
            this.tableSuiteAllSystems.Controls.Add(textSystemName);
            // This box is the only control that btnUpdateSystems_Click reads back. Whatever the
            // user types here becomes the system's PercentEquity in the combo.
            var textAllocation = new TextBox { Height = 32, Width = 60, Text = percentEquity.ToString("f2"), Name = "textSystemAllocation" + system.SystemID.ToString(), Tag = system, ForeColor = color, Enabled = enabled };
            this.tableSuiteAllSystems.Controls.Add(textAllocation);
            // A phantom row keeps the phantom color even for short systems. Otherwise a short
            // system shows red and a long one keeps the default color.
            var colorDir = isPhantom ? color : system.Direction == Direction.Short ? Color.Red : DefaultForeColor;
            // Any direction other than Long is shown as "Short".
            var dirLabel = new Label { Height = 32, Width = 60, Text = system.Direction == Direction.Long ? "Long" : "Short", Name = "textSystemDirection" + system.SystemID.ToString(), Tag = system, TextAlign = ContentAlignment.MiddleCenter, ForeColor = colorDir, Enabled = enabled };
            this.tableSuiteAllSystems.Controls.Add(dirLabel);
            if(isPhantom)
            {
                // Each new Font adds Italic to the control's existing style rather than replacing
                // it, so any style already set is kept.
                textSystemId.Font = new Font(textSystemId.Font, textSystemId.Font.Style | FontStyle.Italic);
                textSystemName.Font = new Font(textSystemName.Font, textSystemName.Font.Style | FontStyle.Italic);
                textAllocation.Font = new Font(textAllocation.Font, textAllocation.Font.Style | FontStyle.Italic);
                dirLabel.Font = new Font(dirLabel.Font, dirLabel.Font.Style | FontStyle.Italic);
            }
            // This runs after the phantom branch, so a phantom short row ends up both italic and
            // bold on its direction label.
            if(system.Direction == Direction.Short)
            {
                dirLabel.Font = new Font(dirLabel.Font, dirLabel.Font.Style | FontStyle.Bold);
            }
        }

        /// <summary>
        /// Runs only for the system-name links made by AddRow. It matches the link's SystemID
        /// against the SystemSettings in each lvSystems item's Tag, then selects, scrolls to and
        /// focuses the first match and stops. Items without a Tag are skipped, and a click with no
        /// match does nothing.
        /// </summary>
        private void Control_Click(object sender, EventArgs e)
        {
            var clicked = (Control)sender;
            if (clicked.Name.StartsWith("textSystemName"))
            {
                var nameTextControl = (LinkLabel)clicked;
                foreach (ListViewItem item in this.lvSystems.Items)
                {
                    if (item.Tag != null)
                    {
                        var system = (SystemSettings)item.Tag;
                        if (system.SystemID == ((SystemSettings)nameTextControl.Tag).SystemID)
                        {
                            item.Selected = true;
                            item.EnsureVisible();
                            this.lvSystems.Focus();
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the combo editor on the selected combo and, once it closes, syncs the list, the
        /// system table and saved settings from that same combo object. These steps run whatever
        /// the dialog's result was.
        /// </summary>
        private void butSuiteModifyCombo_Click(object sender, EventArgs e)
        {
            if (this.lvSuiteCombos.SelectedItems != null && this.lvSuiteCombos.SelectedItems.Count > 0)
            {
                var combo = (SuiteCombo)this.lvSuiteCombos.SelectedItems[0].Tag;
                var addCombo = new AddSuiteComboNew(settingsManager.CurrentSettings,combo)
                {
                    StartPosition = FormStartPosition.CenterParent
                };
                addCombo.ShowDialog(this);
                // Every list item with the combo's SuiteID is selected and given combo.Name, so
                // the list shows the name the combo holds after the dialog.
                foreach (ListViewItem item in this.lvSuiteCombos.Items)
                {
                    if (((SuiteCombo)item.Tag).SuiteID == combo.SuiteID)
                    {
                        item.Selected = true;
                        item.Text = combo.Name;
                    }
                }
                // SelectedItems[0] is read again after the dialog, so it reflects the selection
                // made in the loop above.
                this.RefreshSystemsList(combo, this.lvSuiteCombos.SelectedItems[0]);
                if (comAutosaveConfig.Text == "Yes")
                {
                    settingsManager.SaveSettings(currentSuitePath, settingsManager.CurrentSettings);
                }
                // Called after saving, so enabling and disabling systems uses the settings as they
                // now stand.
                this.settingsManager.UIHelperClass.EnableDisableSystem(settingsManager.CurrentSettings);
            }
            else
            {
                CenteredMessageBox.Show(this, "Please select a Suite Combo to modify a Suite Combo first", "Error Modifying a Suite Combo", MessageBoxButtons.OK);
            }
        }
        /// <summary>
        /// Deletes the combos whose check boxes are ticked. A selection is still needed to get past
        /// the first check. SuspendLayout is paired with a ResumeLayout on every path, including
        /// the early return when the user declines.
        /// </summary>
        private void butSuiteDeleteCombo_Click(object sender, EventArgs e)
        {
            this.lvSuiteCombos.SuspendLayout();
            if (this.lvSuiteCombos.SelectedItems != null && this.lvSuiteCombos.SelectedItems.Count > 0)
            {
                // Combos and their list items are collected first, because removing items while
                // iterating Items would change the collection being enumerated.
                List<SuiteCombo> combos = new List<SuiteCombo>();
                List<ListViewItem> itemsToBeRemoved = new List<ListViewItem>();
                foreach (var item in this.lvSuiteCombos.Items)
                {
                    var lvItem = (ListViewItem)item;
                    if(lvItem.Checked)
                    {
                        combos.Add((SuiteCombo)lvItem.Tag);
                        itemsToBeRemoved.Add(lvItem);
                    }
                }
                // If nothing is ticked, nothing is removed and the user is told to use the check
                // boxes.
                if(combos.Count > 0)
                {
                    if (CenteredMessageBox.Show(this, "Proceed with deleting selected Suite Combos?", "Suite Combos to Delete from the suite", MessageBoxButtons.YesNo) != DialogResult.Yes)
                    {
                        this.lvSuiteCombos.ResumeLayout();
                        return;
                    }
                    // Combos are removed from the settings list before their list items, so both
                    // the model and the view drop the same set.
                    foreach (var combo in combos)
                    {
                        settingsManager.CurrentSettings.SuiteCombinations.Remove(combo);
                    }
                    // Records whether any removed item was the selected one. For example, with A
                    // and B ticked, B selected and C left, C becomes selected and fills the system
                    // table.
                    bool wasCurrentAvailable = false;
                    foreach (var lvItem in itemsToBeRemoved)
                    {
                        if (lvItem.Selected) wasCurrentAvailable = true;
                        this.lvSuiteCombos.Items.Remove(lvItem);
                    }
                    // When the removed combos included the selected one and some remain, the first
                    // remaining combo is selected and shown. In every other case
                    // RefreshSystemsList gets nulls.
                    if(wasCurrentAvailable && this.lvSuiteCombos.Items.Count > 0)
                    {
                        ((ListViewItem)this.lvSuiteCombos.Items[0]).Selected = true;
                        RefreshSystemsList((SuiteCombo)((ListViewItem)this.lvSuiteCombos.Items[0]).Tag, this.lvSuiteCombos.SelectedItems[0]);
                    }
                    else
                    {
                        RefreshSystemsList(null, null);
                    }
                    // The right-hand combo list is rebuilt from settings, so it also loses the
                    // deleted combos.
                    this.RefreshSuiteCombosFullListOnTheRight(settingsManager.CurrentSettings);
                    this.settingsManager.UIHelperClass.EnableDisableSystem(settingsManager.CurrentSettings);
                    if (comAutosaveConfig.Text == "Yes")
                    {
                        settingsManager.SaveSettings(currentSuitePath, settingsManager.CurrentSettings);
                    }
                }
                else
                {
                    CenteredMessageBox.Show(this, "Please use Check Box to select Suite Combos to delete", "Error", MessageBoxButtons.OK);
                }
            }
            else
            {
                CenteredMessageBox.Show(this, "Please select a Suite Combo to remove a Suite Combo first", "Error Deleting a Suite Combo", MessageBoxButtons.OK);
            }
            this.lvSuiteCombos.ResumeLayout();
        }
        private void butSuiteRunSelectedCombo_Click(object sender, EventArgs e)
        {
            if (this.lvSuiteCombos.SelectedItems != null && this.lvSuiteCombos.SelectedItems.Count > 0)
            {
                var combo = (SuiteCombo)this.lvSuiteCombos.SelectedItems[0].Tag;
                // The flags are true only for the length of the synchronous RunSuite_Click call.
                // That call gets null sender and args, so it must not rely on them.
                combo.isRunningThisCombo = true;
                // False marks this as a run without the combo's own allocation.
                // btnRunCurrentSuiteComboAtAllocation_Click sets it to true instead.
                combo.isRunningThisComboOwnAllocation = false;
                RunSuite_Click(null, null);
                // Only isRunningThisCombo needs resetting here, since the own-allocation flag was
                // already false.
                combo.isRunningThisCombo = false;
                if (comAutosaveConfig.Text == "Yes")
                {
                    settingsManager.SaveSettings(currentSuitePath, settingsManager.CurrentSettings);
                }
            }
            else
            {
                CenteredMessageBox.Show(this, "Please select a Suite Combo to run first", "Error Running a Suite Combo", MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Runs the selected combo using its own allocation. If the allocation is zero or below, it
        /// first asks whether to run at 100% for this run only.
        /// </summary>
        private void btnRunCurrentSuiteComboAtAllocation_Click(object sender, EventArgs e)
        {
            if (this.lvSuiteCombos.SelectedItems != null && this.lvSuiteCombos.SelectedItems.Count > 0)
            {
                var combo = (SuiteCombo)this.lvSuiteCombos.SelectedItems[0].Tag;
                var goAhead = true;
                // The original allocation is kept so that a temporary 100% is undone after the
                // run.
                float initComboAllocation = combo.ComboAllocation;
                // A 0% combo run after answering Yes goes through RunSuite_Click at 100f and is
                // set back to 0 afterwards. Answering No means nothing runs, nothing is saved and
                // nothing changes.
                if(combo.ComboAllocation <= 0)
                {
                    var res = CenteredMessageBox.Show(this, "You currently have 0% allocation for this combo. Do you want to run at 100% allocation instead?", "No allocation selected for the Suite Combo!", MessageBoxButtons.YesNo);
                    goAhead = res == DialogResult.Yes;
                    if (res == DialogResult.Yes) combo.ComboAllocation = 100f;
                }
                if (goAhead)
                {
                    combo.isRunningThisCombo = true;
                    combo.isRunningThisComboOwnAllocation = true;
                    RunSuite_Click(null, null);
                    // Both flags are cleared and the allocation restored before saving, so the
                    // saved settings keep the user's own allocation, not the temporary one.
                    combo.isRunningThisComboOwnAllocation = false;
                    combo.isRunningThisCombo = false;
                    combo.ComboAllocation = initComboAllocation;
                    if (comAutosaveConfig.Text == "Yes")
                    {
                        settingsManager.SaveSettings(currentSuitePath, settingsManager.CurrentSettings);
                    }
                }
            }
            else
            {
                CenteredMessageBox.Show(this, "Please select a Suite Combo to run first", "Error Running a Suite Combo", MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Copies the allocation boxes from the system table into the selected combo's SystemsToRun
        /// entries. It then sets isRunInSuite and the combo allocation, redraws the table and saves
        /// if autosave is on.
        /// </summary>
        private void btnUpdateSystems_Click(object sender, EventArgs e)
        {
            if (this.lvSuiteCombos.SelectedItems != null && this.lvSuiteCombos.SelectedItems.Count > 0)
            {
                try
                {
                    var combo = (SuiteCombo)this.lvSuiteCombos.SelectedItems[0].Tag;
                    // Every control's Tag is cast to SystemSettings, which holds for the controls
                    // AddRow creates. A control with another kind of Tag throws and ends in the
                    // catch below.
                    foreach (var control in this.tableSuiteAllSystems.Controls)
                    {
                        var system = (SystemSettings)((Control)control).Tag;
                        if (((Control)control).Name.StartsWith("textSystemAllocation"))
                        {
                            // Matches by SystemID. A row whose system is not in the combo's
                            // SystemsToRun is skipped and changes nothing.
                            var sysCombo = combo.SystemsToRun.Where(x => x.SystemID == system.SystemID).FirstOrDefault();
                            if (sysCombo != null)
                            {
                                float perc = 0f;
                                // Text that doesn't parse, such as "abc", sets that system to 0
                                // and shows one message for each bad box. The loop then goes on
                                // with the other rows.
                                if (float.TryParse(((Control)control).Text, out perc))
                                {
                                    sysCombo.PercentEquity = perc;
                                }
                                else
                                {
                                    CenteredMessageBox.Show(this, "One of your Systems in a Suite Combo doesn't have a valid percent allocation. Make sure to put the correct allocation. It's currently reverted to 0%.", "Error", MessageBoxButtons.OK);
                                    sysCombo.PercentEquity = 0f;
                                }
                            }
                        }
                    }
                    // isRunInSuite comes from the check box whether or not the allocation text
                    // below is used.
                    combo.isRunInSuite = this.chSuiteComboSuiteRun.Checked;
                    // A blank allocation box leaves ComboAllocation unchanged. Text that isn't a
                    // number makes float.Parse throw into the catch, after the system allocations
                    // above are already written.
                    if(this.textSuiteComboSuiteAllocation.Text.Trim().Length > 0)
                    combo.ComboAllocation = float.Parse(this.textSuiteComboSuiteAllocation.Text.Trim());
                    this.RefreshSystemsList(combo, this.lvSuiteCombos.SelectedItems[0]);
                    if (comAutosaveConfig.Text == "Yes")
                    {
                        settingsManager.SaveSettings(currentSuitePath, settingsManager.CurrentSettings);
                    }
                    this.settingsManager.UIHelperClass.EnableDisableSystem(settingsManager.CurrentSettings);
                }
                catch (Exception ex)
                {
                    // Any exception in the block lands here and shows one general message. Later
                    // steps, such as the table refresh and the save, are skipped.
                    CenteredMessageBox.Show(this, "An error has occured! Please make sure to check if you have entered the correct values for each system allocation and a suite combo allocation. Once corrected you can click Update button again for the values to take effect.", "Error", MessageBoxButtons.OK);
                }
            }
            else
            {
                CenteredMessageBox.Show(this, "Please select a Suite Combo to update first", "Error Updating systems from a Suite Combo", MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Applies the selected combo to the main suite after the user confirms. It first adds a
        /// backup combo of the current suite to lvSuiteCombos, then enables exactly the combo's
        /// systems at its percentages.
        /// </summary>
        private void btnSendToMainSuite_Click(object sender, EventArgs e)
        {
            if (this.lvSuiteCombos.SelectedItems != null && this.lvSuiteCombos.SelectedItems.Count > 0)
            {
                var combo = (SuiteCombo)this.lvSuiteCombos.SelectedItems[0].Tag;
                if(combo != null)
                {
                    if (CenteredMessageBox.Show(this, "Proceed with updating your current Suite from this Suite Combo: " + combo.Name + "?", "Suite selection change using Suite Combo: " + combo.Name, MessageBoxButtons.YesNo) != DialogResult.Yes) return;
                    // The backup is made from CurrentSettings before the loop below changes it, so
                    // it records the suite as it was. It is added to the list only when the
                    // factory returns a combo.
                    var backupSuiteCombo = AddSuiteComboNew.CreateBackupSuiteCombo(settingsManager.CurrentSettings);
                    if(backupSuiteCombo != null)
                    {
                        var lvComboItem = new ListViewItem(backupSuiteCombo.Name);
                        lvComboItem.Tag = backupSuiteCombo;
                        this.lvSuiteCombos.Items.Add(lvComboItem);
                    }
                    // Systems in the combo are enabled and take its PercentEquity, and all others
                    // are disabled. For example, a combo with systems 1 and 3 at 20 and 30,
                    // applied to suite systems 1, 2 and 3, gives 1 on at 20, 2 off, and 3 on at
                    // 30.
                    foreach (var system in settingsManager.CurrentSettings.Systems)
                    {
                        var sysCombo = combo.SystemsToRun.Where(x => x.SystemID == system.SystemID).FirstOrDefault();
                        if (sysCombo != null)
                        {
                            system.SystemEnabled = true;
                            system.PercentEquity = sysCombo.PercentEquity;
                        }
                        else
                        {
                            system.SystemEnabled = false;
                        }
                    }
                    if (comAutosaveConfig.Text == "Yes")
                    {
                        settingsManager.SaveSettings(currentSuitePath, settingsManager.CurrentSettings);
                    }
                    // Systems and suite settings are refilled after the optional save, so the
                    // screen shows the values just changed.
                    this.settingsManager.UIHelperClass.FillSystems(settingsManager.CurrentSettings);
                    this.settingsManager.UIHelperClass.FillSuiteSettings(settingsManager.CurrentSettings);
                }
            }
            else
            {
                CenteredMessageBox.Show(this, "Please select a Suite Combo to send to main Suite", "Error Updating systems from a Suite Combo", MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// The combo allocation box can be edited only while running in the suite is ticked.
        /// </summary>
        private void chSuiteComboSuiteRun_CheckedChanged(object sender, EventArgs e)
        {
            if(this.chSuiteComboSuiteRun.Checked)
            {
                this.textSuiteComboSuiteAllocation.Enabled = true;
            }
            else
            {
                this.textSuiteComboSuiteAllocation.Enabled = false;
            }
        }

        /// <summary>
        /// Mirrors a selection in the right-hand combo list into lvSuiteCombos. With an empty
        /// selection it does nothing.
        /// </summary>
        private void lvSuiteSuiteCombos_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.lvSuiteSuiteCombos.SelectedItems != null && this.lvSuiteSuiteCombos.SelectedItems.Count > 0)
            {
                var combo = (SuiteCombo)this.lvSuiteSuiteCombos.SelectedItems[0].Tag;
                SelectSuiteComboInTheList(combo, this.lvSuiteCombos, selected: true, dontUseChecked: true);
            }
        }

        /// <summary>
        /// Ticking an item in the right-hand list sets that combo's isRunInSuite to match. It then
        /// selects the same combo in lvSuiteCombos and recalculates which systems are enabled.
        /// </summary>
        private void lvSuiteSuiteCombos_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            var combo = (SuiteCombo)e.Item.Tag;
            combo.isRunInSuite = e.Item.Checked;
            SelectSuiteComboInTheList(combo, this.lvSuiteCombos, selected: true, dontUseChecked: true);
            this.settingsManager.UIHelperClass.EnableDisableSystem(settingsManager.CurrentSettings);
        }

        /// <summary>
        /// Clicking the current sort column flips ascending and descending, while clicking any
        /// other column sorts it ascending. Each path also draws the sort arrow on that column to
        /// match the order.
        /// </summary>
        private void listTrades_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
        {
            if (e.Column == lvwColumnSorter.SortColumn)
            {
                // Reverse the current sort direction for this column.
                if (lvwColumnSorter.Order == System.Windows.Forms.SortOrder.Ascending)
                {
                    lvwColumnSorter.Order = System.Windows.Forms.SortOrder.Descending;
                    listTrades.DrawSortArrow(System.Windows.Forms.SortOrder.Descending,e.Column);
                }
                else
                {
                    lvwColumnSorter.Order = System.Windows.Forms.SortOrder.Ascending;
                    listTrades.DrawSortArrow(System.Windows.Forms.SortOrder.Ascending, e.Column);
                }
            }
            else
            {
                // Set the column number that is to be sorted; default to ascending.
                lvwColumnSorter.SortColumn = e.Column;
                lvwColumnSorter.Order = System.Windows.Forms.SortOrder.Ascending;
                listTrades.DrawSortArrow(System.Windows.Forms.SortOrder.Ascending, e.Column);
            }

            // Perform the sort with these new sort options.
            this.listTrades.Sort();
        }

        /// <summary>
        /// Uses the same toggle rules as listTrades_ColumnClick, but for lvTestResults with its own
        /// sorter. Each list keeps its own column and order.
        /// </summary>
        private void lvViewResults_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
        {
            if (e.Column == lvwViewResultsColumnSorter.SortColumn)
            {
                // Reverse the current sort direction for this column.
                if (lvwViewResultsColumnSorter.Order == System.Windows.Forms.SortOrder.Ascending)
                {
                    lvwViewResultsColumnSorter.Order = System.Windows.Forms.SortOrder.Descending;
                    lvTestResults.DrawSortArrow(System.Windows.Forms.SortOrder.Descending, e.Column);
                }
                else
                {
                    lvwViewResultsColumnSorter.Order = System.Windows.Forms.SortOrder.Ascending;
                    lvTestResults.DrawSortArrow(System.Windows.Forms.SortOrder.Ascending, e.Column);
                }
            }
            else
            {
                // Set the column number that is to be sorted; default to ascending.
                lvwViewResultsColumnSorter.SortColumn = e.Column;
                lvwViewResultsColumnSorter.Order = System.Windows.Forms.SortOrder.Ascending;
                lvTestResults.DrawSortArrow(System.Windows.Forms.SortOrder.Ascending, e.Column);
            }

            // Perform the sort with these new sort options.
            this.lvTestResults.Sort();
           
        }

        /// <summary>
        /// SelectedIndexChanged also fires when a selection is cleared, so an empty selection is
        /// ignored and only a selected trade is charted.
        /// </summary>
        private void listTrades_SelectedIndexChanged(object sender, EventArgs e)
        {
            if(listTrades.SelectedItems.Count == 0)
            {
                return;
            }
            var trade = listTrades.SelectedItems[0];
            DrawTradesGraph(trade);
        }

        private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void tabControl_Selected(object sender, TabControlEventArgs e)
        {
            // Tab indices 3 and 4 are hard-coded here. On those tabs row 0 of
            // tableAllResultsSystemParams sizes to its content, and on any other tab it collapses
            // to zero height.
            if(e.TabPageIndex == 4 || e.TabPageIndex == 3)
            {
                this.tableAllResultsSystemParams.RowStyles[0].SizeType = SizeType.AutoSize;
            }
            else
            {
                this.tableAllResultsSystemParams.RowStyles[0].SizeType = SizeType.Absolute;
                this.tableAllResultsSystemParams.RowStyles[0].Height = 0;
            }

            if (e.TabPageIndex == 3)
            {
                // The tab name goes into tabControl.Tag, the same string that tabViewResults_Click
                // sets.
                this.tabControl.Tag = "tabViewResults";
                // BeginInvoke posts ManagePanelsVisibility to run after this event handler
                // returns, not during the tab change.
                tabControl.BeginInvoke((Action)(() =>
                {
                    settingsManager.UIHelperClass.ManagePanelsVisibility();
                }));
            }

            if (e.TabPageIndex == 4)
            {
                // If there are no trades and no result is selected, there is nothing to chart. The
                // handler returns and leaves tabControl.Tag unchanged.
                if(this.listTrades.Items.Count == 0 && this.listAllResults.SelectedItems.Count == 0)
                {
                    return;
                }
                if(this.listAllResults.SelectedItems.Count > 0)
                {
                    // The selected result's Suite becomes this.suite before the trades list is
                    // filled. DrawTradesGraph reads its systems, dates and stock data from
                    // this.suite.
                    var suite = (Suite)this.listAllResults.SelectedItems[0].Tag;
                    this.suite = suite;
                    this.suite.UIHelperInstance.FillTradesListView(showDebug: _showDebug);
                }
                if (this.listTrades.Items.Count == 0)
                {
                    return;
                }
                // The sorter is attached before the first row is selected. Selecting it raises
                // listTrades_SelectedIndexChanged, which draws that trade's chart.
                this.listTrades.ListViewItemSorter = lvwColumnSorter;
                this.listTrades.Items[0].Selected = true;
                this.tabControl.Tag = "tabResultTrades";
            }
        }

        /// <summary>
        /// Builds the price chart for one trade row. SubItem 3 gives the ticker and Tag gives the
        /// Position, and a row without a Position draws nothing.
        /// </summary>
        private void DrawTradesGraph(ListViewItem item)
        {
            var ticker = item.SubItems[3].Text;
            var position = (Position)item.Tag;
            if (position == null)
            {
                return;
            }
            SystemManager system = null;
            try
            {
                // First throws when no rendering system has the position's SystemID. The catch
                // then falls back to the first rendering system.
                system = this.suite.RenderingSystems.First(x => x.SystemID == position.SystemID);
            }
            catch(Exception ex)
            {
                system = this.suite.RenderingSystems.First();
            }

            DateTime graphToDate = this.suite.SuiteSettings.GlobalSettings.EndDate;

            // An end date in the future is capped at the current time, so the chart never runs
            // past today.
            if (graphToDate > DateTime.Now) graphToDate = DateTime.Now;

            var tradesManager = new PlotCandleVolumeManager(plotView2.Model, plotView2.Controller);
            var candleAndVol = new CandleStickAndVolumeHelper();
            // Only an unset start date (DateTime.MinValue) is filled in. It becomes the suite
            // start date moved back by MaxLookBack days; for example, a MaxLookBack of 50 moves it
            // back 50 days.
            if(this.suite.stockDataAccessPublic.StartDate == DateTime.MinValue)this.suite.stockDataAccessPublic.StartDate = this.suite.SuiteSettings.GlobalSettings.StartDate.AddDays(-this.suite.MaxLookBack);
            // EnterDateInd and ExitDateInd are day offsets from SmallestStartDate, so an index of
            // 30 means 30 days after that date.
            var entryDateTime = this.suite.stockDataAccessPublic.SmallestStartDate.AddDays(position.EnterDateInd);
            // An ExitDateInd of 0 is treated as an open trade, so the exit line is drawn at
            // graphToDate.
            var exitDateTime = position.ExitDateInd != 0 ? this.suite.stockDataAccessPublic.SmallestStartDate.AddDays(position.ExitDateInd) : graphToDate;
            var ddateLine = candleAndVol.DoubleDateTime(entryDateTime);
            var ddateExitLine = candleAndVol.DoubleDateTime(exitDateTime);

            var stocksData = this.suite.stockDataAccessPublic.ReadStockData(
                ticker,
                position.InstrumentType,
                this.suite.SuiteSettings,
                this.suite.MaxLookBack,
                this.suite.NDUPriceConstruction,
                this.suite.IsAllowEllaRel,
                this.suite.IsUseNewIC,
                this.suite.ResultFolder);

            // Candlestick is the default. Text that matches no case also resets the combo box text
            // to "Candlestick".
            var currentChartType = CyneVex.Indicators.ChartType.Candlestick;
            switch (comChartType.Text)
            {
                case "Candlestick":
                    currentChartType = CyneVex.Indicators.ChartType.Candlestick;
                    break;
                case "Bar chart":
                    currentChartType = CyneVex.Indicators.ChartType.Bar;
                    break;
                case "Bar chart just High and Low":
                    currentChartType = CyneVex.Indicators.ChartType.BarHighLow;
                    break;
                case "Heikin-Ashi":
                    currentChartType = CyneVex.Indicators.ChartType.HeikinAshi;
                    break;
                default:
                    comChartType.Text = "Candlestick";
                    break;
            }

            // The manager returned here replaces the one made above. Its model and controller are
            // the ones put on plotView2.
            tradesManager = candleAndVol.CreateCandleStickAndVolumeSeriesExample(
                system,
                position,
                "Trade for instrument: " + position.BrokerSymbol,
                this.suite.SuiteSettings.GlobalSettings.StartDate,
                this.suite.stockDataAccessPublic.SmallestStartDate, graphToDate, this.suite.MaxLookBack, VolumeStyle.Combined,
                isShowingSignalSignified: false, isFitToStockData: false,
                graphStart: ddateLine,
                graphEnd: ddateExitLine,
                chartType: currentChartType,
                stocks: stocksData);

            // The new model must be on plotView2 before the annotations are added, or they would
            // go onto the old model.
            plotView2.Model = tradesManager.Model;
            plotView2.Controller = tradesManager.Controller;

            // The "Entry Date" and "Exit Date" text prefixes are what ScrollToVerticalLine
            // searches for. Changing them breaks the go-to menu items. X is the double date after
            // RemoveWeekEnds.
            plotView2.Model.Annotations.Add(new LineAnnotation
            {
                Type = LineAnnotationType.Vertical,
                TextRotation = 20,
                X = candleAndVol.RemoveWeekEnds(ddateLine),
                Color = OxyColors.Green,
                Text = "Entry Date  " + entryDateTime.ToString("yyyy-MM-dd")
            });
            plotView2.Model.Annotations.Add(new LineAnnotation
            {
                Type = LineAnnotationType.Vertical,
                X = candleAndVol.RemoveWeekEnds(ddateExitLine),
                Color = OxyColors.Green,
                Text = "Exit Date  " + exitDateTime.ToString("yyyy-MM-dd")
            });
        }

        private void goToEntryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ScrollToVerticalLine("Entry Date");
        }

        private void goToEndToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ScrollToVerticalLine("Exit Date");
        }

        /// <summary>
        /// Centres the bottom axis on the first vertical line annotation whose text contains the
        /// given string, and keeps the current visible width. For example, an axis showing 100 to
        /// 160 with the line at 500 becomes 470 to 530. A missing model, line or bottom axis leaves
        /// the view as it is.
        /// </summary>
        private void ScrollToVerticalLine(string contains)
        {
            var model = plotView2.Model;
            if (model == null)
            {
                return;
            }

            // Find the vertical line annotation whose text contains the given value
            var annotation = model.Annotations
                .OfType<LineAnnotation>()
                .FirstOrDefault(a => a.Type == LineAnnotationType.Vertical && (a.Text?.Contains(contains) ?? false)); 

            if (annotation == null) return;

            // Get the horizontal (X) axis
            var xAxis = model.Axes.FirstOrDefault(a => a.Position == AxisPosition.Bottom);
            if(xAxis == null)
            {
                return;
            }
            // ActualMinimum and ActualMaximum give the visible range after any zoom or pan, so the
            // width kept is the one on screen.
            double windowWidth = xAxis.ActualMaximum - xAxis.ActualMinimum;
            double halfWindow = windowWidth * 0.5;
            xAxis.Zoom(annotation.X - halfWindow, annotation.X + halfWindow); // Scroll to the line and set half of the exist axis width

            // Invalidate the plot to refresh the view
            plotView2.InvalidatePlot(false);
        }

        private void SetInitSkinControls()
        {
            // The tab controls' DrawItem events go to SkinManager handlers, which draw the tab
            // headers for the skin.
            tabMainTabControl.DrawItem += new DrawItemEventHandler(SkinManager.tabMainTabControl_DrawItem);
            tabControl.DrawItem += new DrawItemEventHandler(SkinManager.tabControl_DrawItem);
        }

        private void SetSkin()
        {
           SkinManager.SetSkin();
        }

        /// <summary>
        /// Shows or hides the settings browser. Any height below 1120 counts as collapsed, so a
        /// click expands it to 1120 and grows panel256 to 1200. Otherwise it shrinks to 20, is
        /// hidden, and panel256 goes back to COLLAPSED_SETTINGS_PANEL_HEIGHT.
        /// </summary>
        private void SystemSettingsShowHide_Click(object sender, EventArgs e)
        {
            if(this.webBrowserSettings.Height < 1120)
            {
                this.webBrowserSettings.Height = 1120;
                this.webBrowserSettings.Visible = true;
                this.lbSystemSettingsShowHide.Text = "Show/Hide: ++";
                this.panel256.Height = 1200;
            }
            else
            {
                this.webBrowserSettings.Height = 20;
                this.lbSystemSettingsShowHide.Text = "Show/Hide: --";
                this.webBrowserSettings.Visible = false;
                this.panel256.Height = COLLAPSED_SETTINGS_PANEL_HEIGHT;
            }
        }

        /// <summary>
        /// Clicking a tab page sets the same tab-name string as tabControl_Selected, so
        /// tabControl.Tag names the current results tab either way.
        /// </summary>
        private void tabViewResults_Click(object sender, EventArgs e)
        {
            this.tabControl.Tag = "tabViewResults";
        }

        private void tabResultTrades_Click(object sender, EventArgs e)
        {
            this.tabControl.Tag = "tabResultTrades";
        }
    }
}
