using System.Drawing;
using System.Diagnostics.Eventing.Reader;

namespace CyneVex.Indicators
{
    public enum IndexOnlyEnum
    {
        NoIndex = 0,
        DowJonesIndustrialAverage = 1,
        NASDAQ100 = 2,
        SP100 = 3,
        SPMidCap400 = 4,
        SP500 = 5,
        SP500DividendAristocrats = 6,
        SPSmallCap600 = 7,
        SPComposite1500 = 8,
        Russell1000 = 9,
        RussellMidCap = 10,
        Russell2000 = 11,
        RussellMicroCap = 12,
        Russell3000 = 13,
        NGX100 = 14,
        NASDAQ50 = 15,
        BIOTECH = 16,

        //No HC
        DowJonesIndustrialAverage_NO_HC = 17,
        NASDAQ100_NO_HC = 18,
        SP100_NO_HC = 19,
        SPMidCap400_NO_HC = 20,
        SP500_NO_HC = 21,
        SP500DividendAristocrats_NO_HC = 22,
        SPSmallCap600_NO_HC = 23,
        SPComposite1500_NO_HC = 24,
        Russell1000_NO_HC = 25,
        RussellMidCap_NO_HC = 26,
        Russell2000_NO_HC = 27,
        RussellMicroCap_NO_HC = 28,
        Russell3000_NO_HC = 29,
        NGX100_NO_HC = 30,
        NASDAQ50_NO_HC = 31,
    }
    public enum IndicatorType
    {
        Price = 0,
        SMA = 1,
        EMA = 2,
        VMA = 3,
        DVMA = 4,
        AP = 5,
        HV = 6,
        RSI = 7,
        DIPLUS = 8,
        DIMINUS = 9,
        ADX = 10,
        ROC = 11,
        ATR = 12,
        ATRPercent = 13,
        STDEV = 14,
        Percent = 15,
        STDEVStop = 16,
        STDEVProfit = 17,
        ATRStop = 18,
        ATRProfit = 19,
        PercentStop = 20,
        PercentProfit = 21,
        ATRTrailingStop = 22,
        STDEVTrailingStop = 23,
        PercentTrailingStop = 24,
        MAMarket = 25,
        IPOHV = 26,
        TimedExit = 27,
        TimedExitNonProfit = 28,
        Keltner = 29,
        Boilinger = 30,
        SMACross = 31,
        HHLL = 32,
        ConsDays = 33,
        CRSI = 34,
        Expansion = 35,
        OBV = 36,
        Chaiken = 37,
        Gap = 38,
        MoneyFlow = 39,
        ADL = 40,
        Correlation = 41,
        MFI = 42,
        Slope = 43,
        MarketPrice = 44,
        CloseDirectionCount = 45,
        Stretch = 46,
        PercentB = 47,
        SMAAboveBelow = 48,
        CloseBottomTopRange = 49,
        CloseLowerHigherOpen = 50,
        WilliamsR = 51,
        ZScore = 52,
        Parabolic = 53,
        MarketDirection = 54,
        Stochastic = 55,
        Beta = 56,
        BetaTrue = 57,
        Sortino = 58,
        Sharpe = 59,
        PutCallRatio = 60,
        HVV = 61,
        ExpansionV = 62,
        Direction = 63,
        PercentBB = 64,
        MomentumBreakout = 65,
        IPO = 66,
        RelativeStrength = 67,
        TimedRotation = 68,
        RelativeStrengthAlternate = 69,
        MACD = 70,
        ADXSlope = 71,
        Squeeze = 72,
        Trend = 73,
        ATRRiskManamagement = 74,       
        PercentTechExit = 75,
        RelativeStrengthTechExit = 76,
        StochasticRSI = 77,
        PercentROC = 78,
        ChaikinMoneyFlow = 79,
        ShortTermPricePattern = 80,
        CamarillaPivots = 81,
        PFBar = 82,
        Vortex = 83,
        MCR = 84,
    }

