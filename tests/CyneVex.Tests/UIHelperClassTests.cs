using System.Linq;
using System.Windows.Forms;
using CyneVex.Managers;
using Xunit;

namespace CyneVex.Tests
{
    /// <summary>The suite and system tabs as Form1 drives them through UIHelperClass.</summary>
    [Collection("Suites")]
    public class UIHelperClassTests
    {
        private static (Form form, UIHelperClass helper, SettingsManager manager) Screen()
        {
            var form = new Form();
            var list = new ListView { Name = "lvSystems", View = View.Details, MultiSelect = false };
            list.Columns.Add("System");
            list.Columns.Add("Lock");
            form.Controls.AddRange(new Control[] { list, new TextBox { Name = "textSystemName" }, new TextBox { Name = "textStartDate" },
                new TextBox { Name = "textEndDate" }, new CheckBox { Name = "chUseAllDays" }, new TextBox { Name = "textPercentEquity" } });
            var manager = new SettingsManager { CurrentSettings = new Settings() };
            manager.CurrentSettings.Systems.Add(new SystemSettings { SystemID = 1, SystemName = "A", PercentEquity = 40 });
            manager.CurrentSettings.Systems.Add(new SystemSettings { SystemID = 5, SystemName = "B" });
            form.Show();
            return (form, new UIHelperClass(form), manager);
        }

        [Fact]
        public void CopySystem_IsListedAfterItsSourceWithANewIDAndName()
        {
            var (form, helper, manager) = Screen();
            var list = (ListView)form.Controls["lvSystems"];
            helper.FillSystems(manager.CurrentSettings);
            list.Items[0].Selected = true;

            var copy = helper.CopySystem(manager, manager.CurrentSettings.Systems[0]);
            helper.FillSystems(manager.CurrentSettings);

            Assert.Equal(6, copy.SystemID);
            Assert.Equal(new[] { "A", "A_COPY", "B" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
            Assert.Equal(40f, ((SystemSettings)list.Items[1].Tag).PercentEquity);
            Assert.Equal("A", list.SelectedItems[0].Text);
            Assert.Equal("New System", helper.AddNewSystem(manager).SystemName);
        }

        [Fact]
        public void SuiteTab_AllBarsEndDateAndEditsReachTheModel()
        {
            var (form, helper, manager) = Screen();
            var global = manager.CurrentSettings.GlobalSettings;
            global.StartDate = new System.DateTime(2001, 2, 3);
            global.EndDate = System.DateTime.MaxValue.Date;
            helper.FillSuiteSettings(manager.CurrentSettings);

            Assert.Equal("2001-02-03", form.Controls["textStartDate"].Text);
            Assert.Equal("All Bars", form.Controls["textEndDate"].Text);
            form.Controls["textStartDate"].Text = "2005-01-31";
            helper.ReadSuiteSettings(manager.CurrentSettings);
            Assert.Equal(new System.DateTime(2005, 1, 31), global.StartDate);
            Assert.Equal(System.DateTime.MaxValue.Date, global.EndDate);
        }
    }
}
