using System;

namespace CyneVex.Helpers
{
    /// <summary>
    /// US stock market calendar (NYSE): trading days, holidays and the closing time, in local time.
    /// </summary>
    public static class DateManagement
    {
        private static TimeZoneInfo EasternTimeZone => TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time");

        public static string GetFormattedTime() => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

        /// <summary>
        /// NYSE holiday on that date, or null on a day the market opens.
        /// </summary>
        public static string getHolidayName(DateTime date)
        {
            date = date.Date;
            int year = date.Year;

            // New Year's Day on a Saturday is not moved to the Friday before
            DateTime newYear = new DateTime(year, 1, 1);
            if (date == (newYear.DayOfWeek == DayOfWeek.Sunday ? newYear.AddDays(1) : newYear) && newYear.DayOfWeek != DayOfWeek.Saturday)
                return "New Year's Day";
            if (date == NthWeekday(year, 1, DayOfWeek.Monday, 3)) return "Martin Luther King Jr. Day";
            if (date == NthWeekday(year, 2, DayOfWeek.Monday, 3)) return "Washington's Birthday";
            if (date == EasterSunday(year).AddDays(-2)) return "Good Friday";
            if (date == LastWeekday(year, 5, DayOfWeek.Monday)) return "Memorial Day";
            if (year >= 2022 && date == Observed(new DateTime(year, 6, 19))) return "Juneteenth";
            if (date == Observed(new DateTime(year, 7, 4))) return "Independence Day";
            if (date == NthWeekday(year, 9, DayOfWeek.Monday, 1)) return "Labor Day";
            if (date == NthWeekday(year, 11, DayOfWeek.Thursday, 4)) return "Thanksgiving Day";
            if (date == Observed(new DateTime(year, 12, 25))) return "Christmas Day";
            return null;
        }

        public static bool IsTradingDay(DateTime date) =>
            date.DayOfWeek != DayOfWeek.Saturday && date.DayOfWeek != DayOfWeek.Sunday && getHolidayName(date) == null;

        /// <summary>
        /// The first trading day from now on whose start time (time of day of startTime) has not passed.
        /// </summary>
        public static DateTime GetNextTradableDate(DateTime now, DateTime startTime)
        {
            DateTime result = now.Date + startTime.TimeOfDay;
            if (result < now)
                result = result.AddDays(1);
            while (!IsTradingDay(result))
                result = result.AddDays(1);
            return result;
        }

        /// <summary>
        /// The trading day before today.
        /// </summary>
        public static DateTime GetPreviousTradableDate()
        {
            DateTime result = DateTime.Today.AddDays(-1);
            while (!IsTradingDay(result))
                result = result.AddDays(-1);
            return result;
        }

        /// <summary>
        /// Market close of that day in local time: 16:00 New York, 13:00 on the early-close days
        /// (July 3, the day after Thanksgiving, December 24).
        /// </summary>
        public static DateTime GetMaketClosingTime(DateTime date)
        {
            bool earlyClose = (date.Month == 7 && date.Day == 3) || (date.Month == 12 && date.Day == 24)
                || date.Date == NthWeekday(date.Year, 11, DayOfWeek.Thursday, 4).AddDays(1);
            DateTime closeEastern = DateTime.SpecifyKind(date.Date.AddHours(earlyClose ? 13 : 16), DateTimeKind.Unspecified);
            return TimeZoneInfo.ConvertTime(closeEastern, EasternTimeZone, TimeZoneInfo.Local);
        }

        /// <summary>
        /// Next run at that time of day, on a weekday (futures data is updated after each weekday session).
        /// </summary>
        public static DateTime GetNextValidFuturesRunFromTimeOfDay(TimeSpan timeOfDay)
        {
            DateTime now = DateTime.Now;
            DateTime result = now.Date + timeOfDay;
            if (result <= now)
                result = result.AddDays(1);
            while (result.DayOfWeek == DayOfWeek.Saturday || result.DayOfWeek == DayOfWeek.Sunday)
                result = result.AddDays(1);
            return result;
        }

        private static DateTime Observed(DateTime holiday)
        {
            if (holiday.DayOfWeek == DayOfWeek.Saturday) return holiday.AddDays(-1);
            if (holiday.DayOfWeek == DayOfWeek.Sunday) return holiday.AddDays(1);
            return holiday;
        }

        private static DateTime NthWeekday(int year, int month, DayOfWeek day, int n)
        {
            DateTime first = new DateTime(year, month, 1);
            return first.AddDays(((int)day - (int)first.DayOfWeek + 7) % 7 + 7 * (n - 1));
        }

        private static DateTime LastWeekday(int year, int month, DayOfWeek day)
        {
            DateTime last = new DateTime(year, month, DateTime.DaysInMonth(year, month));
            return last.AddDays(-(((int)last.DayOfWeek - (int)day + 7) % 7));
        }

        private static DateTime EasterSunday(int year)
        {
            // Anonymous Gregorian algorithm
            int a = year % 19, b = year / 100, c = year % 100, d = b / 4, e = b % 4;
            int f = (b + 8) / 25, g = (b - f + 1) / 3, h = (19 * a + b - d - g + 15) % 30;
            int i = c / 4, k = c % 4, l = (32 + 2 * e + 2 * i - h - k) % 7, m = (a + 11 * h + 22 * l) / 451;
            int month = (h + l - 7 * m + 114) / 31, day = (h + l - 7 * m + 114) % 31 + 1;
            return new DateTime(year, month, day);
        }
    }
}
