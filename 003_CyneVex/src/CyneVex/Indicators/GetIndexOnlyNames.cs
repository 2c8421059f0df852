/*
 * Turns indicator-type and index enum values into text labels through two static lookups. Each
 * lookup is a plain switch with no shared state, so they can be called in any order. Unlisted
 * indicator types fall back to a fixed "Unknown" label, while unlisted indexes fall back to their
 * enum name.
 */
using System;

namespace CyneVex.Indicators
{
    /// <summary>
    /// Holds only static methods and no fields, so an instance carries nothing.
    /// </summary>
    public class GetIndexOnlyNames
    {
        #region "Code"
        /// <summary>
        /// Returns the label for an indicator type. Most labels copy the enum member name, but
        /// several are longer or respelled, and values with no case get "Unknown".
        /// </summary>
        public static String GetTypeName(IndicatorType indicatorType)
        {
            // Every path below assigns name, so this empty start value is never returned.
            string name = "";

            switch (indicatorType)
            {
                // Labels are matched by exact enum value, so reordering these cases changes
                // nothing. An IndicatorType member without a case here reads as "Unknown".
                case IndicatorType.ADL: name = "ADL"; break;
                case IndicatorType.ADX: name = "ADX"; break;
                case IndicatorType.AP: name = "AP"; break;
                case IndicatorType.ATR: name = "ATR"; break;
                // ATRPercent becomes "ATR%" with no space, unlike "% Stop" and "Profit %" further
                // down, so a caller comparing labels must match each spelling exactly.
                case IndicatorType.ATRPercent: name = "ATR%"; break;
                case IndicatorType.ATRProfit: name = "ATR Profit"; break;
                case IndicatorType.ATRStop: name = "ATR Stop"; break;
                case IndicatorType.ATRTrailingStop: name = "ATR Trailing Stop"; break;
                case IndicatorType.Beta: name = "Beta"; break;
                // BetaTrue is shown as "Beta CAMP", not as its member name.
                case IndicatorType.BetaTrue: name = "Beta CAMP"; break;
                // The member is spelled Boilinger while the label reads "Bollinger", so searching
                // the output for the member name finds nothing.
                case IndicatorType.Boilinger: name = "Bollinger"; break;
                case IndicatorType.Chaiken: name = "Chaiken"; break;
                case IndicatorType.CloseBottomTopRange: name = "Close Bottom/Top Range"; break;
                case IndicatorType.CloseDirectionCount: name = "Close Direction Count"; break;
                case IndicatorType.CloseLowerHigherOpen: name = "Close Lower/Higher Than Open"; break;
                case IndicatorType.ConsDays: name = "Consecutive Days"; break;
                case IndicatorType.Correlation: name = "Correlation"; break;
                case IndicatorType.CRSI: name = "CRSI"; break;
                case IndicatorType.DIMINUS: name = "DI Minus"; break;
                case IndicatorType.DIPLUS: name = "DI Plus"; break;
                // DVMA maps to "Dollar Volume" and VMA further down maps to "Volume"; neither
                // label contains its member name.
                case IndicatorType.DVMA: name = "Dollar Volume"; break;
                case IndicatorType.EMA: name = "EMA"; break;
                case IndicatorType.Expansion: name = "Expansion"; break;
                case IndicatorType.Gap: name = "Gap"; break;
                case IndicatorType.HHLL: name = "HH/LL"; break;
                case IndicatorType.HV: name = "HV"; break;
                case IndicatorType.IPOHV: name = "IPO Indicator"; break;
                case IndicatorType.Keltner: name = "Keltner"; break;
                case IndicatorType.MAMarket: name = "MA Market"; break;
                case IndicatorType.MarketDirection: name = "Market Direction"; break;
                case IndicatorType.MarketPrice: name = "Market Price"; break;
                // "Money Flow Index" and "Money Flow" are distinct labels, but a prefix match on
                // "Money Flow" hits both.
                case IndicatorType.MFI: name = "Money Flow Index"; break;
                case IndicatorType.MoneyFlow: name = "Money Flow"; break;
                case IndicatorType.OBV: name = "OBV"; break;
                case IndicatorType.Parabolic: name = "Parabolic"; break;
                case IndicatorType.Percent: name = "Percent"; break;
                case IndicatorType.PercentB: name = "Percent B"; break;
                case IndicatorType.PercentProfit: name = "Profit %"; break;
                case IndicatorType.PercentStop: name = "% Stop"; break;
                case IndicatorType.PercentTrailingStop: name = "% Trailing Stop"; break;
                case IndicatorType.Price: name = "Price"; break;
                case IndicatorType.ROC: name = "ROC"; break;
                case IndicatorType.RSI: name = "RSI"; break;
                case IndicatorType.Sharpe: name = "Sharpe"; break;
                case IndicatorType.Slope: name = "Slope"; break;
                case IndicatorType.SMA: name = "SMA"; break;
                case IndicatorType.SMAAboveBelow: name = "SMA Above/Below"; break;
                case IndicatorType.SMACross: name = "SMA Cross"; break;
                case IndicatorType.Sortino: name = "Sortino"; break;
                case IndicatorType.STDEV: name = "STDEV"; break;
                case IndicatorType.STDEVProfit: name = "Profit STDEV"; break;
                case IndicatorType.STDEVStop: name = "STDEV Stop"; break;
                case IndicatorType.STDEVTrailingStop: name = "STDEV Trailing Stop"; break;
                case IndicatorType.Stochastic: name = "Stochastic"; break;
                case IndicatorType.Stretch: name = "Stretch"; break;
                case IndicatorType.TimedExit: name = "Timed Exit"; break;
                case IndicatorType.TimedExitNonProfit: name = "Timed Exit Non-Profit"; break;
                case IndicatorType.VMA: name = "Volume"; break;
                case IndicatorType.WilliamsR: name = "Williams%R"; break;
                case IndicatorType.ZScore: name = "ZScore"; break;
                // Unlike most multi-word labels here, this one has no space.
                case IndicatorType.RelativeStrength: name = "RelativeStrength"; break;
                // Every member not listed above shares this single label, so two different types
                // can print alike.
                default: name = "Unknown"; break;
            }

            return name;
        }

