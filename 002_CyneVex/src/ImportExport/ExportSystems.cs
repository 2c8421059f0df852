/*
 * Lets the user choose which top-level systems to copy into a separate export Settings object. The
 * constructor lists a JSON copy of each system whose StepID is 0 and then empties
 * ExportSettings.Systems. The arrow buttons move rows between the two lists, carrying the same
 * copy in Tag. Export appends each right-hand copy to ExportSettings.Systems, optionally suffixing
 * its name, runs the manager's suite-combo cleanup on the export set and closes. Only copies are
 * touched, so CurrentSettings is not changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Windows.Forms;
using CyneVex.Managers;

namespace CyneVex.ImportExport
{
	public partial class ExportSystems : Form
	{
		private int currentMaxSystemID = 0;

		/// <summary>Indicates whether the NEW string should be added to the end of the system names Systems are imported with the "_NEW" string at the end. When export as a template we export it without _NEW at the end.</summary>
		private bool IsAddStringToTheEnd { get; set; }

		private string stringToAddToEnd = "_NEW";

		public ExportSystems(Settings currentSettings, Settings exportSettings, bool isAddStringToTheEnd, SettingsManager settingsManager)
			: base()
		{
			InitializeComponent();

			this.CurrentSettings = currentSettings;
			this.ExportSettings = exportSettings;

			this.Manager = settingsManager;

			this.IsAddStringToTheEnd = isAddStringToTheEnd;

			this.LoadCurrentlySelectedSettings();

			this.btnMoveAll.Click += this.BtnMoveAll_Click;
			this.btnMoveBackAll.Click += BtnMoveBackAll_Click;
			this.btnMoveSelected.Click += BtnMoveSelected_Click;
			this.btnMoveBackSelected.Click += BtnMoveBackSelected_Click;
			this.btnExport.Click += BtnExport_Click;
			this.btnCancel.Click += BtnCancel_Click;

			// This runs after the list is loaded, so ExportSettings starts empty for each dialog.
			// Cancel then leaves it with no systems, and Export leaves only the chosen ones.
			exportSettings.Systems.Clear();
		}

		public Settings CurrentSettings { get; set; }

		public Settings ExportSettings { get; set; }

		public SettingsManager Manager { get; set; }

		private void BtnExport_Click(object sender, EventArgs e)
		{
			if (this.lvSystemsToImport.Items.Count == 0)
			{
				MessageBox.Show(this, "Please select systems to export");
				return;
			}

			foreach (ListViewItem item in this.lvSystemsToImport.Items)
			{
				var system = (SystemSettings)item.Tag;

				if (this.IsAddStringToTheEnd)
				{
					// Changes the copy held in Tag, not the system in CurrentSettings; for
					// example, "Pump" becomes "Pump_NEW".
					system.SystemName += stringToAddToEnd;
				}

				this.ExportSettings.Systems.Add(system);
			}

			// Cleanup runs on ExportSettings, after all chosen systems have been added to it.
			this.Manager.CleanupSuiteCombos(ExportSettings);

			this.Close();
		}

		private void LoadCurrentlySelectedSettings()
		{
			// load systems
			this.lvSystemsToSelect.Items.Clear();

			foreach (var system in this.CurrentSettings.Systems.OrderBy(x => x.SystemID))
			{
				if (system.StepID == 0) // Only for systems. do not use for steps
				{
					string key = "ID:" + system.SystemID.ToString() + " Name:" + system.SystemName;
					// Name is set to the key so ContainsKey matches it. Two systems sharing an ID
					// and name, such as both "ID:4 Name:Valve", give a single row, keeping the
					// first.
					ListViewItem item = new ListViewItem(key) { Name = key };
					// Each row carries its own deep copy, so the suffix added on export never
					// reaches CurrentSettings.
					item.Tag = this.MakeCopy(system);

					if (!this.lvSystemsToSelect.Items.ContainsKey(key))
					{
						this.lvSystemsToSelect.Items.Add(item);
					}
				}
			}
		}

		private SystemSettings MakeCopy(SystemSettings system)
		{
			JsonSerializerOptions options = new JsonSerializerOptions()
			{
				WriteIndented = true,
			};

			var stringSerialized = JsonSerializer.Serialize(system, options);
			return JsonSerializer.Deserialize<SystemSettings>(stringSerialized);
		}

		private void BtnMoveAll_Click(object sender, EventArgs e)
		{
			// ToList takes a snapshot because MoveToRightSide removes each item from the list
			// being walked.
			foreach (ListViewItem item in this.lvSystemsToSelect.Items.Cast<ListViewItem>().ToList())
			{
				this.MoveToRightSide(item);
			}
		}

		private void BtnMoveSelected_Click(object sender, EventArgs e)
		{
			foreach (ListViewItem item in this.lvSystemsToSelect.SelectedItems)
			{
				this.MoveToRightSide(item);
			}
		}

		private void BtnMoveBackAll_Click(object sender, EventArgs e)
		{
			foreach (ListViewItem item in this.lvSystemsToImport.Items.Cast<ListViewItem>().ToList())
			{
				this.MoveToLeftSide(item);
			}
		}

		private void BtnMoveBackSelected_Click(object sender, EventArgs e)
		{
			foreach (ListViewItem item in this.lvSystemsToImport.SelectedItems)
			{
				this.MoveToLeftSide(item);
			}
		}

		/// <summary>
		/// Re-creates the row on the left with the same text and the same copy in Tag, unless
		/// ContainsKey finds a left row named with that text. It then removes the right-hand row.
		/// </summary>
		private void MoveToLeftSide(ListViewItem item)
		{
			if (!this.lvSystemsToSelect.Items.ContainsKey(item.Text))
			{
				var newItem = new ListViewItem(item.Text);
				newItem.Tag = item.Tag;
				this.lvSystemsToSelect.Items.Add(newItem);
			}

			this.lvSystemsToImport.Items.Remove(item);
		}

		/// <summary>
		/// Mirror of MoveToLeftSide: adds a right-hand row sharing the Tag copy unless one named
		/// with that text exists, then removes the left row.
		/// </summary>
		private void MoveToRightSide(ListViewItem item)
		{
			if (!this.lvSystemsToImport.Items.ContainsKey(item.Text))
			{
				var newItem = new ListViewItem(item.Text);
				newItem.Tag = item.Tag;
				this.lvSystemsToImport.Items.Add(newItem);
			}

			this.lvSystemsToSelect.Items.Remove(item);
		}

		private void BtnCancel_Click(object sender, EventArgs e)
		{
			this.Close();
		}
	}
}
