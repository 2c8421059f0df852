using AutoUpdaterDotNET;
using NLog;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.WindowsForms;
using CyneVex.Helpers;
using CyneVex.Managers;
using QXAutotrader.Helpers;
using QXAutotrader_net47.Helpers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;

namespace QXAutotrader
{
	public partial class MainForm
	{
		#region Helper Methods

		/// <summary>
		/// Generates a HashSet of settings from the textboxes on the form.
		/// </summary>
		/// <returns>HashSet of settings.</returns>
		private HashSet<string> GenerateSettingsHashSet() => new HashSet<string>
			{
							$"IBAccount:{textIBAccount.Text}",
							$"IBClientID:{textIBClientID.Text}",
							$"IBIP:{textIBClientIP.Text}",
							$"IBClientPort:{textIBClientPort.Text}",
							$"currentAccountInReport:{chIsShowOnlySelectedAccountInReport.Checked}",
							$"chCheckSuiteConfigNameOnLoadOrders:{chCheckSuiteConfigNameOnLoadOrders.Checked}",
							$"chCheckForNorgateLastUpdateTime:{chCheckForNorgateLastUpdateTime.Checked}",
							$"QXPath:{textQXPath.Text}",
							$"QXStartTime:{textQXStartTime.Text}",
							$"RunIntradayTime:{textRunIntradayTime.Text}",
							$"MOCEmulatedTime:{textMOCEmulatedTime.Text}",
							$"CancelDTOrderBeforeMarketCloseTime:{textCancelTimeDTOrderBeforeMarketClose.Text}",
							$"PrimaryExchangePath:{textPrimaryExchangePath.Text}",
							$"ConfigName:{textConfigName.Text}",
							$"TraderWorkstationPath:{textTraderWorkstationPath.Text}",
							$"TraderWorkstationLogin:{textTraderWorkstationLogin.Text}",
							$"EmailCheckInterval:{numCheckEmailInterval.Value}",
							$"SchedulerRetryDelay:{numSchedulerRetryDelayMinutes.Value}",
							$"AllowTWSToRestart:{cbRestartTws.Checked}",
							$"AllowQXAutotraderToRestart:{chAllowQXAutotraderToRestart.Checked}",
							$"Task1SchedulerRunQX:{chSchedulerStartQXandGenerateOrders.Checked}",
							$"Task2SchedulerSendOrdersToTWS:{chSchedulerSendLastOrdersToTWS.Checked}",
							$"MinutesBeforeReRun:{nmMinutesBeforeRerRun.Value}",
							$"MaxRetriesTWS:{counterMaxNumOfRetriesTWS.Value}",
							$"MaxRetriesAutotrader:{counterMaxNumOfRetriesAutotrader.Value}",
							$"QXSuiteToRun:{textQXSuiteToRun.Text}",
							$"PolygonIOAPIKey:{textPolygonIOLicense.Text}",
							$"AllowRunScheduler:{chEnableScheduler.Checked}",
							$"AllowAutomaticExecutionOnRestart{chAllowAutomaticExecutionOnRestart.Checked}",
							$"AutoAdjustments:{comIBAutoadjustments.Text}",
							$"AdjustmentsPercent:{textAdjustmentThresholdPercent.Text}",
							$"AutoTransmitOrders:{comIBAutoTransmitOrders.Text}",
							$"CancelExistingOrders:{comIBCancelExistingOrders.Text}",
							$"AdjustmentsCancellingPercentShort:{textAdjustmentTresholdCancellingShort.Text}",
							$"AdjustmentsCancellingPercentLong:{textAdjustmentTresholdCancellingLong.Text}",
							$"AutoSubitOrdersFor:{comIBAutoSubmitOrders.Text}",
							$"MOCEmulatedTimeZone:{comMOCEmulatedTimeZone.Text}",
							$"UseEmulatedMOC:{chUseEmulatedMOC.Checked}",
							$"CancelDTOrderBeforeMarketClose:{chCancelDayTradingLIMITOrderBeforeMarketClose.Checked}",
							$"CancelDTOrderBeforeMarketCloseTimeZone:{comCancelTimeZoneDTOrderBeforeMarketClose.Text}",
							$"SendDTOrdersNext:{chSendDTOrdersNext.Checked}",
							$"AllowCrossOrderCheck:{chAllowCheckCrossOrders.Checked}",
							$"CrossRelatedDelayAfterOpen:{numCrossRelatedDelayAfterOpen.Value}",
							$"TraderWorkstationPassword:{EncryptionHelper.EncryptString(textTraderWorkstationPassword.Text)}",
							$"ShortCancelAdjustOrdersEntry:{chShortCancelAdjustOrdersEntry.Checked}",
							$"LongCancelAdjustOrdersEntry:{chLongCancelAdjustOrdersEntry.Checked}"
			};

