using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CyneVex.Indicators;
using CyneVex.Managers;
using CyneVex.Wizard;
using Xunit;

namespace CyneVex.Tests
{
    [Collection("Suites")]
    public class WizardTests : IDisposable
    {
        private readonly string folderFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "templatesFolder.txt");
        private readonly SettingsManager manager = new SettingsManager { CurrentSettings = new Settings() };

        public WizardTests()
        {
            WizardManager.SaveTemplatesFolder(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "Templates"));
            manager.CurrentSettings.Systems.Add(new SystemSettings { SystemID = 4, SystemName = "Alpha" });
        }

        public void Dispose()
        {
            File.Delete(folderFile);
        }

        // Exports a system as a template the way Form1's "Export as a template" does.
        private void ExportTemplate(SystemSettings system)
        {
            string folder = WizardManager.GetTemplatesFolder();
            Directory.CreateDirectory(folder);
            manager.SaveSystemAsTemplate(system, Path.Combine(folder, system.SystemName + ".json"));
        }

        private void ExportTemplates()
        {
            ExportTemplate(new SystemSettings
            {
                SystemID = 1, SystemName = "Trend Following Long", Direction = Direction.Long, SystemSetPath = "SP500.set",
                EntryOrderType = new OrderTypeSetting { PropertyName = "Limit", PropertyValue = 2 },
                EntryIndicators = new List<IndicatorSetting> { new IndicatorSetting { Type = IndicatorType.SMA, LookBack = 200 } },
                StopIndicators = new List<IndicatorSetting> { new IndicatorSetting { Type = IndicatorType.ATRStop, LookBack = 14, Value = 3 } },
            });
            ExportTemplate(new SystemSettings
            {
                SystemID = 2, SystemName = "Mean Reversion Short", Direction = Direction.Short, SystemSetPath = "SP500.set",
                EntryIndicators = new List<IndicatorSetting> { new IndicatorSetting { Type = IndicatorType.RSI, LookBack = 2 } },
                StopIndicators = new List<IndicatorSetting> { new IndicatorSetting { Type = IndicatorType.PercentStop, Value = 20 } },
            });
            ExportTemplate(new SystemSettings { SystemID = 3, SystemName = "Mean Reversion Long", Direction = Direction.Long });
        }

        private static IEnumerable<Control> All(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control child in All(c)) yield return child;
            }
        }

        private static void Check(Form form, string radio) => All(form).OfType<RadioButton>().Single(r => r.Text.StartsWith(radio)).Checked = true;

        private static void Next(Form form) => Drive.Get<Button>(form, "nextButton").PerformClick();

        private static void PickTemplate(Form form, string name)
        {
            ComboBox combo = All(form).OfType<ComboBox>().Single(c => c.Visible);
            combo.SelectedIndex = combo.Items.IndexOf(name);
        }

        [Fact]
        public void TemplateModeCreatesTheExportedSystemAsItIs()
        {
            ExportTemplates();
            var wizard = new WizardForm(manager.CurrentSettings);
            Drive.Modal(wizard, () =>
            {
                Check(wizard, "Use a template");
                PickTemplate(wizard, "Trend Following Long");
                Next(wizard);
            });

            Assert.Equal(DialogResult.OK, wizard.DialogResult);
            SystemSettings system = wizard.CreatedSystem;
            Assert.Equal("Trend Following Long", system.SystemName);
            Assert.Equal(5, system.SystemID);
            Assert.Equal("Limit", system.EntryOrderType.PropertyName);
            Assert.Equal(2, system.EntryOrderType.PropertyValue);
            Assert.Equal(200, system.EntryIndicators.Single().LookBack);
            Assert.Equal(3, system.StopIndicators.Single().Value);
            Assert.Equal("SP500.set", system.SystemSetPath);
        }

        [Fact]
        public void WizardModeAppliesTheChosenStrategyToTheFilteredTemplate()
        {
            ExportTemplates();
            var wizard = new WizardForm(manager.CurrentSettings);
            List<string> offered = null;
            Drive.Modal(wizard, () =>
            {
                Next(wizard);
                Next(wizard);
                Check(wizard, "Mean Reversion");
                Check(wizard, "Short");
                Next(wizard);
                offered = All(wizard).OfType<ComboBox>().Single(c => c.Visible).Items.Cast<string>().ToList();
                PickTemplate(wizard, "Mean Reversion Short");
                Next(wizard);
            });

            Assert.Equal(new[] { "Mean Reversion Short" }, offered);
            SystemSettings system = wizard.CreatedSystem;
            Assert.Equal(Direction.Short, system.Direction);
            Assert.Equal(5, system.EntryIndicators.Single().LookBack);               // RSI period of the Days horizon
            Assert.Equal(5, system.ExitIndicators.Single(i => i.Type == IndicatorType.TimedExit).LookBack);
            Assert.Equal(7.5f, system.StopIndicators.Single().Value);                // Moderate risk
            Assert.Equal(10, system.EquityManagerIndicators.MaxEntryOrders);
            Assert.Equal("NASDAQ100.set", system.SystemSetPath);
            Assert.Equal(IndexOnlyEnum.NASDAQ100, system.IndexOnlySetting);
            Assert.Equal(10f, system.SlippageMOP);
        }

        [Fact]
        public void AnEmptyTemplatesFolderCreatesNothing()
        {
            Assert.Empty(WizardManager.GetAvailableTemplateNames());
            Assert.Null(WizardManager.LoadTemplate("Trend Following Long"));

            var wizard = new WizardForm(manager.CurrentSettings);
            List<string> captions = null;
            Drive.Modal(wizard, () =>
            {
                Check(wizard, "Use a template");
                using (var answer = new ModalAnswer("OK"))
                {
                    Next(wizard);
                    captions = answer.Captions;
                }
                Assert.True(wizard.Visible);
            });

            Assert.Empty(captions);
            Assert.Null(wizard.CreatedSystem);
        }
    }
}
