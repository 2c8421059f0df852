using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CyneVex.Managers;

namespace CyneVex.Tests
{
    /// <summary>
    /// The started program for a test: Form1 in a fresh working folder (SavedSuites\ is relative
    /// to it), shown as Program.Main shows it. The first-run folder Form1_Load checks exists unless
    /// firstRun is set (then the test answers the e-mail dialog itself). Dispose closes the window
    /// and forgets the last suite. Use it with [Collection("Suites")].
    /// </summary>
    internal sealed class Form1Harness : IDisposable
    {
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        private readonly string previousDirectory = Environment.CurrentDirectory;

        /// <summary>The folder whose absence Form1_Load takes for a first run.</summary>
        public static string FirstRunFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "CyneVexfolder", "Data");

        public Form1 Form { get; private set; }
        public string Folder { get; }

        public Form1Harness(params string[] args) : this(false, args) { }

        public Form1Harness(bool firstRun, params string[] args) : this(firstRun)
        {
            Start(args);
        }

        /// <summary>Started on a new suite file SavedSuites\mine.config with systems of those names (quiet).</summary>
        public static Form1Harness WithSuite(params string[] systems)
        {
            var program = new Form1Harness(false);
            program.Start("--suite", program.WriteSuite("mine", systems), "--quiet");
            return program;
        }

