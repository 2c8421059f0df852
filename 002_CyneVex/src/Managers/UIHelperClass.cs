using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Windows.Forms;
using CyneVex.Indicators;

namespace CyneVex.Managers
{
    /// <summary>
    /// Binds the main window's suite and system tabs to the suite model: fills the controls from
    /// the settings and reads them back. Controls are found by name under the form, so a missing
    /// control is skipped. Only the model members that exist are bound: the suite's start/end date
    /// ("All Bars" = no end), futures data folders and update server, and the system's name, stock set, percent of
    /// equity, direction and phantom flag.
    /// </summary>
    public class UIHelperClass
    {
        private const string DateFormat = "yyyy-MM-dd";
        private const string AllBars = "All Bars";
        private readonly Control form;
        private Settings settings;

        public UIHelperClass(Control form)
        {
            this.form = form;
            UIConverter = new UIConverter(this);
        }

        public UIConverter UIConverter { get; }

        /// <summary>The suite of the running backtest.</summary>
        public Suite CurrentSuite { get; set; }

        internal T Get<T>(string name) where T : Control
        {
            return form.Controls.Find(name, true).FirstOrDefault() as T;
        }

        /// <summary>Lists the systems (not their steps) in lvSystems, keeping the selected system selected.</summary>
        public void FillSystems(Settings settings)
        {
            this.settings = settings;
            var list = Get<ListView>("lvSystems");
            if (list == null) return;
            var selected = list.SelectedItems.Count > 0 ? (list.SelectedItems[0].Tag as SystemSettings)?.SystemID : null;
            list.BeginUpdate();
            list.Items.Clear();
            ListViewItem reselect = null;
            foreach (var system in settings.Systems.Where(s => s.StepID == 0))
            {
                var item = new ListViewItem(new[] { system.SystemName, system.LockedForEdition ? "🔒" : "" }) { Tag = system };
                list.Items.Add(item);
                if (system.SystemID == selected) reselect = item;
            }
            list.EndUpdate();
            EnableDisableSystem(settings);
            if (reselect != null) reselect.Selected = true;
        }

        /// <summary>Fills the suite's global settings, and the systems list when it shows another suite.</summary>
        public void FillSuiteSettings(Settings settings)
        {
            this.settings = settings;
            var global = settings.GlobalSettings;
            SetText("textStartDate", global.StartDate.ToString(DateFormat, CultureInfo.InvariantCulture));
            bool allBars = global.EndDate == DateTime.MaxValue.Date;
            var useAllDays = Get<CheckBox>("chUseAllDays");
            if (useAllDays != null) useAllDays.Checked = allBars;
            SetText("textEndDate", allBars ? AllBars : global.EndDate.ToString(DateFormat, CultureInfo.InvariantCulture));
            SetText("textFuturesAdjustedPath", global.FuturesAdjustedPath);
            SetText("textFuturesUnAdjustedPath", global.FuturesUnAdjustedPath);
            SetText("textUpgradeServerPath", global.UpgradeServerPath);
            var list = Get<ListView>("lvSystems");
            if (list != null && !list.Items.Cast<ListViewItem>().Select(i => i.Tag).SequenceEqual(settings.Systems.Where(s => s.StepID == 0)))
                FillSystems(settings);
        }

        public void FillSystemsTab(Settings settings, SystemSettings system)
        {
            this.settings = settings;
            var sets = Get<ComboBox>("comSystemStockSetList");
            if (sets != null && sets.Items.Count == 0) UIConverter.ReloadGlobalSetsMouseClick(null, null);
            SetText("textSystemName", system.SystemName);
            SetText("comSystemStockSetList", system.SystemSetPath);
            SetText("textStockPath", Path.Combine(UIConverter.StockSetsFolder, system.SystemSetPath ?? ""));
            SetText("textPercentEquity", system.PercentEquity.ToString(CultureInfo.CurrentCulture));
            SetText("comDirection", system.Direction.ToString());
            SetText("comPhantomSystem", system.PhantomSystem ? "Yes" : "No");
        }

        public void ReadSuiteSettings(Settings settings)
        {
            var global = settings.GlobalSettings;
            if (DateTime.TryParseExact(Get<TextBox>("textStartDate")?.Text, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var start))
                global.StartDate = start;
            var endText = Get<TextBox>("textEndDate")?.Text;
            if (endText == AllBars)
                global.EndDate = DateTime.MaxValue.Date;
            else if (DateTime.TryParseExact(endText, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var end))
                global.EndDate = end;
            var adjusted = Get<TextBox>("textFuturesAdjustedPath");
            if (adjusted != null) global.FuturesAdjustedPath = adjusted.Text.Trim();
            var unadjusted = Get<TextBox>("textFuturesUnAdjustedPath");
            if (unadjusted != null) global.FuturesUnAdjustedPath = unadjusted.Text.Trim();
            var server = Get<TextBox>("textUpgradeServerPath");
            if (server != null) global.UpgradeServerPath = server.Text.Trim();
        }

