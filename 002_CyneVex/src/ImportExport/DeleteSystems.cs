/*
 * Lets the user pick top-level systems from the current settings and delete them. The constructor
 * fills the left list with one row per system whose StepID is 0. The arrow buttons move rows
 * between the left and right lists by re-creating them with the same text and Tag. Delete removes
 * every right-hand row's Tag object from CurrentSettings.Systems. It then asks the SettingsManager
 * to clean up suite combos and prunes rows from two caller-supplied ListViews whose SuiteCombo is
 * no longer listed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Windows.Forms;
using CyneVex.Managers;

namespace CyneVex.ImportExport
{
	public partial class DeleteSystems : Form
	{
		public DeleteSystems(SettingsManager settingsManager)
			: base()
		{
			// The controls must exist before LoadCurrentlySelectedSettings fills
			// lvSystemsToSelect.
			InitializeComponent();

			this.CurrentSettings = settingsManager.CurrentSettings;
			this.SettingsManager = settingsManager;

			this.LoadCurrentlySelectedSettings();

			this.btnMoveAll.Click += BtnMoveAll_Click;
			this.btnMoveBackAll.Click += BtnMoveBackAll_Click;
			this.btnMoveSelected.Click += BtnMoveSelected_Click;
			this.btnMoveBackSelected.Click += BtnMoveBackSelected_Click;
			this.btnImport.Click += BtnDelete_Click;
			this.btnCancel.Click += BtnCancel_Click;
		}

		public Settings CurrentSettings { get; set; }

		public SettingsManager SettingsManager { get; set; }

		/// <summary>
		/// Assigned by the caller after construction. BtnDelete_Click reads its Items once a
		/// deletion is confirmed, so it must be set by then. Each row's Tag is cast to SuiteCombo
		/// and may be null.
		/// </summary>
		public ListView ListViewSuiteCombos { get; set; }

		/// <summary>
		/// Also read after a confirmed delete. Its first row is selected only when a removed
		/// suite-combo row had been selected.
		/// </summary>
		public ListView ListViewSuiteSuiteCombos { get; set; }

		private void BtnDelete_Click(object sender, EventArgs e)
		{
			if (this.lvSystemsToDelete.Items.Count == 0)
			{
				MessageBox.Show(this, "Please select systems to delete");
				return;
			}

			// With three rows on the right the prompt reads "Proceed with deleting: 3 systems?".
			// Choosing No leaves the dialog open with both lists unchanged.
			if (MessageBox.Show(this, $"Proceed with deleting: {this.lvSystemsToDelete.Items.Count} systems?", "Systems to Delete from the suite",
				MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				foreach (ListViewItem item in this.lvSystemsToDelete.Items)
				{
					var system = (SystemSettings)item.Tag;
					// Tag holds the same SystemSettings object taken from CurrentSettings.Systems
					// at load time, so Remove finds it there.
					this.CurrentSettings.Systems.Remove(system);
				}

				// The loop below compares rows against
				// SettingsManager.CurrentSettings.SuiteCombinations as it stands after this call.
				this.SettingsManager.CleanupSuiteCombos(this.CurrentSettings);

				// update the ListView controls
				// remove all suites from the listview
				List<ListViewItem> itemsToRemove = new List<ListViewItem>();

				// Records whether any removed row was selected, so a replacement selection is made
				// only when the user's selection disappeared.
				bool wasCurrentlySelected = false;
				foreach (ListViewItem item in this.ListViewSuiteCombos.Items)
				{
					var suiteCombo = (SuiteCombo)item.Tag;

					// Rows with a null Tag are kept. Any other row whose combo is no longer in
					// SuiteCombinations is queued for removal.
					if (suiteCombo != null && !this.SettingsManager.CurrentSettings.SuiteCombinations.Contains(suiteCombo))
					{
						if (item.Selected)
						{
							wasCurrentlySelected = true;
						}

						// remove the item
						itemsToRemove.Add(item);
					}
				}

				// Removal is kept out of the scan so the collection being enumerated is not
				// changed mid-loop.
				foreach (var item in itemsToRemove)
				{
					this.ListViewSuiteCombos.Items.Remove(item);
				}

				// Selecting row 0 gives the list a selection again after the selected combo was
				// removed. A list left empty gets none.
				if (wasCurrentlySelected && this.ListViewSuiteCombos.Items.Count > 0)
				{
					this.ListViewSuiteCombos.Items[0].Selected = true;
				}

				if (wasCurrentlySelected && this.ListViewSuiteSuiteCombos.Items.Count > 0)
				{
					this.ListViewSuiteSuiteCombos.Items[0].Selected = true;
				}

				this.Close();
			}
		}

		/// <summary>
		/// Fills the left list, ordered by SystemID, with rows whose text reads
		/// "ID:&lt;SystemID&gt; Name:&lt;SystemName&gt;"; for example, ID 7 named Pump gives "ID:7
		/// Name:Pump". Rows with a non-zero StepID are skipped.
		/// </summary>
		private void LoadCurrentlySelectedSettings()
		{
			this.lvSystemsToSelect.Items.Clear();

			foreach (var system in this.CurrentSettings.Systems.OrderBy(x => x.SystemID))
			{
				if (system.StepID == 0) // Only for systems. do not use for steps
				{
					string key = "ID:" + system.SystemID.ToString() + " Name:" + system.SystemName;
					ListViewItem item = new ListViewItem(key);
					// This is the live object, not a copy, so BtnDelete_Click can remove it from
					// CurrentSettings.Systems.
					item.Tag = system;

					if (!this.lvSystemsToSelect.Items.ContainsKey(key))
					{
						this.lvSystemsToSelect.Items.Add(item);
					}
				}
			}
		}

		/// <summary>
		/// Serializes the system to JSON and reads it back to build a separate SystemSettings. Only
		/// members that System.Text.Json writes and reads carry over.
		/// </summary>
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
			foreach (ListViewItem item in this.lvSystemsToDelete.Items.Cast<ListViewItem>().ToList())
			{
				this.MoveToLeftSide(item);
			}
		}

		private void BtnMoveBackSelected_Click(object sender, EventArgs e)
		{
			foreach (ListViewItem item in this.lvSystemsToDelete.SelectedItems)
			{
				this.MoveToLeftSide(item);
			}
		}

		/// <summary>
		/// Re-creates the row on the left with the same text and Tag unless ContainsKey finds a
		/// left row whose Name equals that text. It then drops the right-hand row either way.
		/// </summary>
		private void MoveToLeftSide(ListViewItem item)
		{
			if (!this.lvSystemsToSelect.Items.ContainsKey(item.Text))
			{
				var newItem = new ListViewItem(item.Text);
				newItem.Tag = item.Tag;
				this.lvSystemsToSelect.Items.Add(newItem);
			}

			this.lvSystemsToDelete.Items.Remove(item);
		}

		/// <summary>
		/// Mirror of MoveToLeftSide: adds a right-hand row with the same text and Tag unless
		/// ContainsKey finds one named with that text, then drops the left row.
		/// </summary>
		private void MoveToRightSide(ListViewItem item)
		{
			if (!this.lvSystemsToDelete.Items.ContainsKey(item.Text))
			{
				var newItem = new ListViewItem(item.Text);
				newItem.Tag = item.Tag;
				this.lvSystemsToDelete.Items.Add(newItem);
			}

			this.lvSystemsToSelect.Items.Remove(item);
		}

		private void BtnCancel_Click(object sender, EventArgs e)
		{
			this.Close();
		}
	}
}
