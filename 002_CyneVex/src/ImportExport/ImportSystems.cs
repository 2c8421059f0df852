/*
 * Lets the user pick systems from a second settings object and append them to the current
 * settings. On construction, each import system with StepID 0 is deep-copied, renumbered after the
 * current highest SystemID and listed on the left. The arrow buttons shuttle entries between the
 * left and right lists, and each entry carries its copied SystemSettings in Tag. Import adds every
 * right-side copy to CurrentSettings.Systems, optionally suffixing its name, then closes the form.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace CyneVex.ImportExport
{
    public partial class ImportSystems : Form
    {
        /// <summary>
        /// Running counter for new IDs; it starts at the current maximum and grows by one per
        /// listed import system.
        /// </summary>
        private int currentMaxSystemID;

        public Settings CurrentSettings { get; set; }
        public Settings ImportSettings { get; set; }

        private bool IsAddStringToTheEnd { get; set; }
        private string stringToAddToEnd = "_NEW";

        public ImportSystems(Settings currentSettings, Settings importSettings, bool isAddStringToTheEnd)
        {
            // Must run before LoadCurrentlySelectedSettings, which fills the list views this call
            // creates.
            InitializeComponent();
            this.CurrentSettings = currentSettings;
            this.ImportSettings = importSettings;
            this.IsAddStringToTheEnd = isAddStringToTheEnd;

            LoadCurrentlySelectedSettings();

            btnMoveAll.Click += btnMoveAll_Click;
            btnMoveBackAll.Click += btnMoveBackAll_Click;
            btnMoveSelected.Click += btnMoveSelected_Click;
            btnMoveBackSelected.Click += btnMoveBackSelected_Click;
            btnImport.Click += btnImport_Click;
            btnCancel.Click += btnCancel_Click;
        }

        private void btnImport_Click(object sender, EventArgs e)
        {
            // With nothing chosen, the form shows a message and stays open instead of closing.
            if (lvSystemsToImport.Items.Count == 0)
            {
                System.Windows.Forms.MessageBox.Show(this,"Please select systems to import");
                return;
            }

            foreach (ListViewItem item in lvSystemsToImport.Items)
            {
                // Tag holds the copy made by MakeCopy, so renaming it leaves ImportSettings
                // untouched.
                var system = (SystemSettings)item.Tag;
                if (IsAddStringToTheEnd)
                {
                    // For example, "Pump" becomes "Pump_NEW".
                    system.SystemName = system.SystemName + stringToAddToEnd;
                }

                CurrentSettings.Systems.Add(system);
            }

            this.Close();
        }

        private void LoadCurrentlySelectedSettings()
        {
            lvSystemsToSelect.Items.Clear();

            // Example: current IDs 1 and 4 give 4, so the first import system becomes 5 and the
            // next 6; an empty list starts from 0.
            currentMaxSystemID = CurrentSettings.Systems.Any() ? CurrentSettings.Systems.Max(x => x.SystemID) : 0;

            foreach (var system in ImportSettings.Systems)
            {
                if(system.StepID == 0)
                {
                    var systemID = "ID:" + system.SystemID.ToString();
                    // The label keeps the system's original ID from the import file, even though
                    // the copy is renumbered below.
                    var systemName = systemID + " Name:" + system.SystemName;

                    ListViewItem item = new ListViewItem(systemName) { Name = systemName };
                    item.Tag = MakeCopy(system);
                    currentMaxSystemID++;
                    ((SystemSettings)item.Tag).SystemID = currentMaxSystemID;

                    // Items are keyed by their label, so a second import system with the same ID
                    // and name is not listed again.
                    if(!lvSystemsToSelect.Items.ContainsKey(systemName))
                    {
                        lvSystemsToSelect.Items.Add(item);
                    }
                }
            }
        }

        private SystemSettings MakeCopy(SystemSettings system)
        {
            // Round-tripping through JSON yields a separate object, carrying over only what the
            // serializer reads and writes.
            var jsonOptions = new System.Text.Json.JsonSerializerOptions { WriteIndented = true };
            string jsonString = System.Text.Json.JsonSerializer.Serialize(system,jsonOptions);

            return System.Text.Json.JsonSerializer.Deserialize<SystemSettings>(jsonString);
        }

        private void btnMoveAll_Click(object sender, EventArgs e)
        {
            // ToList takes a snapshot, because MoveToRightSide removes items from the collection
            // being walked.
            foreach (ListViewItem item in lvSystemsToSelect.Items.Cast<ListViewItem>().ToList())
            {
                MoveToRightSide(item);
            }
        }

        private void btnMoveSelected_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in lvSystemsToSelect.SelectedItems)
            {
                MoveToRightSide(item);
            }
        }

        private void btnMoveBackAll_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in lvSystemsToImport.Items.Cast<ListViewItem>().ToList())
            {
                MoveToLeftSide(item);
            }
        }

        private void btnMoveBackSelected_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in lvSystemsToImport.SelectedItems)
            {
                MoveToLeftSide(item);
            }
        }

        private void MoveToLeftSide(ListViewItem item)
        {
            if (!lvSystemsToSelect.Items.ContainsKey(item.Text))
            {
                // A ListViewItem can belong to only one ListView, so a new item is built that
                // shares the same Tag object.
                ListViewItem copied = new ListViewItem(item.Text);
                copied.Tag = item.Tag;
                lvSystemsToSelect.Items.Add(copied);
            }
            // Removing the original happens even when the target already holds that label, so a
            // duplicate still leaves this side.
            lvSystemsToImport.Items.Remove(item);
        }

        private void MoveToRightSide(ListViewItem item)
        {
            if (!lvSystemsToImport.Items.ContainsKey(item.Text))
            {
                ListViewItem copied = new ListViewItem(item.Text);
                copied.Tag = item.Tag;
                lvSystemsToImport.Items.Add(copied);
            }
            lvSystemsToSelect.Items.Remove(item);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
