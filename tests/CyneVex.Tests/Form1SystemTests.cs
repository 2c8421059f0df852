/*
 * Checks the editing of the suite's systems in the main window: adding a blank system or one from
 * a wizard template, copying, deleting through the selection dialog, locking, sorting with
 * allocation, setting a system calendar, refusing a duplicate name and editing a system's stock
 * set. Each test starts a harness on a suite named "mine" and drives any dialog the window opens
 * through a callback given to OnDialog. Results are read from the systems list, the in-memory
 * suite and the saved mine.config.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CyneVex.ImportExport;
using CyneVex.StartEndDate;
using CyneVex.ui;
using CyneVex.Wizard;
using Xunit;

namespace CyneVex.Tests
{
    [Collection("Suites")]
    public class Form1SystemTests
    {
        /// <summary>
        /// Returns the system names in the order the list shows them, read from each item's Tag.
        /// </summary>
        private static string[] Names(Form1Harness program)
        {
            return program.Get<ListView>("lvSystems").Items.Cast<ListViewItem>().Select(i => ((SystemSettings)i.Tag).SystemName).ToArray();
        }

        private static Form1Harness Started(params string[] systems) => Form1Harness.WithSuite(systems);

        [Fact]
        public void AddBlankSystemAndCopyTheSelectedOne()
        {
            using (var program = Started("Alpha"))
            {
                program.Click("picSuiteAddSystem");
                // The add picture opens a menu, and this picks its "Blank System" entry.
                Form1Harness.ClickMenu("Blank System");
                Assert.Equal(new[] { "Alpha", "New System" }, Names(program));
                Assert.Equal("New System", program.Get<TextBox>("textSystemName").Text);

                program.Click("picSuiteCopySystem");
                // The new system became the selected one, so the copy is of it and gets the
                // "_COPY" suffix.
                Assert.Equal(new[] { "Alpha", "New System", "New System_COPY" }, Names(program));
            }
        }

        [Fact]
        public void AddSystemByWizardFromATemplate()
        {
            // A fresh folder under the temp path holds the one template.
            string templates = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            using (var program = Started("Alpha"))
            try
            {
                WizardManager.SaveTemplatesFolder(templates);
                Directory.CreateDirectory(templates);
                new Managers.SettingsManager().SaveSystemAsTemplate(new SystemSettings { SystemID = 1, SystemName = "Trend" }, Path.Combine(templates, "Trend.json"));

                program.Click("picSuiteAddSystem");
                using (Form1Harness.OnDialog<WizardForm>(w =>
                {
                    // Choosing the template option makes its combo the only visible one, so Single
                    // finds it.
                    Form1Harness.Find<RadioButton>(w).Single(r => r.Text.StartsWith("Use a template")).Checked = true;
                    ComboBox combo = Form1Harness.Find<ComboBox>(w).Single(c => c.Visible);
                    combo.SelectedIndex = combo.Items.IndexOf("Trend");
                    Drive.Get<Button>(w, "nextButton").PerformClick();
                }))
                    Form1Harness.ClickMenu("Use Wizard...");

                Assert.Equal(new[] { "Alpha", "Trend" }, Names(program));
            }
            finally
            {
                // templatesFolder.txt is deleted from the base directory so the chosen template
                // folder does not carry into other tests; this runs before the program is
                // disposed.
                File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "templatesFolder.txt"));
            }
        }

        [Fact]
        public void DeleteTheChosenSystemsAndSave()
        {
            using (var program = Started("Alpha", "Beta"))
            {
                using (new ModalAnswer("Yes"))
                using (Form1Harness.OnDialog<DeleteSystems>(d =>
                {
                    // The first row, Alpha, is moved to the delete list and deleted; the "Yes"
                    // answer confirms it.
                    Drive.Select(Drive.Get<ListView>(d, "lvSystemsToSelect"), 0);
                    Drive.Click(d, "BtnMoveSelected_Click");
                    Drive.Click(d, "BtnDelete_Click");
                }))
                    program.Click("picSuiteDeleteSystem");

                Assert.Equal(new[] { "Beta" }, Names(program));
                // The suite file no longer names Alpha, so the delete was saved.
                Assert.DoesNotContain("Alpha", File.ReadAllText(Path.Combine(program.Folder, "SavedSuites", "mine.config")));
            }
        }

        [Fact]
        public void LockDisablesEditingAndIsSavedUnlockEnablesIt()
        {
            using (var program = Started("Alpha"))
            {
                // The picture and the label both toggle the lock; the lock is written to the file
                // at once.
                program.Click("picLockUnlockSystem");
                Assert.True(program.Suite.Systems[0].LockedForEdition);
                Assert.False(program.Get<TableLayoutPanel>("tableAddEditSystem").Enabled);
                Assert.Contains("\"LockedForEdition\": true", File.ReadAllText(Path.Combine(program.Folder, "SavedSuites", "mine.config")));

                program.Click("lbLockUnlockSystem");
                Assert.False(program.Suite.Systems[0].LockedForEdition);
                Assert.True(program.Get<TableLayoutPanel>("tableAddEditSystem").Enabled);
            }
        }

        [Fact]
        public void SortAndAllocateReordersAndSetsThePercents()
        {
            using (var program = Started("Beta", "Alpha"))
            {
                using (Form1Harness.OnDialog<SortAndAllocation>(d =>
                {
                    // Sorting by name puts Alpha first, and its third cell, the percent, is set to
                    // 40 before OK.
                    Form1Harness.Press(d, "btnSortByName");
                    Form1Harness.Find<DataGridView>(d).Single().Rows[0].Cells[2].Value = "40";
                    Form1Harness.Press(d, "btnOK");
                }))
                    program.Click("picSortSystems");

                Assert.Equal(new[] { "Alpha", "Beta" }, Names(program));
                // The suite is reordered too, and Alpha's percent is 40.
                Assert.Equal(40, program.Suite.Systems[0].PercentEquity);
            }
        }

        [Fact]
        public void CalendarOfTheSelectedSystemIsSavedAndMarksTheButton()
        {
            using (var program = Started("Alpha"))
            {
                using (Form1Harness.OnDialog<StartEndDateSystems>(d =>
                {
                    // The first picker is the start and the last the end; Add stores the range and
                    // OK closes the dialog.
                    Form1Harness.Find<DateTimePicker>(d).First().Value = new DateTime(2021, 1, 4);
                    Form1Harness.Find<DateTimePicker>(d).Last().Value = new DateTime(2021, 6, 30);
                    Form1Harness.Press(d, "btnAdd");
                    Form1Harness.Press(d, "btnOK");
                }))
                    program.Click("btnSetSystemCalendar");

                var range = program.Suite.Systems[0].StartEndDateCollection.Single();
                Assert.Equal(new DateTime(2021, 6, 30), range.EndDate);
                // A system with a calendar gets the YellowGreen button, and the end date is saved
                // as 2021-06-30 text.
                Assert.Equal(System.Drawing.Color.YellowGreen, program.Get<Button>("btnSetSystemCalendar").BackColor);
                Assert.Contains("2021-06-30", File.ReadAllText(Path.Combine(program.Folder, "SavedSuites", "mine.config")));
            }
        }

        [Fact]
        public void ADuplicateSystemNameIsRefusedAndRolledBack()
        {
            using (var program = Started("Alpha", "Beta"))
            {
                TextBox name = program.Get<TextBox>("textSystemName");
                // "beta" differs from "Beta" only in case and is still refused, so the name check
                // ignores case.
                name.Text = "beta";
                using (var boxes = new ModalAnswer("OK"))
                {
                    // The leave handler is called directly with the name box as sender, as if
                    // focus left it.
                    program.Call("textKeltnerDays_Leave", name, EventArgs.Empty);
                    Assert.Equal(new[] { "Invalid name" }, boxes.Captions);
                }
                // The box falls back to the old name and the suite keeps both names unchanged.
                Assert.Equal("Alpha", name.Text);
                Assert.Equal(new[] { "Alpha", "Beta" }, program.Suite.Systems.Select(s => s.SystemName));
            }
        }

        [Fact]
        public void EditTheStockSetOfTheSystem()
        {
            // The set file is placed in the Stock Sets folder beside the executable, where the
            // editor looks for it.
            string folder = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Stock Sets");
            string set = Path.Combine(folder, "form1-test.set");
            Directory.CreateDirectory(folder);
            File.WriteAllLines(set, new[] { "AAPL" });
            try
            {
                using (var program = Started("Alpha"))
                {
                    ComboBox sets = program.Get<ComboBox>("comSystemStockSetList");
                    // The set is added to the combo only if the list does not already hold it.
                    if (!sets.Items.Contains("form1-test.set")) sets.Items.Add("form1-test.set");
                    sets.SelectedItem = "form1-test.set";
                    program.Get<TextBox>("textStockPath").Text = Path.Combine(program.Folder, "Data");
                    using (new ModalAnswer("Yes"))
                    using (Form1Harness.OnDialog<DialogStockSelector>(d =>
                    {
                        // MSFT is added in the selector and the set is saved; the "Yes" answer
                        // confirms the box that follows.
                        Drive.Get<TextBox>(d, "txtStockName").Text = "MSFT";
                        Drive.Click(d, "btnAddStock_Click");
                        Drive.Click(d, "btnSaveStockSet_Click");
                    }))
                        program.Click("btnEditStockSet");
                }
                // Sorted so only the two stocks are compared, not the order in the file.
                Assert.Equal(new[] { "AAPL", "MSFT" }, File.ReadAllLines(set).OrderBy(s => s));
            }
            finally
            {
                File.Delete(set);
            }
        }
    }
}
