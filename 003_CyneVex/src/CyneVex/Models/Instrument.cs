using System;
using CyneVex.Models;

namespace CyneVex.Models
{
    /// <summary>
    /// All non-system-specific definitions related to an instrument
    /// </summary>
    [Serializable()]
    public class Instrument
    {
        /// <summary>
        /// Instrument symbol (often class + contract month)
        /// </summary>
        public string Symbol { get; set; }

        /// <summary>
        /// Long name of the instrument
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// See InstrumentType
        /// </summary>
        public InstrumentType Type { get; set; }

        /// <summary>
        /// Dollars value per futures-point-move or stocks=1
        /// </summary>
        public float BigPointValue { get; set; }

        /// <summary>
        /// Kept next to BigPointValue. Both are floats and nothing here relates them.
        /// </summary>
        public float TickValue { get; set; }

        /// <summary>
        /// For futures markets, the required initial/"original" margin
        /// </summary>
        public float Margin { get; set; }

        public string Sector { get; set; } 
        
        public string Industry { get; set; } 
        
        public string Country { get; set; }

        public string BrokerSymbol { get; set; }

        public string PrimaryExchange { get; set; }

        public int DeliveryMonth { get; set; }

        public bool IsCents { get; set; }

        /// <summary>
        /// Open and close times are plain strings; nothing in this class parses or checks their
        /// format.
        /// </summary>
        public string MarketOpenTime { get; set; }

        public string MarketCloseTime { get; set; }

        public float Divider { get; set; }

        public int RollLeadDays { get; set; }

        /// <summary>
        /// Free text; no format is enforced here.
        /// </summary>
        public string TradedMonths { get; set; }

        public FirstNoticeDateIsInPastMonthType FirstNoticeDateIsInPastMonth { get; set; }

        public int FNDIfCashSettlement { get; set; }
    }
}
