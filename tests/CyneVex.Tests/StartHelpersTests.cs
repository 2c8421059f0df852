/*
 * Drives the WinForms dialogs that Form1 opens by showing each one modally, setting its controls
 * from the Shown event and clicking its button. Each test then checks the Settings objects or
 * files the dialog changed. Suite builds a shared starting point of two systems and one suite
 * combination that several dialogs read. The update tests start AutoUpdater against a local
 * HttpListener or a closed port and wait for its CheckForUpdateEvent. The email and exclusion-list
 * tests delete their file before and after, so each starts from defaults.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using AutoUpdaterDotNET;
using CyneVex.AddSuiteLab;
using CyneVex.Helpers;
using CyneVex.StartEndDate;
using Xunit;

namespace CyneVex.Tests
{
    /// <summary>The dialogs and the update check Form1 starts, driven as Form1 drives them.</summary>
    [Collection("Suites")]
    public class StartHelpersTests
    {
        /// <summary>
        /// System A is enabled and B is not, and the existing combo has id 3, which is why new
        /// combos in these tests get id 4.
        /// </summary>
        private static Settings Suite()
        {
            var settings = new Settings();
            settings.Systems.Add(new SystemSettings { SystemID = 1, SystemName = "A", PercentEquity = 40, SystemEnabled = true });
            settings.Systems.Add(new SystemSettings { SystemID = 2, SystemName = "B", PercentEquity = 60 });
            settings.SuiteCombinations.Add(new SuiteCombo { SuiteID = 3, Name = "C3" });
            return settings;
        }

        // Shows the dialog modally, sets its controls, and presses its OK button.
        private static DialogResult ShowAndOk(Form dialog, Action<Form> edit)
        {
            // The edit runs inside Shown because ShowDialog blocks until the form closes. Clicking
            // OK from inside the running dialog ends it and produces the result ShowDialog
            // returns.
            dialog.Shown += (s, e) =>
            {
                edit(dialog);
                ((Button)dialog.Controls.Find("btnOK", true)[0]).PerformClick();
            };
            return dialog.ShowDialog();
        }

        private static DataGridView Grid(Form f) => (DataGridView)f.Controls.Find("grid", true)[0];

        [Fact]
        public void AddSuiteCombo_AddsTheCheckedSystemsUnderTheNextID()
        {
            var settings = Suite();
            // Row 1 of the grid is system B. Ticking cell 0 and writing 25 into cell 3 makes B the
            // only member, at 25 percent.
            var dialog = new AddSuiteComboNew(settings, null);
            var result = ShowAndOk(dialog, f =>
            {
                f.Controls.Find("textName", true)[0].Text = "Mine";
                Grid(f).Rows[1].Cells[0].Value = true;
                Grid(f).Rows[1].Cells[3].Value = "25";
            });

            Assert.Equal(DialogResult.OK, result);
            Assert.Same(dialog.SuiteCombo, settings.SuiteCombinations.Last());
            // The new id is one more than the existing combo's id of 3.
            Assert.Equal(4, dialog.SuiteCombo.SuiteID);
            Assert.Equal("Mine", dialog.SuiteCombo.Name);
            var member = Assert.Single(dialog.SuiteCombo.SystemsToRun);
            Assert.Equal(2, member.SystemID);
            Assert.Equal(25f, member.PercentEquity);
        }

        [Fact]
        public void SendToMainSuite_BackupComboKeepsTheEnabledSystems()
        {
            var settings = Suite();
            // Only enabled systems go into the backup: A is enabled and B is not, so SystemsToRun
            // holds id 1. With no systems at all, the method returns null.
            var backup = AddSuiteComboNew.CreateBackupSuiteCombo(settings);

            Assert.True(backup.isBackupCombo);
            Assert.Equal(4, backup.SuiteID);
            Assert.Equal(new[] { 1 }, backup.SystemsToRun.Select(s => s.SystemID));
            Assert.Null(AddSuiteComboNew.CreateBackupSuiteCombo(new Settings()));
        }

        [Fact]
        public void SortAndAllocation_ReordersTheLiveSystemsAndSetsTheirPercents()
        {
            var settings = Suite();
            var copy = Suite();
            ShowAndOk(new SortAndAllocation(settings, copy, true), f =>
            {
                // Selects row 1 (system B) and moves it up one place, then sets the new first
                // row's percent cell to 70. Clicking OK writes the order and percent into the
                // first Settings passed in, which is the one asserted below.
                Grid(f).CurrentCell = Grid(f).Rows[1].Cells[0];
                ((SortAndAllocation)f).MoveSelected(-1);
                Grid(f).Rows[0].Cells[2].Value = "70";
            });

            Assert.Equal(new[] { "B", "A" }, settings.Systems.Select(s => s.SystemName));
            Assert.Equal(70f, settings.Systems[0].PercentEquity);
        }

        [Fact]
        public void SystemCalendar_WritesTheRangesToTheSystem()
        {
            var system = new SystemSettings { SystemName = "A" };
            // Setting the start and end pickers and clicking Add creates one range before OK
            // stores it on the system.
            ShowAndOk(new StartEndDateSystems(system), f =>
            {
                ((DateTimePicker)f.Controls.Find("pickStart", true)[0]).Value = new DateTime(2020, 1, 1);
                ((DateTimePicker)f.Controls.Find("pickEnd", true)[0]).Value = new DateTime(2021, 6, 30);
                ((Button)f.Controls.Find("btnAdd", true)[0]).PerformClick();
            });

            var range = Assert.Single(system.StartEndDateCollection);
            Assert.Equal(new DateTime(2021, 6, 30), range.EndDate);
        }

        [Fact]
        public void EmailConfiguration_SavedSettingsAreLoadedNextTime()
        {
            // Deleting the file first makes the first instance show its default SMTP server.
            File.Delete(EmailConfiguration.SettingsFile);
            try
            {
                Assert.Equal("127.0.0.1", new EmailConfiguration().SendEmailsSettings.SmtpServer);
                ShowAndOk(new EmailConfiguration(), f =>
                {
                    f.Controls.Find("textSmtpServer", true)[0].Text = "127.0.0.2";
                    f.Controls.Find("textToEmail", true)[0].Text = "me@example.test";
                });

                // A fresh instance reads back the file that the OK click saved.
                var loaded = new EmailConfiguration().SendEmailsSettings;
                Assert.Equal("127.0.0.2", loaded.SmtpServer);
                Assert.Equal("me@example.test", loaded.ToEmail);
            }
            finally
            {
                File.Delete(EmailConfiguration.SettingsFile);
            }
        }

        [Fact]
        public void About_ShowsTheVersion()
        {
            // The constructor alone fills the version label; the form is never shown.
            using (var about = new CyneVex.About.About("1.2.3.4"))
            {
                Assert.Equal("Version 1.2.3.4", about.Controls.Find("lbVersion", true)[0].Text);
            }
        }

        [Fact]
        public void ExclusionList_SavesTheSymbolsAndShowsThemAgain()
        {
            File.Delete(CyneVex.ExclusionList.ExclusionList.ListFile);
            try
            {
                var list = new CyneVex.ExclusionList.ExclusionList();
                list.Shown += (s, e) =>
                {
                    // The input has a lower-case entry, a blank line and a repeat. The saved list
                    // is upper-cased with the blank line and the duplicate removed, giving GOOG
                    // then NWS.
                    list.Controls.Find("textSymbols", true)[0].Text = "goog\r\n\r\nNWS\r\nGOOG";
                    // Single requires the form to have exactly one top-level Button and throws
                    // otherwise.
                    list.Controls.OfType<Button>().Single().PerformClick();
                };
                list.ShowDialog();

                Assert.Equal(new[] { "GOOG", "NWS" }, File.ReadAllLines(CyneVex.ExclusionList.ExclusionList.ListFile));
                Assert.Equal(new[] { "GOOG", "NWS" }, ((TextBox)new CyneVex.ExclusionList.ExclusionList().Controls.Find("textSymbols", true)[0]).Lines);
            }
            finally
            {
                File.Delete(CyneVex.ExclusionList.ExclusionList.ListFile);
            }
        }

        /// <summary>
        /// AutoUpdater reports through CheckForUpdateEvent instead of a return value, so the
        /// handler stores the args and sets an event that the test waits on for up to 20 seconds.
        /// Removing the handler in finally keeps later checks from calling it.
        /// </summary>
        private static UpdateInfoEventArgs CheckForUpdate(string url)
        {
            UpdateInfoEventArgs found = null;
            var done = new ManualResetEventSlim();
            CheckForUpdateEventHandler handler = a => { found = a; done.Set(); };
            AutoUpdater.CheckForUpdateEvent += handler;
            try
            {
                AutoUpdater.Start(url);
                Assert.True(done.Wait(20000));
                return found;
            }
            finally
            {
                AutoUpdater.CheckForUpdateEvent -= handler;
            }
        }

        private static int FreePort()
        {
            // Port 0 lets the OS pick a free port. Stopping the listener releases the port, either
            // for the HttpListener or to stay closed so connections are refused.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        [Fact]
        public void UpdateCheck_ReportsTheServersVersion()
        {
            int port = FreePort();
            using (var server = new HttpListener())
            {
                server.Prefixes.Add("http://127.0.0.1:" + port + "/");
                server.Start();
                // Answers exactly one request with update XML whose version and mandatory flag the
                // assertions below expect to see reported back.
                server.BeginGetContext(ar =>
                {
                    var context = server.EndGetContext(ar);
                    var body = Encoding.UTF8.GetBytes("<item><version>99.1.0.0</version><url>http://127.0.0.1/CyneVex.msi</url><mandatory>true</mandatory></item>");
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }, null);

                var args = CheckForUpdate("http://127.0.0.1:" + port + "/CyneVexUpdater.xml");

                Assert.Null(args.Error);
                Assert.True(args.IsUpdateAvailable);
                Assert.True(args.Mandatory.Value);
                Assert.Equal("99.1.0.0", args.CurrentVersion);
            }
        }

        [Fact]
        public void UpdateCheck_UnreachableServerIsAWebException()
        {
            // Nothing listens on the released port, so the check fails and AutoUpdater reports a
            // WebException in Error instead of throwing.
            var args = CheckForUpdate("http://127.0.0.1:" + FreePort() + "/CyneVexUpdater.xml");

            Assert.IsType<WebException>(args.Error);
        }
    }
}
