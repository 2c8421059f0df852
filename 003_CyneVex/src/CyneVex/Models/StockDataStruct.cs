/*
 * Holds one dated price record for an instrument: open, close, low and high prices, volume,
 * adjustment and dividend values, a delivery number, index membership flags and a validity marker.
 */
using System;

namespace CyneVex.Models
{
    public struct StockDataStruct
    {
        public float openPrice;
        public float closePrice;
        public float closeMedPrice;
        public float lowPrice;
        public float highPrice;
        public float volume;
        public float turnover_price;
        public float unadjusted_close_price;
        public float splitRatio;
        public float dividend;
        public float yield;
        public int delivery;
        public bool onMajor;
        /// <summary>
        /// These index flags have the same names, in the same order, as those in ICDataStruct.
        /// </summary>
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
        public DateTime recordDateTime;
        /// <summary>
        /// A default-constructed record has this flag false and every price zero, so an unset
        /// record reads as invalid.
        /// </summary>
        public bool isValidRecord;
        public float backAdjustmentValue;
    }
}
