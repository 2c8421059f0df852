namespace QXAutotrader
{
    /// <summary>
    /// Which instruments' orders are sent to TWS. The code spells the members two ways (settings: All,
    /// Futures, ...; profile display: ALL, FUTURES, ...); both spellings of one choice share a value.
    /// </summary>
    public enum SumbitOrdersFor
    {
        None = 0,
        All = 1,
        ALL = All,
        Futures = 2,
        FUTURES = Futures,
        Stocks = 3,
        STOCKS = Stocks,
        FOREX = 4,
        FuturesAndStocks = 5,
        STOCKS_FUTURES = FuturesAndStocks,
        FuturesAndFOREX = 6,
        FUTURES_FOREX = FuturesAndFOREX,
        StocksAndFOREX = 7,
        STOCKS_FOREX = StocksAndFOREX,
    }

    /// <summary>
    /// Columns of the profile grid (dgMainConfigSelector): name, scheduler status, run status.
    /// </summary>
    public enum DataGridViewColumnIndex
    {
        Status = 2,
    }
}
