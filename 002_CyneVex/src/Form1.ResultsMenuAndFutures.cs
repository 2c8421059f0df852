/*
 * Handles the results and futures parts of the main form: the trades list context menu, the
 * results-saving menu options, the futures folder pickers, the futures metadata editor and the
 * rollback command. The menu handlers write flags into
 * settingsManager.CurrentSettings.GlobalSettings and save them to currentSuitePath straight away.
 * The futures pickers only fill text boxes, and whatever later reads those paths does so from the
 * boxes. Dispose releases the designer's component container before the base form is disposed.
 */
using NLog.Config;
using EllaRel;
using CyneVex.Helpers;
using CyneVex.Managers;
using CyneVex.ui;
using CyneVex.util;
using SkinFramework;
using CyneVex.ui;
using AutoUpdaterDotNET;
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using System.Net.Http;
using static System.Net.Mime.MediaTypeNames;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;
using OxyPlot.WindowsForms;
using System.Text.Json;
using OxyPlot;
using OxyPlot.Series;
using OxyPlot.Axes;
using System.Windows.Forms.VisualStyles;
using System.Runtime.Remoting.Messaging;
using System.Web;
using System.Xml.XPath;
using static System.Net.WebRequestMethods;
using System.Xml.Serialization;



namespace CyneVex
{
	public partial class Form1 : System.Windows.Forms.Form
	{		
        /// <summary>
        /// Runs just before the trades list context menu appears. It reads the focused row's exit
        /// date from sub-item index 12 and disables "go to end" when that text is "open position"
        /// in any letter case. With no focused row, the item keeps its previous enabled state.
        /// </summary>
        private void contextMenuStripTradesList_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (listTrades.FocusedItem != null)
            {
                string exitDate = listTrades.FocusedItem.SubItems[12].Text; // ExitDate sub-item
                goToEndToolStripMenuItem.Enabled = !exitDate.Equals("open position", StringComparison.OrdinalIgnoreCase);
            }
        }
        /// <summary>
        /// One handler serves three checkable menu items, and each item's Checked state is copied
        /// to its own GlobalSettings flag.
        /// </summary>
        private void resultsCheckBoxSettingChanged(object sender, EventArgs e)
        {
            if (sender is ToolStripMenuItem menuItem)
            {
                if (menuItem == saveSystemSettingsToolStripMenuItem)
                {
                    settingsManager.CurrentSettings.GlobalSettings.IsSaveSystemSettingsAfterRun = menuItem.Checked;
                }
                else if (menuItem == enableSavingSuiteConfigAfterRunToolStripMenuItem)
                {
                    settingsManager.CurrentSettings.GlobalSettings.IsSaveSuiteConfigAfterRun = menuItem.Checked;
                }
                else if (menuItem == enableSavingResultAfterRunToolStripMenuItem)
                {
                    settingsManager.CurrentSettings.GlobalSettings.IsSaveResultAfterRun = menuItem.Checked;
                }
                // The save runs for any ToolStripMenuItem sender, even one that matches none of
                // the three items. In that case the unchanged settings are written again.
                settingsManager.SaveSettings(currentSuitePath, settingsManager.CurrentSettings);
            }
        }
        private void clearResultsFolderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The dialog defaults to the second button (No), so pressing Enter does not clear the
            // folder. No and Cancel both leave the folder untouched.
            if (CenteredMessageBox.Show(this, "Do you want to clear the Results Folder? It will remove all folders and files from it!", "Clear the Results Folder?", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button2) ==
                DialogResult.Yes)
            {
                ScreenShotHelper.Instance.ClearResultsFolder();
                // This confirmation is shown only after ClearResultsFolder returns.
                CenteredMessageBox.Show(this, "Results Folder is cleared", "Results Folder is Cleared", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
            }
        }
        private void lbPhantomAdvancedSettings_Click(object sender, EventArgs e)
        {
            // Toggle the visibility of the panelPhantomAdvanced
            panelPhantomAdvanced.Visible = !panelPhantomAdvanced.Visible;
        }
        private void panel4_Paint(object sender, PaintEventArgs e)
        {

        }
        /// <summary>
        /// Only an OK result changes textFuturesAdjustedPath. Cancelling keeps the path already in
        /// the box, and the new-folder button is hidden so only an existing folder can be chosen.
        /// </summary>
        private void picSelectAdjustedFuturesPath_Click(object sender, EventArgs e)
        {
            using (var folderBrowserDialog = new FolderBrowserDialog())
            {
                folderBrowserDialog.Description = "Select the folder containing futures adjusted files";
                folderBrowserDialog.ShowNewFolderButton = false;

                if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
                {
                    string selectedPath = folderBrowserDialog.SelectedPath;
                    textFuturesAdjustedPath.Text = selectedPath;
                } 
            }
        }

        /// <summary>
        /// Works like the adjusted-path picker but fills textFuturesUnAdjustedPath.
        /// </summary>
        private void picSelectUnAdjustedFuturesPath_Click(object sender, EventArgs e)
        {
            using (var folderBrowserDialog = new FolderBrowserDialog())
            {
                folderBrowserDialog.Description = "Select the folder containing futures unadjusted files";
                folderBrowserDialog.ShowNewFolderButton = false;

                if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
                {
                    string selectedPath = folderBrowserDialog.SelectedPath;
                    textFuturesUnAdjustedPath.Text = selectedPath;
                }
            }
        }

        /// <summary>
        /// Lets the user pick a CSV file and opens it in a FuturesMetaDataManager window.
        /// </summary>
        private void editFuturesMetaDataToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string fileName = string.Empty;

            using (OpenFileDialog openFileDialog = new OpenFileDialog())
            {
                string initialDirectory = null;
                // The starting folder is MetaData under the process's current working directory,
                // which need not be the executable's folder.
                initialDirectory = Path.Combine(Environment.CurrentDirectory, "MetaData");
                if (!string.IsNullOrEmpty(initialDirectory))
                {
                    openFileDialog.InitialDirectory = initialDirectory;
                }
                
                openFileDialog.Filter = "CSV files (*.csv)|*.csv|All files (*.*)|*.*";
                openFileDialog.Title = "Select FuturesMeta file";

                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    fileName = openFileDialog.FileName;
                }
            }
            // fileName is still empty when the dialog was cancelled or closed, so the error
            // message is shown in that case as well.
            if(string.IsNullOrEmpty(fileName))
            {
                CenteredMessageBox.Show("There was some issue with opening the file.", "File error", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
                return;
            }

            CyneVex.ui.FuturesMetaDataManager futureSettings = new CyneVex.ui.FuturesMetaDataManager(fileName, false);
            // Show is non-modal, so the main form stays usable while the editor is open.
            futureSettings.Show();
        }

        private void rollBackToolStripMenuItemToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Hands the rollback to the updater library's Reversion singleton, and no result is
            // checked here.
            AutoUpdaterDotNET.Helpers.Reversion.Instance.reversionProcess();
        }



        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
		{
			// disposing is true when Dispose() is called explicitly, so the managed designer
			// components are released only then.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			// The base form must be disposed in both the explicit and the finaliser path.
			base.Dispose( disposing );
		}
    }
}
