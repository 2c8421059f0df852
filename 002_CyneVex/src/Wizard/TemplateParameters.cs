/*
 * Maps the wizard's three choices (holding horizon, risk tolerance and market) to fixed bundles of
 * settings. Each static method is a switch over one WizardManager enum. An unmatched value
 * recurses once into a concrete case, so every call returns a filled object and never null. The
 * three nested classes are plain property bags with no logic. Each call builds a new instance, so
 * a caller may change the returned values without affecting later lookups, and the calls share no
 * state and can be made in any order.
 */
namespace CyneVex.Wizard
{
    public static class TemplateParameters
    {
        /// <summary>
        /// Returns six lookback lengths for a horizon. Every length grows from Day to Days to Weeks
        /// to Months; for example, SMAPeriod goes 5, 10, 20, 50 and RSIPeriod goes 3, 5, 14, 21.
        /// </summary>
        public static HorizonParameters GetHorizonParameters(WizardManager.WizardHorizon horizon)
        {
            switch (horizon)
            {
                case WizardManager.WizardHorizon.Day:
                    // Day has the shortest lengths, and its RSIPeriod of 3 is below the 5 used for
                    // the other five.
                    return new HorizonParameters
                    {
                        ATRPeriod = 5,
                        RSIPeriod = 3,
                        SMAPeriod = 5,
                        BreakoutPeriod = 5,
                        ROCPeriod = 5,
                        STDEVPeriod = 5
                    };

                // Days doubles each of Day's lengths, except RSIPeriod, which goes from 3 to 5.
                case WizardManager.WizardHorizon.Days:
                    return new HorizonParameters
                    {
                        ATRPeriod = 10,
                        RSIPeriod = 5,
                        SMAPeriod = 10,
                        BreakoutPeriod = 10,
                        ROCPeriod = 10,
                        STDEVPeriod = 10
                    };

                // Weeks is the only horizon where ATRPeriod and RSIPeriod are equal (14); the
                // other four are 20.
                case WizardManager.WizardHorizon.Weeks:
                    return new HorizonParameters
                    {
                        ATRPeriod = 14,
                        RSIPeriod = 14,
                        SMAPeriod = 20,
                        BreakoutPeriod = 20,
                        ROCPeriod = 20,
                        STDEVPeriod = 20
                    };

                // In Months, ROCPeriod is 63, longer than the 50 used by SMAPeriod, BreakoutPeriod
                // and STDEVPeriod, and ATRPeriod (20) is one shorter than RSIPeriod (21).
                case WizardManager.WizardHorizon.Months:
                    return new HorizonParameters
                    {
                        ATRPeriod = 20,
                        RSIPeriod = 21,
                        SMAPeriod = 50,
                        BreakoutPeriod = 50,
                        ROCPeriod = 63,
                        STDEVPeriod = 50
                    };
                // Any other value falls back to the Weeks settings, including an integer cast to
                // the enum that names no member; the recursive call ends at once because Weeks has
                // its own case.
                default:
                    return GetHorizonParameters(WizardManager.WizardHorizon.Weeks);
            }

        }
        /// <summary>
        /// Returns sizing and stop settings for a risk level. From Conservative to Aggressive,
        /// PercentRisk rises 1, 2, 3 and MaxPercentOfEquity rises 5, 10, 15, while MaxEntryOrders
        /// falls 20, 10, 7. StopMultiplier, TrailingStopMultiplier, StopPercent and
        /// TrailingStopPercent each widen at every step.
        /// </summary>
        public static RiskParameters GetRiskParameters(WizardManager.WizardRiskTolerance risk)
        {
            switch (risk)
            {
                // In every level the trailing figures are larger than the fixed ones; here they
                // are 2.00 against 1.50 and 8 against 5.
                case WizardManager.WizardRiskTolerance.Conservative:
                    return new RiskParameters
                    {
                        PercentRisk = 1.0f,
                        MaxPercentOfEquity = 5.00f,
                        MaxEntryOrders = 20,
                        StopMultiplier = 1.50f,
                        TrailingStopMultiplier = 2.00f,
                        StopPercent = 5.00f,
                        TrailingStopPercent = 8.00f,
                    };

                case WizardManager.WizardRiskTolerance.Moderate:
                    return new RiskParameters
                    {
                        PercentRisk = 2.0f,
                        MaxPercentOfEquity = 10.00f,
                        MaxEntryOrders = 10,
                        StopMultiplier = 2.00f,
                        TrailingStopMultiplier = 2.50f,
                        StopPercent = 7.50f,
                        TrailingStopPercent = 12.00f
                    };

                case WizardManager.WizardRiskTolerance.Aggressive:
                    return new RiskParameters
                    {
                        PercentRisk = 3.0f,
                        MaxPercentOfEquity = 15.00f,
                        MaxEntryOrders = 7,
                        StopMultiplier = 2.50f,
                        TrailingStopMultiplier = 3.00f,
                        StopPercent = 10.00f,
                        TrailingStopPercent = 15.00f,
                    };
                // Unknown values fall back to Moderate, the middle level, whose case returns
                // directly, so the recursion is one level deep.
                default:
                    return GetRiskParameters(WizardManager.WizardRiskTolerance.Moderate);
            }

        }
        /// <summary>
        /// Returns the symbol-set file name and slippage settings for a market. Every case uses the
        /// same slippage numbers: 10 for SlippageMOP, 0 for SlippageMOC and 5 for
        /// SlippageLimitOnStop. Only SystemSetPath and IndexOnlySetting differ between markets, and
        /// SystemSetPath is a bare file name with no folder.
        /// </summary>
        public static MarketParameters GetMarketParameters(WizardManager.WizardMarket market)
        {
            switch (market)
            {
                // The index cases, from here through Russell3000, each pair a set file with the
                // IndexOnlyEnum member of the same index.
                case WizardManager.WizardMarket.NASDAQ100:
                    return new MarketParameters
                    {
                        SystemSetPath = "NASDAQ100.set",
                        SlippageMOP = 10.0f,
                        SlippageMOC = 0.0f,
                        IndexOnlySetting = CyneVex.Indicators.IndexOnlyEnum.Nasdaq100,
                        SlippageLimitOnStop = 5.0f
                    };

                case WizardManager.WizardMarket.SP100:
                    return new MarketParameters
                    {
                        SystemSetPath = "SP100.set",
                        SlippageMOP = 10.0f,
                        SlippageMOC = 0.0f,
                        IndexOnlySetting = CyneVex.Indicators.IndexOnlyEnum.Sp100,
                        SlippageLimitOnStop = 5.0f
                    };

                case WizardManager.WizardMarket.SP500:
                    return new MarketParameters
                    {
                        SystemSetPath = "SP500.set",
                        SlippageMOP = 10.0f,
                        SlippageMOC = 0.0f,
                        IndexOnlySetting = CyneVex.Indicators.IndexOnlyEnum.Sp500,
                        SlippageLimitOnStop = 5.0f
                    };

                // The file name here is "SPMC400.set", with its parts in a different order from
                // the enum member, so the string has to match the set file exactly as written.
                case WizardManager.WizardMarket.SP400MC:
                    return new MarketParameters
                    {
                        SystemSetPath = "SPMC400.set",
                        SlippageMOP = 10.0f,
                        SlippageMOC = 0.0f,
                        IndexOnlySetting = CyneVex.Indicators.IndexOnlyEnum.Sp400MidCap,
                        SlippageLimitOnStop = 5.0f
                    };

                case WizardManager.WizardMarket.BIOTECH:
                    return new MarketParameters
                    {
                        SystemSetPath = "BIOTECH.set",
                        SlippageMOP = 10.0f,
                        SlippageMOC = 0.0f,
                        IndexOnlySetting = CyneVex.Indicators.IndexOnlyEnum.Biotech,
                        SlippageLimitOnStop = 5.0f
                    };

                case WizardManager.WizardMarket.Russell1000:
                    return new MarketParameters
                    {
                        SystemSetPath = "Russell1000.set",
                        SlippageMOP = 10.0f,
                        SlippageMOC = 0.0f,
                        IndexOnlySetting = CyneVex.Indicators.IndexOnlyEnum.Russell1000,
                        SlippageLimitOnStop = 5.0f
                    };

                case WizardManager.WizardMarket.Russell2000:
                    return new MarketParameters
                    {
                        SystemSetPath = "Russell2000.set",
                        SlippageMOP = 10.0f,
                        SlippageMOC = 0.0f,
                        IndexOnlySetting = CyneVex.Indicators.IndexOnlyEnum.Russell2000,
                        SlippageLimitOnStop = 5.0f
                    };

                case WizardManager.WizardMarket.Russell3000:
                    return new MarketParameters
                    {
                        SystemSetPath = "Russell3000.set",
                        SlippageMOP = 10.0f,
                        SlippageMOC = 0.0f,
                        IndexOnlySetting = CyneVex.Indicators.IndexOnlyEnum.Russell3000,
                        SlippageLimitOnStop = 5.0f
                    };
                // The sector and all-stock cases from here on are not tied to an index, so each
                // uses IsNotIndex. Their file names contain spaces and are used exactly as
                // written.
                case WizardManager.WizardMarket.AllUSHealthcare:
                    return new MarketParameters
                    {
                        SystemSetPath = "All US Health Care 1993.set",
                        SlippageMOP = 10.0f,
                        SlippageMOC = 0.0f,
                        IndexOnlySetting = CyneVex.Indicators.IndexOnlyEnum.IsNotIndex,
                        SlippageLimitOnStop = 5.0f
                    };
                case WizardManager.WizardMarket.AllUSEnergy:
                    return new MarketParameters
                    {
                        SystemSetPath = "All US Energy 1993.set",
                        SlippageMOP = 10.0f,
                        SlippageMOC = 0.0f,
                        IndexOnlySetting = CyneVex.Indicators.IndexOnlyEnum.IsNotIndex,
                        SlippageLimitOnStop = 5.0f
                    };
                case WizardManager.WizardMarket.AllUSConsumerStaples:
                    return new MarketParameters
                    {
                        SystemSetPath = "All US Consumer Staples 1993.set",
                        SlippageMOP = 10.0f,
                        SlippageMOC = 0.0f,
                        IndexOnlySetting = CyneVex.Indicators.IndexOnlyEnum.IsNotIndex,
                        SlippageLimitOnStop = 5.0f
                    };
                case WizardManager.WizardMarket.AllUSUtilities:
                    return new MarketParameters
                    {
                        SystemSetPath = "All US Utilities 1993.set",
                        SlippageMOP = 10.0f,
                        SlippageMOC = 0.0f,
                        IndexOnlySetting = CyneVex.Indicators.IndexOnlyEnum.IsNotIndex,
                        SlippageLimitOnStop = 5.0f
                    };
                case WizardManager.WizardMarket.AllUSFinancials:
                    return new MarketParameters
                    {
                        SystemSetPath = "All US Financials 1993.set",
                        SlippageMOP = 10.0f,
                        SlippageMOC = 0.0f,
                        IndexOnlySetting = CyneVex.Indicators.IndexOnlyEnum.IsNotIndex,
                        SlippageLimitOnStop = 5.0f
                    };
                case WizardManager.WizardMarket.AllUSConsumerDiscretionary:
                    return new MarketParameters
                    {
                        SystemSetPath = "All US Consumer Discretionary 1993.set",
                        SlippageMOP = 10.0f,
                        SlippageMOC = 0.0f,
                        IndexOnlySetting = CyneVex.Indicators.IndexOnlyEnum.IsNotIndex,
                        SlippageLimitOnStop = 5.0f
                    };
                case WizardManager.WizardMarket.AllUSIndustrials:
                    return new MarketParameters
                    {
                        SystemSetPath = "All US Industrials 1993.set",
                        SlippageMOP = 10.0f,
                        SlippageMOC = 0.0f,
                        IndexOnlySetting = CyneVex.Indicators.IndexOnlyEnum.IsNotIndex,
                        SlippageLimitOnStop = 5.0f
                    };
                case WizardManager.WizardMarket.AllUSInformationTechnology:
                    return new MarketParameters
                    {
                        SystemSetPath = "All US Information Technology 1993.set",
                        SlippageMOP = 10.0f,
                        SlippageMOC = 0.0f,
                        IndexOnlySetting = CyneVex.Indicators.IndexOnlyEnum.IsNotIndex,
                        SlippageLimitOnStop = 5.0f
                    };
                case WizardManager.WizardMarket.AllUSMaterials:
                    return new MarketParameters
                    {
                        SystemSetPath = "All US Materials 1993.set",
                        SlippageMOP = 10.0f,
                        SlippageMOC = 0.0f,
                        IndexOnlySetting = CyneVex.Indicators.IndexOnlyEnum.IsNotIndex,
                        SlippageLimitOnStop = 5.0f
                    };
                case WizardManager.WizardMarket.AllUSRealEstate:
                    return new MarketParameters
                    {
                        SystemSetPath = "All US Real Estate 1993.set",
                        SlippageMOP = 10.0f,
                        SlippageMOC = 0.0f,
                        IndexOnlySetting = CyneVex.Indicators.IndexOnlyEnum.IsNotIndex,
                        SlippageLimitOnStop = 5.0f
                    };
                case WizardManager.WizardMarket.AllUSCommunicationsServices:
                    return new MarketParameters
                    {
                        SystemSetPath = "All US Communications Services 1993.set",
                        SlippageMOP = 10.0f,
                        SlippageMOC = 0.0f,
                        IndexOnlySetting = CyneVex.Indicators.IndexOnlyEnum.IsNotIndex,
                        SlippageLimitOnStop = 5.0f
                    };
                case WizardManager.WizardMarket.AllUSStockSet:
                    return new MarketParameters
                    {
                        SystemSetPath = "All US stocks 1993.set",
                        SlippageMOP = 10.0f,
                        SlippageMOC = 0.0f,
                        IndexOnlySetting = CyneVex.Indicators.IndexOnlyEnum.IsNotIndex,
                        SlippageLimitOnStop = 5.0f
                    };
                // Unknown markets fall back to NASDAQ100, which has its own case, so the recursion
                // ends after one call.
                default:
                    return GetMarketParameters(WizardManager.WizardMarket.NASDAQ100);
            }
        }
        /// <summary>
        /// Filled by GetHorizonParameters, where every case sets all six lengths.
        /// </summary>
        public class HorizonParameters
        {
            public int ATRPeriod { get; set; }
            public int RSIPeriod { get; set; }
            public int SMAPeriod { get; set; }
            public int BreakoutPeriod { get; set; }
            public int ROCPeriod { get; set; }
            public int STDEVPeriod { get; set; }
        }
        /// <summary>
        /// Filled by GetRiskParameters, where every case sets all seven values; MaxEntryOrders is
        /// the only integer among them.
        /// </summary>
        public class RiskParameters
        {
            public float PercentRisk { get; set; }
            public float MaxPercentOfEquity { get; set; }
            public int MaxEntryOrders { get; set; }
            public float StopMultiplier { get; set; }
            public float TrailingStopMultiplier { get; set; }
            public float StopPercent { get; set; }
            public float TrailingStopPercent { get; set; }

        }
        /// <summary>
        /// Filled by GetMarketParameters; IndexOnlySetting links the market to a member of
        /// IndexOnlyEnum from CyneVex.Indicators.
        /// </summary>
        public class MarketParameters
        {
            public string SystemSetPath { get; set; }
            public float SlippageMOP { get; set; }
            public float SlippageMOC { get; set; }
            public CyneVex.Indicators.IndexOnlyEnum IndexOnlySetting { get; set; }
            public float SlippageLimitOnStop { get; set; }
        }
    }
}