		private void saveSettingsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			btnSaveSettings_Click(sender, e, false);
		}

		/// <summary>
		/// Selects the CyneVex path.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
		private void picCyneVexPathLoad_Click(object sender, EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();

			if (mainConfig.QXPath.Length > 0)
				dlg.InitialDirectory = Path.GetDirectoryName(mainConfig.QXPath);

			dlg.DefaultExt = "exe";
			dlg.Filter = "exe files (*.exe)|*.exe";
			dlg.CheckFileExists = false;

			DialogResult dlgResult = dlg.ShowDialog(this);

			// If the user pressed the cancel button, return.
			if (dlgResult == DialogResult.Cancel)
				return;

			textQXPath.Text = dlg.FileName;
		}

		/// <summary>
		/// Selects the suite to run.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
		private void picSuiteToRunLoad_Click(object sender, EventArgs e)
		{
			// The suite dialog needs the CyneVex path to choose its starting folder, so without
			// it only a log entry is written and no dialog opens.
			if (string.IsNullOrEmpty(mainConfig.QXPath))
			{
				Log.Instance.AddToLog("You must select the CyneVex path before proceeding. Please configure the path in the settings and try again." 
					+ $"__{mainConfig}__");
			}
			else
			{

				OpenFileDialog dlg = new OpenFileDialog();

				// If a suite path is set, start in its directory; otherwise start in the "SavedSuites" directory.
				var directoryExists = !string.IsNullOrWhiteSpace(mainConfig.QXSuiteToRun);
				if (directoryExists)
					dlg.InitialDirectory = Path.GetDirectoryName(mainConfig.QXSuiteToRun);
				else
				{
					// GetDirectoryName returns null for a root path, so an empty string is used to
					// keep Path.Combine from throwing.
					string mainDirectory = Path.GetDirectoryName(mainConfig.QXPath) ?? string.Empty;
					dlg.InitialDirectory = Path.Combine(mainDirectory, "SavedSuites");
				}

				dlg.DefaultExt = "config";
				dlg.Filter = "config files (*.config)|*.config";
				dlg.CheckFileExists = false;

				DialogResult dlgResult = dlg.ShowDialog(this);

				// If the user pressed the cancel button, return.
				if (dlgResult == DialogResult.Cancel)
					return;

				// Get the full path from the selected file and set the text of the textQXSuiteToRun control to the full path.
				string fullPath = Path.GetFullPath(dlg.FileName);
				textQXSuiteToRun.Text = fullPath;
			}
		}

		/// <summary>
		/// Selects the trader workstation path.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
		private void picTraderWorkstationPathLoad_Click(object sender, EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();

			if (mainConfig.TraderWorkstationPath.Length > 0)
				dlg.InitialDirectory = Path.GetDirectoryName(mainConfig.TraderWorkstationPath);

			dlg.DefaultExt = "lnk";
			dlg.Filter = "exe files (*.exe)|*.exe|Link Files (*.lnk)|*.lnk";
			dlg.CheckFileExists = false;

			DialogResult dlgResult = dlg.ShowDialog(this);

			// If the user pressed the cancel button, return.
			if (dlgResult == DialogResult.Cancel)
				return;

			textTraderWorkstationPath.Text = dlg.FileName;
		}

