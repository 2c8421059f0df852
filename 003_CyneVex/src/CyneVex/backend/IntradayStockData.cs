/*
 * Mutable holder for one symbol's bid, ask, last price and current open, high, low, close, volume
 * and VWAP values, with flags for subscription and finished collection.
 */
using System;
namespace CyneVex.backend
{
    class IntradayStockData
    {
        public string Symbol { get; set; }
        public string Exchange { get; set; }
        public double Bid { get; set; }
        public double Ask { get; set; }
        public double LastPrice { get; set; }
        public bool SunscribedValue { get; set; }
        public double CurrentChangePercent { get; set; }
        public double CurrentOpenPrice { get; set; }
        public double CurrentClosePrice { get; set; }
        public double CurrentHighPrice { get; set; }
        public double CurrentLowPrice { get; set; }
        /// <summary>
        /// Volume and VWAP use decimal, so mixing them with the double prices needs an explicit
        /// cast.
        /// </summary>
        public decimal CurrentVolume { get; set; }
        public decimal CurrentVWAP { get; set; }
        public DateTime date { get; set; }

        public bool FinishedCollectingData { get; set; }
    }
}
