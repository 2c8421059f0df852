/*
 * Defines fixed numeric codes for index and stock-set choices, indicator kinds, order and stop
 * styles, chart styles, results and license tiers. Every member has an explicit value, so the
 * numbers stay the same if members are reordered or inserted, which matters wherever these values
 * are stored or cast from int. Several enums give a second name to an existing value. Such an
 * alias compares equal to the original, cannot sit beside it as a separate switch case label, and
 * ToString on that value may print either name. Members with the same name in different enums
 * often carry different numbers.
 */
using System.Drawing;
using System.Diagnostics.Eventing.Reader;

namespace CyneVex.Indicators
{
    /// <summary>
    /// Numeric codes for index universes and stock sets. Zero means no index, and it is the value
    /// an unset field holds.
    /// </summary>
    public enum IndexOnlyEnum
    {
        NoIndex = 0,
        /// <summary>
        /// DowJonesIndustrialAverage (1) pairs with its _NO_HC twin at 17. From here to NASDAQ50
        /// (15, twin 31) the gap is always 16.
        /// </summary>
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
        /// <summary>
        /// BIOTECH has no _NO_HC counterpart, so the twin block ends at 31 with NASDAQ50_NO_HC.
        /// </summary>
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

        // Stock sets, Norgate index lists and wizard templates (Form1.RunButtonsAndUpdates, Form1.IndexStockSetFiles, TemplateParameters)
        DJ65plus35Stocks = 32,
        /// <summary>
        /// Values 32 to 129 have no _NO_HC twins in this enum.
        /// </summary>
        UnweightedDJ30Stocks = 33,
        eMiniSP500Stocks = 34,
        eMiniDow30Stocks = 35,
        eMiniDJ65plus35Stocks = 36,
        eMiniNasdaqFutureStocks = 37,
        XAUUSDStocks = 38,
        XAGUSDStocks = 39,
        WTICrudeStocks = 40,
        HeatingOilStocks = 41,
        RBOBGasolineStocks = 42,
        NaturalGasStocks = 43,
        FinancialSelectSectorSPDRETFStocks = 44,
        BloombergCommodityEquityandBondForgeryStocks = 45,
        ChemicalsSelectSectorSPDRETFStocks = 46,
        CommoditiesSelectSectorSPDRETFStocks = 47,
        GbEGuideConsumerDiscretionaryStocks = 48,
        GlobElectronicETFStocks = 49,
        GlobGambleETFStocks = 50,
        GlobHotelArlinesETFStocks = 51,
        HealthcareSelectSectorSPDRETFStocks = 52,
        IndDiscSelectSectorSPDRETFStocks = 53,
        IndustrialSelectSectorSPDRETFStocks = 54,
        MaterialsSelectSectorSPDRETFStocks = 55,
        MiningSPECTypetETFStocks = 56,
        PharmaSPDRETFStocks = 57,
        RetailSPDRETFStocks = 58,
        SelectEnergySelectSectorSPDRETFStocks = 59,
        StapleSPDRETFStocks = 60,
        TechSelectSectorSPDRETFStocks = 61,
        TeleSelectSectorSPDRETFStocks = 62,
        USOilFundETFStocks = 63,
        UtilitiesSelectSectorSPDRETFStocks = 64,
        All1000StockRollupFromMarketCapMay2022 = 65,
        Top100StocksFromMarketCapMay2022 = 66,
        Portfolio30FromMarketCapMay2022 = 67,
        PortfolioBluechip50FromMarketCapMay2022 = 68,
        PortfolioDefensive70FromMarketCapMay2022 = 69,
        PortfolioAggressive50FromMarketCapMay2022 = 70,
        PortfolioYOLO25FromMarketCapMay2022 = 71,
        eMiniDow30continuousBzSalesType = 72,
        eMiniDow30ExpirationSalesType = 73,
        eMiniDJ65plus35continuousBzSalesType = 74,
        eMiniDJ65plus35ExpirationSalesType = 75,
        eMiniNasdaqFuturecontinuousBzSalesType = 76,
        eMiniNasdaqFutureExpirationSalesType = 77,
        eMiniSP500continuousBzSalesType = 78,
        eMiniSP500ExpirationSalesType = 79,
        GlobalCharacter2ETFHarley = 80,
        GlobGambleETFHarley = 81,
        GlobHotelsAirlinesETFHarley = 82,
        DowJones30Harley = 83,
        /// <summary>
        /// Members ending in Copy are separate values, not aliases, so they compare unequal to the
        /// members they are named after.
        /// </summary>
        DowJones30HarleyCopy = 84,
        eMiniDow30continuousBzSalesTypeCopy = 85,
        eMiniDow30ExpirationSalesTypeCopy = 86,
        eMiniDJ65plus35continuousBzSalesTypeCopy = 87,
        eMiniDJ65plus35ExpirationSalesTypeCopy = 88,
        eMiniNasdaqFuturecontinuousBzSalesTypeCopy = 89,
        eMiniNasdaqFutureExpirationSalesTypeCopy = 90,
        eMiniSP500continuousBzSalesTypeCopy = 91,
        eMiniSP500ExpirationSalesTypeCopy = 92,
        TopQQQ1001StockFuzzyLogicReduced = 93,
        TopQQQ1001StockFuzzyLogicAll = 94,
        TopQQQ1001PivotsReduced = 95,
        TopQQQ1001PivotsAll = 96,
        QQQ10044IndustryAverage = 97,
        QQQ10044BigFour = 98,
        SP100RichClassSP100 = 99,
        SP5006vs7 = 100,
        SP500North4vs7vsChunk = 101,
        SP500North6vs7v_10xVolume = 102,
        SP500North6_10xVol_MP_mCapM6 = 103,
        CurrentNASDAQ100StocksAugust2025 = 104,
        CurrentSP500StocksAugust2025 = 105,
        All1000StockRollupFromMarketCapAugust2025 = 106,
        Top100FromMarketCapAugust2025 = 107,
        Portfolio30FromMarketCapAugust2025 = 108,
        PortfolioBlueChip50FromMarketCapAugust2025 = 109,
        PortfolioDefensive70FromMarketCapAugust2025 = 110,
        PortfolioAggressive50FromMarketCapAugust2025 = 111,
        PortfolioYOLO25FromMarketCapAugust2025 = 112,
        USStock = 113,
        USStockVolatility = 114,
        USStockBonds = 115,
        USStockBondsVolatility = 116,
        GlobalStock = 117,
        GlobalStockVolatility = 118,
        GlobalStockBonds = 119,
        GlobalStockBondsVolatility = 120,
        Agriculture = 121,
        AgricultureVolatility = 122,
        Energy = 123,
        EnergyVolatility = 124,
        FinanicalAuctionsCurrency = 125,
        FinancialCurrency = 126,
        FinancialCurrencyVolatility = 127,
        Metals = 128,
        MetalsVolatility = 129,
        /// <summary>
        /// From here the twin gap changes from block to block. 130–131 pair with 132–133 (gap 2),
        /// 134–146 with 147–159 (gap 13), 160–173 with 174–187 (gap 14) and 188–193 with 194–199
        /// (gap 6), so no single offset maps every base to its twin.
        /// </summary>
        NASDAQ_COMPOSITE = 130,
        NYSE_COMPOSITE = 131,
        NASDAQ_COMPOSITE_NO_HC = 132,
        NYSE_COMPOSITE_NO_HC = 133,
        NDXPLUSNGX100 = 134,
        NDXPLUSNQX50 = 135,
        NASDAQ100TECHNOLOGY = 136,
        RUSSELL2000PLUSMICROCAP = 137,
        RUSSELL2000BOTTOM1000 = 138,
        RUSSELL3000PLUSMICROCAP = 139,
        RUSSELL_MICROCAP_EXCLUDING_2000 = 140,
        RUSSELLSMALLCAPCOMPLETENESS = 141,
        RUSSELLTOP200 = 142,
        SP1000 = 143,
        SP500_ESG = 144,
        SP500_EXCLUDE_100 = 145,
        SP900 = 146,
        NDXPLUSNGX100_NO_HC = 147,
        NDXPLUSNQX50_NO_HC = 148,
        NASDAQ100TECHNOLOGY_NO_HC = 149,
        RUSSELL2000PLUSMICROCAP_NO_HC = 150,
        RUSSELL2000BOTTOM1000_NO_HC = 151,
        RUSSELL3000PLUSMICROCAP_NO_HC = 152,
        RUSSELL_MICROCAP_EXCLUDING_2000_NO_HC = 153,
        RUSSELLSMALLCAPCOMPLETENESS_NO_HC = 154,
        RUSSELLTOP200_NO_HC = 155,
        SP1000_NO_HC = 156,
        SP500_ESG_NO_HC = 157,
        SP500_EXCLUDE_100_NO_HC = 158,
        SP900_NO_HC = 159,
        SPASX_20 = 160,
        SPASX_50 = 161,
        SPASX_100 = 162,
        SPASX_200 = 163,
        SPASX_300 = 164,
        SPASX_ALLORDINARIES = 165,
        SPASXTECHNOLOGY = 166,
        SPASXMIDCAP50 = 167,
        SPASXSMALLORDINARIES = 168,
        SPASX300EXCLUDE50 = 169,
        SPASX300EXCLUDE200 = 170,
        SPASXALLORDINARIEXCLUDE100 = 171,
        SPASXALLORDINARIEXCLUDE200 = 172,
        SPASXALLORDINARIEXCLUDE300 = 173,
        SPASX_20_NO_HC = 174,
        SPASX_50_NO_HC = 175,
        SPASX_100_NO_HC = 176,
        SPASX_200_NO_HC = 177,
        SPASX_300_NO_HC = 178,
        SPASX_ALLORDINARIES_NO_HC = 179,
        SPASXTECHNOLOGY_NO_HC = 180,
        SPASXMIDCAP50_NO_HC = 181,
        SPASXSMALLORDINARIES_NO_HC = 182,
        SPASX300EXCLUDE50_NO_HC = 183,
        SPASX300EXCLUDE200_NO_HC = 184,
        SPASXALLORDINARIEXCLUDE100_NO_HC = 185,
        SPASXALLORDINARIEXCLUDE200_NO_HC = 186,
        SPASXALLORDINARIEXCLUDE300_NO_HC = 187,
        SPTSX = 188,
        SPTSX60 = 189,
        SPTSXCOMP = 190,
        SPTSXSMALLCAP = 191,
        SPTSXCANADIANDIVIDENDARISTOCRATS = 192,
        SPTSXMIDCAP = 193,
        SPTSX_NO_HC = 194,
        SPTSX60_NO_HC = 195,
        SPTSXCOMP_NO_HC = 196,
        SPTSXSMALLCAP_NO_HC = 197,
        SPTSXCANADIANDIVIDENDARISTOCRATS_NO_HC = 198,
        SPTSXMIDCAP_NO_HC = 199,

