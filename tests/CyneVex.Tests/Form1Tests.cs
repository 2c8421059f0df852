using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Forms;
using AutoUpdaterDotNET;
using CyneVex.Indicators;
using CyneVex.License;
using CyneVex.Managers;
using Newtonsoft.Json;
using Xunit;

namespace CyneVex.Tests
{
    /// <summary>
    /// CyneVex's main window as Program.Main starts it, on a suite file and CSV bars made here: AAA is
    /// flat at 10, closes at 12 on 2020-01-16, then 13 until it closes at 9 on 2020-02-03, the last
    /// day of the suite, so the run's next-day order is the exit of the 833 shares bought at 12.
    /// The licence state is set here, in test code only.
    /// </summary>
    [Collection("Backtests")]
    public class Form1Tests : IDisposable
    {
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        private readonly string folder = Path.Combine(Path.GetTempPath(), "cvx-f1-" + Guid.NewGuid().ToString("N"));
        private readonly string firstRunFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "CyneVexfolder", "Data");
        private readonly bool madeFirstRunFolder;
        private readonly string suitePath;

        public Form1Tests()
        {
            StockDataAccess.BaseFolder = folder;
            Directory.CreateDirectory(Path.Combine(folder, "Data", "US"));
            Directory.CreateDirectory(Path.Combine(folder, "Stock Sets"));
            File.WriteAllLines(Path.Combine(folder, "Stock Sets", "aaa.set"), new[] { "AAA" });
            var lines = new List<string> { "Date,Open,High,Low,Close,Volume" };
            for (var d = new DateTime(2019, 9, 2); d <= new DateTime(2020, 2, 3); d = d.AddDays(1))
            {
                if (d.DayOfWeek == DayOfWeek.Saturday || d.DayOfWeek == DayOfWeek.Sunday) continue;
                float open = d <= new DateTime(2020, 1, 16) ? 10 : d <= new DateTime(2020, 2, 3) ? 12 : 9;
                float close = d < new DateTime(2020, 1, 16) ? 10 : d == new DateTime(2020, 1, 16) ? 12 : d < new DateTime(2020, 2, 3) ? 13 : 9;
                lines.Add(string.Join(",", d.ToString("yyyy-MM-dd"), open.ToString(CultureInfo.InvariantCulture), Math.Max(open, close).ToString(CultureInfo.InvariantCulture),
                    Math.Min(open, close).ToString(CultureInfo.InvariantCulture), close.ToString(CultureInfo.InvariantCulture), "1000"));
            }
            File.WriteAllLines(Path.Combine(folder, "Data", "US", "AAA.csv"), lines);

            // A suite whose systems run through a suite combo (the old checkbox selection is migrated);
            // the update server is a closed port on this machine.
            var settings = new Settings
            {
                Systems = new List<SystemSettings> { new SystemSettings { SystemID = 1, SystemName = "S1", SystemSetPath = "aaa.set", PercentEquity = 100, Direction = Direction.Long } },
                SuiteCombinations = new List<SuiteCombo> { new SuiteCombo { SuiteID = 1, Name = "MySelectedSystems", isRunInSuite = true, ComboAllocation = 100, SystemsToRun = new List<SystemCombo> { new SystemCombo { SystemID = 1, PercentEquity = 100 } } } }
            };
            settings.GlobalSettings.StartDate = new DateTime(2020, 1, 1);
            settings.GlobalSettings.EndDate = new DateTime(2020, 2, 3);
            settings.GlobalSettings.UpgradeServerPath = "127.0.0.1:9";
            suitePath = Path.Combine(folder, "test.config");
            new SettingsManager().SaveSettings(suitePath, settings);

            // The e-mail of the first run is already recorded, so no first-run dialog opens.
            madeFirstRunFolder = !Directory.Exists(firstRunFolder);
            Directory.CreateDirectory(firstRunFolder);

            Form1Harness.Licence(LicenseTypes.Quantum);
        }