        /// <summary>The licence level the server would have given (the stand-in refuses every login); NA forgets it.</summary>
        public static void Licence(Indicators.LicenseTypes level)
        {
            const BindingFlags Static = BindingFlags.Static | BindingFlags.NonPublic;
            typeof(License.LicenseManagerQX).GetField("instance", Static).SetValue(null, level == Indicators.LicenseTypes.NA ? null
                : System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(License.LicenseManagerQX)));
            typeof(License.LicenseManagerQX).GetField("currentLicenseLevel", Static).SetValue(null, level);
        }

        private Form1Harness(bool firstRun)
        {
            // The licence level the program reads is set by the test (a TMSElite user): the manager
            // is made without its constructor, whose login the stand-in licence server refuses.
            if (typeof(License.LicenseManagerQX).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null) == null)
                Licence(Indicators.LicenseTypes.TMSElite);
            File.Delete(SettingsManager.LastWorkableSuiteFile);
            Folder = Path.Combine(Path.GetTempPath(), "cynevex-form1-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Environment.CurrentDirectory = Folder;
            if (!firstRun)
                Directory.CreateDirectory(FirstRunFolder);
        }

        /// <summary>Starts the program again (after Close), e.g. for a second start.</summary>
        public void Start(params string[] args)
        {
            // Only this window hears the update check (windows of earlier tests stay subscribed).
            typeof(AutoUpdaterDotNET.AutoUpdater).GetField("CheckForUpdateEvent", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            Form = new Form1(args);
            Form.Show();
            Application.DoEvents();
        }

        /// <summary>A suite file in SavedSuites\ with systems of the given names (ids 1, 2, ...).</summary>
        public string WriteSuite(string name, params string[] systems)
        {
            var settings = new Settings();
            settings.GlobalSettings.StartDate = new DateTime(2020, 1, 1);
            settings.GlobalSettings.EndDate = new DateTime(2020, 12, 31);
            for (int i = 0; i < systems.Length; i++)
                settings.Systems.Add(new SystemSettings { SystemID = i + 1, SystemName = systems[i] });
            string path = Path.Combine(Folder, "SavedSuites", name + ".config");
            new SettingsManager().SaveSettings(path, settings);
            return path;
        }

        /// <summary>The suite the program holds (its settings manager's CurrentSettings).</summary>
        public Settings Suite => Get<SettingsManager>("settingsManager").CurrentSettings;

        /// <summary>A private field of Form1 (a control, the settings manager, ...).</summary>
        public T Get<T>(string name)
        {
            return (T)typeof(Form1).GetField(name, Any).GetValue(Form);
        }

        /// <summary>Clicks a control or menu item by its field name, through its wiring (also on a hidden tab).</summary>
        public void Click(string name)
        {
            object target = typeof(Form1).GetField(name, Any).GetValue(Form);
            switch (target)
            {
                case ToolStripItem item: item.PerformClick(); break;
                case Control control: typeof(Control).GetMethod("OnClick", Any).Invoke(control, new object[] { EventArgs.Empty }); break;
            }
            Application.DoEvents();
        }

        /// <summary>Clicks the item of that text on the drop-down menu that is open (e.g. after Add system).</summary>
        public static void ClickMenu(string text)
        {
            var strips = (System.Collections.Generic.List<WeakReference>)typeof(ToolStripManager).GetField("toolstrips", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            strips.Select(r => r.Target).OfType<ToolStripDropDown>().Where(d => d.Visible)
                .SelectMany(d => d.Items.Cast<ToolStripItem>()).First(i => i.Text == text).PerformClick();
            Application.DoEvents();
        }

        /// <summary>Clicks the button of a dialog that has that name or text.</summary>
        public static void Press(Form dialog, string button)
        {
            Find<Button>(dialog).First(b => b.Name == button || b.Text.Replace("&", "") == button).PerformClick();
        }

        /// <summary>Presses a key with modifiers (Keys.Control | Keys.S) on the window.</summary>
        public void Key(Keys keys)
        {
            typeof(Control).GetMethod("OnKeyDown", Any).Invoke(Form, new object[] { new KeyEventArgs(keys) });
            Application.DoEvents();
        }

        /// <summary>Calls a private method of Form1 (a handler without a control, LoadSuite, ...).</summary>
        public object Call(string method, params object[] args)
        {
            return typeof(Form1).GetMethod(method, Any).Invoke(Form, args);
        }

        /// <summary>
        /// While the result is not disposed, each modal form of type T that opens is handed to
        /// step once it shows (step closes it, e.g. by setting DialogResult or clicking OK).
        /// </summary>
        public static IDisposable OnDialog<T>(Action<T> step) where T : Form
        {
            return OnDialog(f => f is T, f => step((T)f));
        }

        /// <summary>As OnDialog&lt;T&gt;, for the forms that match (e.g. a file dialog by its caption).</summary>
        public static IDisposable OnDialog(Func<Form, bool> match, Action<Form> step)
        {
            return new DialogAnswer(match, step);
        }

        /// <summary>A failing step closes its dialog; Dispose throws what it threw.</summary>
        private sealed class DialogAnswer : IDisposable
        {
            private readonly Timer timer = new Timer { Interval = 50 };
            private Exception error;

            public DialogAnswer(Func<Form, bool> match, Action<Form> step)
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    {
                        if (!form.Visible || !form.Modal || !match(form)) continue;
                        timer.Stop();
                        try { step(form); timer.Start(); }
                        catch (Exception ex) { error = error ?? ex; form.Close(); }
                    }
                };
                timer.Start();
            }

            public void Dispose()
            {
                timer.Dispose();
                if (error != null) throw new Exception("In the dialog: " + error.Message, error);
            }
        }

        /// <summary>
        /// Answers the next file dialog (Open or Save) with the given full path: Mono draws it as a
        /// form with a file-name box and an Open/Save button.
        /// </summary>
        public static IDisposable OnFileDialog(string path)
        {
            return OnDialog(f => Find<ComboBox>(f).Any() && Find<Button>(f).Any(b => b.Text.Replace("&", "") == "Open" || b.Text.Replace("&", "") == "Save"), f =>
            {
                ComboBox name = Find<ComboBox>(f).First(c => c.DropDownStyle == ComboBoxStyle.DropDown);
                name.Text = path;
                Find<Button>(f).First(b => b.Text.Replace("&", "") == "Open" || b.Text.Replace("&", "") == "Save").PerformClick();
            });
        }

        /// <summary>Every control of type T on a form, however deep.</summary>
        public static System.Collections.Generic.IEnumerable<T> Find<T>(Control parent) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                if (child is T found) yield return found;
                foreach (T inner in Find<T>(child)) yield return inner;
            }
        }

        public void Dispose()
        {
            if (Form != null && !Form.IsDisposed)
                Form.Close();
            Application.DoEvents();
            File.Delete(SettingsManager.LastWorkableSuiteFile);
            Environment.CurrentDirectory = previousDirectory;
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