		/// <summary>
		/// Selects the primary exchange path.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
		private void picPrimaryExchangePathLoad_Click(object sender, EventArgs e)
		{
			using FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();

			// Check if the configured primary exchange path is a valid directory path or not.
			if (!string.IsNullOrEmpty(mainConfig.PrimaryExchangePath) && Directory.Exists(mainConfig.PrimaryExchangePath))
			{
				folderBrowserDialog.SelectedPath = mainConfig.PrimaryExchangePath;
			}

			DialogResult result = folderBrowserDialog.ShowDialog(this);

			// If the user pressed the cancel button, return.
			if (result == DialogResult.Cancel)
				return;

			textPrimaryExchangePath.Text = folderBrowserDialog.SelectedPath;
		}

		/// <summary>
		/// Selects the Norgate path.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
		private void picNorgatePathLoad_Click(object sender, EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();

			if (mainConfig.NorgatePath.Length > 0)
				dlg.InitialDirectory = Path.GetDirectoryName(mainConfig.NorgatePath);

			dlg.DefaultExt = "lnk";
			dlg.Filter = "exe files (*.exe)|*.exe|Link Files (*.lnk)|*.lnk";
			dlg.CheckFileExists = false;

			DialogResult dlgResult = dlg.ShowDialog(this);

			// If the user pressed the cancel button, return.
			if (dlgResult == DialogResult.Cancel)
				return;

			textNorgatePath.Text = dlg.FileName;

			// The Norgate path is applied to every configuration and saved straight away, unlike
			// the other path fields, which wait for Save Settings.
			foreach (var config in MainConfig.mainConfigs)
			{
				config.NorgatePath = textNorgatePath.Text;
			}

			MainConfig.SaveAllConfigs(mainConfigFilePath);
		}

		private bool CheckAndHandleUnsavedChanges()
		{
			// The snapshot is rebuilt from the current control values and compared as a set
			// against the one taken when the form was loaded, so the order of entries does not
			// matter, but every entry must be generated the same way both times or a change will
			// be reported when there is none.
			currentSettings = GenerateSettingsHashSet();

			if (!currentSettings.SetEquals(initialSettings))
			{
				DialogResult result = MessageBox.Show(
					"You have unsaved changes. Do you want to save them before leaving?",
					"Unsaved Changes",
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Warning);

				if (result == DialogResult.Yes)
				{
					btnSaveSettings_Click(null, null, false);

					// Saving runs validation first; any control still listed with a validation
					// error means the save did not go through, and the caller is told not to
					// leave.
					if (controlsErrorValidation.Count > 0)
						return false;
					else
						return true;
				}
				else
				{
					// Declining to save reloads the form from the stored configuration, discarding
					// the edits, before the error colouring is cleared.
					InitForm();
					foreach (var item in controlsErrorValidation)
					{
						RemoveValidationError(item);
					}
					return true;
				}
			}
			else
			{
				foreach (var item in controlsErrorValidation)
					RemoveValidationError(item);
				
				return true;
			}
		}

		/// <summary>
		/// Checks if a text has any special symbols besides underscores, numbers, letters, and spaces.
		/// </summary>
		/// <param name="text">The text.</param>
		/// <param name="control"></param>
		/// <returns>True if the text contains special symbols, otherwise false.</returns>
		private bool HasSpecialSymbols(string text, Control control)
		{
			if (string.IsNullOrEmpty(text))
				return false;

			// The hyphen is also accepted, even though the message below lists only letters,
			// numbers, spaces and underscores.
			string pattern = @"^[a-zA-Z0-9 _-]+$";

			bool result = !Regex.IsMatch(text, pattern);

			if (result)
				ShowValidationError(control, "Contains invalid characters. Only letters, numbers, spaces, and underscores are allowed.");

			return result;
		}


		/// <summary>
		/// Checks if a text is empty.
		/// </summary>
		/// <param name="text">The text.</param>
		/// <param name="control"></param>
		/// <returns>True if the text is empty, otherwise false.</returns>
		private bool IsEmpty(string text, Control control)
		{
			bool result = string.IsNullOrEmpty(text);

			if (result)
				ShowValidationError(control, "The field can not be empty.");

			return result;
		}

