/*
 * Defines serializable enums for the instrument kind and the first-notice month, and an internal
 * record of index membership flags for one date.
 */
using System;

namespace CyneVex.Models
{
    [Serializable]
    public enum InstrumentType
    {
        Stock = 0,
        Future = 1,
        Forex = 2,
        /// <summary>
        /// STK and Default both equal Stock (0), so a switch cannot list them as separate cases,
        /// and ToString on 0 may return any of the three names.
        /// </summary>
        STK = Stock,
        Default = Stock
    }

    [Serializable]
    public enum FirstNoticeDateIsInPastMonthType
    {
        /// <summary>
        /// The values -1, 0 and 1 are signed month offsets relative to the current month.
        /// </summary>
        PriorMonth = -1,
        CurrentMonth = 0,
        NextMonth = 1
    }

    internal struct ICDataStruct
    {
        public DateTime date;
        public bool DowJonesIndustrialAverage;
        public bool NASDAQ100;
        public bool SP100;
        public bool SPMidCap400;
        public bool SP500;
        public bool SP500DividendAristocrats;
        public bool SPSmallCap600;
        public bool SPComposite1500;
        public bool Russell1000;
        public bool RussellMidCap;
        public bool Russell2000;
        public bool RussellMicroCap;
        public bool Russell3000;
        public bool NGX100;
        public bool NASDAQ50;
        public bool BIOTECH;
    }
}
