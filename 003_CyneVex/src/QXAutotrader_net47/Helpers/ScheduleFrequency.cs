/*
 * Schedule intervals from Minute to Monthly. Minute (0) is the default value.
 */
namespace QXAutotrader_net47.Helpers
{
    public enum ScheduleFrequency
    {
        Minute = 0,
        Hourly = 1,
        Daily = 2,
        Weekly = 3,
        Monthly = 4
    }
}