        /// <summary>
        /// Returns the label for an index. Each listed case yields exactly its member name except
        /// NoIndex, which gains a space.
        /// </summary>
        public static String GetName(IndexOnlyEnum index)
        {
            string name = "";
            switch (index)
            {
                // "No Index" is the only label here that differs from the member's own name.
                case IndexOnlyEnum.NoIndex: name = "No Index"; break;
                case IndexOnlyEnum.DowJonesIndustrialAverage: name = "DowJonesIndustrialAverage"; break;
                case IndexOnlyEnum.NASDAQ100: name = "NASDAQ100"; break;
                case IndexOnlyEnum.SP100: name = "SP100"; break;
                case IndexOnlyEnum.SPMidCap400: name = "SPMidCap400"; break;
                case IndexOnlyEnum.SP500: name = "SP500"; break;
                case IndexOnlyEnum.SP500DividendAristocrats: name = "SP500DividendAristocrats"; break;
                case IndexOnlyEnum.SPSmallCap600: name = "SPSmallCap600"; break;
                case IndexOnlyEnum.SPComposite1500: name = "SPComposite1500"; break;
                case IndexOnlyEnum.Russell1000: name = "Russell1000"; break;
                case IndexOnlyEnum.RussellMidCap: name = "RussellMidCap"; break;
                case IndexOnlyEnum.Russell2000: name = "Russell2000"; break;
                case IndexOnlyEnum.RussellMicroCap: name = "RussellMicroCap"; break;
                case IndexOnlyEnum.Russell3000: name = "Russell3000"; break;
                case IndexOnlyEnum.NASDAQ50: name = "NASDAQ50"; break;
                case IndexOnlyEnum.NGX100: name = "NGX100"; break;
                case IndexOnlyEnum.BIOTECH: name = "BIOTECH"; break;
                // Index values not listed above use the enum name verbatim, so they stay
                // distinct from NoIndex by their label.
                default: name = index.ToString(); break;
            }

            return name;
        }
        #endregion
    }
}