		/// <summary>
		/// Validates the format of the specified IP address.
		/// </summary>
		/// <param name="ipAddress">The IP address to be validated.</param>
		/// <param name="control">The control that the IP address is associated with.</param>
		/// <returns>True, if the IP address is valid, otherwise false.</returns>
		private bool IsValidIPAddress(string ipAddress, Control control)
		{
			// An empty address is accepted.
			if (string.IsNullOrEmpty(ipAddress))
				return true;

			bool isValid = IPAddress.TryParse(ipAddress, out _);

			if (!isValid)
				ShowValidationError(control, "The wrong format of IP.");

			return isValid;
		}


		/// <summary>
		/// Checks if the input string is a valid numeric value.
		/// </summary>
		/// <param name="input">The input string to be checked.</param>
		/// <param name="control">The control associated with the input string.</param>
		/// <param name="defaultNumber">The default number to be suggested if the input is not a valid numeric value.</param>
		/// <returns>True if the input is a valid numeric value or null or empty, otherwise false.</returns>
		private bool IsNumeric(string input, Control control, int defaultNumber)
		{
			int number = 0;

			// Empty input counts as valid so that a blank field is not flagged; emptiness is
			// checked separately by IsEmpty where required.
			if (string.IsNullOrEmpty(input))
				return true;

			bool result = int.TryParse(input, out number);

			if (!result)
				ShowValidationError(control, $"Cannot read {control.Text}. Please make sure that it's set to a numeric number. Default is {defaultNumber}.");

			return result;
		}


		/// <summary>
		/// Checks if the input string is a valid float value.
		/// </summary>
		/// <param name="input">The input string to be checked.</param>
		/// <param name="control">The control associated with the input string.</param>
		/// <param name="defaultNumber">The default number to be suggested if the input is not a valid numeric value.</param>
		/// <returns>True if the input is a valid float value or null or empty, otherwise false.</returns>
		private bool IsValidFloat(string input, Control control, float defaultNumber)
		{
			float number = 0;

			if (string.IsNullOrEmpty(input))
				return true;

			bool result = float.TryParse(input, out number);

			if (!result)
				ShowValidationError(control, $"Cannot read {control.Text}. Please make sure that it's set to a valid number. Default is {defaultNumber}.");

			return result;
		}


