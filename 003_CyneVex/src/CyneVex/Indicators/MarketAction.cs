/*
 * Declares the option enums used by indicator and trading code, and the TradeOrder value type,
 * which bundles an order's prices, share count, direction and instrument with a full
 * StockDataStruct record.
 */
using CyneVex.Models;

namespace CyneVex.Indicators
{
    public enum TrendDirection
    {
        Up,
        Down
    }
    /// <summary>
    /// Close is member zero, so a TradePriceType field left at its default value reads as Close.
    /// </summary>
    public enum TradePriceType { Close, High, Low, Open, Medium };
    /// <summary>
    /// None is member zero, so an unset UseCrossover field means no crossover.
    /// </summary>
    public enum UseCrossover
    {
        None,
        SlowAboveFast,
        FastAboveSlow
    }
    public enum TrendPullbackSignalType
    {
        All,
        Any,
        XofAll
    }
    public enum WalkForwardGoodness
    {
        MAR,
        TMSPerf,
        RCubed,
        CAGR,
        RAR
    }
    public enum TimeFrameType
    {
        Daily,
        Weekly,
        Monthly,
        Yearly,
        Minute1,
        Minute5,
        Minute15,
        Minute30,
        Minute60
    }
    /// <summary>
    /// As a struct, assigning a TradeOrder copies every field, including the embedded StockData
    /// record, so changes to a copy leave the original unchanged.
    /// </summary>
    public struct TradeOrder
    {
        public float Price;
        public float StopPrice;
        public float OriginalStopPrice;
        public float ProfitPrice;
        public int Shares;
        public int Symbol;
        public int IndIndex;
        public float SplitRatio;
        public string DebugInfo;
        public EntryOrderType OrderType;
        public Direction OrderDirection;
        public bool IsIntradayProfit;
        public InstrumentType instrumentType;
        public InstrumentKey instrumentKey;
        public int DeliveryMonth;
        public bool IsFutureRoll;
        public bool IsIntradayStop;
        public StockDataStruct StockData;
    }
}
