using CyneVex.Helpers;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace QXAutotrader.Tests
{
    /// <summary>
    /// The market calendar and the task queue the scheduler runs on.
    /// </summary>
    public class SchedulerRulesTests
    {
        [Fact]
        public void NextTradableDateSkipsWeekendsAndHolidays()
        {
            DateTime start = new DateTime(1, 1, 1, 17, 0, 0);

            // Before the start time the same trading day; after it the next one
            Assert.Equal(new DateTime(2026, 3, 10, 17, 0, 0), DateManagement.GetNextTradableDate(new DateTime(2026, 3, 10, 9, 0, 0), start));
            Assert.Equal(new DateTime(2026, 3, 16, 17, 0, 0), DateManagement.GetNextTradableDate(new DateTime(2026, 3, 13, 18, 0, 0), start));
            // Good Friday, and Independence Day on a Saturday observed on Friday July 3
            Assert.Equal(new DateTime(2026, 4, 6, 17, 0, 0), DateManagement.GetNextTradableDate(new DateTime(2026, 4, 2, 18, 0, 0), start));
            Assert.Equal("Independence Day", DateManagement.getHolidayName(new DateTime(2026, 7, 3)));
            Assert.Equal("Thanksgiving Day", DateManagement.getHolidayName(new DateTime(2026, 11, 26)));
            Assert.Null(DateManagement.getHolidayName(new DateTime(2026, 11, 27)));
            // New Year's Day on a Saturday is not moved to Friday
            Assert.Null(DateManagement.getHolidayName(new DateTime(2021, 12, 31)));
        }

        [Fact]
        public void MarketClosesEarlyTheDayAfterThanksgiving()
        {
            TimeZoneInfo eastern = TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time");
            DateTime close = TimeZoneInfo.ConvertTime(DateManagement.GetMaketClosingTime(new DateTime(2026, 11, 27)), TimeZoneInfo.Local, eastern);
            Assert.Equal(13, close.Hour);
            close = TimeZoneInfo.ConvertTime(DateManagement.GetMaketClosingTime(new DateTime(2026, 11, 30)), TimeZoneInfo.Local, eastern);
            Assert.Equal(16, close.Hour);
        }

        [Fact]
        public void AProfileSavedWhileTheProfilesAreReadLeavesTheReadGoing()
        {
            // The scheduler saves a profile's status while the window looks up the profile it runs
            MainConfig.mainConfigs = new List<MainConfig> { new MainConfig(), new MainConfig() };
            int read = 0;
            foreach (MainConfig config in MainConfig.mainConfigs)
            {
                MainConfig.SaveMainConfig("mainConfig.config", config);
                read++;
            }
            Assert.Equal(2, read);
        }

        [Fact]
        public void QueuedTasksRunOneAfterAnotherAndCancelledOnesAreSkipped()
        {
            var order = new List<string>();
            var cancelled = new CancellationTokenSource();
            cancelled.Cancel();

            TasksQueue.AddTask(async () => { await Task.Delay(200); lock (order) order.Add("first"); }, "first");
            TasksQueue.AddTask(async () => { lock (order) order.Add("skipped"); await Task.CompletedTask; }, "skipped", cancelled.Token);
            TasksQueue.AddTask(async () => { lock (order) order.Add("second"); await Task.CompletedTask; }, "second").Wait();

            Assert.Equal(new[] { "first", "second" }, order);
        }
    }
}