		/// <summary>
		/// Checks if the input string is in the correct format for time.
		/// </summary>
		/// <param name="timeInput">The time string to be checked.</param>
		/// <param name="dateFormat">The date format.</param>
		/// <param name="control">The control associated with the time string.</param>
		/// <param name="result">The parsed date and time.</param>
		/// <returns>True if the time format is valid, otherwise false.</returns>
		private bool IsValidTime(string timeInput, string dateFormat, Control control, out DateTime result)
		{
			result = DateTime.MinValue;

			// Combine the current date with the input time string
			string dateTimeString = DateTime.Now.ToString(dateFormat) + " " + timeInput;

			// Define possible time formats
			string[] formats = { "yyyy-MM-dd h:mm tt", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm" };

			// Attempt to parse the date and time string
			bool isValidTime = DateTime.TryParseExact(dateTimeString, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out result);

			if (!isValidTime)
			{
				ShowValidationError(control, $"{control.Text} Invalid time format. \nPlease ensure it is in one of the following formats: HH:MM AM/PM, HH:MM:SS, or HH:MM. \nExample: 2:00 AM, 14:00:00, or 14:00");
			}

			return isValidTime;
		}

		/// <summary>
		/// Shows a validation error message next to the specified control.
		/// </summary>
		/// <param name="control">The control.</param>
		/// <param name="message">The message.</param>
		private void ShowValidationError(Control control, string message)
		{
			// The control is recorded before the null and empty-message checks, so a call with a
			// null control or an empty message still counts as a validation failure.
			controlsErrorValidation.Add(control);

			if (control == null || string.IsNullOrEmpty(message))
				return;

			if (control is Label label)
			{
				label.ForeColor = Color.Red;
			}

			var infoTool = new ToolTip
			{
				IsBalloon = true,
				ToolTipTitle = "Validation Error",
				ForeColor = Color.Red,
				BackColor = Color.LightYellow
			};

			// Calculate the number of lines in the error string
			int errorStringLineCount = message.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Length;

			// Calculate the position of the tooltip
			int x = control.Width / 3;
			// The tooltip is placed above the control, moved up 15 pixels for each non-empty line
			// of the message. For a 20-pixel-high control and a three-line message, y is -50 - 20
			// - 45 = -115.
			int y = -50 - control.Height - (errorStringLineCount * 15);

			// Show the tooltip with the calculated position.
			infoTool.Show(message, control, x, y, 3000);

			var disposeTimer = new Timer { Interval = 3000 };
			disposeTimer.Tick += (s, args) =>
			{
				disposeTimer.Stop();
				disposeTimer.Dispose();
				infoTool.Dispose();
			};
			disposeTimer.Start();
		}

		private void RemoveValidationError(Control control)
		{
			if (control is Label label)
			{
				label.ForeColor = Color.Black;
			}
		}

		/// <summary>
		/// Utility function to check the executable running (renamed possibly) and sync
		/// the "run at startup" link
		/// </summary>
		/// <param name="create">create or remove the link.</param>
		public static void StartupShortcut(bool create)
		{
			string startupFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.Startup);
			string fullPathToStartupExe = Application.ExecutablePath;

			// Summing bytes rather than characters means non-ASCII characters in the path add more
			// than one value each to the total.
			var chars = Encoding.UTF8.GetBytes(fullPathToStartupExe.ToCharArray());
			var numOfAllChars = 0;

			foreach (var item in chars)
				numOfAllChars += item;

			// The file name carries the sum of the UTF-8 byte values of the executable path, so
			// each install location gets its own startup link and a renamed or moved copy does not
			// overwrite another copy's link. For example, a path whose bytes sum to 5123 gives
			// "QXAutotrader_5123.lnk". Different paths can still produce the same sum.
			string shortcutPath = Path.Combine(startupFolderPath, string.Concat("QXAutotrader_", numOfAllChars.ToString() + ".lnk"));

			if (create)
			{
				// Create shortcut to QXAutotrader
				var shell = new IWshRuntimeLibrary.WshShell();
				var shortcut = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(shortcutPath);
				shortcut.Description = "QXAutotrader";
				shortcut.TargetPath = fullPathToStartupExe;
				shortcut.Save();
			}
			else
			{
				// Delete the Shortcut if it exists
				if (File.Exists(shortcutPath))
					File.Delete(shortcutPath);
			}
		}

		/// <summary>
		/// Sets program startup links depending on checkbox status
		/// </summary>
		private void SetStartup()
		{
			if (chAllowQXAutotraderToRestart.Checked)
				StartupShortcut(true);
			else
				StartupShortcut(false);
		}

		/// <summary>
		/// Applies the restart setting to all configurations and updates the startup link
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void chAllowQXAutotraderToRestart_CheckedChanged(object sender, EventArgs e)
		{
			// The restart setting is shared across all configurations because the startup link
			// belongs to the executable, not to one configuration.
			foreach (var config in MainConfig.mainConfigs)
			{
				config.AllowQXAutotraderToRestart = chAllowQXAutotraderToRestart.Checked;
			}

			SetStartup();
			MainConfig.SaveMainConfig(mainConfigFilePath, mainConfig);
		}
		#endregion

		#region Properties

		public Process QXApplication { get; private set; }

		#endregion

