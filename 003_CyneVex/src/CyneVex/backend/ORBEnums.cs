/*
 * Holds the enums that choose range processing, range length, traded sides and bar unit for the
 * opening-range-breakout code.
 */
namespace CyneVex.backend
{
    // Opening-range-breakout settings; spellings that mean the same thing share a value.
    public enum ORBTypeProcessing
    {
        /// <summary>
        /// Converting an aliased value to text may give any of its names, so compare values rather
        /// than strings.
        /// </summary>
        RANGE = 0,
        ORBProcessing_MostRecentDataWins = 0,
        Realtime = 0,
        FIRST = 1,
        ORBProcessing_Average = 1,
        Strategy = 1,
        ByArbitraryTime = 2
    }

    public enum ORBType
    {
        /// <summary>
        /// Each value is the range length in minutes, for example ORB_2H is 120.
        /// </summary>
        minute1 = 1, ORB_1Min = 1, ORB_1M = 1,
        minute5 = 5, ORB_5Min = 5, ORB_5M = 5,
        minute10 = 10, ORB_10Min = 10, ORB_10M = 10,
        minute15 = 15, ORB_15Min = 15, ORB_15M = 15, OpeningRange15Minutes = 15,
        minute20 = 20, ORB_20Min = 20, ORB_20M = 20,
        minute30 = 30, ORB_30Min = 30, ORB_30M = 30,
        minute45 = 45, ORB_45Min = 45, ORB_45M = 45,
        minute60 = 60, ORB_60Min = 60, ORB_60M = 60,
        minute90 = 90, ORB_90Min = 90, ORB_90M = 90,
        minute120 = 120, ORB_120Min = 120, ORB_2H = 120,
        minute240 = 240, ORB_240Min = 240, ORB_4H = 240
    }

    public enum ORBPositionType
    {
        BOTH = 0,
        OCA = 0,
        LONGONLY = 1,
        SHORTONLY = 2,
        FollowWickOppositeDirection = 3
    }

    public enum BarType
    {
        MINUTE = 0,
        minute = 0,
        /// <summary>
        /// Members with no value count on from minute's 0, so HOUR is 1, DAY 2 and so on up to
        /// QUARTER 5.
        /// </summary>
        HOUR,
        DAY,
        MONTH,
        YEAR,
        QUARTER
    }
}