        public void Dispose()
        {
            StockDataAccess.BaseFolder = AppDomain.CurrentDomain.BaseDirectory;
            if (madeFirstRunFolder) Directory.Delete(Path.GetDirectoryName(firstRunFolder), true);
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        /// <summary>Runs the program's window with the arguments until it closes (at most a minute).</summary>
        private static Form1 Run(params string[] args) => Run(null, args);

        /// <summary>As Run; once the window is shown, the step runs on the window's thread (then it closes).</summary>
        private static Form1 Run(Action<Form1> shown, params string[] args)
        {
            // On this thread, as the other window tests. Mono posts WinForms await continuations to
            // the thread that first made a window; this window's awaits come back here, as on .NET.
            var previous = SynchronizationContext.Current;
            var form = new Form1(args);
            SynchronizationContext.SetSynchronizationContext(new FormContext(form));
            try
            {
                if (shown != null) form.Shown += (s, e) => form.BeginInvoke(new Action(() => { try { shown(form); } catch (Exception ex) { form.Tag = ex; } finally { form.Close(); } }));
                using (var limit = new System.Windows.Forms.Timer { Interval = 60000 })
                {
                    limit.Tick += (s, e) => form.Close();
                    limit.Start();
                    Application.Run(form);
                }
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
                // The window subscribed to the updater's static event for the program's lifetime.
                AutoUpdater.CheckForUpdateEvent -= (CheckForUpdateEventHandler)Delegate.CreateDelegate(typeof(CheckForUpdateEventHandler), form, "AutoUpdaterOnCheckForUpdateEvent");
            }
            if (form.Tag is Exception stepFailure) throw new Exception(stepFailure.ToString());
            return form;
        }

        private sealed class FormContext : SynchronizationContext
        {
            private readonly Control control;
            public FormContext(Control control) { this.control = control; }
            public override void Post(SendOrPostCallback d, object state) => control.BeginInvoke(d, state);
            public override void Send(SendOrPostCallback d, object state) => control.Invoke(d, state);
            public override SynchronizationContext CreateCopy() => this;
        }

        [Fact]
        public void CommandLineLoadsTheSuiteGeneratesTheOrdersAndExits()
        {
            var started = DateTime.Now;
            var form = Run("--suite", suitePath, "--orders", "--exit", "--quiet");

            Assert.True(DateTime.Now - started < TimeSpan.FromSeconds(50), "the window did not close after the run");
            Assert.EndsWith(suitePath, form.Text);
            string json = QXAutotrader_net47.Models.QXOrders.GetLatestOrderFileForDate(Path.Combine(folder, "CyneVex.exe"), suitePath, DateTime.Today);
            var list = JsonConvert.DeserializeObject<CyneVex.Helpers.SuiteLiveOrdersList>(File.ReadAllText(json));
            var exit = Assert.Single(Assert.Single(list.LiveOrders).Orders);
            Assert.Equal(("AAA", 833), (exit.Symbol, exit.Quantity));
        }
    

        [Fact]
        public void ControlSSavesTheEditsWhenAutosaveIsOn()
        {
            Run(form =>
            {
                form.textStartDate.Text = "2020-01-10";
                form.comAutosaveConfig.Text = "Yes";
                typeof(Form1).GetMethod("ShortcutKeys_KeyDown", Any).Invoke(form, new object[] { form, new KeyEventArgs(Keys.Control | Keys.S) });
            }, "--suite", suitePath, "--quiet");

            Assert.Equal(new DateTime(2020, 1, 10), new SettingsManager().ReadSettings(suitePath).GlobalSettings.StartDate);
        }

        [Fact]
        public void StartChecksTheUpdateServerOfTheSuiteAndShowsANewerVersion()
        {
            var settings = new SettingsManager().ReadSettings(suitePath);
            using (var server = new TlsUpdateServer(port => "<item><version>99.0.0.0</version><url>https://127.0.0.1/CyneVex.zip</url></item>"))
            {
                int port = server.Port;
                settings.GlobalSettings.UpgradeServerPath = "127.0.0.1:" + port;
                new SettingsManager().SaveSettings(suitePath, settings);

                bool shown = false;
                Run(form =>
                {
                    for (int i = 0; i < 100 && !form.lbNewVersion.Visible; i++)
                    {
                        Application.DoEvents();
                        Thread.Sleep(50);
                    }
                    shown = form.lbNewVersion.Visible;
                }, "--suite", suitePath, "--quiet");
                Assert.True(shown);
            }
        }
    }
}