		/// <summary>
		/// Raises the <see cref="System.Windows.Forms.Form.Load"/> event.
		/// </summary>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		protected override void OnLoad(EventArgs e)
		{
			updateHelper.AutoCheckNewVersion(lbNewVersionAvailable);
			checkForUpdatesToolStripMenuItem.Click += updateHelper.checkForUpdatesToolStripMenuItem_Click;
			lbCurrentVersion.Text += updateHelper.GetCurrentSoftwareVersion()?.ToString();
			if (mainConfig.autoUpdate)
				updateHelper.StartAutoUpdater();

			// Check and assign email settings if not defined
			if (string.IsNullOrEmpty(emailConfiguration.SendEmailsSettings.ToEmail))
			{
				// Assign email address based on license information
				emailConfiguration.SendEmailsSettings.ToEmail = licenseManagerQX.GetEmail();
				emailConfiguration.UpdateUIFromSettings();

				// Initialize SMTP settings object with default settings flag
				var smtpSettings = new SendEmails
				{
					isDefaultSmtp = true
				};

				// Retrieve default SMTP settings and compare with current settings
				var defaultSettings = new SendEmails();
				SendEmails.GetDefaultSmtpSettings(defaultSettings);

				// Check if the email configuration matches the defaults, maintaining recipient email
				if (defaultSettings.AccountUserName == emailConfiguration.SendEmailsSettings.AccountUserName &&
					defaultSettings.AccountPass == emailConfiguration.SendEmailsSettings.AccountPass)
					smtpSettings.ToEmail = emailConfiguration.SendEmailsSettings.ToEmail;
				else
					smtpSettings = emailConfiguration.SendEmailsSettings;

				// Save the updated email settings
				SettingsManager.SaveEmailsSettings(smtpSettings);

				// Trigger email settings update through a button click event
				BeginInvoke(new Action(() => btnConfigureEmail_Click(null, null)));
			}

			// This is started without being awaited, so OnLoad continues while unfinished tasks
			// are resumed.
			CheckNotFinishedTasks().ContinueWith(t => Log.Instance.AddToLog("CheckNotFinishedTasks failed: " + t.Exception?.GetBaseException().Message), TaskContinuationOptions.OnlyOnFaulted);

			AppRespondChecker.OnGetLicense += () => { return licenseManagerQX.GetEmail(); };

			AppRespondChecker.OnSendFileWithMessage += (string title, string filePath) =>
			{
				emailConfiguration.SendEmailsSettings?.SendEmailTo(title, "", true, new() { filePath });
			};
			AppRespondChecker.CheckDumpFilesToSend();

			ChechForFuturesAvailability();
		}

		/// <summary>
		/// Synchronizes the configurations between the main configuration and persisted settings
		/// </summary>
		public void SyncConfigs()
		{
			// Create a hash set of IDs from the main configurations.
			var mainIds = MainConfig.mainConfigs.Select(x => x.Id).ToHashSet();

			// Update the persisted configurations from the main configuration (adding and/or removing).
			MainConfig.mainConfigs.ForEach(x => MainPersistedData.CheckPersistantConfigExist(x.Id));

			// Remove non-matching IDs from the persisted configuration.
			MainPersistedData.mainPersistantConfigs.RemoveAll(x => !mainIds.Contains(x.Id));

			// Save the updated configurations back to the file system.
			MainConfig.SaveAllConfigs(mainConfigFilePath);
			MainPersistedData.SaveAllConfigs(mainPersistedDataFilePath);
		}

