/*
 * Drives the main form through Form1Harness to add, copy, rename, delete, sort and allocate suite
 * combos, and to push a combo's system settings into the main suite. Each test opens the form on a
 * suite built from the given system names, then checks both the lvSuiteCombos list and
 * program.Suite. Any dialog the form opens during a click is handled by the callback registered
 * with Form1Harness.OnDialog for that using block, which fills in fields and presses btnOK.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using CyneVex.AddSuiteLab;
using Xunit;

namespace CyneVex.Tests
{
    [Collection("Suites")]
    public class Form1ComboTests
    {
        /// <summary>
        /// Returns the combo names in list-view order.
        /// </summary>
        private static string[] Combos(Form1Harness program)
        {
            return program.Get<ListView>("lvSuiteCombos").Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
        }

        /// <summary>
        /// Finds the row whose text matches exactly; Single throws if no row or several rows match.
        /// </summary>
        private static ListViewItem Combo(Form1Harness program, string name)
        {
            return program.Get<ListView>("lvSuiteCombos").Items.Cast<ListViewItem>().Single(i => i.Text == name);
        }

        // Adds a combo "Pair" holding the first system at 60 %.
        private static void AddPair(Form1Harness program)
        {
            // The handler is active only while the add button's click runs. Grid row 0 is the
            // first system: cell 0 ticks it and cell 3 takes its percentage as text.
            using (Form1Harness.OnDialog<AddSuiteComboNew>(d =>
            {
                Drive.Get<TextBox>(d, "textName").Text = "Pair";
                DataGridView grid = Form1Harness.Find<DataGridView>(d).Single();
                grid.Rows[0].Cells[0].Value = true;
                grid.Rows[0].Cells[3].Value = "60";
                Form1Harness.Press(d, "btnOK");
            }))
                program.Click("butSuiteAddCombo");
        }

        [Fact]
        public void AddCopyModifyAndDeleteSuiteCombos()
        {
            using (var program = Form1Harness.WithSuite("Alpha", "Beta"))
            {
                AddPair(program);
                SuiteCombo pair = program.Suite.SuiteCombinations.Single();
                // The 60 typed into the grid arrives as PercentEquity 60 for system 1.
                Assert.Equal(60, pair.SystemsToRun.Single(s => s.SystemID == 1).PercentEquity);
                Assert.Equal(new[] { "Pair" }, Combos(program));

                // Copying appends a combo named with a _COPY suffix.
                program.Click("butCopySuiteCombo");
                Assert.Equal(new[] { "Pair", "Pair_COPY" }, Combos(program));

                // Modify acts on the selected row (row 0, Pair) and renames that same SuiteCombo
                // object.
                Drive.Select(program.Get<ListView>("lvSuiteCombos"), 0);
                using (Form1Harness.OnDialog<AddSuiteComboNew>(d =>
                {
                    Drive.Get<TextBox>(d, "textName").Text = "Renamed";
                    Form1Harness.Press(d, "btnOK");
                }))
                    program.Click("butSuiteModifyCombo");
                Assert.Equal("Renamed", pair.Name);
                Assert.Equal(new[] { "Renamed", "Pair_COPY" }, Combos(program));

                // Delete acts on checked rows, not selected ones, after a Yes confirmation.
                Combo(program, "Pair_COPY").Checked = true;
                using (new ModalAnswer("Yes"))
                    program.Click("butSuiteDeleteCombo");
                Assert.Equal(new[] { "Renamed" }, Combos(program));
                Assert.Equal(new[] { "Renamed" }, program.Suite.SuiteCombinations.Select(c => c.Name));
            }
        }

        [Fact]
        public void SortAndAllocateSuiteCombos()
        {
            using (var program = Form1Harness.WithSuite("Alpha"))
            {
                AddPair(program);
                // button1 opens the sort-and-allocation dialog, where cell 2 of the first row sets
                // the combo's allocation.
                using (Form1Harness.OnDialog<SortAndAllocationSuiteCombo>(d =>
                {
                    Form1Harness.Find<DataGridView>(d).Single().Rows[0].Cells[2].Value = "35";
                    Form1Harness.Press(d, "btnOK");
                }))
                    program.Click("button1");
                Assert.Equal(35, program.Suite.SuiteCombinations.Single().ComboAllocation);
            }
        }

        [Fact]
        public void UpdateSystemsOfTheComboThenSendItToTheMainSuite()
        {
            using (var program = Form1Harness.WithSuite("Alpha", "Beta"))
            {
                AddPair(program);
                Drive.Select(program.Get<ListView>("lvSuiteCombos"), 0);
                // The allocation boxes in tableSuiteAllSystems may not exist right after the
                // selection, so the loop pumps messages every 20 ms, for up to 100 tries (about
                // two seconds), until the box for system 1 appears.
                TextBox percent = null;
                for (int i = 0; i < 100 && percent == null; i++)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(20);
                    percent = Form1Harness.Find<TextBox>(program.Get<Control>("tableSuiteAllSystems")).FirstOrDefault(t => t.Name.StartsWith("textSystemAllocation") && ((SystemSettings)t.Tag).SystemID == 1);
                }
                percent.Text = "25";
                // Update writes the typed 25 into the combo's entry for system 1.
                program.Click("btnUpdateSystems");
                Assert.Equal(25, program.Suite.SuiteCombinations.Single().SystemsToRun.Single().PercentEquity);

                // After a Yes, sending to the main suite enables only the combo's systems and
                // copies their percentage: Alpha is enabled at 25 and Beta is disabled.
                using (new ModalAnswer("Yes"))
                    program.Click("btnSendToMainSuite");
                Assert.Equal(new[] { true, false }, program.Suite.Systems.Select(s => s.SystemEnabled));
                Assert.Equal(25, program.Suite.Systems[0].PercentEquity);
            }
        }
    }
}
