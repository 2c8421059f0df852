/*
 * Drives MainForm's order tasks through reflection. WithForm builds each window on its own STA
 * thread and points its profile at a shell script or a copied CyneVex program, a TwsStandIn and,
 * for mail, an SmtpListener. The tests then call the window's private handlers and check args.txt,
 * persisted task statuses, the orders TWS recorded and the status strings. Long handlers run on a
 * pool thread while PumpWhile and PumpUntil keep the window thread processing messages. Tests
 * share the process-wide scheduler, the static licence fields and the config files in the base
 * directory, so parallel test runs are turned off for the assembly.
 */
using CyneVex.Helpers;
using CyneVex.Indicators;
using CyneVex.License;
using IBApi;
using Newtonsoft.Json;
using QXAutotrader_net47.Helpers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QXAutotrader.Tests.Orders
{
    /// <summary>
    /// The task pipeline of QXAutotrader's window behind the licence gate (the licence state is set here, in
    /// test code only), with a CyneVex stand-in script, the TWS stand-in and a local SMTP listener.
    /// </summary>
    public class MainFormTasksTests
    {
        /// <summary>
        /// Covers public and non-public, instance and static members, so the lookups below reach
        /// MainForm's private handlers and fields and the static fields of LicenseManagerQX.
        /// </summary>
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        /// <summary>
        /// Writes the licence manager's static fields directly: Quantum level, autotrader and
        /// position retrieval allowed, expiry a year from today. It then stores in the static
        /// instance field an object made by GetUninitializedObject, which runs no constructor.
        /// </summary>
        private static void OpenLicenceGate()
        {
            Type manager = typeof(LicenseManagerQX);
            manager.GetField("currentLicenseLevel", Any).SetValue(null, LicenseTypes.Quantum);
            manager.GetField("allowAutotrader", Any).SetValue(null, true);
            manager.GetField("allowRetrievePositionsInfo", Any).SetValue(null, true);
            manager.GetField("expirationDate", Any).SetValue(null, DateTime.Today.AddYears(1));
            manager.GetField("email", Any).SetValue(null, "user@example.com");
            manager.GetField("instance", Any).SetValue(null, FormatterServices.GetUninitializedObject(manager));
        }

        /// <summary>
        /// Matches by name and parameter count only and takes the first hit. Nulls passed for
        /// sender and e still count, so Call(form, "x_Click", null, null) finds a two-parameter
        /// x_Click. The return value is whatever the method returns, or null for void.
        /// </summary>
        private static object Call(MainForm form, string method, params object[] args) =>
            typeof(MainForm).GetMethods(Any).First(m => m.Name == method && m.GetParameters().Length == args.Length).Invoke(form, args);

        /// <summary>
        /// Reads a field if one has this name and otherwise a property. If neither exists,
        /// GetProperty returns null and the GetValue call throws a NullReferenceException.
        /// </summary>
        private static T Get<T>(MainForm form, string member)
        {
            FieldInfo field = typeof(MainForm).GetField(member, Any);
            return (T)(field != null ? field.GetValue(form) : typeof(MainForm).GetProperty(member, Any).GetValue(form));
        }

        /// <summary>
        /// Keeps the window's thread answering while work started elsewhere runs.
        /// </summary>
        private static void PumpUntil(Func<bool> done, int seconds = 60)
        {
            // The deadline is wall-clock time. Once it passes, the loop stops, and the assertion
            // fails with "timed out" unless done() turned true on the last pass.
            var until = DateTime.Now.AddSeconds(seconds);
            while (!done() && DateTime.Now < until)
            {
                // DoEvents processes this thread's pending window messages and timer ticks, such
                // as WithForm's dialog-answering timer. The 20 ms sleep keeps the loop from
                // spinning.
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Assert.True(done(), "timed out");
        }

        /// <summary>
        /// The calling window thread keeps pumping while work runs elsewhere. GetResult then
        /// rethrows any exception from work on this thread, unwrapped from AggregateException.
        /// </summary>
        private static void PumpWhile(Action work) 
        {
            var task = Task.Run(work);
            PumpUntil(() => task.IsCompleted);
            task.GetAwaiter().GetResult();
        }

        /// <summary>
        /// A window whose profile starts the CyneVex stand-in of <paramref name="folder"/> (a script that records
        /// its command line and writes the order file of the suite it is given, after <paramref name="delay"/>
        /// seconds) and sends to the TWS stand-in.
        /// </summary>
        private static void WithForm(Action<MainForm, TwsStandIn, string> test, int delay = 0, string cyneVex = null)
        {
            // A fresh folder per test keeps each script's args.txt and Orders output apart from
            // other tests.
            string folder = Path.Combine(Path.GetTempPath(), "qx-orders-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            OrderEngineTests.WriteCyneVexOrders(Path.Combine(folder, "body.html"));
            // orders.json holds the same orders as body.html, serialized as JSON. The script
            // copies it beside the HTML order file.
            File.WriteAllText(Path.Combine(folder, "orders.json"), JsonConvert.SerializeObject(OrderEngineTests.WriteCyneVexOrders(Path.Combine(folder, "body.html"))));
            string exe = Path.Combine(folder, "CyneVex.exe");
            // The script writes its arguments to args.txt, each followed by '|', and sleeps delay
            // seconds. It then writes Orders/Alpha_1.html as a SuitePath line holding its second
            // argument plus body.html, and copies orders.json to Orders/Alpha_1.json.
            File.WriteAllText(exe, "#!/bin/sh\nd=$(dirname \"$0\")\nprintf '%s|' \"$@\" > \"$d/args.txt\"\nsleep " + delay + "\nmkdir -p \"$d/Orders\"\n"
                + "printf '<p>SuitePath: %s</p>\\n' \"$2\" > \"$d/Orders/Alpha_1.html\"\ncat \"$d/body.html\" >> \"$d/Orders/Alpha_1.html\"\ncp \"$d/orders.json\" \"$d/Orders/Alpha_1.json\"\n");
            // Marks the script executable and waits for chmod, so the script can be started as
            // soon as task 1 runs.
            Process.Start("chmod", "+x \"" + exe + "\"").WaitForExit();

            // An exception on the window thread cannot reach the test thread by itself. It is
            // captured here and rethrown after Join.
            Exception failure = null;
            var thread = new Thread(() =>
            {
                try
                {
                    // These steps run before the window is constructed, so no config file,
                    // persisted data or persisted profile list from an earlier test remains.
                    OpenLicenceGate();
                    File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "mainConfig.config"));
                    File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "mainpersisteddata.dat"));
                    MainPersistedData.mainPersistantConfigs = new List<MainPersistedData>();
                    // One scheduler serves the process: it forgets the windows of earlier tests, so that its status
                    // changes go to this window's own handler only (and runs again if one of them ended it).
                    typeof(TradingScheduler).GetField("onStatusChange", Any).SetValue(TradingScheduler.Instance, null);
                    // Disposal runs in reverse order: the timer, then the window, then tws.
                    using (var tws = new TwsStandIn(0))
                    using (var form = new MainForm())
                    using (var answering = new System.Windows.Forms.Timer { Interval = 200 })
                    {
                        // Every 200 ms, each modal form other than the main window gets
                        // DialogResult OK, which closes it, so dialogs the handlers open don't
                        // wait for a user.
                        answering.Tick += (s, e) =>
                        {
                            // ToList copies the matching forms first, because closing a dialog
                            // changes Application.OpenForms during the loop.
                            foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f != form && f.Modal).ToList())
                                dialog.DialogResult = DialogResult.OK;
                        };
                        answering.Start();
                        form.Show();
                        if (TradingScheduler.Instance.schedulerTask.IsCompleted)
                        {
                            TradingScheduler.Instance.schedulerTask = null;
                            TradingScheduler.Instance.RunScheduler();
                        }
                        // The profile is filled in after the window exists and before InitForm.
                        // QXPath gets the script or the launcher, the suite is Alpha, the TWS
                        // values come from tws, and stock orders are submitted and transmitted
                        // automatically.
                        MainConfig config = form.mainConfig;
                        config.QXPath = cyneVex ?? exe;
                        config.QXSuiteToRun = "Alpha";
                        config.IBIP = "127.0.0.1";
                        config.IBClientPort = tws.Port;
                        config.IBAccount = tws.Account;
                        config.AutoSubitOrdersFor = SumbitOrdersFor.Stocks;
                        config.AutoTransmitOrders = true;
                        config.AllowTWSToRestart = false;
                        form.InitForm();
                        // Runs after the paths are set. It passes the persisted entry that matches
                        // this profile's Id together with the config.
                        Call(form, "UpdateTasksStateBasedOnPaths", MainPersistedData.GetMainPersistedConfigById(config.Id), config);
                        // The test body runs on the window thread inside the usings, so the window
                        // and tws are still alive while it runs.
                        test(form, tws, folder);
                    }
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
            });
            // Windows Forms needs a single-threaded apartment. Join blocks the test until the body
            // and the disposals have finished.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            // The new exception carries the failure's full text (type, message and stack) to the
            // test runner.
            if (failure != null)
                throw new Exception(failure.ToString());
        }

        /// <summary>
        /// Looks up the persisted entry by the window's current profile Id. TasksStatuses[0] is the
        /// entry the tests check after btnRunQXandGenerateOrders_Click.
        /// </summary>
        private static MainPersistedData Persisted(MainForm form) => MainPersistedData.GetMainPersistedConfigById(form.mainConfig.Id);

        [Fact]
        public void Task1StartsCyneVexForTheSuiteInOrdersMode()
        {
            WithForm((form, tws, folder) =>
            {
                // Called directly on the window thread with a script that does not sleep. The
                // asserts below read its output right after the call returns.
                Call(form, "btnRunQXandGenerateOrders_Click", null, null);

                string suite = Path.Combine(folder, @"SavedSuites\", "Alpha.config");
                // args.txt holds every argument followed by '|'. The suite path is therefore the
                // second argument, the one the script prints as SuitePath.
                Assert.Equal($"--suite|{suite}|--orders|--exit|--quiet|", File.ReadAllText(Path.Combine(folder, "args.txt")));
                Assert.True(Persisted(form).TasksStatuses[0].IsCompleted && !Persisted(form).TasksStatuses[0].IsError);
                // lastGeneratedOrderFile names the HTML file the script wrote.
                Assert.EndsWith("Alpha_1.html", form.mainConfig.lastGeneratedOrderFile);
            });
        }

        /// <summary>
        /// The built CyneVex.exe with its assemblies in a program folder of its own (started through CyneVexLauncher.exe,
        /// which opens CyneVex's licence gate in that process), with the suite
        /// SavedSuites/Alpha.config (one long system on Stock Sets/one.set) and the bars of AAA under Data: flat at
        /// 10, a close of 12 on 2020-01-16 buys 833 shares at the next open (12), the close of 9 on 2020-02-03, the
        /// suite's last day, falls under the average, so the next day's order is to sell the 833 shares at the open.
        /// </summary>
        private static string CopyCyneVex()
        {
            // Keeps the copied program, its suites, sets and data in a folder apart from
            // WithForm's output folder.
            string folder = Path.Combine(Path.GetTempPath(), "qx-cynevex-" + Guid.NewGuid().ToString("N"));
            foreach (string sub in new[] { "SavedSuites", "Stock Sets", Path.Combine("Data", "US") })
                Directory.CreateDirectory(Path.Combine(folder, sub));
            // Copies every file in the test's base directory flat into the folder, which includes
            // the launcher this method returns.
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            File.WriteAllLines(Path.Combine(folder, "Stock Sets", "one.set"), new[] { "AAA" });
            var bars = new List<string> { "Date,Open,High,Low,Close,Volume" };
            // Builds weekday bars only; Saturdays and Sundays are skipped. Open and close follow
            // the summary above, and high and low are the larger and smaller of the two.
            for (var d = new DateTime(2019, 9, 2); d <= new DateTime(2020, 2, 3); d = d.AddDays(1))
                if (d.DayOfWeek != DayOfWeek.Saturday && d.DayOfWeek != DayOfWeek.Sunday)
                {
                    int open = d <= new DateTime(2020, 1, 16) ? 10 : d < new DateTime(2020, 2, 3) ? 12 : 13;
                    int close = d < new DateTime(2020, 1, 16) ? 10 : d == new DateTime(2020, 1, 16) ? 12 : d < new DateTime(2020, 2, 3) ? 13 : 9;
                    // On the breakout day, open is 10 and close is 12, so the row reads
                    // <day>,10,12,10,12,1000.
                    bars.Add($"{d:yyyy-MM-dd},{open},{Math.Max(open, close)},{Math.Min(open, close)},{close},1000");
                }
            File.WriteAllLines(Path.Combine(folder, "Data", "US", "AAA.csv"), bars);
            // Systems and SuiteCombinations start as empty lists so the single system can be
            // added. The suite's end date is the last bar written above.
            var settings = new CyneVex.Settings { Systems = new List<CyneVex.SystemSettings>(), SuiteCombinations = new List<CyneVex.SuiteCombo>() };
            settings.GlobalSettings.StartDate = new DateTime(2020, 1, 1);
            settings.GlobalSettings.EndDate = new DateTime(2020, 2, 3);
            // The only system trades one.set long with all of its equity.
            settings.Systems.Add(new CyneVex.SystemSettings { SystemID = 1, SystemName = "S1", SystemSetPath = "one.set", SystemEnabled = true, PercentEquity = 100, Direction = Direction.Long });
            new CyneVex.Managers.SettingsManager().SaveSettings(Path.Combine(folder, "SavedSuites", "Alpha.config"), settings);
            // An installed CyneVex: its first-run folder exists, so no first-run box asks for an e-mail.
            Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "CyneVexfolder", "Data"));
            // WithForm puts this path into QXPath in place of the script.
            return Path.Combine(folder, "CyneVexLauncher.exe");
        }

        [Fact]
        public void Task1RunsCyneVexWhoseOrdersAreLoadedAndSentToTws()
        {
            // The finally block deletes the copied program folder even when the test fails.
            string cyneVex = CopyCyneVex();
            try
            {
                WithForm((form, tws, folder) =>
                {
                    // This runs the copied program, so the click handler runs on a pool thread
                    // while the window thread keeps pumping.
                    PumpWhile(() => Call(form, "btnRunQXandGenerateOrders_Click", null, null));
                    // failedRunning is the assertion message, so a failed run reports its reason.
                    Assert.True(Persisted(form).TasksStatuses[0].IsCompleted && !Persisted(form).TasksStatuses[0].IsError, form.mainConfig.failedRunning);

                    // The extra false is needed because this handler takes three parameters and
                    // Call matches on count.
                    Call(form, "btnLoadLastQXOrders_Click", null, null, false);
                    var orders = Get<QXAutotrader_net47.Models.QXOrders>(form, "qxOrders");
                    // The loaded list is dated the suite's last day.
                    Assert.Equal(new DateTime(2020, 2, 3), orders.LastOrdersListDateTime);

                    PumpWhile(() => Call(form, "btnSendLastOrdersToTWS_Click", null, null, false));
                    var sent = Assert.Single(tws.Orders);
                    // Sells the shares bought after the breakout as a market order with OPG time
                    // in force, as the summary traces.
                    Assert.Equal("AAA SELL 833 MKT OPG", $"{sent.Symbol} {sent.Action} {sent.Quantity} {sent.OrderType} {sent.Tif}");
                }, cyneVex: cyneVex);
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(cyneVex), true);
            }
        }

        [Fact]
        public void Task1FailsWhenCyneVexCannotRunTheSuite()
        {
            string cyneVex = CopyCyneVex();
            try
            {
                WithForm((form, tws, folder) =>
                {
                    // A suite with nothing to run: CyneVex, run quietly, logs the error instead of waiting on a box, and
                    // closes.
                    new CyneVex.Managers.SettingsManager().SaveSettings(Path.Combine(Path.GetDirectoryName(cyneVex), "SavedSuites", "Empty.config"), new CyneVex.Settings());
                    // The suite path comes from the QXPath folder plus SavedSuites, so the
                    // launcher is pointed at Empty.config in the copied folder.
                    form.mainConfig.QXSuiteToRun = "Empty";
                    PumpWhile(() => Call(form, "btnRunQXandGenerateOrders_Click", null, null));
                    // The run ends in error, and failedRunning names the suite that produced no
                    // orders for today.
                    Assert.True(Persisted(form).TasksStatuses[0].IsError);
                    Assert.Contains("CyneVex wrote no orders of today for the suite 'Empty'", form.mainConfig.failedRunning);
                }, cyneVex: cyneVex);
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(cyneVex), true);
            }
        }

        [Fact]
        public void LastOrdersAreLoadedOnlyForTheProfilesSuite()
        {
            WithForm((form, tws, folder) =>
            {
                // Writes Alpha_1.html and Alpha_1.json from the orders built by
                // OrderEngineTests.WriteCyneVexOrders.
                Call(form, "btnRunQXandGenerateOrders_Click", null, null);
                // The orders' JSON names the suite "x"
                form.mainConfig.CheckForSuiteNameOnLoadingOrders = true;
                // With the suite-name check on, the mismatch leaves qxOrders null and records the
                // reason in failedRunning.
                Call(form, "btnLoadLastQXOrders_Click", null, null, false);
                Assert.Null(Get<object>(form, "qxOrders"));
                Assert.Contains("of the suite 'x', not of 'Alpha'", form.mainConfig.failedRunning);

                // Clears the earlier message before the load that runs without the check.
                form.mainConfig.ResetFailedRunnig();
                form.mainConfig.CheckForSuiteNameOnLoadingOrders = false;
                Call(form, "btnLoadLastQXOrders_Click", null, null, false);
                var orders = Get<QXAutotrader_net47.Models.QXOrders>(form, "qxOrders");
                // Without the check the same file loads. Its date is the "updated through" date in
                // body.html.
                Assert.Equal(new DateTime(2026, 12, 17), orders.LastOrdersListDateTime);
                Assert.Equal("Alpha_1.html", Get<Label>(form, "lbLastOrdersFileLoaded").Text);
            });
        }

        [Fact]
        public void RunAllGeneratesLoadsAndSendsTheStockOrdersToTws()
        {
            WithForm((form, tws, folder) =>
            {
                // Selects the two tasks that run-all is expected to perform.
                Persisted(form).TasksStatuses[0].IsSelected = true;
                Persisted(form).TasksStatuses[1].IsSelected = true;

                // ProcessRunAllButton returns a Task. Wait blocks the pool thread inside
                // PumpWhile, not the window thread.
                PumpWhile(() => ((Task)Call(form, "ProcessRunAllButton", form.mainConfig.Id, false)).Wait());

                // Only AAPL, a stock limit order, reaches TWS. ES in the same file is a future,
                // and only stocks are set to be submitted.
                var sent = Assert.Single(tws.Orders);
                Assert.Equal("AAPL BUY 10 LMT", $"{sent.Symbol} {sent.Action} {sent.Quantity} {sent.OrderType}");
                Assert.True(File.Exists(Path.Combine(folder, "args.txt")));
                Assert.True(Persisted(form).TasksStatuses[1].IsCompleted && !Persisted(form).TasksStatuses[1].IsError);
                // After run-all finishes, the profile's run status reads Completed.
                Assert.Equal("Completed", form.mainConfig.runStatusRunning);
            });
        }

        [Fact]
        public void CancelStopsCyneVexAndSendsNothing()
        {
            WithForm((form, tws, folder) =>
            {
                Persisted(form).TasksStatuses[0].IsSelected = true;
                Persisted(form).TasksStatuses[1].IsSelected = true;
                // Run-all is started and left running. The script sleeps 30 seconds after writing
                // args.txt, so once args.txt exists the program is running and no Orders folder
                // exists yet.
                var run = Task.Run(() => ((Task)Call(form, "ProcessRunAllButton", form.mainConfig.Id, false)).Wait());
                PumpUntil(() => File.Exists(Path.Combine(folder, "args.txt")));

                // Cancel is clicked on the window thread. Run-all must end within 20 seconds, well
                // before the script's sleep would end.
                Call(form, "btnCancelCompleting_Click", null, null);
                PumpUntil(() => run.IsCompleted, 20);

                // The script never reached its mkdir, so no orders were written and none were
                // sent.
                Assert.False(Directory.Exists(Path.Combine(folder, "Orders")));
                Assert.Empty(tws.Orders);
                // Joining both strings with '|' checks a Cancelled status and an empty
                // failedRunning in one comparison.
                Assert.Equal("Cancelled|", form.mainConfig.runStatusRunning + "|" + form.mainConfig.failedRunning);
            }, delay: 30);
        }

        [Fact]
        public void TheSchedulerRunsTheProfileAtItsTime()
        {
            WithForm((form, tws, folder) =>
            {
                // Marks both tasks as scheduled, then queues a single run three seconds ahead.
                MainPersistedData persisted = Persisted(form);
                persisted.TasksStatuses[0].Scheduled = true;
                persisted.TasksStatuses[1].Scheduled = true;
                lock (MainConfig.mainConfigs) // as the scheduler, which saves the profiles, holds it
                    form.mainConfig.ScheduledQueue.Add(new TradingScheduler.ScheduledRun { Time = DateTime.Now.AddSeconds(3) });
                // Set only after the queue holds the run, and cleared again once the run has been
                // seen.
                form.mainConfig.AllowRunScheduler = true;

                // Run through the window's own status changes, after which the scheduler plans the next run
                PumpUntil(() => tws.Orders.Count > 0 && !form.mainConfig.isRunAllTaskRunning && persisted.nextRunTime > DateTime.Now, 90);
                form.mainConfig.AllowRunScheduler = false;

                // The scheduled run sends the same single AAPL order as a manual run-all.
                Assert.Equal("AAPL", Assert.Single(tws.Orders).Symbol);
            });
        }

        [Fact]
        public void AllPositionsAndOrdersAreClosedFromTheMenu()
        {
            WithForm((form, tws, folder) =>
            {
                // Gives TWS a 50-share MSFT stock position to close.
                tws.SetPosition("MSFT", "STK", 50, 300);
                Call(form, "closeAllOpenIBPositionsToolStripMenuItem_Click", null, EventArgs.Empty);
                // Closing finishes only after the window processes TWS replies, so the test pumps
                // until the position is 0. It then checks for a filled market sell of all 50
                // shares.
                PumpUntil(() => tws.GetPosition("MSFT") == 0);
                Assert.Equal("SELL 50 MKT Filled", $"{tws.Orders[0].Action} {tws.Orders[0].Quantity} {tws.Orders[0].OrderType} {tws.Orders[0].Status}");
            });
        }

        [Fact]
        public void PingTwsFindsTheTwsPort()
        {
            WithForm((form, tws, folder) =>
            {
                // checkTWSPort returns true while tws listens and false once tws is disposed.
                Assert.True((bool)Call(form, "checkTWSPort"));
                tws.Dispose();
                Assert.False((bool)Call(form, "checkTWSPort"));
            });
        }

        [Fact]
        public void OrdersAndLogsAreMailed()
        {
            WithForm((form, tws, folder) =>
            {
                using (var smtp = new SmtpListener())
                {
                    // Points the window's own mail settings at the local listener for this test.
                    var mail = Get<EmailConfiguration>(form, "emailConfiguration").SendEmailsSettings;
                    mail.SmtpServer = "127.0.0.1";
                    mail.SmtpPort = smtp.Port;
                    mail.ToEmail = "user@example.com";
                    Call(form, "mailLogs", false);
                    // The single mail's data has to name the files.zip attachment.
                    Assert.Contains("files.zip", Assert.Single(smtp.Messages));
                }
            });
        }
    }
}