        // Other spellings of the indexes above
        NAS100Stocks = NASDAQ100,
        /// <summary>
        /// The aliases add no new values and each repeats a number above. NAS100Stocks, Nasdaq100,
        /// NDX and NASDAQ100 are all 2, and SP500Stocks, Sp500 and GSPC are all 5.
        /// </summary>
        SP500Stocks = SP500,
        DJ30Stocks = DowJonesIndustrialAverage,
        Nasdaq100 = NASDAQ100,
        Sp100 = SP100,
        /// <summary>
        /// Sp500 and SP500 differ only in case and share value 5, so a case-insensitive parse gives
        /// 5 whichever name it matches.
        /// </summary>
        Sp500 = SP500,
        Sp400MidCap = SPMidCap400,
        Biotech = BIOTECH,
        /// <summary>
        /// IsNotIndex is another name for 0, the default of this enum.
        /// </summary>
        IsNotIndex = NoIndex,
        GSPC = SP500,
        DIJA = DowJonesIndustrialAverage,
        NDX = NASDAQ100,
        NQX = NASDAQ50,
        NGX = NGX100,
        /// <summary>
        /// The all-caps Russell names are case variants of the members above and hold the same
        /// numbers, for example RUSSELL2000 is 11.
        /// </summary>
        RUSSELL1000 = Russell1000,
        RUSSELL2000 = Russell2000,
        RUSSELL3000 = Russell3000,
        RUSSELLMC = RussellMidCap,
        RUSSELLMICRO = RussellMicroCap,
        SP500DA = SP500DividendAristocrats,
        SPMC400 = SPMidCap400,
        SPSC600 = SPSmallCap600,
        SPC1500 = SPComposite1500,
        /// <summary>
        /// The _NO_HC aliases point at the twin values, so GSPC_NO_HC is 21, not 5.
        /// </summary>
        GSPC_NO_HC = SP500_NO_HC,
        DIJA_NO_HC = DowJonesIndustrialAverage_NO_HC,
        NDX_NO_HC = NASDAQ100_NO_HC,
        NQX_NO_HC = NASDAQ50_NO_HC,
        NGX_NO_HC = NGX100_NO_HC,
        RUSSELL1000_NO_HC = Russell1000_NO_HC,
        RUSSELL2000_NO_HC = Russell2000_NO_HC,
        RUSSELL3000_NO_HC = Russell3000_NO_HC,
        RUSSELLMC_NO_HC = RussellMidCap_NO_HC,
        RUSSELLMICRO_NO_HC = RussellMicroCap_NO_HC,
        SP500DA_NO_HC = SP500DividendAristocrats_NO_HC,
        SPMC400_NO_HC = SPMidCap400_NO_HC,
        SPSC600_NO_HC = SPSmallCap600_NO_HC,
        SPC1500_NO_HC = SPComposite1500_NO_HC,
    }
    /// <summary>
    /// Kinds of indicator, numbered contiguously from 0 to 84, so any int in that range casts to a
    /// declared member. Price (0) is what an unset field holds.
    /// </summary>
    public enum IndicatorType
    {
        Price = 0,
        /// <summary>
        /// SMA is 1 here but 0 in MAType and 3 in LimitOrderType, so casting between these enums
        /// through int changes the meaning. IndicatorType.SMA cast to MAType gives EMA.
        /// </summary>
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
        /// <summary>
        /// ATR is 12 here, 1 in LimitOrderType and 7 in ReferenceValueType.
        /// </summary>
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
    /// <summary>
    /// Bar and BarHighLow are aliases for 1 and 2. HeikinAshi is given 3 explicitly, which keeps it
    /// distinct from the alias values before it.
    /// </summary>
    public enum ChartType
    {
        Candlestick = 0,
        BarChart = 1,
        BarChartHighLowOnly = 2,
        Bar = BarChart,
        BarHighLow = BarChartHighLowOnly,
        HeikinAshi = 3,
    }
    public enum PositionTypeEnum
    {
        RiskPercent = 0,
        SizePercent = 1,
        VolatilityRisk = 2,
    }
    /// <summary>
    /// Both values are large negatives, so they cannot clash with zero or positive numbers. Both
    /// lie inside the Int32 range, whose minimum is about -2.147 billion.
    /// </summary>
    public enum StopPriceSharesType
    {
        None = -2000000000,
        Explicit = -1000000000,
    }