    public enum MaxPosStyles
    {
        Conservative = 0,
        Aggressive = 1,
        SuperAggressive = 2
    }
    public enum ChartType
    {
        Candlestick = 0,
        BarChart = 1,
        BarChartHighLowOnly = 2,
    }
    public enum PositionTypeEnum
    {
        RiskPercent = 0,
        SizePercent = 1,
        VolatilityRisk = 2,
    }
    public enum StopPriceSharesType
    {
        None = -2000000000,
        Explicit = -1000000000,
    }

    public enum Direction
    {
        Long = 0,
        Short = 1,
    }
    public enum EntryOrderType
    {
        OnMarket = 0,
        Limit = 1,
        OnStop = 2,
        OnMarketClose = 3,
    }
    public enum ExitOrderType
    {
        OnOpen = 0,
        OnClose = 1,
        Limit = 2,
        OnStop = 3,
    }
    public enum MAType
    {
        SMA = 0,
        EMA = 1,
        DEMA = 2,
        TEMA = 3,
    }
    public enum LimitOrderType
    {
        Percent = 0,
        ATR = 1,
        STDEV = 2,
        SMA = 3,
        HH = 4,
        LL = 5,
        Keltner = 6,
        PFBar = 7,
    }
    public enum MAOffsetType
    {
        OffsetSTDEV = 0,
        OffsetATR = 1,
        Percent = 2,
        None = 3,
    }
    public enum ActionComparison
    {
        GreaterThan = 0,
        LessThan = 1,
        Equal = 2,
        GreaterThanEqual =3,
        LessThanEqual = 4
    }
    public enum FrequencyType
    {
        Daily = 0,
        Weekly = 1,
        Monthly = 2,
        Yearly = 3,
    }
    public enum HedgeSystemType
    {
        None = 0,
        LongOnly = 1,
        ShortOnly = 2,
        BiDirectional = 3
    }
    public enum HedgeSystemOrderType
    {
        None = 0,
        AlwaysOnCloseToClose = 1,
        DayOnly = 2,
        OvernightOnly = 3
    }
    public enum PFMoveType
    {
        UP = 0,
        DOWN = 1,
    }
    public enum ReferenceValueType
    {
        ClosePrice = 0,
        HighPrice = 1,
        LowPrice = 2,
        OpenPrice = 3,
        Volume = 4,
        HV = 5,
        STDEV = 6,
        ATR = 7
    }
    public enum StopType
    {
        NextOpen = 0,
        DuringDay = 1
    }
    public enum RenderType
    {
        Line = 0,
        DashedLined = 1,
        Point = 2,
        Text = 3,
    }
    public enum Result
    {
        Success = 0,
        Fail = 1,
        MessageFail = 2
    }

    public enum RotationCompatibility
    {
        OriginalQX = 0,
        NewQX = 1,
        TBCompatible = 2
    }
    public enum SlippageType
    {
        BasisPoints = 0,
        VolatityPercentage = 1
    }
    public enum ATRCalculationTypes
    {
        EMA = 0,
        WilderSmoothing = 1
    }
    public enum ATRProfitCalculationsTypes
    {
        Static = 0,
        Dynamic = 1
    }

    public enum AllowStockSetsGenerationOnStart
    {
        No = 0,
        YesAll = 1,
        YesIPOOnly = 2
    }

    public enum CancelExistingOrders
    {
        No = 0,
        Yes = 1,        
    }
    public enum EntryOrExitType
    {
        Entry = 0,
        Exit = 1,
    }
    public enum AutoSubmitOrdersFor
    {
        None = 0,
        StocksOnly = 1,
        FuturesOnly = 2,
        All = 3,
        ForexOnly = 4,
    }
    public enum AutoAdjustmentOrders
    {
        No = 0,
        Yes = 1,        
    }

}
