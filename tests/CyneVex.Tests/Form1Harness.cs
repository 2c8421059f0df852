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

        public Form1Harness(bool firstRun, params string[] args)
        {
            Folder = Path.Combine(Path.GetTempPath(), "cynevex-form1-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Folder, "SavedSuites"));
            Environment.CurrentDirectory = Folder;
            if (!firstRun)
                Directory.CreateDirectory(FirstRunFolder);
            Start(args);
        }

        /// <summary>Starts the program again (after Close), e.g. for a second start.</summary>
        public void Start(params string[] args)
        {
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

        /// <summary>Clicks a control or menu item by its field name, through its wiring.</summary>
        public void Click(string name)
        {
            object target = typeof(Form1).GetField(name, Any).GetValue(Form);
            switch (target)
            {
                case ToolStripItem item: item.PerformClick(); break;
                case Button button: button.PerformClick(); break;
                case Control control: typeof(Control).GetMethod("OnClick", Any).Invoke(control, new object[] { EventArgs.Empty }); break;
            }
            Application.DoEvents();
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
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (form.Visible && form.Modal && match(form))
                    {
                        timer.Stop();
                        try { step(form); }
                        finally { timer.Start(); }
                    }
                }
            };
            timer.Start();
            return timer;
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
