using System;
using CyneVex.Models;

namespace CyneVex.Indicators
{
    public struct Ranking
    {
        // For use internally for indexing through a days worth of data
        public Int32    Stockindex;             // The array index of this stock
        public float RankingOutput;          // The ranking indicator output
        public int  dateIndex;                  // The array index of the dates into the stock date table
        public int  dateIndexTimeFrame;         // The array index of dates into the timeframes date table
        public int  dateStockIndex;             // The array index of the date for this stock        
        public bool readyStock;

        public string DebugIndicators;
        public bool IsIntradayTriggered;

        public int Shares;
        public bool IsScalingInEnabled;
        public bool IsScalingOutEnabled;
        public bool IsTradedToday;

        public IndicatorType rankingType;
    }
}
