/*
 * Handles the form's commands for copying a system, choosing a result, saving before an update
 * check and opening folders, plus helpers that switch the run, save and cancel controls from any
 * thread. Result handlers read the Suite stored in the selected row's Tag, make it the form's
 * current suite, and ask its UI helper to redraw the affected views. The update button first backs
 * up the suite file and, for the default suite, asks for a save location, then starts the updater;
 * AutoUpdaterOnCheckForUpdateEvent has the signature that receives the check result. The
 * control-state helpers go through InvokeControl, and SetControlDisabledState keeps a picture
 * box's original image in its Tag so that enabling can restore it. The index builder returns a
 * dictionary with one empty list per IndexOnlyEnum value.
 */
using AutoUpdaterDotNET;
using Microsoft.CSharp;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NLog;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.WindowsForms;
using CyneVex.Managers;
using CyneVex.util;
using CyneVex.Indicators;
using SkinFramework;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;

namespace CyneVex
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Copies the first selected system, rebuilds the systems list, then finds the copy by
        /// SystemID, selects it and scrolls it toward the middle of the view. When several rows are
        /// selected, only the first is copied.
        /// </summary>
        private void butCopySystem_Click(object sender, EventArgs e)
        {
            ListView lvSource = lvSystems;
            if (lvSystems.Items.Count == 0 || lvSystems.SelectedItems.Count == 0)
            {
                CenteredMessageBox.Show(
                    this,
                    "Please select at least one System to Copy from.",
                    "Error",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.None,
                    MessageBoxDefaultButton.Button1);
                return;
            }
            // The cast requires the row's Tag to hold a SystemSettings; any other type throws
            // InvalidCastException.
            SystemSettings ss = (SystemSettings)lvSource.SelectedItems[0].Tag;
            var cloneSystemSettings = settingsManager.UIHelperClass.CopySystem(settingsManager, ss);

            // Refilling recreates the rows, so the copy is located again by its ID rather than by
            // any earlier ListViewItem reference.
            settingsManager.UIHelperClass.FillSystems(settingsManager.CurrentSettings);

            // select found item
            foreach (ListViewItem item in lvSystems.Items)
            {
                // The first row with a matching SystemID wins, so if the copy shared its source's
                // ID, whichever of the two comes first would be selected.
                if (item.Tag is SystemSettings currentSetting && currentSetting.SystemID == cloneSystemSettings.SystemID)
                {
                    item.Selected = true;
                    item.Focused = true;

                    // Example: a client height of 200 and a row height of 20 give 10 visible rows,
                    // so a match at index 37 puts row 37 - 5 = 32 on top; for index 3, Math.Max
                    // keeps the start at 0.
                    int visibleItems = lvSystems.ClientSize.Height / item.Bounds.Height;
                    int startIndex = Math.Max(0, item.Index - visibleItems / 2);
                    lvSystems.TopItem = lvSystems.Items[startIndex];
                    break;
                }
            }
        }

        /// <summary>
        /// Redraws the selected suite's results with all four RenderResults flags false. With
        /// nothing selected, it does nothing and leaves the current suite unchanged.
        /// </summary>
        private void lvTestResults_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.listAllResults.SelectedItems.Count > 0)
            {
                Suite selectedSuite = (Suite)this.listAllResults.SelectedItems[0].Tag;
                this.suite = selectedSuite;
                this.suite.UIHelperInstance.RenderResults(false, false, false, false);
            }
        }
        /// <summary>
        /// Reacts to a selection the user makes in the results list: it makes that suite current,
        /// renders it, reopens whichever results tab tabControl.Tag names, then queues a step that
        /// restores the selection and focus.
        /// </summary>
        private void listAllResults_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Selection changes made while another control has focus return here, so they trigger
            // no rendering or tab switching.
            if (listAllResults.Focused == false)
            {
                return; // Ignore selection unless focused
            }

            // SelectedIndexChanged also fires when the old row is deselected and before the new
            // one is selected, and that intermediate event sees zero selected items.
            if (this.listAllResults.SelectedItems.Count == 0)
            {
                return;
            }

            Suite selectedSuite = (Suite)this.listAllResults.SelectedItems[0].Tag;
            this.suite = selectedSuite;
            // CurrentSuite is assigned before RenderResults, so the helper already holds the newly
            // chosen suite when rendering starts.
            selectedSuite.UIHelperInstance.CurrentSuite = selectedSuite;
            selectedSuite.UIHelperInstance.RenderResults(true, true, false, false);

            // tabControl.Tag holds the name of the results tab to reopen. Any value other than
            // "tabResultTrades", including null, takes the default branch and reopens
            // tabViewResults. A Tag that is not a string throws InvalidCastException at this cast.
            var tabName = (string)tabControl.Tag;
            for (int i = 0; i < tabControl.TabPages.Count; i ++)
            {
                var currentTabPage = tabControl.TabPages[i];
                switch (tabName)
                {
                    // Example: with Tag "tabResultTrades", the loop visits every page, and only
                    // the page named tabResultTrades is selected, has its trades filled and is
                    // scrolled to its first row.
                    case "tabResultTrades":
                        if (currentTabPage.Name == "tabResultTrades")
                        {
                            tabControl.SelectedTab = currentTabPage;
                            if (listAllResults.SelectedItems.Count > 0)
                            {
                                // The trades list is filled here only when the trades tab is the
                                // one being reopened, and the current _showDebug value is passed
                                // through.
                                this.suite.UIHelperInstance.FillTradesListView(_showDebug);
                            }
                            if (listTrades.Items.Count > 0)
                            {
                                listTrades.EnsureVisible(0);
                            }
                            tabControl.Tag = "tabResultTrades";
                        }
                        break;

                    case "tabViewResults":
                    default:
                        if (currentTabPage.Name == "tabViewResults")
                        {
                            tabControl.SelectedTab = currentTabPage;
                            tabControl.Tag = "tabViewResults";
                        }
                        break;
                }
            }

            // BeginInvoke queues this block to run after the handler returns and the ListView has
            // finished its selection change. It makes sure one row is selected and focused. If
            // nothing is selected by then, it selects the first row, which raises
            // SelectedIndexChanged again.
            this.BeginInvoke(new Action(() =>
            {
                if (listAllResults.Items.Count > 0 && listAllResults.SelectedItems.Count == 0)
                {
                    listAllResults.Items[0].Selected = true;
                    listAllResults.Items[0].Focused = true;
                    listAllResults.EnsureVisible(0);
                }

                // Select gives the list keyboard focus, so the arrow keys move through the results
                // and the focus check at the top of this handler passes on the next change.
                listAllResults.Select();
                if (listAllResults.SelectedItems.Count > 0)
                {
                    listAllResults.SelectedItems[0].Focused = true;
                }
            }));
        }

        /// <summary>
        /// Redraws the selected suite with only the third RenderResults argument true. Without a
        /// selection, nothing is redrawn.
        /// </summary>
        private void comGroupSelection_Selected(object sender, EventArgs e)
        {
            if (this.listAllResults.SelectedItems.Count > 0)
            {
                Suite selectedSuite = (Suite)this.listAllResults.SelectedItems[0].Tag;
                this.suite = selectedSuite;
                this.suite.UIHelperInstance.RenderResults(false, false, true, false);
            }
        }

        /// <summary>
        /// Redraws only the rolling-return charts of the selected suite, passing false. Without a
        /// selected result, it does nothing.
        /// </summary>
        private void comShowAllOrSomeRollingReturns_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.listAllResults.SelectedItems.Count > 0)
            {
                Suite selectedSuite = (Suite)this.listAllResults.SelectedItems[0].Tag;
                this.suite = selectedSuite;
                this.suite.UIHelperInstance.RenderRollingReturnCharts(false);
            }
        }
        /// <summary>
        /// Redraws only the daily CAGR view of the selected suite, passing false. Without a
        /// selected result, it does nothing.
        /// </summary>
        private void comShowAllOrSomeRollingCAGR_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.listAllResults.SelectedItems.Count > 0)
            {
                Suite selectedSuite = (Suite)this.listAllResults.SelectedItems[0].Tag;
                this.suite = selectedSuite;
                this.suite.UIHelperInstance.RenderDailyCAGR(false);
            }
        }
        /// <summary>
        /// Redraws only the non-correlation matrix of the selected suite, passing false. Without a
        /// selected result, it does nothing.
        /// </summary>
        private void comShowCorrelationBy_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.listAllResults.SelectedItems.Count > 0)
            {
                Suite selectedSuite = (Suite)this.listAllResults.SelectedItems[0].Tag;
                this.suite = selectedSuite;
                this.suite.UIHelperInstance.RenderNonCorrelationMatrix(false);
            }
        }

        /// <summary>
        /// Before the update check, this creates saveToDirectory if needed and backs up the current
        /// suite file. If the suite is the default one and settings are loaded, it asks where to
        /// save it and switches the form to that file. Finally it starts the updater against the
        /// configured server.
        /// </summary>
        private void btnCheckForUpdate_Click(object sender, EventArgs e)
        {
            // Show save file dialog
            SaveFileDialog saveFileDialog1 = new SaveFileDialog();
            // The directory must exist because it becomes the save dialog's initial folder.
            if (Directory.Exists(saveToDirectory) == false)
            {
                Directory.CreateDirectory(saveToDirectory);
            }
            // Splitting on both kinds of separator leaves the file name as the last part; for
            // example "C:\Suites\my.suite.config" gives "my.suite.config".
            var currentSuiteName = currentSuitePath.Split('\\', '/').Last();
            if (File.Exists(currentSuitePath))
            {
                if (Directory.Exists(backupDirectory) == false)
                {
                    Directory.CreateDirectory(backupDirectory);
                }

                // Continuing the example, Split('.').First() keeps only "my", so the backup is
                // named "my" plus the "_yyyyMMdd_HHmmss" timestamp and ".config". The timestamp
                // has one-second resolution, and File.Copy does not overwrite, so a second backup
                // within the same second throws IOException.
                var backupFile = currentSuiteName.Split('.').First() + DateTime.Now.ToString("_yyyyMMdd_HHmmss") + ".config";
                
                // The two parts are joined by plain concatenation, so backupDirectory must end
                // with a separator for the backup to land inside it.
                File.Copy(currentSuitePath, backupDirectory + backupFile);
            }

            if (settingsManager.CurrentSettings != null)
            {
                // Only the exact, case-sensitive name defaultSuite.config brings up the save-as
                // prompt; other suites are not saved again here.
                if ("defaultSuite.config" == currentSuiteName)
                {
                    saveFileDialog1.InitialDirectory = saveToDirectory;
                    saveFileDialog1.DefaultExt = "config";
                    saveFileDialog1.Filter = "config files (*.config)|*.config";

                    saveFileDialog1.CheckFileExists = false;

                    // Cancelling returns from the whole handler, so no update check starts either.
                    if (saveFileDialog1.ShowDialog() == DialogResult.Cancel)
                        return;

                    settingsManager.SaveSettings(saveFileDialog1.FileName, settingsManager.CurrentSettings);
                    // After the save, the form works on the new file: the title shows its path and
                    // it is recorded as the last workable suite, so the default suite is no longer
                    // current.
                    currentSuitePath = saveFileDialog1.FileName;
                    this.Text = "CyneVex by vendor.example                     Currently working with Suite Config File: " + currentSuitePath;
                    settingsManager.SaveLastWorkableSuite(currentSuitePath);
                    if (IsSuppressMessages == false)
                    {
                        CenteredMessageBox.Show(
                            this,
                            "Successfully saved file: " + saveFileDialog1.FileName,
                            "Information",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.None,
                            MessageBoxDefaultButton.Button1);
                    }
                }
            }
            // With no settings loaded there is no server path to read, so the update check is
            // skipped.
            if (settingsManager.CurrentSettings == null)
            {
                return;
            }
            // Only a null path is replaced, and the built-in address is written into the loaded
            // settings; an empty string is kept as it is.
            if (settingsManager.CurrentSettings.GlobalSettings.UpgradeServerPath == null)
            {
                settingsManager.CurrentSettings.GlobalSettings.UpgradeServerPath = "203.0.113.10";
            }
            AutoUpdater.Start("https://" + settingsManager.CurrentSettings.GlobalSettings.UpgradeServerPath + "/CyneVexUpdater.xml");
        }
        /// <summary>
        /// Turns an update-check result into one dialog: a required update, an optional update, the
        /// latest version already installed, or an error. Only Yes or OK goes on to the download.
        /// </summary>
        private void AutoUpdaterOnCheckForUpdateEvent(UpdateInfoEventArgs args)
        {
            if (args.Error == null)
            {
                if (args.IsUpdateAvailable)
                {
                    DialogResult dialogResult;
                    // Mandatory is read with .Value, so a null Mandatory throws
                    // InvalidOperationException here. A required update offers only an OK button.
                    if (args.Mandatory.Value)
                    {
                        dialogResult =
                            CenteredMessageBox.Show(
                                this,
                                $@"There is new version {args.CurrentVersion} available. You are using version {
                                        args.InstalledVersion
                                    }. This is required update. Press Ok to begin updating the application.", @"Update Available",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Asterisk,
                                MessageBoxDefaultButton.Button1);
                    }
                    else
                    {
                        dialogResult =
                            CenteredMessageBox.Show(
                                this,
                                $@"There is new version {args.CurrentVersion} available. You are using version {
                                        args.InstalledVersion
                                    }. Do you want to update the application now?", @"Update Available",
                                MessageBoxButtons.YesNo,
                                MessageBoxIcon.Asterisk,
                                MessageBoxDefaultButton.Button1);
                    }

                    // OK comes from the required-update box and Yes from the optional one; No
                    // leaves the application running with nothing downloaded.
                    if (dialogResult.Equals(DialogResult.Yes) || dialogResult.Equals(DialogResult.OK))
                    {
                        try
                        {
                            // A true result means the update is ready to install, and the
                            // application exits so it can be replaced; a false result keeps it
                            // running.
                            if (AutoUpdater.DownloadUpdate(args))
                            {
                                Application.Exit();
                            }
                        }
                        catch (Exception exception)
                        {
                            CenteredMessageBox.Show(this, exception.Message, exception.GetType().ToString(), MessageBoxButtons.OK,
                            MessageBoxIcon.Error,
                            MessageBoxDefaultButton.Button1);
                        }
                    }
                }
                else
                {
                    CenteredMessageBox.Show(this, $@"You have the latest version of CyneVex: version:{
                        args.InstalledVersion}", @"No update available", MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk,
                    MessageBoxDefaultButton.Button1);
                }
            }
            else
            {
                // A WebException is shown as a connection problem with a fixed hint; any other
                // error shows its own message, titled with its type name.
                if (args.Error is WebException)
                {
                    CenteredMessageBox.Show(this,
                        @"There is a problem reaching update server. Please check your internet connection and try again later.",
                        @"Update Check Failed",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error,
                        MessageBoxDefaultButton.Button1);
                }
                else
                {
                    CenteredMessageBox.Show(this, args.Error.Message,
                        args.Error.GetType().ToString(), MessageBoxButtons.OK,
                        MessageBoxIcon.Error,
                        MessageBoxDefaultButton.Button1);
                }
            }
        }

        /// <summary>
        /// Checking disables the end date and shows "All Bars". Unchecking re-enables it and fills
        /// today's date as yyyy-MM-dd, which replaces any date typed earlier.
        /// </summary>
        private void chUseAllDays_CheckedChanged(object sender, EventArgs e)
        {
            if (chUseAllDays.Checked == true)
            {
                this.textEndDate.Enabled = false;
                this.textEndDate.Text = "All Bars";
            }
            else
            {
                this.textEndDate.Enabled = true;
                this.textEndDate.Text = DateTime.Now.ToString("yyyy-MM-dd");
            }
        }

        /// <summary>
        /// Starts explorer.exe with the path as its only argument and does not wait for the
        /// process.
        /// </summary>
        private static void openInExplorer(string path)
        {
            string argument = path;

            Process.Start("explorer.exe", argument);
        }
        
        private void showCurrentResultsLocationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var inputPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase);
            inputPath = inputPath.Substring(6);
            // The Results folder is created if missing, so Explorer opens an existing folder.
            if (Directory.Exists(inputPath + "\\Results\\") == false)
            {
                Directory.CreateDirectory(inputPath + "\\Results\\");
            }

            openInExplorer(inputPath + "\\Results\\");
        }
        private void showCurrentSuiteLocationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens the folder that contains the current suite file.
            openInExplorer(Path.GetDirectoryName(currentSuitePath));
        }

        private void showCurrentStockSetsLocationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var inputPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase);
            // The same file-URI stripping as for Results. This folder is not created when missing.
            inputPath = inputPath.Substring(6);
            openInExplorer(inputPath + "\\Stock Sets\\");
        }

        private void signOutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Sign-out is handed entirely to the license manager held by screenManager.
            this.screenManager.LicenseManagerQX.SignOut();
        }

        /// <summary>
        /// Runs the delegate on the control's UI thread. Invoke blocks until it finishes, so
        /// callers on a worker thread see the change applied when this returns. When no invoke is
        /// required, the delegate runs directly on the calling thread.
        /// </summary>
        private void InvokeControl(Control control, MethodInvoker invoker)
        {
            if (control.InvokeRequired)
            {
                control.Invoke(invoker);
            }
            else
            {
                invoker.Invoke();
            }
        }

        /// <summary>
        /// Sets Enabled directly and resets the Tag to 0; unlike EnableDisableRunButtons, it draws
        /// no disabled marking.
        /// </summary>
        public void EnableRunButton(bool enable)
        {
            MethodInvoker invoker = new MethodInvoker(() =>
            {
                runTestButton.Enabled = enable;
                runTestButton.Tag = 0;
            });

            InvokeControl(runTestButton, invoker);
        }

        /// <summary>
        /// Enables or disables the run controls, adding or removing the disabled marking. The call
        /// is routed through runTestButton's thread, which these controls on the same form share.
        /// </summary>
        public void EnableDisableRunButtons(bool enable)
        {
            MethodInvoker invoker = new MethodInvoker(() =>
            {
                SetControlDisabledState(runTestButton, enable);
                SetControlDisabledState(picSuiteSave, enable);
                SetControlDisabledState(picRunSystem, enable);
                SetControlDisabledState(picRunSystem100Percent, enable);
                SetControlDisabledState(picSuiteRunSystem, enable);
            });

            InvokeControl(runTestButton, invoker);
        }
        /// <summary>
        /// Does the same for the save controls. picSuiteSave is also in the run group, so whichever
        /// of the two methods runs last decides its state.
        /// </summary>
        public void EnableDisableSaveButtons(bool enable)
        {
            MethodInvoker invoker = new MethodInvoker(() =>
            {
                SetControlDisabledState(picSaveSystem, enable);
                SetControlDisabledState(picSaveSavedSuite, enable);
                SetControlDisabledState(picSuiteSave, enable);
            });

            InvokeControl(runTestButton, invoker);
        }
        /// <summary>
        /// A disabled picture box gets a red cross drawn on a copy of its original image, and a
        /// disabled button gets a strikeout font. Enabling puts the original image back or removes
        /// the strikeout. Any other control type only has Enabled changed.
        /// </summary>
        private void SetControlDisabledState(Control control, bool enabled)
        {
            control.Enabled = enabled;
            if (enabled == false)
            { // disabled
                if (control is PictureBox pictureBox)
                {
                    // The original image is stored in Tag on the first disable, when Tag is null
                    // or an int such as 0. Repeated disables find an Image already there and draw
                    // on that original, so crosses do not pile up.
                    if (pictureBox.Tag == null || pictureBox.Tag is int)
                    {
                        pictureBox.Tag = pictureBox.Image; // save original once
                    }

                    // The cross is drawn on a new Bitmap, so the original kept in Tag stays
                    // unmarked.
                    Bitmap modified = new Bitmap((Image)pictureBox.Tag);
                    using (Graphics g = Graphics.FromImage(modified))
                    {
                        // Example: a 48x48 image gives a thickness of max(3, 5.76) = 5.76, and a
                        // 16x16 image gives max(3, 1.92) = 3. Both diagonals are inset by 6 pixels
                        // from each edge.
                        float diameter = Math.Min(modified.Width, modified.Height);
                        float thickness = Math.Max(3, diameter * 0.12f);
                        using (Pen redPen = new Pen(Color.Red, thickness))
                        {
                            redPen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                            redPen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                            int margin = 6;
                            g.DrawLine(redPen, margin, margin, modified.Width - margin, modified.Height - margin);
                            g.DrawLine(redPen, margin, modified.Height - margin, modified.Width - margin, margin);
                        }
                    }
                    Image previous = pictureBox.Image;
                    pictureBox.Image = modified;
                    // The image being replaced, such as an earlier cross, is disposed, but the
                    // original in Tag is kept because enabling needs it.
                    if (previous != null && previous != pictureBox.Tag)
                    {
                        previous.Dispose();
                    }
                }
                else if (control is Button button)
                {
                    // OR-ing Strikeout leaves the style unchanged if the font is already struck
                    // out, so disabling twice has no further effect.
                    button.Font = new Font(button.Font, button.Font.Style | FontStyle.Strikeout);
                }
            }
            else
            { // enabled
                if (control is PictureBox pb2)
                {
                    // The image is restored only if a disable saved one; a picture box that was
                    // never disabled keeps its current image.
                    if (pb2.Tag is Image originalImage)
                    {
                        Image previous = pb2.Image;
                        pb2.Image = originalImage;
                        if (previous != null && previous != originalImage)
                        {
                            previous.Dispose();
                        }
                    }
                }
                else if (control is Button btn)
                {
                    // Clearing the Strikeout bit keeps every other style flag, such as Bold.
                    btn.Font = new Font(btn.Font, btn.Font.Style & ~FontStyle.Strikeout);
                }
            }
        }
        /// <summary>
        /// Sets Enabled directly and resets the Tag to 0, on the button's UI thread.
        /// </summary>
        public void EnableCancelButton(bool enable)
        {
            MethodInvoker invoker = new MethodInvoker(() =>
            {
                btnCancel.Enabled = enable;
                btnCancel.Tag = 0;
            });

            InvokeControl(btnCancel, invoker);
        }

        /// <summary>
        /// Shows the message in the execution-time label from any thread.
        /// </summary>
        public void ShowElapstedTime(string showMessage)
        {
            MethodInvoker invoker = new MethodInvoker(() =>
            {
                labExecutionTime.Text = showMessage;
            });

            InvokeControl(labExecutionTime, invoker);
        }

        /// <summary>
        /// Hands the path entirely to GlobalUtilities.getCurrentPath.
        /// </summary>
        private string getCurrentPath(string pathToAdd)
        {
            return backend.GlobalUtilities.getCurrentPath(pathToAdd);
        }

        /// <summary>
        /// Shows progress for the zero-based item counterIn and returns counterIn + 1 through
        /// counter. Example: counterIn 4 with 10 symbols gives 50 percent and "5 of 10 symbols
        /// processed...", and counter comes back as 5. counterIn must stay below the symbol count,
        /// or the percentage goes past 100.
        /// </summary>
        private void UpdateProgressBarForStockGeneration(int counterIn, out int counter,
            Dictionary<int, string> listOfSymbols)
        {
            //show progress bar based on counter
            string showMessage;
            int percent;
            lock (new object())
            {
                counter = counterIn;

                // The division is done in float and then truncated; for example, item 1 of 3 gives
                // 33.33, which shows as 33.
                percent = (int)((100.0f * (counter + 1)) / (listOfSymbols.Keys.Count));
                showMessage = (counter + 1).ToString() + " of " + (listOfSymbols.Keys.Count).ToString() +
                              " symbols processed...";
                MethodInvoker invoker = new MethodInvoker(() => { progressLabel.Text = showMessage; });
                MethodInvoker invoker2 = new MethodInvoker(() => { progressFileLoad.Value = percent; });

                InvokeControl(progressLabel, invoker);
                InvokeControl(progressFileLoad, invoker2);
                // The counter moves on only after both controls are updated, so the returned value
                // is one past the item just reported.
                counter++;
            }
        }

        /// <summary>
        /// Builds a ConcurrentDictionary that maps index values to new, empty symbol lists, one
        /// list per key. Each TryAdd adds a key only if it is not already present.
        /// </summary>
        private ConcurrentDictionary<IndexOnlyEnum, List<string>> GetConcurrentDictionaryIndexStocks()
        {
            ConcurrentDictionary<IndexOnlyEnum, List<string>> nameToListOfStocksDict = new ConcurrentDictionary<IndexOnlyEnum, List<string>>();
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.NAS100Stocks, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.SP500Stocks, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.DJ30Stocks, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.DJ65plus35Stocks, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.UnweightedDJ30Stocks, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.eMiniSP500Stocks, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.eMiniDow30Stocks, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.eMiniDJ65plus35Stocks, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.eMiniNasdaqFutureStocks, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.XAUUSDStocks, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.XAGUSDStocks, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.WTICrudeStocks, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.HeatingOilStocks, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.RBOBGasolineStocks, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.NaturalGasStocks, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.FinancialSelectSectorSPDRETFStocks, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.BloombergCommodityEquityandBondForgeryStocks, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.ChemicalsSelectSectorSPDRETFStocks, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.CommoditiesSelectSectorSPDRETFStocks, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.GbEGuideConsumerDiscretionaryStocks, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.GlobElectronicETFStocks, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.GlobGambleETFStocks, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.GlobHotelArlinesETFStocks, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.HealthcareSelectSectorSPDRETFStocks, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.IndDiscSelectSectorSPDRETFStocks, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.IndustrialSelectSectorSPDRETFStocks, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.MaterialsSelectSectorSPDRETFStocks, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.MiningSPECTypetETFStocks, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.PharmaSPDRETFStocks, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.RetailSPDRETFStocks, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.SelectEnergySelectSectorSPDRETFStocks, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.StapleSPDRETFStocks, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.TechSelectSectorSPDRETFStocks, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.TeleSelectSectorSPDRETFStocks, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.USOilFundETFStocks, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.UtilitiesSelectSectorSPDRETFStocks, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.All1000StockRollupFromMarketCapMay2022, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.Top100StocksFromMarketCapMay2022, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.Portfolio30FromMarketCapMay2022, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.PortfolioBluechip50FromMarketCapMay2022, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.PortfolioDefensive70FromMarketCapMay2022, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.PortfolioAggressive50FromMarketCapMay2022, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.PortfolioYOLO25FromMarketCapMay2022, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.eMiniDow30continuousBzSalesType, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.eMiniDow30ExpirationSalesType, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.eMiniDJ65plus35continuousBzSalesType, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.eMiniDJ65plus35ExpirationSalesType, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.eMiniNasdaqFuturecontinuousBzSalesType, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.eMiniNasdaqFutureExpirationSalesType, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.eMiniSP500continuousBzSalesType, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.eMiniSP500ExpirationSalesType, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.GlobalCharacter2ETFHarley, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.GlobGambleETFHarley, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.GlobHotelsAirlinesETFHarley, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.DowJones30Harley, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.DowJones30HarleyCopy, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.eMiniDow30continuousBzSalesTypeCopy, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.eMiniDow30ExpirationSalesTypeCopy, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.eMiniDJ65plus35continuousBzSalesTypeCopy, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.eMiniDJ65plus35ExpirationSalesTypeCopy, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.eMiniNasdaqFuturecontinuousBzSalesTypeCopy, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.eMiniNasdaqFutureExpirationSalesTypeCopy, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.eMiniSP500continuousBzSalesTypeCopy, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.eMiniSP500ExpirationSalesTypeCopy, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.TopQQQ1001StockFuzzyLogicReduced, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.TopQQQ1001StockFuzzyLogicAll, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.TopQQQ1001PivotsReduced, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.TopQQQ1001PivotsAll, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.QQQ10044IndustryAverage, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.QQQ10044BigFour, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.SP100RichClassSP100, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.SP5006vs7, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.SP500North4vs7vsChunk, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.SP500North6vs7v_10xVolume, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.SP500North6_10xVol_MP_mCapM6, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.CurrentNASDAQ100StocksAugust2025, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.CurrentSP500StocksAugust2025, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.All1000StockRollupFromMarketCapAugust2025, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.Top100FromMarketCapAugust2025, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.Portfolio30FromMarketCapAugust2025, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.PortfolioBlueChip50FromMarketCapAugust2025, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.PortfolioDefensive70FromMarketCapAugust2025, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.PortfolioAggressive50FromMarketCapAugust2025, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.PortfolioYOLO25FromMarketCapAugust2025, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.USStock, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.USStockVolatility, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.USStockBonds, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.USStockBondsVolatility, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.GlobalStock, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.GlobalStockVolatility, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.GlobalStockBonds, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.GlobalStockBondsVolatility, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.Agriculture, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.AgricultureVolatility, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.Energy, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.EnergyVolatility, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.FinanicalAuctionsCurrency, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.FinancialCurrency, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.FinancialCurrencyVolatility, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.Metals, new List<string>());
            nameToListOfStocksDict.TryAdd(IndexOnlyEnum.MetalsVolatility, new List<string>());
            // TryAdd returns false for keys already present, so this loop adds only enum values
            // missing from the list above and keeps the lists already created. As a result, every
            // IndexOnlyEnum value has exactly one list.
            foreach (IndexOnlyEnum index in Enum.GetValues(typeof(IndexOnlyEnum))) // every index WriteIndexStockSets reads
                nameToListOfStocksDict.TryAdd(index, new List<string>());
            return nameToListOfStocksDict;
        }
    }
}