        public void ReadSystemsTab(Settings settings, SystemSettings system)
        {
            var name = Get<TextBox>("textSystemName")?.Text.Trim();
            if (!string.IsNullOrEmpty(name)) system.SystemName = name;
            var set = Get<ComboBox>("comSystemStockSetList");
            if (set != null) system.SystemSetPath = set.Text;
            if (float.TryParse(Get<TextBox>("textPercentEquity")?.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out var percent))
                system.PercentEquity = percent;
            if (Enum.TryParse(Get<ComboBox>("comDirection")?.Text, out Direction direction))
                system.Direction = direction;
            var phantom = Get<ComboBox>("comPhantomSystem");
            if (phantom != null) system.PhantomSystem = phantom.Text == "Yes";
            var row = Get<ListView>("lvSystems")?.Items.Cast<ListViewItem>().FirstOrDefault(i => i.Tag == system);
            if (row != null) row.Text = system.SystemName;
        }

        /// <summary>
        /// Shows in lvSystems which systems run in the suite: those of a combo set to run in the suite
        /// are black, the others grey.
        /// </summary>
        public void EnableDisableSystem(Settings settings)
        {
            var running = new HashSet<int>((settings.SuiteCombinations ?? new List<SuiteCombo>())
                .Where(c => c.isRunInSuite).SelectMany(c => c.SystemsToRun).Select(s => s.SystemID));
            var list = Get<ListView>("lvSystems");
            if (list == null) return;
            foreach (ListViewItem item in list.Items)
            {
                if (item.Tag is SystemSettings system)
                    item.ForeColor = running.Contains(system.SystemID) ? Color.Black : Color.Gray;
            }
        }

        /// <summary>
        /// The phantom settings link only for a phantom system; the suite-combo equity list only when
        /// the suite has combos.
        /// </summary>
        public void ManagePanelsVisibility()
        {
            var phantomLink = Get<Control>("lbPhantomAdvancedSettings");
            if (phantomLink != null) phantomLink.Visible = Get<ComboBox>("comPhantomSystem")?.Text == "Yes";
            bool hasCombos = settings?.SuiteCombinations != null && settings.SuiteCombinations.Count > 0;
            foreach (var name in new[] { "labelShowHideBySuiteComboEquities", "chBoxListBySuiteCombos" })
            {
                var control = Get<Control>(name);
                if (control != null) control.Visible = hasCombos;
            }
        }

        /// <summary>Adds a blank system with the next free SystemID and a new name.</summary>
        public SystemSettings AddNewSystem(SettingsManager manager)
        {
            var systems = manager.CurrentSettings.Systems;
            var system = new SystemSettings
            {
                SystemID = NextSystemID(systems),
                SystemName = UniqueName(manager, "New System"),
                SystemSetPath = UIConverter.GetAllStockSets().FirstOrDefault()
            };
            systems.Add(system);
            return system;
        }

        /// <summary>Adds a copy of the system (a JSON round trip) after it, with the next free SystemID and a "_COPY" name.</summary>
        public SystemSettings CopySystem(SettingsManager manager, SystemSettings source)
        {
            var systems = manager.CurrentSettings.Systems;
            var copy = JsonSerializer.Deserialize<SystemSettings>(JsonSerializer.Serialize(source));
            copy.SystemID = NextSystemID(systems);
            copy.SystemName = UniqueName(manager, source.SystemName + "_COPY");
            systems.Insert(systems.IndexOf(source) + 1, copy);
            return copy;
        }

        private static int NextSystemID(List<SystemSettings> systems)
        {
            return systems.Count == 0 ? 1 : systems.Max(s => s.SystemID) + 1;
        }

        private static string UniqueName(SettingsManager manager, string name)
        {
            var unique = name;
            for (int i = 2; !manager.IsSystemNameUnique(unique); i++) unique = name + " " + i;
            return unique;
        }

        private void SetText(string name, string text)
        {
            var control = Get<Control>(name);
            if (control != null) control.Text = text ?? "";
        }
    }

    /// <summary>The stock sets (*.set in the "Stock Sets" folder beside the program) offered to the systems.</summary>
    public class UIConverter
    {
        private readonly UIHelperClass helper;

        public UIConverter(UIHelperClass helper)
        {
            this.helper = helper;
        }

        public static string StockSetsFolder => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Stock Sets");

        public List<string> GetAllStockSets()
        {
            return Directory.Exists(StockSetsFolder)
                ? Directory.GetFiles(StockSetsFolder, "*.set").Select(Path.GetFileName).OrderBy(n => n, StringComparer.OrdinalIgnoreCase).ToList()
                : new List<string>();
        }

        /// <summary>Reloads the stock-set list of the system tab, keeping its text.</summary>
        public void ReloadGlobalSetsMouseClick(object sender, EventArgs e)
        {
            var sets = helper.Get<ComboBox>("comSystemStockSetList");
            if (sets == null) return;
            var text = sets.Text;
            sets.Items.Clear();
            sets.Items.AddRange(GetAllStockSets().ToArray<object>());
            sets.Text = text;
        }
    }
}