		/// <summary>
		/// Initializes the form.
		/// </summary>
		public void Init()
		{
			InitializeComponent();
			Text += "   " + Application.ExecutablePath;

			SyncConfigs();

			for (int i = 0; i < MainConfig.mainConfigs.Count; i++)
			{
				var tConfig = MainConfig.mainConfigs[i];
				UpdateTasksStateBasedOnSelection(MainPersistedData.GetMainPersistedConfigById(tConfig.Id), tConfig);
				ResetTextRunTime(MainPersistedData.GetMainPersistedConfigById(tConfig.Id));
				UpdateTasksStateBasedOnPaths(MainPersistedData.GetMainPersistedConfigById(tConfig.Id), tConfig);
			}

			btnCancelCompleting.Enabled = true;
			InitForm();
			DisableMouseWheelOnControls();
			InitResourcesStatus();

			CreateConfigTabs();
			dgMainConfigSelectorUpdate();
			// Only the time of day is kept from the stored start time; the date is moved to today
			// so the scheduler computes from the current day.
			mainConfig.QXStartTime = DateTime.Now.Date + mainConfig.QXStartTime.TimeOfDay;
			InitScheduler();

			TasksQueue.onTasksQueueEvent += (eventType, message, arguments) =>
			{
				Log.Instance.AddToLog(message);
			};

			btnSendLastOrdersToTWS.Click += (sender, e) => btnSendLastOrdersToTWS_Click(sender, e, false);
			btnRunAllTasksNow.Click += (sender, e) => btnRunAllTasksNow_Click(sender, e, false, false);
			btnSaveSettings.Click += (sender, e) => btnSaveSettings_Click(sender, e, false);
			btnLoadLastQXOrders.Click += (sender, e) => btnLoadLastQXOrders_Click(sender, e, false);

			// The email check interval is stored in minutes and the timer takes milliseconds; 5
			// minutes gives 300000. A value of zero gives a zero period, which for
			// System.Threading.Timer fires once and does not repeat.
			var timerSec = mainConfig.minutesIntervalEmailCheck * 60 * 1000;
			verifySendingEmail = new System.Threading.Timer(state =>
			{
				// Failed emails are resent only after order sending has finished, so resending
				// does not run alongside it.
				if (OrderGeneratorEOD.DoneSendingOrders)
				{
					CheckAndResendFailedEmails(emailConfiguration.SendEmailsSettings);
				}
			}, null, timerSec, timerSec);

			PingHelper.Instance.GetConfigsInfo = () =>
			{
				// This is called from the ping timer thread, so the grid is checked for a handle
				// before Invoke is used to read a cell on the UI thread.
				if (dgMainConfigSelector.IsDisposed || !dgMainConfigSelector.IsHandleCreated)
					return null;

				try
				{
					return MainConfig.mainConfigs.Select(config =>
					{
						var persistedConfig = MainPersistedData.GetMainPersistedConfigById(config.Id);
						var configIndex = MainConfig.GetConfigIndexById(config.Id);
						var nextRunTime = (persistedConfig.retryErrorCountScheduler > 0 ? "re-run" : "run") + " " + persistedConfig.nextRunTime.ToLongDateString() + " " + persistedConfig.nextRunTime.ToLongTimeString() + persistedConfig.nextRunTime.ToString(" zzz");
						// The status cell is read on the UI thread through Invoke; the index is
						// range-checked because the configuration list and the grid rows can
						// differ in length.
						var status = (string)dgMainConfigSelector.Invoke(new Func<string>(() => (configIndex >= 0 && configIndex < dgMainConfigSelector.Rows.Count) ? dgMainConfigSelector[(int)DataGridViewColumnIndex.Status, configIndex].Value?.ToString() : null));

						return new Dictionary<string, string>{
							{ "configName", config.Name },
							{ "nextRunTime", nextRunTime },
							{ "status", status ?? "" },
						};
					}).ToList();
				}
				catch (Exception)
				{ }

				// Any failure while collecting the information yields null rather than a partial
				// list.
				return null;
			};

			PingHelper.Instance.StartPingTimer(TimeSpan.FromSeconds(10));

			PingHelper.Instance.OnSendLogs = () =>
			{
				mailLogs(false);
			};

			PingHelper.Instance.OnRestartQXA = () =>
			{
				restartAutotrader();
			};
		}

		/// <summary>
		/// Attaches a mouse wheel event handler to the specified combo box to disable the functionality.
		/// </summary>
		public void DisableMouseWheelOnControls()
		{
			comCancelTimeZoneDTOrderBeforeMarketClose.MouseWheel += control_MouseWheel;
			comIBAutoadjustments.MouseWheel += control_MouseWheel;
			comIBAutoSubmitOrders.MouseWheel += control_MouseWheel;
			comIBAutoTransmitOrders.MouseWheel += control_MouseWheel;
			comIBCancelExistingOrders.MouseWheel += control_MouseWheel;
			comMOCEmulatedTimeZone.MouseWheel += control_MouseWheel;
			numCrossRelatedDelayAfterOpen.MouseWheel += control_MouseWheel;
			numSchedulerRetryDelayMinutes.MouseWheel += control_MouseWheel;
			counterMaxNumOfRetriesTWS.MouseWheel += control_MouseWheel;
			counterMaxNumOfRetriesAutotrader.MouseWheel += control_MouseWheel;
			nmMinutesBeforeRerRun.MouseWheel += control_MouseWheel;
			numCheckEmailInterval.MouseWheel += control_MouseWheel;
		}

