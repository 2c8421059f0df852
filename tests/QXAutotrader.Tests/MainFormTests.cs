/*
 * Exercises the main window's profile, settings, scheduler, e-mail and log handling by calling its
 * private handlers through reflection, then checks its fields and the JSON array written to
 * mainConfig.config. WithForm runs each test on its own STA thread after setting the licence
 * manager's static state, deleting the config and persisted-data files and emptying the static
 * persisted list, and a WinForms timer answers modal dialogs the handlers open. Parallel runs are
 * turned off for the assembly because the tests share these files and static lists.
 */
using CyneVex.Indicators;
using CyneVex.License;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QXAutotrader_net47.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QXAutotrader.Tests
{
    /// <summary>
    /// The jobs of QXAutotrader's window behind the licence gate. The licence state is set here, in test
    /// code only: the licence manager is made without logging in.
    /// </summary>
    public class MainFormTests
    {
        /// <summary>
        /// Public and non-public, instance and static, so one lookup reaches private handlers,
        /// private fields and the licence manager's static fields.
        /// </summary>
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        private static string ConfigFile => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "mainConfig.config");

        // MainPersistedData's folder: the directory name of the base directory
        private static string PersistedDataFile => Path.Combine(Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory), "mainpersisteddata.dat");

        /// <summary>
        /// Level Quantum, autotrader allowed, expiry a year from today and an e-mail;
        /// GetUninitializedObject creates the instance without running any constructor or field
        /// initializer.
        /// </summary>
        private static void OpenLicenceGate()
        {
            Type manager = typeof(LicenseManagerQX);
            manager.GetField("currentLicenseLevel", Any).SetValue(null, LicenseTypes.Quantum);
            manager.GetField("allowAutotrader", Any).SetValue(null, true);
            manager.GetField("expirationDate", Any).SetValue(null, DateTime.Today.AddYears(1));
            manager.GetField("email", Any).SetValue(null, "user@example.com");
            manager.GetField("instance", Any).SetValue(null, FormatterServices.GetUninitializedObject(manager));
        }

        /// <summary>
        /// Runs the test on an STA thread with a new window on fresh files (or on the saved profiles); dialogs the
        /// window opens are answered with the given result.
        /// </summary>
        private static void WithForm(Action<MainForm> test, DialogResult answer = DialogResult.OK, Action<Form> answerDialog = null, List<MainConfig> saved = null)
        {
            // An exception on the worker thread would not reach xUnit, so it is kept here and
            // rethrown on the test thread after Join.
            Exception failure = null;
            // WinForms controls and modal dialogs need a single-threaded apartment, hence a
            // dedicated thread set to STA before it starts.
            var thread = new Thread(() =>
            {
                try
                {
                    OpenLicenceGate();
                    // File.Delete raises no error for a missing file; clearing both files and the
                    // static list keeps one test's profiles out of the next.
                    File.Delete(ConfigFile);
                    File.Delete(PersistedDataFile);
                    MainPersistedData.mainPersistantConfigs = new List<MainPersistedData>();
                    // Written before the window is created, so the saved profiles are already on
                    // disk when MainForm's constructor runs.
                    if (saved != null)
                        File.WriteAllText(ConfigFile, JsonConvert.SerializeObject(saved));

                    using (var form = new MainForm())
                    using (var answering = new System.Windows.Forms.Timer { Interval = 200 })
                    {
                        // A WinForms timer fires through this thread's message loop; the test code
                        // runs none itself, so ticks arrive while a modal dialog's own loop runs,
                        // which is when a handler is blocked waiting for an answer.
                        answering.Tick += (s, e) =>
                        {
                            // ToList copies the matches because closing a dialog changes
                            // Application.OpenForms; the main window is excluded and Modal keeps
                            // only forms shown with ShowDialog.
                            foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f != form && f.Modal).ToList())
                            {
                                // With a callback the test fills in and closes the dialog itself;
                                // otherwise assigning DialogResult closes the modal form with that
                                // result.
                                if (answerDialog != null)
                                    answerDialog(dialog);
                                else
                                    dialog.DialogResult = answer;
                            }
                        };
                        answering.Start();
                        test(form);
                    }
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (failure != null)
                throw new Exception(failure.ToString());
        }

        /// <summary>
        /// Takes the first method with the given name and parameter count, so overloads are told
        /// apart only by how many arguments are passed; a null argument still counts.
        /// </summary>
        private static object Call(MainForm form, string method, params object[] args) =>
            typeof(MainForm).GetMethods(Any).First(m => m.Name == method && m.GetParameters().Length == args.Length).Invoke(form, args);

        /// <summary>
        /// Tries a field first and falls back to a property of the same name.
        /// </summary>
        private static T Get<T>(MainForm form, string member) =>
            (T)(typeof(MainForm).GetField(member, Any)?.GetValue(form) ?? typeof(MainForm).GetProperty(member, Any).GetValue(form));

        private static JArray SavedConfigs() => JArray.Parse(File.ReadAllText(ConfigFile));

        /// <summary>
        /// A unique temp name keeps repeated runs from reading each other's orders file.
        /// </summary>
        [Fact]
        public void AStartWithSavedLastOrdersOpensTheWindowShowingThem()
        {
            string orders = Path.Combine(Path.GetTempPath(), "Alpha_" + Guid.NewGuid().ToString("N") + ".html");
            File.WriteAllText(orders, "<p>orders</p>");
            WithForm(form =>
            {
                form.Show();
                Assert.Equal(Path.GetFileName(orders), Get<Label>(form, "lbLastOrdersFileLoaded").Text);
            }, saved: new List<MainConfig> { new MainConfig { Name = "Config 1", lastGeneratedOrderFile = orders } });
            File.Delete(orders);
        }

        [Fact]
        public void ProfilesAreAddedCopiedSwitchedAndDeleted()
        {
            WithForm(form =>
            {
                var grid = Get<DataGridView>(form, "dgMainConfigSelector");
                Assert.Single(MainConfig.mainConfigs);

                Call(form, "AddConfig");
                Assert.Equal(2, grid.Rows.Count);
                Assert.Equal("Config 2", Get<MainConfig>(form, "mainConfig").Name);

                // Index 1 is Config 2, as the copy's name shows; the copy then becomes the current
                // profile.
                Call(form, "CopyConfig", 1);
                MainConfig copy = Get<MainConfig>(form, "mainConfig");
                Assert.Equal("Config 2 Copy", copy.Name);
                Assert.Equal(3, SavedConfigs().Count);
                Assert.Equal(copy.Id, MainPersistedData.GetMainPersistedConfigById(copy.Id).Id);
                // Saved with a backslash path, read with Path.Combine: with MONO_IOMAP=all one file
                Assert.Contains(copy.Id.ToString(), File.ReadAllText(PersistedDataFile));

                // Selecting a grid row switches the current profile and refills the editing
                // fields, as the next two checks show.
                grid.Rows[0].Selected = true;
                Assert.Equal("Config 1", Get<MainConfig>(form, "mainConfig").Name);
                Assert.Equal("Config 1", Get<TextBox>(form, "textConfigName").Text);

                // Index 2 is the copy; WithForm's Yes answer confirms the deletion, and the file
                // keeps the other two in order.
                Call(form, "DeleteConfig", 2);
                Assert.Equal(new[] { "Config 1", "Config 2" }, SavedConfigs().Select(c => (string)c["Name"]));
                Assert.Null(MainPersistedData.GetMainPersistedConfigById(copy.Id));
            }, DialogResult.Yes);
        }

        [Fact]
        public void SettingsAreSavedWithTheTwsPasswordEncrypted()
        {
            WithForm(form =>
            {
                Get<TextBox>(form, "textConfigName").Text = "Main";
                Get<TextBox>(form, "textIBClientPort").Text = "7500";
                Get<TextBox>(form, "textTraderWorkstationPassword").Text = "s3cret";
                // The combo text is mapped to the enum, and the file stores its integer value.
                Get<ComboBox>(form, "comIBAutoSubmitOrders").Text = "Stocks Only";

                Call(form, "btnSaveSettings_Click", null, null, false);

                JToken saved = SavedConfigs()[0];
                Assert.Equal("Main", (string)saved["Name"]);
                Assert.Equal(7500, (int)saved["IBClientPort"]);
                Assert.Equal((int)SumbitOrdersFor.Stocks, (int)saved["AutoSubitOrdersFor"]);
                // The stored value differs from the typed password, and
                // EncryptionHelper.DecryptString turns it back into it.
                Assert.NotEqual("s3cret", (string)saved["TraderWorkstationPassword"]);
                Assert.Equal("s3cret", EncryptionHelper.DecryptString((string)saved["TraderWorkstationPassword"]));
            });
        }

        [Fact]
        public void InvalidSettingsAreNotTaken()
        {
            WithForm(form =>
            {
                // A non-numeric port and a name with a slash are both rejected, so the profile
                // keeps its earlier values.
                Get<TextBox>(form, "textIBClientPort").Text = "port";
                Get<TextBox>(form, "textConfigName").Text = "bad/name";

                Call(form, "btnSaveSettings_Click", null, null, false);

                MainConfig config = Get<MainConfig>(form, "mainConfig");
                Assert.Equal(7497, config.IBClientPort);
                Assert.Equal("Config 1", config.Name);
                Assert.Equal(2, Get<List<Control>>(form, "controlsErrorValidation").Count);
            });
        }

        [Fact]
        public void SchedulerSettingsAreSavedAndResetClearsTheSchedule()
        {
            WithForm(form =>
            {
                Get<CheckBox>(form, "chEnableScheduler").Checked = true;
                Get<TextBox>(form, "textQXStartTime").Text = "14:30";
                Get<CheckBox>(form, "chSchedulerStartQXandGenerateOrders").Checked = true;

                Call(form, "btnSaveSettings_Click", null, null, false);

                MainConfig config = Get<MainConfig>(form, "mainConfig");
                MainPersistedData persisted = MainPersistedData.GetMainPersistedConfigById(config.Id);
                Assert.True(config.AllowRunScheduler);
                Assert.Equal(new TimeSpan(14, 30, 0), config.QXStartTime.TimeOfDay);
                Assert.True(config.Task1SchedulerRunQX);
                // Only the first task is marked scheduled, matching the single task option ticked
                // above.
                Assert.True(persisted.TasksStatuses[0].Scheduled);
                Assert.False(persisted.TasksStatuses[1].Scheduled);

                // Reset with the scheduler off, so that its loop does not plan the profile again meanwhile
                Get<CheckBox>(form, "chEnableScheduler").Checked = false;
                lock (MainConfig.mainConfigs)
                    config.AllowRunScheduler = false;
                // Queue, retry count, next run and last success get non-default values so the
                // reset has something to clear.
                config.ScheduledQueue.Add(new TradingScheduler.ScheduledRun { Time = DateTime.Now.AddHours(1) });
                persisted.retryErrorCountScheduler = 3;
                persisted.nextRunTime = DateTime.Now.AddHours(1);
                persisted.TasksStatuses[0].LastSuccessfulRunDate = DateTime.Today;

                Call(form, "btnResetScheduler_Click", null, null);

                Assert.Empty(config.ScheduledQueue);
                Assert.Equal(0, persisted.retryErrorCountScheduler);
                Assert.Equal(DateTime.MinValue, persisted.nextRunTime);
                Assert.Equal(DateTime.MinValue, persisted.TasksStatuses[0].LastSuccessfulRunDate);
                // The reset also saves the profile, with the scheduler flag off in the file.
                Assert.False(SavedConfigs()[0]["AllowRunScheduler"].Value<bool>());
            });
        }

        [Fact]
        public void EmailConfigurationIsSavedAndHandedToTheOrderSender()
        {
            File.Delete(CyneVex.Helpers.EmailConfiguration.SettingsFile);
            WithForm(form =>
            {
                // The handler opens the e-mail dialog modally; the callback below fills in port
                // and recipient and presses OK.
                Call(form, "configureEmailSettingsToolStripMenuItem_Click", null, EventArgs.Empty);

                var emailConfiguration = Get<CyneVex.Helpers.EmailConfiguration>(form, "emailConfiguration");
                Assert.Equal("alerts@example.com", emailConfiguration.SendEmailsSettings.ToEmail);
                Assert.Equal(2525, emailConfiguration.SendEmailsSettings.SmtpPort);
                // Same reference: the order generator holds the settings object itself, not a
                // copy.
                Assert.Same(emailConfiguration.SendEmailsSettings, Get<OrderGeneratorEOD>(form, "OrderGeneratorEOD").sendEmailsSettings);
                Assert.Contains("alerts@example.com", File.ReadAllText(CyneVex.Helpers.EmailConfiguration.SettingsFile));
            }, answerDialog: dialog =>
            {
                dialog.Controls.Find("textSmtpPort", true)[0].Text = "2525";
                dialog.Controls.Find("textToEmail", true)[0].Text = "alerts@example.com";
                ((Button)dialog.Controls.Find("btnOK", true)[0]).PerformClick();
            });
        }

        [Fact]
        public void EachProfileLogsIntoItsOwnTab()
        {
            WithForm(form =>
            {
                Call(form, "AddConfig");
                var tabs = Get<TabControl>(form, "tabControlUserLog");
                // One log tab per profile, labelled with its name, then the Debug tab.
                Assert.Equal(new[] { "[ Config 1 ] Log", "[ Config 2 ] Log", "Debug" }, tabs.TabPages.Cast<TabPage>().Select(t => t.Text));

                // A profile name routes the message to that profile's tab; without one it goes to
                // the general log box.
                form.AddToLog("order sent", "Config 2");
                form.AddToLog("general message");
                Assert.Contains("order sent", tabs.TabPages[1].Controls[0].Text);
                Assert.DoesNotContain("order sent", tabs.TabPages[0].Controls[0].Text);
                Assert.Contains("general message", Get<TextBox>(form, "textEODSchedulerLogging1").Text);

                // Deleting Config 2 at index 1 removes its tab, leaving Config 1's tab and Debug.
                Call(form, "DeleteConfig", 1);
                Assert.Equal(2, tabs.TabPages.Count);
            }, DialogResult.Yes);
        }

        [Fact]
        public void TheStatusOfAnotherProfileIsWrittenToThatProfileOnly()
        {
            WithForm(form =>
            {
                Call(form, "AddConfig");
                MainConfig selected = Get<MainConfig>(form, "mainConfig");
                string selectedStatus = selected.runStatusRunning;

                // Index 0 is Config 1 while the just-added Config 2 is selected, so the status
                // must land on Config 1 alone.
                Call(form, "setStatusDg", 0, "Failed", true);

                Assert.Equal("Failed", MainConfig.mainConfigs[0].runStatusRunning);
                Assert.Equal(selectedStatus, selected.runStatusRunning);
            });
        }

        [Fact]
        public void StartUpResumeGoesOnPastAProfileWhoseRunTimeHasPassedToday()
        {
            WithForm(form =>
            {
                MainPersistedData persisted = MainPersistedData.GetMainPersistedConfigById(Get<MainConfig>(form, "mainConfig").Id);
                persisted.TasksStatuses[0].IsStarted = true;
                // A started first task whose next run is midnight today, a time already passed, is
                // the case the resume must move past.
                persisted.nextRunTime = DateTime.Today;

                ((System.Threading.Tasks.Task)Call(form, "CheckNotFinishedTasks")).Wait();

                // This closing log line shows the check ran to its end instead of stopping at that
                // profile.
                Assert.Contains("CheckNotFinishedTasks finished.", Get<TextBox>(form, "textEODSchedulerLogging1").Text);
            });
        }
    }
}
