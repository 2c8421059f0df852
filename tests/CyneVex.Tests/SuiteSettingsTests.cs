/*
 * Saves, reloads and copies suites through SettingsManager, and checks its name test and its
 * handling of unreadable files and bad dates. It also exercises MonteCarlo, StatisticsRollingCAGR
 * and StatisticsRollingReturns on small inputs whose results can be worked by hand. TwoSystems
 * builds the suite most tests start from, and files go under a fresh GUID folder in the temp path.
 * ErrorCheck.GlobalError and the last-workable-suite file are shared across the process, so tests
 * reset or delete them when done.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CyneVex.Indicators;
using CyneVex.Managers;
using CyneVex.util;
using Xunit;

namespace CyneVex.Tests
{
    /// <summary>
    /// Shares the Suites collection with the dialog tests, so xUnit runs them one at a time. Both
    /// classes touch the email settings file.
    /// </summary>
    [Collection("Suites")]
    public class SuiteSettingsTests
    {
        /// <summary>
        /// Builds only the path. The folder is created by the code that writes the file or by the
        /// test itself.
        /// </summary>
        private static string TempFile(string name) => Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), name);

        private static Settings TwoSystems()
        {
            var settings = new Settings();
            settings.GlobalSettings.StartDate = new DateTime(2010, 1, 4);
            settings.GlobalSettings.EndDate = new DateTime(2020, 12, 31);
            // System 1 sets a non-default direction, exit order and stop indicator, so the
            // save-and-load round trip checks that nested objects survive.
            settings.Systems.Add(new SystemSettings
            {
                SystemID = 1, SystemName = "Alpha", SystemEnabled = true, PercentEquity = 25, Direction = Direction.Short,
                ExitOrderType = new OrderTypeSetting { PropertyName = "OnClose" },
                StopIndicators = new List<IndicatorSetting> { new IndicatorSetting { Type = IndicatorType.ATRStop, LookBack = 20, Value = 2.5f } },
            });
            settings.Systems.Add(new SystemSettings { SystemID = 2, SystemName = "Beta", SystemEnabled = true, PercentEquity = 75 });
            settings.SuiteCombinations.Add(new SuiteCombo { SuiteID = 1, Name = "Both", SystemsToRun = { new SystemCombo { SystemID = 1, PercentEquity = 40 }, new SystemCombo { SystemID = 2, PercentEquity = 60 } } });
            return settings;
        }

        [Fact]
        public void ASuiteIsSavedLoadedAndCopied()
        {
            string path = TempFile("suite.config");
            var manager = new SettingsManager();
            manager.SaveSettings(path, TwoSystems());

            // A successful load replaces CurrentSettings with the file's content, which the
            // assertions below read.
            Assert.Equal(Result.Success, manager.LoadSettings(path));
            Settings loaded = manager.CurrentSettings;
            Assert.Equal(new DateTime(2020, 12, 31), loaded.GlobalSettings.EndDate);
            Assert.Equal(Direction.Short, manager.GetSystemById(1).Direction);
            Assert.Equal("OnClose", manager.GetSystemById(1).ExitOrderType.PropertyName);
            Assert.Equal(2.5f, manager.GetSystemById(1).StopIndicators[0].Value);
            Assert.Equal(new[] { 40f, 60f }, loaded.SuiteCombinations[0].SystemsToRun.Select(s => s.PercentEquity));

            // The copy must be deep: renaming a system and clearing the combos in the copy leaves
            // the loaded settings unchanged.
            Settings copy = manager.MakeCopy();
            copy.Systems[0].SystemName = "Changed";
            copy.SuiteCombinations.Clear();
            Assert.Equal("Alpha", loaded.Systems[0].SystemName);
            Assert.Single(loaded.SuiteCombinations);

            // The last-workable pointer lives in a fixed file, which is deleted afterwards so
            // other tests and runs don't pick it up.
            manager.SaveLastWorkableSuite(path);
            Assert.Equal(path, manager.LoadLastWorkableSuite());
            File.Delete(SettingsManager.LastWorkableSuiteFile);
        }

        [Fact]
        public void ANameThatIsNotUniqueIsRefused()
        {
            var manager = new SettingsManager { CurrentSettings = TwoSystems() };
            // The comparison ignores case, so "alpha" clashes with Alpha.
            Assert.False(manager.IsSystemNameUnique("alpha"));
            Assert.True(manager.IsSystemNameUnique("Gamma"));
        }

        [Fact]
        public void AnUnreadableSuiteFileIsNotLoaded()
        {
            string path = TempFile("broken.config");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Truncated JSON: ReadSettings returns null for it and for a missing file, and
            // LoadSettings reports Failed while keeping the same CurrentSettings instance.
            File.WriteAllText(path, "{ \"Systems\": [ {");
            var manager = new SettingsManager { CurrentSettings = TwoSystems() };
            Settings before = manager.CurrentSettings;

            Assert.Null(manager.ReadSettings(path));
            Assert.Null(manager.ReadSettings(TempFile("missing.config")));
            Assert.Equal(Result.Failed, manager.LoadSettings(path));
            Assert.Same(before, manager.CurrentSettings);
        }

        [Fact]
        public void TheRunCopyGivesTheSystemRunAloneAllTheEquity()
        {
            var manager = new SettingsManager { CurrentSettings = TwoSystems() };
            // LoadSettings(true) builds a run copy in which the system flagged RunOnlyThisSystem
            // gets 100 percent, while CurrentSettings keeps 25. LoadSettings(false) keeps 25 as
            // well.
            manager.CurrentSettings.Systems[0].RunOnlyThisSystem = true;

            ErrorCheck.ResetError();
            Settings run = manager.LoadSettings(true);
            Assert.False(ErrorCheck.GlobalError);
            Assert.Equal(100, run.Systems[0].PercentEquity);
            Assert.Equal(25, manager.CurrentSettings.Systems[0].PercentEquity);
            Assert.Equal(25, manager.LoadSettings(false).Systems[0].PercentEquity);

            // A start later than the suite's end date is an error. LoadSettings shows one message
            // box captioned Error, which ModalAnswer answers, and then sets GlobalError.
            manager.CurrentSettings.GlobalSettings.StartDate = new DateTime(2021, 1, 1);
            using (var answer = new ModalAnswer("OK"))
            {
                manager.LoadSettings(false);
                Assert.Equal(new[] { "Error" }, answer.Captions);
            }
            Assert.True(ErrorCheck.GlobalError);
            ErrorCheck.ResetError();
        }

        [Fact]
        public void EmailSettingsAreSavedWhereTheEmailDialogReadsThem()
        {
            // SettingsManager writes the same file that EmailConfiguration.LoadSettings reads, so
            // the two must agree on path and format.
            SettingsManager.SaveEmailsSettings(new CyneVex.Helpers.SendEmails { SmtpServer = "127.0.0.1", SmtpPort = 2525, ToEmail = "me@example.invalid" });
            CyneVex.Helpers.SendEmails read = CyneVex.Helpers.EmailConfiguration.LoadSettings();
            File.Delete(CyneVex.Helpers.EmailConfiguration.SettingsFile);
            Assert.Equal(2525, read.SmtpPort);
            Assert.Equal("me@example.invalid", read.ToEmail);
        }

        [Fact]
        public void MonteCarloStatisticsOfAnEquityCurve()
        {
            // 250 points rising by one each step, from 100 to 349.
            var curve = Enumerable.Range(0, 250).Select(i => 100f + i).ToList();
            var monteCarlo = new MonteCarlo { InputEquity = curve, Iterations = 200, Years = 2 };
            monteCarlo.InputEquity = monteCarlo.NormalizeInput(curve, monteCarlo.Duration);
            Assert.Equal(new[] { 99f, 49.5f, 49f / 3 }, monteCarlo.InputEquity.ToArray(), new FloatEquality());
            // With a length of 50, the 250 points become 5 values.
            Assert.Equal(5, new MonteCarlo().NormalizeInput(curve, 50).Count);

            // Eight returns. The run yields 200 shuffled iterations plus the original order, which
            // is why there are 201 statistics and the last one's drawdown matches the original
            // curve's.
            monteCarlo.InputEquity = new List<float> { 10, -20, 5, 15, -10, 8, -5, 12 };
            monteCarlo.GetIterationsRun(7, 100);
            MonterCarloStatistics stats = monteCarlo.StatisticsAfterRun;

            Assert.Equal(201, monteCarlo.IterationsStatistics.Count);
            float originalDD = MonteCarlo.GetDD(monteCarlo.CombineIntoOutputValues(monteCarlo.InputEquity, 100, out bool ruined));
            Assert.Equal(originalDD, monteCarlo.IterationsStatistics.Last().DD);
            Assert.False(ruined);
            // Each average, and the original's drawdown with its sign flipped, must lie between
            // the min and max. No path is ruined here.
            Assert.InRange(stats.AverageDD, stats.MinDD, stats.MaxDD);
            Assert.InRange(stats.AverageCAGR, stats.MinCAGR, stats.MaxCAGR);
            Assert.InRange(-originalDD, stats.MinDD, stats.MaxDD);
            Assert.Equal(0, stats.RuinedPercent);
            Assert.InRange(stats.CurrentMaxDDPercentile, 0, 100);
            var dd = monteCarlo.IterationsStatistics.Take(200).Select(x => -x.DD).OrderBy(x => x).ToList();
            var cagr = monteCarlo.IterationsStatistics.Take(200).Select(x => x.CAGR).OrderBy(x => x).ToList();
            // The median of 200 sorted values averages the 100th and 101st, at indices 99 and 100.
            // Drawdowns are negated to match the sign the statistics use.
            Assert.Equal((dd[99] + dd[100]) / 2, stats.MedianDD);
            Assert.Equal((cagr[99] + cagr[100]) / 2, stats.MedianCAGR);

            // A first return of -100 leaves the original curve at 0, so its CAGR is NaN
            monteCarlo.InputEquity = new List<float> { -100, 5 };
            monteCarlo.GetIterationsRun(7, 100);
            Assert.Equal(0, monteCarlo.StatisticsAfterRun.CurrentCAGRPercentile);
            // Peak 120 then 90 gives a drawdown of (90 − 120) / 120 = −25 percent.
            Assert.Equal(-25f, MonteCarlo.GetDD(new List<float> { 100, 120, 90 }));
        }

        [Fact]
        public void RollingCAGRAndRollingReturns()
        {
            // The 504 inputs rise linearly from 100 to 121. A result of 10 means the window counts
            // as two years, since 1.1 squared is 1.21.
            var cagr = new StatisticsRollingCAGR(504);
            double last = 0;
            for (int i = 0; i < 504; i++)
                last = cagr.ReturnValue(100 + 21.0 * i / 503);
            Assert.Equal(10, last, 3);

            // With a window of 2, each value is compared to the one two steps back. The first two
            // calls return 0, and then 110 against 100 gives 0.1.
            var returns = new StatisticsRollingReturns(2);
            Assert.Equal(0, returns.ReturnValue(100));
            Assert.Equal(0, returns.ReturnValue(105));
            Assert.Equal(0.1, returns.ReturnValue(110), 6);
        }

        /// <summary>
        /// Compares within 0.001 so that 49/3 matches. The constant hash sends every comparison to
        /// Equals.
        /// </summary>
        private class FloatEquality : IEqualityComparer<float>
        {
            public bool Equals(float a, float b) => Math.Abs(a - b) < 1e-3;
            public int GetHashCode(float f) => 0;
        }
    }
}