    /// <summary>
    /// Long is 0, so a default Direction reads as Long.
    /// </summary>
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
    /// <summary>
    /// Limit is 1 in EntryOrderType but 2 here, and OnStop is 2 there but 3 here, so entry and exit
    /// order types do not convert into each other by number.
    /// </summary>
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
    /// <summary>
    /// Daily is 0 here but 2 in ScheduleFrequency, so the two frequency enums do not share numbers.
    /// </summary>
    public enum FrequencyType
    {
        Daily = 0,
        Weekly = 1,
        Monthly = 2,
        Yearly = 3,
    }
    /// <summary>
    /// None is 0 in both hedge enums, so an unset hedge field reads as None.
    /// </summary>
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
    /// <summary>
    /// Failed is an alias of Fail (1). Success is 0, so a Result field that is never assigned reads
    /// as Success.
    /// </summary>
    public enum Result
    {
        Success = 0,
        Fail = 1,
        MessageFail = 2,
        Failed = Fail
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
    /// <summary>
    /// EMA is 0, so an unset ATR calculation type reads as EMA rather than WilderSmoothing.
    /// </summary>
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
    /// <summary>
    /// These are plain choices, not bit flags. All is 3 and ForexOnly is 4, so All does not include
    /// ForexOnly numerically and bitwise tests would misread them.
    /// </summary>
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
    /// <summary>
    /// PRO is an alias of Pro (5), so the two compare equal and parse to the same value. NA (0) is
    /// what an unset field holds.
    /// </summary>
    public enum LicenseTypes
    {
        NA = 0,
        EXPIRED = 1,
        Free = 2,
        Beginner = 3,
        Student = 4,
        Pro = 5,
        PRO = Pro,
        ProPlus = 6,
        Premium = 7,
        TMSPro = 8,
        TMSProPlus = 9,
        TMSElite = 10,
        Quantum = 11,
        SuperQuantum = 12,
        CyneVex = 13,
    }

}
