/*
 * Exercises the systems import, export and delete dialogs and the stock-set editor by invoking
 * their private event handlers through Drive, then checking the resulting Settings, list views and
 * files on disk. Suite and Combo build in-memory suites. OpenStockSets points a stock-set dialog
 * at a temporary folder through its callback properties and initializes it. Message boxes raised
 * during a step are answered inside a ModalAnswer scope, whose recorded captions are asserted.
 * Each file-based test works in its own GUID-named temporary folder, so tests never see each
 * other's sets.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CyneVex.ImportExport;
using CyneVex.Managers;
using CyneVex.ui;
using Xunit;

namespace CyneVex.Tests
{
    /// <summary>
    /// xUnit runs the tests of every class in the "Suites" collection one at a time rather than in
    /// parallel.
    /// </summary>
    [Collection("Suites")]
    public class DialogTests
    {
        /// <summary>
        /// Builds a Settings that holds one enabled system per (id, name) pair, in argument order,
        /// with no steps and no combos.
        /// </summary>
        private static Settings Suite(params (int id, string name)[] systems)
        {
            var settings = new Settings();
            foreach (var (id, name) in systems)
                settings.Systems.Add(new SystemSettings { SystemID = id, SystemName = name, SystemEnabled = true });
            return settings;
        }

        /// <summary>
        /// Builds a combo named "Combo &lt;suiteId&gt;" that runs each given system at 50 % equity;
        /// for example, Combo(1, 1, 3) is suite 1 running systems 1 and 3.
        /// </summary>
        private static SuiteCombo Combo(int suiteId, params int[] systemIds)
        {
            return new SuiteCombo { SuiteID = suiteId, Name = "Combo " + suiteId, SystemsToRun = systemIds.Select(i => new SystemCombo { SystemID = i, PercentEquity = 50 }).ToList() };
        }

        [Fact]
        public void ImportSystemsAddsRenumberedCopiesWithNewSuffix()
        {
            Settings current = Suite((3, "A"), (7, "B"));
            Settings file = Suite((1, "X"), (2, "Y"));
            // Adds a step row that shares SystemID 1 with X; the import is expected to bring over
            // only the two base systems, not this step as a system of its own.
            file.Systems.Add(new SystemSettings { SystemID = 1, StepID = 1, SystemName = "X step" });

            var dialog = new ImportSystems(current, file, true);
            Drive.Click(dialog, "btnMoveAll_Click");
            Drive.Click(dialog, "btnImport_Click");

            Assert.Equal(new[] { "A", "B", "X_NEW", "Y_NEW" }, current.Systems.Select(s => s.SystemName));
            // New IDs continue after the highest existing ID: current holds 3 and 7, so X and Y
            // become 8 and 9.
            Assert.Equal(new[] { 3, 7, 8, 9 }, current.Systems.Select(s => s.SystemID));
            // The source settings must be left untouched, with their names and X's original ID 1,
            // so the import has to add copies rather than the file's own objects.
            Assert.Equal(new[] { "X", "Y", "X step" }, file.Systems.Select(s => s.SystemName));
            Assert.Equal(1, file.Systems[0].SystemID);
        }

        [Fact]
        public void ImportSystemsListsASystemDoubledInTheFileOnceAndImportsOneCopy()
        {
            Settings current = Suite((3, "A"));
            // The file lists system 1 twice; the left list must show it once, and only one X_NEW
            // may be imported.
            Settings file = Suite((1, "X"), (1, "X"));

            var dialog = new ImportSystems(current, file, true);
            Assert.Single(Drive.Get<ListView>(dialog, "lvSystemsToSelect").Items.Cast<ListViewItem>());
            Drive.Click(dialog, "btnMoveAll_Click");
            Drive.Click(dialog, "btnImport_Click");

            Assert.Equal(new[] { "A", "X_NEW" }, current.Systems.Select(s => s.SystemName));
        }

        [Fact]
        public void ExportChosenSystemsIntoANewSuiteFile()
        {
            var manager = new SettingsManager { CurrentSettings = Suite((1, "A"), (2, "B"), (3, "C")) };
            manager.CurrentSettings.SuiteCombinations.Add(Combo(1, 1, 3));
            manager.CurrentSettings.SuiteCombinations.Add(Combo(2, 3));

            // MakeCopy supplies the settings object the dialog fills, which lets the test check
            // afterwards that CurrentSettings was not changed.
            Settings newSettings = manager.MakeCopy();
            var dialog = new ExportSystems(manager.CurrentSettings, newSettings, false, manager);
            var left = Drive.Get<ListView>(dialog, "lvSystemsToSelect");
            // Rows 0 and 1 are A and B, so C is left out of the export.
            Drive.Select(left, 0, 1);
            Drive.Click(dialog, "BtnMoveSelected_Click");
            Drive.Click(dialog, "BtnExport_Click");

            // The result is round-tripped through a file in a fresh temp folder to check that what
            // the dialog built survives SaveSettings and ReadSettings.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "export.config");
            manager.SaveSettings(path, newSettings);
            Settings exported = manager.ReadSettings(path);

            Assert.Equal(new[] { "A", "B" }, exported.Systems.Select(s => s.SystemName));
            // Combo 2 ran only C, so it is dropped; combo 1 keeps just system 1 because system 3
            // was not exported.
            Assert.Equal(new[] { 1 }, exported.SuiteCombinations.Select(c => c.SuiteID));
            Assert.Equal(new[] { 1 }, exported.SuiteCombinations[0].SystemsToRun.Select(s => s.SystemID));
            // The source suite keeps all three systems, and combo 1 still runs both of its
            // systems.
            Assert.Equal(3, manager.CurrentSettings.Systems.Count);
            Assert.Equal(2, manager.CurrentSettings.SuiteCombinations[0].SystemsToRun.Count);
        }

        [Fact]
        public void DeleteSystemsCleansUpTheCombosAndTheirRows()
        {
            var manager = new SettingsManager { CurrentSettings = Suite((1, "A"), (2, "B"), (3, "C")) };
            // kept runs systems 1, 2 and 3, while gone runs only 3, so deleting system 3 must trim
            // kept and remove gone entirely.
            SuiteCombo kept = Combo(1, 1, 2, 3), gone = Combo(2, 3);
            manager.CurrentSettings.SuiteCombinations.AddRange(new[] { kept, gone });
            var combos = new ListView();
            combos.Items.Add(new ListViewItem("Combo 1") { Tag = kept });
            combos.Items.Add(new ListViewItem("Combo 2") { Tag = gone });
            // Selects the row of the combo that is about to vanish, so the test can check where
            // the selection ends up.
            Drive.Select(combos, 1);
            var suiteCombos = new ListView();
            suiteCombos.Items.Add("A");
            // Reading Handle forces the native list control to be created before the dialog works
            // with it.
            System.IntPtr handle = suiteCombos.Handle;

            // The dialog is given the two list views whose rows it must update after deleting.
            var dialog = new DeleteSystems(manager) { ListViewSuiteCombos = combos, ListViewSuiteSuiteCombos = suiteCombos };
            // Row 2 is system C.
            Drive.Select(Drive.Get<ListView>(dialog, "lvSystemsToSelect"), 2);
            Drive.Click(dialog, "BtnMoveSelected_Click");
            using (var answer = new ModalAnswer("Yes"))
            {
                Drive.Click(dialog, "BtnDelete_Click");
                Assert.Equal(new[] { "Systems to Delete from the suite" }, answer.Captions);
            }

            Assert.Equal(new[] { "A", "B" }, manager.CurrentSettings.Systems.Select(s => s.SystemName));
            Assert.Same(kept, Assert.Single(manager.CurrentSettings.SuiteCombinations));
            Assert.Equal(new[] { 1, 2 }, kept.SystemsToRun.Select(s => s.SystemID));
            // Only the row tagged with kept remains, and both that row and the suite list's row
            // end up selected.
            Assert.Same(kept, Assert.Single(combos.Items.Cast<ListViewItem>()).Tag);
            Assert.True(combos.Items[0].Selected);
            Assert.True(suiteCombos.Items[0].Selected);
        }

        /// <summary>
        /// Opens the stock-set dialog on setPath with callbacks that supply the host data: the
        /// *.set files in the folder sorted by name, three known symbols, one phantom system
        /// "Hedge" and a false export-folder check. Every rename the dialog reports is appended to
        /// renames. Initialize and RefreshPhantomSystems are called here so the grid and the
        /// phantom list are filled before a test touches them.
        /// </summary>
        private static DialogStockSelector OpenStockSets(string setPath, List<(string, string)> renames)
        {
            string folder = Path.GetDirectoryName(setPath);
            var dialog = new DialogStockSelector(setPath, true)
            {
                OnGetAllStockSets = () => Directory.GetFiles(folder, "*.set").Select(Path.GetFileName).OrderBy(n => n).ToList(),
                OnGetAllNDUSymbols = () => new ConcurrentDictionary<int, string>(new Dictionary<int, string> { { 1, "AAPL" }, { 2, "MSFT" }, { 3, "TSLA" } }),
                OnGetPhantomSystems = () => new List<string> { "Hedge" },
                OnCheckStockExportFolder = s => false,
                OnSetNameChange = (oldName, newName) => renames.Add((oldName, newName)),
            };
            dialog.Initialize();
            dialog.RefreshPhantomSystems();
            return dialog;
        }

        /// <summary>
        /// Returns the first-column values of the grid rows, skipping the new-row placeholder.
        /// </summary>
        private static List<string> Rows(DialogStockSelector dialog)
        {
            return Drive.Get<DataGridView>(dialog, "dgStocksSetList").Rows.Cast<DataGridViewRow>()
                .Where(r => !r.IsNewRow).Select(r => (string)r.Cells[0].Value).ToList();
        }

        [Fact]
        public void StockSetSymbolsAreAddedFilteredRemovedAndSaved()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "Stock Sets");
            Directory.CreateDirectory(folder);
            string setA = Path.Combine(folder, "A.set");
            // The file pads MSFT with spaces and ends in a blank line; loading is expected to trim
            // and drop these, giving exactly AAPL and MSFT.
            File.WriteAllLines(setA, new[] { "AAPL", " MSFT ", "" });
            var renames = new List<(string, string)>();
            DialogStockSelector dialog = OpenStockSets(setA, renames);
            Assert.Equal(new[] { "AAPL", "MSFT" }, Rows(dialog));

            var box = Drive.Get<TextBox>(dialog, "txtStockName");
            box.Text = "TSLA";
            Drive.Click(dialog, "btnAddStock_Click");
            // NOSUCH is not among the known symbols, so a "Not Found" box appears, is answered No,
            // and no row is added.
            using (var answer = new ModalAnswer("No"))
            {
                box.Text = "NOSUCH";
                Drive.Click(dialog, "btnAddStock_Click");
                Assert.Equal(new[] { "Not Found" }, answer.Captions);
            }
            // Double-clicking a phantom system adds it as a row with the "@@" prefix.
            Drive.Select(Drive.Get<ListView>(dialog, "listViewPhantomSystems"), 0);
            Drive.Click(dialog, "listViewPhantomSystems_DoubleClick");
            Assert.Equal(new[] { "AAPL", "MSFT", "TSLA", "@@Hedge" }, Rows(dialog));

            // Text in the symbol box filters the grid: "sl" matches only TSLA, ignoring case.
            box.Text = "sl";
            Assert.Equal(new[] { "TSLA" }, Rows(dialog));
            box.Text = "";
            var grid = Drive.Get<DataGridView>(dialog, "dgStocksSetList");
            // Clicking the action cell of row 1 (MSFT) removes that symbol.
            Drive.Call(dialog, "dgStocksSetList_CellContentClick", null, new DataGridViewCellEventArgs(grid.Columns["columnAction"].Index, 1));

            // The saved file holds the remaining rows in grid order, and no rename is reported
            // because the set name did not change.
            Drive.Modal(dialog, () => Drive.Click(dialog, "btnSaveStockSet_Click"));
            Assert.Equal(new[] { "AAPL", "TSLA", "@@Hedge" }, File.ReadAllLines(setA));
            Assert.Empty(renames);
        }

        [Fact]
        public void StockSetFilesAreCreatedCopiedRenamedAndDeleted()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "Stock Sets");
            Directory.CreateDirectory(folder);
            string setA = Path.Combine(folder, "A.set");
            File.WriteAllLines(setA, new[] { "AAPL" });
            var renames = new List<(string, string)>();
            DialogStockSelector dialog = OpenStockSets(setA, renames);

            // The add action and the copy action each show one box, and both are answered OK.
            using (new ModalAnswer("OK", "OK"))
            {
                Drive.Click(dialog, "picAddNewStockSet_Click");
                // A new set is named "New " followed by the current set's file name.
                Assert.Equal(Path.Combine(folder, "New A.set"), dialog.StockSettFilePath);
                // Points the dialog back at A.set and reinitializes it, so the copy is made from A
                // and not from the new set.
                dialog.StockSettFilePath = setA;
                dialog.Initialize();
                Drive.Click(dialog, "picCopyStockSet_Click");
            }
            Assert.Equal(Path.Combine(folder, "Copy of A.set"), dialog.StockSettFilePath);
            Assert.Equal(new[] { "AAPL" }, File.ReadAllLines(dialog.StockSettFilePath));

            // Typing a new name into the set combo and saving renames the copy: the old file goes
            // away, B.set holds its contents, and the callback receives the old and new file
            // names.
            Drive.Get<ComboBox>(dialog, "cbSystemsStockSetList").Text = "B";
            Drive.Modal(dialog, () => Drive.Click(dialog, "btnSaveStockSet_Click"));
            Assert.False(File.Exists(Path.Combine(folder, "Copy of A.set")));
            Assert.Equal(new[] { "AAPL" }, File.ReadAllLines(Path.Combine(folder, "B.set")));
            Assert.Equal(("Copy of A.set", "B.set"), renames.Last());

            // Reopens the dialog on B.set. Deleting it after a Yes switches the dialog to A.set
            // and reports the switch through the rename callback as (B.set, A.set).
            dialog = OpenStockSets(Path.Combine(folder, "B.set"), renames);
            using (new ModalAnswer("Yes"))
                Drive.Click(dialog, "picDeleteStock_Click");
            Assert.False(File.Exists(Path.Combine(folder, "B.set")));
            Assert.Equal(("B.set", "A.set"), renames.Last());
            Assert.Equal(setA, dialog.StockSettFilePath);
            Assert.DoesNotContain("B.set", Drive.Get<ComboBox>(dialog, "cbSystemsStockSetList").Items.Cast<string>());
        }

        [Fact]
        public void AStockSetThatCannotBeSavedKeepsItsEditsAndSaysSo()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "Stock Sets");
            Directory.CreateDirectory(folder);
            string setA = Path.Combine(folder, "A.set");
            File.WriteAllLines(setA, new[] { "AAPL" });
            // B.set gives the set combo another set to switch to.
            File.WriteAllLines(Path.Combine(folder, "B.set"), new[] { "MSFT" });
            DialogStockSelector dialog = OpenStockSets(setA, new List<(string, string)>());
            Drive.Get<TextBox>(dialog, "txtStockName").Text = "TSLA";
            Drive.Click(dialog, "btnAddStock_Click");
            File.Delete(setA);
            Directory.CreateDirectory(setA); // the set can no longer be written

            using (var answer = new ModalAnswer("Yes", "OK", "Yes", "OK"))
            {
                // Switching sets with unsaved edits asks to save; after Yes the save fails and an
                // Error box follows, and the dialog stays on A with its edits. Closing the dialog
                // repeats the same Confirm and Error pair.
                Drive.Get<ComboBox>(dialog, "cbSystemsStockSetList").SelectedItem = "B.set";
                Assert.Equal(setA, dialog.StockSettFilePath);
                Assert.Equal(new[] { "AAPL", "TSLA" }, Rows(dialog));
                Drive.Modal(dialog, () => dialog.Close());
                Assert.Equal(new[] { "Confirm", "Error", "Confirm", "Error" }, answer.Captions);
            }
        }

        [Fact]
        public void TheLastStockSetIsNotDeleted()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "Stock Sets");
            Directory.CreateDirectory(folder);
            string setA = Path.Combine(folder, "A.set");
            File.WriteAllLines(setA, new[] { "AAPL" });
            DialogStockSelector dialog = OpenStockSets(setA, new List<(string, string)>());

            // With A.set as the only set, delete shows a Warning, and the file stays.
            using (var answer = new ModalAnswer("OK"))
            {
                Drive.Click(dialog, "picDeleteStock_Click");
                Assert.Equal(new[] { "Warning" }, answer.Captions);
            }
            Assert.True(File.Exists(setA));
        }
    }
}
