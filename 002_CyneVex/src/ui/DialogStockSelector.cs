/*
 * Edits one stock set file, a plain text list of symbols with one per line. Initialize loads the
 * file into _stocksList, snapshots it into _originalStocks, pulls set names, symbol maps and
 * phantom systems from the host's callbacks, then rebuilds the grid, the sets combo and the
 * autocomplete source. Edits change only _stocksList and the grid; the file is written on OK, on
 * closing or on switching sets when the user agrees. A set comparison of _stocksList with
 * _originalStocks decides whether there are unsaved edits. The host assigns the callbacks,
 * OnGetAllStockSets above all, before calling Initialize, because FillSetsComboBox walks
 * _setsList.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace CyneVex.ui
{
    public partial class DialogStockSelector : Form
    {

        /// <summary>
        /// Names for the phantom systems list, queried on each Initialize and
        /// RefreshPhantomSystems.
        /// </summary>
        public Func<List<string>> OnGetPhantomSystems { get; set; }
        
        /// <summary>
        /// Set file names including ".set", since FillSetsComboBox matches them against
        /// Path.GetFileName of the current path; also re-queried after a delete to pick the next
        /// set.
        /// </summary>
        public Func<List<string>> OnGetAllStockSets { get; internal set; }
        
        /// <summary>
        /// Its values feed autocomplete and the existence check in AddToStockSet; a null callback
        /// or result becomes an empty dictionary.
        /// </summary>
        public Func<ConcurrentDictionary<int, string>> OnGetAllNDUSymbols { get; set; }
        
        /// <summary>
        /// Values accept "&amp;" symbols in AddToStockSet and feed autocomplete; null becomes an
        /// empty dictionary.
        /// </summary>
        public Func<ConcurrentDictionary<int, string>> OnGetAllFuturesSymbols { get; set; }
        /// <summary>
        /// Full path of the set being edited; switching, creating, copying and deleting sets change
        /// it and then call Initialize, while renaming changes it without reloading.
        /// </summary>
        public string StockSettFilePath;

        /// <summary>
        /// Fixed at construction; new, copied and renamed sets go here, while switching sets
        /// combines with the current path's directory.
        /// </summary>
        public string SetsFolder;

        /// <summary>
        /// Receives the old and new file names after a rename or a delete.
        /// </summary>
        public Action<string, string> OnSetNameChange;

        /// <summary>
        /// Extra existence check by symbol in AddToStockSet; when null, the symbol counts as not
        /// found there.
        /// </summary>
        public Func<string, bool> OnCheckStockExportFolder;

        /// <summary>
        /// Working list in display order; all edits land here and it is what gets saved.
        /// </summary>
        private List<string> _stocksList;
        
        private List<string> _setsList;

        private ConcurrentDictionary<int, string> _allNduSymbols;
        
        private ConcurrentDictionary<int, string> _allFuturesSymbols;

        /// <summary>
        /// Contents as last loaded or saved. Compared with SetEquals, so reordering or adding a
        /// duplicate is not an edit: ["A","B"] equals ["B","A","A"].
        /// </summary>
        private readonly HashSet<string> _originalStocks = new HashSet<string>();

        private readonly System.Windows.Forms.Timer _typingTimer = new System.Windows.Forms.Timer { Interval = 1000 };

        /// <summary>
        /// Last trimmed, lowercased filter text written by TxtStockName_TextChanged.
        /// </summary>
        private string _filter = "";


        public DialogStockSelector(string selectedSetFilePath, bool showPhantom = true)
        {
            StockSettFilePath = selectedSetFilePath;
            SetsFolder = Path.GetDirectoryName(StockSettFilePath);

            InitializeComponent();

            // Collapsing the right column to zero width hides the phantom list while keeping its
            // handlers wired.
            if (!showPhantom)
            {
                tableLayoutPanel7.ColumnStyles[1].SizeType = SizeType.Absolute;
                tableLayoutPanel7.ColumnStyles[1].Width = 0f;
            }

        }
        
        /// <summary>
        /// Re-run on every set switch. The file must load before the snapshot is taken and the
        /// symbol maps before autocomplete is built; a missing file makes File.ReadLines throw out
        /// of here.
        /// </summary>
        public void Initialize()
        {            
            _stocksList = LoadStocksFromSet(StockSettFilePath);
            _setsList = OnGetAllStockSets?.Invoke();

            _allNduSymbols = OnGetAllNDUSymbols?.Invoke() ?? new ConcurrentDictionary<int, string>();
            _allFuturesSymbols = OnGetAllFuturesSymbols?.Invoke() ?? new ConcurrentDictionary<int, string>();
            
            _originalStocks.Clear();
            _originalStocks.UnionWith(_stocksList);
            
            BuildSetList();
            FillSetsComboBox();
            BuildPhantomSystemsList();
            SetStocksTextBoxAutocomplete();
        }

        #region UI Events

        private void TxtStockName_TextChanged(object sender, EventArgs e)
        {
            // Case-insensitive substring match on a new list, so _stocksList is never changed by
            // filtering; "ap" shows "AAPL".
            string filter = txtStockName.Text.Trim().ToLower();
            _filter = filter;

            if (string.IsNullOrEmpty(filter))
                BuildSetList();
            else
            {
                var filtered = _stocksList
                    .Where(s => s.ToLower().Contains(filter))
                    .ToList();

                BuildSetList(filtered);
            }
        }

        private void addToStockSetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (listViewPhantomSystems.SelectedItems.Count == 0) return;

            // The "@@" prefix makes AddToStockSet skip the existence check; a name already in the
            // set is not added again but its row is still scrolled to and selected.
            var name = ConvertPhantomName(listViewPhantomSystems.SelectedItems[0].Text);
            AddToStockSet(name);
            BuildSetList();
            ScrolToSelectedItem(name);
        }

        private void listViewPhantomSystems_DoubleClick(object sender, EventArgs e)
        {
            if (listViewPhantomSystems.SelectedItems.Count == 0) return;

            // Same path as the context menu's add item.
            var name = ConvertPhantomName(listViewPhantomSystems.SelectedItems[0].Text);
            AddToStockSet(name);
            BuildSetList();
            ScrolToSelectedItem(name);
        }

        private void btnAddStock_Click(object sender, EventArgs e)
        {
            // Case is kept, so "aapl" and "AAPL" count as different symbols.
            var name = txtStockName.Text.Trim();
            AddToStockSet(name);
            BuildSetList();
            // Clearing raises TextChanged with empty text, which rebuilds the unfiltered list.
            txtStockName.Clear();
        }

        private void dgStocksSetList_KeyDown(object sender, KeyEventArgs e)
        {            
            // && binds tighter than ||, so this returns for any key other than Delete, or when no
            // row is selected; with a null e it only checks the selection.
            if (e != null && e.KeyCode != Keys.Delete || dgStocksSetList.SelectedRows.Count == 0)
                return;
            
            var removeSymbols = new List<string>();

            foreach (DataGridViewRow row in dgStocksSetList.SelectedRows)
            {
                if (row.IsNewRow) continue;

                var symbol = row.Cells[0].Value?.ToString();

                if (!string.IsNullOrEmpty(symbol))
                    removeSymbols.Add(symbol);

                dgStocksSetList.Rows.Remove(row);
            }

            // List.Remove drops only the first equal entry, so a duplicated symbol leaves one copy
            // per removal.
            RemoveSymbolsFromStockSet(removeSymbols.ToArray());
        }
        
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // No unsaved edits: close without asking.
            if (_originalStocks.SetEquals(_stocksList))
            {
                base.OnFormClosing(e);
                return;
            }

            var result = MessageBox.Show(
                "Save changes to the Stock set?",
                "Confirm",
                MessageBoxButtons.YesNoCancel,
                MessageBoxIcon.Question
            );

            switch (result)
            {
                case DialogResult.Yes:
                    if (SaveStockSet(StockSettFilePath, _stocksList))
                        break;
                    // A failed save keeps the dialog open with the edits.
                    MessageBox.Show($"There was an error, when try save Stock set", "Error");
                    goto default;

                case DialogResult.No:
                    // No writes the snapshot back; as it is a HashSet, duplicates are dropped and
                    // line order is not guaranteed to match the loaded file.
                    SaveStockSet(StockSettFilePath, _originalStocks);
                    break;

                default:
                    // Cancel or closing the prompt keeps the dialog open.
                    e.Cancel = true;
                    return;
            }

            base.OnFormClosing(e);
        }

        public void ScrolToSelectedItem(string selectedItem)
        {
            // Exact, case-sensitive match on the first cell; only the first match is used and no
            // match does nothing.
            int index = dgStocksSetList.Rows.Cast<DataGridViewRow>()
                .ToList()
                .FindIndex(r => r.Cells[0].Value?.ToString() == selectedItem);

            if (index >= 0)
            {
                // Puts the row at the top of the view and selects it.
                dgStocksSetList.FirstDisplayedScrollingRowIndex = index;
                dgStocksSetList.Rows[index].Selected = true;
            }
        }

        #endregion

        #region UI refreshes
        
        private void BuildSetList(List<string> overrideList = null)
        {
            // Passing a filtered list shows it without replacing _stocksList.
            Cursor.Current = Cursors.WaitCursor;

            dgStocksSetList.Rows.Clear();
            foreach (var stock in overrideList ?? _stocksList)
                dgStocksSetList.Rows.Add(stock);

            Cursor.Current = Cursors.Default;
        }

        private void BuildPhantomSystemsList(List<string> phantomSystems = null)
        {
            // With no argument the host callback is asked; a null callback leaves the list empty.
            if (phantomSystems == null)
                phantomSystems = OnGetPhantomSystems?.Invoke();

            listViewPhantomSystems.Items.Clear();

            if (phantomSystems != null)
                foreach (var sys in phantomSystems)
                    listViewPhantomSystems.Items.Add(sys);
        }

        public void RefreshPhantomSystems() => BuildPhantomSystemsList();
        
        public void FillSetsComboBox(List<string> sets = null)
        {
            
            if (sets == null) 
                sets = _setsList;

            // Names no longer in the list (a deleted or renamed set) are removed, and only missing
            // names are added, so repeated calls after Initialize do not duplicate entries.
            foreach (var stale in cbSystemsStockSetList.Items.Cast<string>().Except(sets).ToList())
                cbSystemsStockSetList.Items.Remove(stale);
            foreach (var set in sets)
                if (!cbSystemsStockSetList.Items.Contains(set))
                    cbSystemsStockSetList.Items.Add(set);

            // On the first fill this selection raises SelectedIndexChanged, which reloads the same
            // file through Initialize once; later fills select the item already selected, so no
            // further event follows.
            string selectedSetFileName = Path.GetFileName(StockSettFilePath);

            if (cbSystemsStockSetList.Items.Contains(selectedSetFileName))
                cbSystemsStockSetList.SelectedItem = selectedSetFileName;
        }
        
        private void SetStocksTextBoxAutocomplete()
        {
            txtStockName.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            txtStockName.AutoCompleteSource = AutoCompleteSource.CustomSource;

            // Values of both maps go in as they are, duplicates included.
            AutoCompleteStringCollection autoSource = new AutoCompleteStringCollection();
            
            autoSource.AddRange(_allNduSymbols.Values.ToArray());
            autoSource.AddRange(_allFuturesSymbols.Values.ToArray());
            
            txtStockName.AutoCompleteCustomSource = autoSource;
        }

        #endregion

        #region Stock set Item Funcs

        public void AddToStockSet(string name, bool withoutCheck = false)
        {
            string normalizedStockName =  name;

            // Empty names and exact, case-sensitive duplicates are ignored without a prompt.
            if (string.IsNullOrEmpty(normalizedStockName) || _stocksList.Contains(normalizedStockName)) return;

            bool isFutureSymbol = name.Contains("&");
            bool isPhantom = name.StartsWith("@@");
            
            // Phantom names and calls with withoutCheck are added with no lookup.
            if (!withoutCheck && !isPhantom)
            {
                bool existsInNdu = _allNduSymbols?.Values.Contains(name) == true;
                bool existsInChartsExport = OnCheckStockExportFolder?.Invoke(name) ?? false;
                bool existsInFutures = _allFuturesSymbols?.Values.Contains(name) == true;

                // A symbol found in NDU values or by the export folder check is added silently.
                if (!existsInNdu && !existsInChartsExport)
                {
                    // A "&" symbol found only in the futures map is also accepted; anything else
                    // asks, naming Futures MetaData for "&" symbols and NDU otherwise.
                    if (isFutureSymbol == false || existsInFutures == false)
                    {
                        var result = MessageBox.Show(
                            $"Stock '{name}' was not found in {(isFutureSymbol ? "Futures MetaData" : "NDU")}. Add it anyway?",
                            "Not Found",
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Warning);

                        if (result != DialogResult.Yes)
                            return;

                    }
                   
                }
            }

            _stocksList.Add(normalizedStockName);
        }

        /// <summary>
        /// Each symbol removes its first equal entry; a null or absent symbol removes nothing.
        /// Callers ignore the result.
        /// </summary>
        private bool RemoveSymbolsFromStockSet(params string[] symbolsToRemove)
        {
            try
            {
                foreach (string symbol in symbolsToRemove)
                    _stocksList.Remove(symbol);
            }
            catch
            {
                return false;
            }

            return true;
        }

        #endregion

        #region FileIoFuncs

        private List<string> LoadStocksFromSet(string fileSetPath)
        {
            // Lines are trimmed and blank ones dropped; duplicates are kept in file order.
            return File.ReadLines(fileSetPath)
                .Select(l => l.Trim())
                .Where(l => l.Length > 0)
                .ToList();
        }

        /// <summary>
        /// The snapshot is reset only after the write succeeds, so a later close or switch does not
        /// prompt again.
        /// </summary>
        private bool SaveStockSet(string filePath, List<string> stocksToSave)
        {
            try
            {
                File.WriteAllLines(filePath, stocksToSave);
                _originalStocks.Clear();
                _originalStocks.UnionWith(stocksToSave);
            }
            catch
            {
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Writes the snapshot itself, so it leaves _originalStocks unchanged.
        /// </summary>
        private bool SaveStockSet(string filePath, HashSet<string> stocksToSave)
        {
            try
            {
                File.WriteAllLines(filePath, stocksToSave);
            }
            catch
            {
                return false;
            }
            
            return true;
        }

        #endregion
        
        #region Buttons Events

        /// <summary>
        /// Close goes through OnFormClosing, so unsaved edits still prompt.
        /// </summary>
        private void btnCancelChanges_Click(object sender, EventArgs e) => Close();
        
        private void btnSaveStockSet_Click(object sender, EventArgs e)
        {
            // Rename runs first so the save writes to the new path; if it fails the path is
            // unchanged and the save goes to the old file.
            TryRenameStockSetIfChanged(cbSystemsStockSetList.Text);
            bool sucessSaveStockSet =  SaveStockSet(StockSettFilePath, _stocksList);
            
            // After a successful save the snapshot matches, so OnFormClosing closes without
            // asking.
            if (sucessSaveStockSet)
                Close();
            else
                MessageBox.Show($"There was an error, when try save Stock set", "Error");
            
            BuildSetList();
        }
        
        #endregion

        #region Datatable Events

        private void dgStocksSetList_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Only clicks on the "X" column count; header clicks arrive with RowIndex -1.
            if (e.RowIndex < 0 || dgStocksSetList.Columns[e.ColumnIndex].Name != "columnAction") return;
            
            // The symbol is read from the cell, so it is right even when the grid shows a filtered
            // view.
            var symbol = dgStocksSetList.Rows[e.RowIndex].Cells["columnStocks"].Value?.ToString();
            dgStocksSetList.Rows.RemoveAt(e.RowIndex);
            
            RemoveSymbolsFromStockSet(symbol);

        }

        #endregion
        
        #region ComboBoxEvents

        private void cbSystemsStockSetList_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cbSystemsStockSetList.SelectedItem == null) 
                return;
            
            // Unsaved edits on the old set are settled before the new one loads; No discards them,
            // since Initialize reloads from disk.
            if (!_originalStocks.SetEquals(_stocksList))
            {
                var result = MessageBox.Show(
                    "Save changes to the previously selected stock set?",
                    "Confirm",
                    MessageBoxButtons.YesNoCancel,
                    MessageBoxIcon.Question
                );

                switch (result)
                {
                    case DialogResult.No:
                        break;
                    case DialogResult.Yes:
                        if (SaveStockSet(StockSettFilePath, _stocksList))
                            break;
                        // A failed save keeps the edited set selected, as Cancel does.
                        MessageBox.Show($"There was an error, when try save Stock set", "Error");
                        goto default;
                    default:
                        // The handler is detached so restoring the old selection does not re-enter
                        // this method and prompt again.
                        cbSystemsStockSetList.SelectedIndexChanged -= cbSystemsStockSetList_SelectedIndexChanged;
                        cbSystemsStockSetList.SelectedItem = Path.GetFileName(StockSettFilePath);
                        cbSystemsStockSetList.SelectedIndexChanged += new EventHandler(cbSystemsStockSetList_SelectedIndexChanged);
                        return;
                }
            
            }
            
            var nextSetNameFileName = cbSystemsStockSetList.SelectedItem.ToString();
            // Uses the current file's directory, not SetsFolder.
            var nextSelectedSetFilePath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(StockSettFilePath), nextSetNameFileName);
            
            this.StockSettFilePath = nextSelectedSetFilePath;
            Initialize();
        }

        #endregion
        
        #region Stocks set files config
        
        /// <summary>
        /// Compares case-insensitively with existing ".set" names. Example: if "New A" and "New A
        /// 1" exist, the loop tries "New A 1" then returns "New A 2".
        /// </summary>
        private string GetCorrectSetName(string baseName, string folderPath)
        {
            string[] existingNames = System.IO.Directory.GetFiles(folderPath, "*.set")
                .Select(f => System.IO.Path.GetFileNameWithoutExtension(f))
                .ToArray();

            if (!existingNames.Contains(baseName, StringComparer.OrdinalIgnoreCase))
                return baseName;

            int counter = 1;
            string newName;
            do
            {
                newName = $"{baseName} {counter}";
                counter++;
            } while (existingNames.Contains(newName, StringComparer.OrdinalIgnoreCase));

            return newName;
        }

        private void picAddNewStockSet_Click(object sender, EventArgs e)
        {
            string currentName = Path.GetFileNameWithoutExtension(StockSettFilePath);
            string newName = GetCorrectSetName("New " + currentName, SetsFolder);
            string filePath = Path.Combine(SetsFolder, newName + ".set");

            // An empty file becomes the current set; Initialize then loads an empty list.
            File.WriteAllText(filePath, "");
            StockSettFilePath = filePath;
            Initialize();
            MessageBox.Show($"New set created: {Path.GetFileNameWithoutExtension(newName)}", "Success");
        }

        private void picCopyStockSet_Click(object sender, EventArgs e)
        {
            string currentName = Path.GetFileNameWithoutExtension(StockSettFilePath);
            string copiedName = GetCorrectSetName("Copy of " + currentName, SetsFolder);
            string newPath = Path.Combine(SetsFolder, copiedName + ".set");

            try
            {
                // Copies the file on disk, so only saved contents are copied; the unique name
                // keeps File.Copy from hitting an existing target.
                File.Copy(StockSettFilePath, newPath);
                StockSettFilePath = newPath;
                Initialize();
                MessageBox.Show($"Copied set created: {copiedName}", "Success");
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Failed to copy set: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void picDeleteStock_Click(object sender, EventArgs e)
        {
            // The count comes from the list fetched at the last Initialize.
            if (_setsList.Count <= 1)
            {
                MessageBox.Show("Cannot delete the last remaining stock set.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            string currentFile = Path.GetFileName(StockSettFilePath);

            if (MessageBox.Show($"Are you sure you want to delete the set '{currentFile}'?",
                                "Confirm Deletion",
                                MessageBoxButtons.YesNo,
                                MessageBoxIcon.Warning) != DialogResult.Yes)
                return;

            try
            {
                File.Delete(StockSettFilePath);
                _setsList = OnGetAllStockSets?.Invoke();
                // After the delete, the first set the host returns becomes current.
                var nextSelectedFile = _setsList[0];
                StockSettFilePath = System.IO.Path.Combine(SetsFolder, nextSelectedFile);
                Initialize();

                // Host gets the deleted and the newly selected file names.
                OnSetNameChange?.Invoke(currentFile,  Path.GetFileName(nextSelectedFile));
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Failed to delete set: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        private bool TryRenameStockSetIfChanged(string newName)
        {
            string oldName = Path.GetFileNameWithoutExtension(StockSettFilePath);
            // The combo shows file names with ".set"; names are compared and made without it.
            newName = Path.GetFileNameWithoutExtension(newName);

            // Case-insensitive, so a change in case alone is not a rename; an empty name is also
            // skipped.
            if (string.Equals(oldName, newName, StringComparison.OrdinalIgnoreCase) ||
                string.IsNullOrEmpty(newName))
                return false;

            // Example: text "Tech.set" on current "Growth.set" becomes "Tech", and "Tech 1" if
            // Tech.set already exists.
            string correctedName = GetCorrectSetName(newName, SetsFolder);
            string newPath = Path.Combine(SetsFolder, correctedName + ".set");

            try
            {
                File.Move(StockSettFilePath, newPath);
                
                // Notified before the path changes, so the old name still comes from
                // StockSettFilePath.
                OnSetNameChange?.Invoke(Path.GetFileName(StockSettFilePath), Path.GetFileName(newPath));
                StockSettFilePath = newPath;
                
                
                
                return true;
            }
            catch (Exception)
            {
                MessageBox.Show($"Rename failed.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Combo text returns to the old name without its extension.
                cbSystemsStockSetList.Text = oldName;
                return false;
            }
        }
        #endregion
        
        #region Phantom Systems Config
        
        /// <summary>
        /// "@@" marks phantom entries; AddToStockSet recognises it and skips the existence check.
        /// </summary>
        private string ConvertPhantomName(string name) => $"@@{name}";
        
        #endregion

        #region Delete stocks context menu

        private void deleteStocksToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var symbols = dgStocksSetList.SelectedRows.Cast<DataGridViewRow>()
                .Where(r => !r.IsNewRow)
                .Select(r => r.Cells[0].Value?.ToString())
                .Where(s => !string.IsNullOrEmpty(s))
                .ToArray();
            
            RemoveSymbolsFromStockSet(symbols);
            // Rebuilding from the full list drops any filtered view even if filter text remains.
            BuildSetList();
        }

        #endregion
        
    }
}