		/// <summary>
		/// Asynchronously checks and processes unfinished tasks. 
		/// It iterates over the persisted configurations and checks the status of each task. 
		/// If a task has started but not completed, it runs the appropriate tasks. 
		/// Afterwards it checks cross-related orders and saves the persisted configuration.
		/// </summary>
		public async Task CheckNotFinishedTasks()
		{
			// Tasks are identified based on certain conditions that define the need to complete them.
			var configsToProcessTasks = MainPersistedData.mainPersistantConfigs
			.Where(p => (p.TasksStatuses[0].IsStarted && !p.TasksStatuses[0].IsCompleted) ||
						(p.TasksStatuses[1].IsStarted && !p.TasksStatuses[1].IsCompleted))
			.ToList();

			// Cross-related orders are evaluated separately, focusing on the dates of the last cross order check and the last successful run of the second task.
			var configsToProcessCrossOrders = MainPersistedData.mainPersistantConfigs
				.Where(p => p.LastCrossOrderCheck.HasValue &&
							p.TasksStatuses[1].LastSuccessfulRunDate.Date != p.LastCrossOrderCheck.Value.Date &&
							Math.Abs((p.TasksStatuses[1].LastSuccessfulRunDate.Date - p.LastCrossOrderCheck.Value.Date).TotalDays) <= 1)
				.ToList();

			AddToLog("CheckNotFinishedTasks started.");

			foreach (var persistedConfig in configsToProcessTasks)
			{
				AddToLog($"Processing config ID: {persistedConfig.Id}, " +
					$"Task 1 - Started: {persistedConfig.TasksStatuses[0].IsStarted}, Completed: {persistedConfig.TasksStatuses[0].IsCompleted}, " +
					$"Task 2 - Started: {persistedConfig.TasksStatuses[1].IsStarted}, Completed: {persistedConfig.TasksStatuses[1].IsCompleted}");

				// If today's scheduled run time has already passed, this configuration is skipped
				// and the remaining configurations are still processed.
				if (persistedConfig.nextRunTime != DateTime.MinValue && (DateTime.Now > persistedConfig.nextRunTime && DateTime.Now.Date == persistedConfig.nextRunTime.Date))
				{
					AddToLog($"Skipping config ID: {persistedConfig.Id}, Next Run Time: {persistedConfig.nextRunTime}");
					continue;
				}

				var index = MainConfig.GetConfigIndexById(persistedConfig.Id);
				// The configuration's row is selected first because the button handlers below act
				// on the selected configuration.
				if (index != dgMainConfigSelector.SelectedRows[0].Index)
					dgMainConfigSelector.Rows[index].Selected = true;

				if (!persistedConfig.TasksStatuses[0].IsCompleted && persistedConfig.TasksStatuses[0].IsStarted)
				{
					AddToLog($"Executing Task 1 for config ID: {persistedConfig.Id}");

					// Task 1 generates orders and then loads them, so a following task 2 sends the
					// newly generated orders.
					await TaskManager.Run(() => btnRunQXandGenerateOrders_Click(null, null));

					await TaskManager.Run(() => btnLoadLastQXOrders_Click(null, null, false));
				}

				if (!persistedConfig.TasksStatuses[1].IsCompleted && persistedConfig.TasksStatuses[1].IsStarted)
				{
					AddToLog($"Executing Task 2 for config ID: {persistedConfig.Id}");

					await TaskManager.Run(() => btnLoadLastQXOrders_Click(null, null, false));
					await TaskManager.Run(() => btnSendLastOrdersToTWS_Click(null, null, false));
				}
			}

			// Timers started by the resumed tasks are stopped once all resumed work has finished.
			if (TaskManager._timers.Count > 0)
				TaskManager.StopAllTimers();

			foreach (var persistedConfig in configsToProcessCrossOrders)
			{
				if (OrderGeneratorEOD.IsAllowCheckCrossRelatedOrders)
					OrderGeneratorEOD.TradeCrossRelatedOrdersOnMarket(ibClient, signal, MainConfig.GetConfigById(persistedConfig.Id).Name);
			}

			MainPersistedData.SavePersistedData(mainPersistedDataFilePath, mainPersistedDataConfig);
			AddToLog("CheckNotFinishedTasks finished.");
		}
	}
}
