/*
 * Supplies the help texts of the settings screens and one shared WinForms ToolTip that displays
 * them. Sections, filters, rankings and stops are fixed strings in static fields, and order entry
 * and profit targets come from parameterless methods. The indicator rules come from methods that
 * pass a condition fragment through Rule, which puts the role prefix in front of it. The
 * TechnicalExits methods reuse the Trend fragments with the exit flag set, so each exit text and
 * its trend text always share one condition sentence.
 */
using System.Windows.Forms;

namespace CyneVex.Helpers
{
    /// <summary>
    /// Help texts shown on the "?" icons beside the settings, and the tooltip that shows them.
    /// Initialize once with the form, then AssignTooltip each icon. The rule texts are built for
    /// where the rule is used: as a trend filter, as a pullback filter, or as an exit.
    /// </summary>
    public partial class ToolTipHelper
    {
        /// <summary>
        /// The single ToolTip shared by every control passed to AssignTooltip. It is null until
        /// Initialize runs, and each later call to Initialize replaces it with a new one.
        /// </summary>
        private static ToolTip toolTip;

        /// <summary>
        /// Creates the shared ToolTip and ties its disposal to the given form. Only the ToolTip is
        /// kept; the form itself is not stored anywhere.
        /// </summary>
        public static void Initialize(Form form)
        {
            // The delays are in milliseconds. A tip appears 300 ms after the pointer rests on an
            // icon and stays up to 30 s, so long texts can be read. Moving to another icon shows
            // that icon's tip after 500 ms. ShowAlways lets tips appear even when the form is not
            // the active window.
            toolTip = new ToolTip { AutoPopDelay = 30000, InitialDelay = 300, ReshowDelay = 500, ShowAlways = true };
            // The lambda reads the static field when the form is disposed, not when it is
            // attached, so it disposes whichever ToolTip is current at that moment.
            form.Disposed += (s, e) => toolTip.Dispose();
        }

        /// <summary>
        /// Precondition: Initialize has run, otherwise toolTip is null and this throws a
        /// NullReferenceException. Calling it again for the same control replaces that control's
        /// text, which is how a tip is updated after a static text changes.
        /// </summary>
        public static void AssignTooltip(Control control, string text)
        {
            toolTip.SetToolTip(control, text);
        }

        /// <summary>
        /// Joins a role prefix to a condition fragment, and the fragments end with a full stop so
        /// the result reads as one sentence. isExit is tested first and wins when both flags are
        /// set. For example, Rule("RSI is beyond the level.", true, true) gives "Exit when: RSI is
        /// beyond the level.", while (false, false) gives "Trend filter, entry only when: RSI is
        /// beyond the level."
        /// </summary>
        private static string Rule(string text, bool isPullback, bool isExit)
        {
            // The conditional operator groups from the right, so this reads as isExit ? exit :
            // (isPullback ? pullback : trend), and the chosen prefix is concatenated before text.
            // A null text concatenates as empty, leaving the prefix alone.
            return (isExit ? "Exit when: " : isPullback ? "Pullback filter, entry only when: " : "Trend filter, entry only when: ") + text;
        }

        // Sections and global settings
        public static string GlobalElements = "Global settings of the system: name, stock set, direction (long/short), start and end dates and the share of the suite equity it trades.";
        public static string PositionSizing = "How large each position is: a percent of equity, a percent risked to the stop, or a fixed amount, with the maximum number of open positions.";
        public static string RiskManagerSettings = "Limits on risk across open positions: maximum exposure, maximum loss per trade and per day.";
        public static string SuiteGlobalSuiteElemetns = "Settings of the whole suite: start equity, test dates, commissions, benchmark and data source.";
        /// <summary>
        /// A worked example of what the text describes: two systems at 60% and 40% of a 100,000
        /// suite equity trade 60,000 and 40,000.
        /// </summary>
        public static string SuiteAllocations = "Share of the suite equity each system trades. Systems run together in the suite split the equity by these percents.";
        public static string SuitePositionLimit = "Maximum number of positions held across all systems of the suite at one time.";
        /// <summary>
        /// For example, removing 5% of 200 trades drops the 10 best (or worst) before CAGR and
        /// drawdown are measured again.
        /// </summary>
        public static string RobustnessTests = "Robustness tests: remove the given percent of the best (or worst) trades and see how CAGR and drawdown change.";
        /// <summary>
        /// This heading matches the wording Rule gives with both flags false, and PullbackSection
        /// matches the isPullback wording.
        /// </summary>
        public static string TrendSection = "Trend filters: every enabled filter must be true on the signal bar for an entry.";
        public static string PullbackSection = "Pullback filters: after the trend filters, these select a temporary move against the trend to enter on.";
        /// <summary>
        /// A worked example of the scaling in the text: the square root of 252 is about 15.87, so a
        /// daily Sharpe of 0.1 becomes about 1.59 annualised.
        /// </summary>
        public static string ViewResultsDailyAnnualizedSharpeSortino = "Sharpe and Sortino ratios from daily returns, annualised (times the square root of 252).";
        public static string ViewResultsMonteCarlo = "Monte Carlo simulation: reshuffles the returns of the run many times to show the range of CAGR and drawdown.";

        // Entry filters
        public static string EntryCorrelation = "Entry only when the stock's correlation with the benchmark over the look-back is within the range.";
        /// <summary>
        /// For example, a close of 50 on an average of 200,000 shares a day is a dollar volume of
        /// 10,000,000.
        /// </summary>
        public static string EntryDollarVolumeFilter = "Entry only when the average daily dollar volume (close times volume) is above the minimum.";
        public static string EntryHVRange = "Entry only when the historical volatility is within the range.";
        public static string EntryLongShortLookbackATRFilter = "Entry only when the ATR over the short look-back compared with the ATR over the long look-back is within the range.";
        public static string EntryLongShortLookbackHVFilter = "Entry only when the historical volatility over the short look-back compared with the long look-back is within the range.";
        public static string EntryPriceFilter = "Entry only when the close is between the minimum and maximum price.";
        public static string EntryReentryLimits = "How soon a symbol may be entered again after an exit, and how many times.";
        public static string EntryVolumeFilter = "Entry only when the average volume is above the minimum.";
        public static string EntryVolumeHVFilter = "Entry only when the volatility of the volume is within the range.";
        public static string EntryVolumeRange = "Entry only when the average volume is between the minimum and maximum.";

        // Market filters (on the benchmark index)
        public static string MarketEntryGlobal = "Market filters test the benchmark index: entries are allowed only while the enabled filters are true.";
        /// <summary>
        /// For example, an index ATR of 3 on a close of 200 is 1.5%; an entry is allowed only while
        /// this stays below the level.
        /// </summary>
        public static string MarketEntryATRPercent = "Entries only while the index ATR as a percent of its close is below the level.";
        public static string MarketEntryDonchianTradingRange = "Entries only while the index trades inside its Donchian channel range.";
        public static string MarketEntryDonchianTrend = "Entries only while the index makes new Donchian channel highs (lows for shorts).";
        public static string MarketEntryMA = "Entries only while the index's fast moving average is above its slow one.";
        public static string MarketEntryMarketPrice = "Entries only while the index close is above the given price.";
        public static string MarketEntryMarketPriceSMA = "Entries only while the index close is above its simple moving average.";
        public static string MarketEntryPercentReturn = "Entries only while the index return over the look-back is above the percent.";
        public static string MarketEntrySlope = "Entries only while the slope of the index moving average is positive.";
        /// <summary>
        /// The index texts come in entry/exit pairs over one condition: the entry text allows
        /// entries while the condition holds, and the exit text closes every position once it
        /// fails.
        /// </summary>
        public static string MarketExitsATRPercent = "Exit all positions when the index ATR as a percent of its close rises above the level.";
        public static string MarketExitsDonchianTrandingRange = "Exit all positions when the index leaves its Donchian channel range.";
        public static string MarketExitsDonchianTrend = "Exit all positions when the index makes a new Donchian channel low (high for shorts).";
        public static string MarketExitsMarketPrice = "Exit all positions when the index close falls below the given price.";
        public static string MarketExitsMarketPriceSMA = "Exit all positions when the index close falls below its simple moving average.";
        public static string MarketExitsPercentReturn = "Exit all positions when the index return over the look-back falls below the percent.";
        public static string MarketExitsSimpleMovingAverage = "Exit all positions when the index's fast moving average crosses below its slow one.";
        public static string MarketExitsSlope = "Exit all positions when the slope of the index moving average turns negative.";

        // Ranking (which candidates are bought first)
        public static string RankingNoRanking = "No ranking: candidates are taken in the order of the stock set.";
        public static string RankingADL = "Rank candidates by the Accumulation/Distribution Line.";
        /// <summary>
        /// The Normalized texts describe the same measure as the plain text divided by average
        /// volume; for money flow the divisor is average dollar volume.
        /// </summary>
        public static string RankingADLNormalized = "Rank candidates by the Accumulation/Distribution Line divided by average volume.";
        public static string RankingADX = "Rank candidates by ADX (trend strength).";
        public static string RankingAOC = "Rank candidates by the Aroon oscillator.";
        public static string RankingATRPercent = "Rank candidates by ATR as a percent of the close.";
        public static string RankingAboveSMA = "Rank candidates by how far the close is above its simple moving average.";
        public static string RankingBelowSMA = "Rank candidates by how far the close is below its simple moving average.";
        public static string RankingBeta = "Rank candidates by beta against the benchmark.";
        public static string RankingBetaCAPM = "Rank candidates by CAPM beta (excess returns over the risk-free rate).";
        public static string RankingCRSI = "Rank candidates by Connors RSI.";
        public static string RankingChaikinMoneyFlow = "Rank candidates by Chaikin Money Flow.";
        public static string RankingChaikinOscillator = "Rank candidates by the Chaikin oscillator.";
        public static string RankingChaikinOscillatorNormalized = "Rank candidates by the Chaikin oscillator divided by average volume.";
        public static string RankingConsecutiveDownDays = "Rank candidates by the number of consecutive down closes.";
        public static string RankingConsecutiveUpDays = "Rank candidates by the number of consecutive up closes.";
        public static string RankingCorrelation = "Rank candidates by correlation with the benchmark.";
        public static string RankingDIMINUS = "Rank candidates by DI- (downward directional movement).";
        public static string RankingDIPLUS = "Rank candidates by DI+ (upward directional movement).";
        public static string RankingDollarVolume = "Rank candidates by average dollar volume.";
        public static string RankingExpansion = "Rank candidates by range expansion (today's range against the average range).";
        public static string RankingGap = "Rank candidates by the size of the opening gap.";
        public static string RankingHV = "Rank candidates by historical volatility.";
        public static string RankingMFI = "Rank candidates by the Money Flow Index.";
        public static string RankingMoneyFlow = "Rank candidates by money flow (price times volume on up days less down days).";
        public static string RankingMoneyFlowNormalized = "Rank candidates by money flow divided by average dollar volume.";
        public static string RankingOBV = "Rank candidates by On Balance Volume.";
        public static string RankingOBVNormalized = "Rank candidates by On Balance Volume divided by average volume.";
        /// <summary>
        /// %B is 0 with the close at the lower band and 1 at the upper band; 0.5 means it sits on
        /// the middle average.
        /// </summary>
        public static string RankingPercentB = "Rank candidates by %B (position of the close in its Bollinger Bands).";
        public static string RankingPercentR = "Rank candidates by Williams %R.";
        public static string RankingPrice = "Rank candidates by close price.";
        public static string RankingROC = "Rank candidates by rate of change over the look-back.";
        public static string RankingRSI = "Rank candidates by RSI.";
        public static string RankingRelativeStrength = "Rank candidates by relative strength against the benchmark.";
        public static string RankingRelativeStrengthAlternate = "Rank candidates by relative strength, alternate formula (weighted returns over several periods).";
        public static string RankingSharpe = "Rank candidates by Sharpe ratio over the look-back.";
        public static string RankingSlope = "Rank candidates by the slope of the regression line of the close.";
        public static string RankingSortino = "Rank candidates by Sortino ratio over the look-back.";
        public static string RankingStochastic = "Rank candidates by the stochastic %K.";
        /// <summary>
        /// For example, a close of 110 against a mean of 100 with a standard deviation of 5 has a
        /// z-score of 2.
        /// </summary>
        public static string RankingZScore = "Rank candidates by z-score (distance of the close from its mean in standard deviations).";

        // Stops and exits
        public static string StopLossATR = "Stop loss a multiple of ATR away from the entry price.";
        public static string StopLossPercent = "Stop loss a percent away from the entry price.";
        /// <summary>
        /// For example, with a highest close of 50, an ATR of 1.5 and a multiple of 2, the long
        /// stop sits at 47.
        /// </summary>
        public static string TrailingStopATR = "Trailing stop a multiple of ATR below the highest close (above the lowest for shorts).";
        /// <summary>
        /// For example, 10% below a highest close of 50 puts the long stop at 45; for shorts, 10%
        /// above a lowest close of 20 puts it at 22.
        /// </summary>
        public static string TrailingStopPercent = "Trailing stop a percent below the highest close (above the lowest for shorts).";
        public static string TimedBasedDaysInTrade = "Exit after the position has been held the given number of days.";
        public static string TimedBasedDaysNotProfitable = "Exit when the position is not profitable after the given number of days.";
        public static string TimedBasedRotationExit = "Rotation exit: exit when the position falls out of the top ranked candidates.";
        public static string VolatilityExitsATRPercentFilter = "Exit when ATR as a percent of the close rises above the level.";
        public static string VolatilityExitsHVFilter = "Exit when historical volatility rises above the level.";

        /// <summary>
        /// Unlike the fields above, these three texts come from methods, so each call returns the
        /// same string and other code cannot reassign them.
        /// </summary>
        public static string OrderEntry() { return "Entry order type: market on open, market on close, or a limit a percent (or ATR multiple) away from the close."; }
        public static string ProfitTargetATR() { return "Profit target a multiple of ATR above the entry price (below for shorts)."; }
        public static string ProfitTargetSMA() { return "Exit when the close crosses its simple moving average."; }
        /// <summary>
        /// DeMark9 sits with the fixed texts but goes through Rule, so with its default arguments
        /// it reads as a trend filter and can also give the pullback or exit wording.
        /// </summary>
        public static string DeMark9(bool isPullback = false, bool isExit = false) { return Rule("the DeMark 9 count completes (nine closes in a row above/below the close four bars earlier).", isPullback, isExit); }

        /// <summary>
        /// Every Trend method has both flags defaulting to false, so a call with no arguments gives
        /// the trend-filter wording. Passing true as the first argument gives the pullback wording;
        /// for example, TrendADX(true) returns "Pullback filter, entry only when: ADX is within the
        /// range (trend strength)."
        /// </summary>
        public static string TrendADX(bool isPullback = false, bool isExit = false) { return Rule("ADX is within the range (trend strength).", isPullback, isExit); }
        public static string TrendADXTrippleSlope(bool isPullback = false, bool isExit = false) { return Rule("ADX has risen (or fallen) over three periods in a row.", isPullback, isExit); }
        /// <summary>
        /// For example, a moving average of 50 with a standard deviation of 2 and two deviations
        /// gives bands at 54 and 46.
        /// </summary>
        public static string TrendBollingerBand(bool isPullback = false, bool isExit = false) { return Rule("the close is beyond the Bollinger Band (moving average plus/minus standard deviations).", isPullback, isExit); }
        public static string TrendCloseDirectionCount(bool isPullback = false, bool isExit = false) { return Rule("the number of up (or down) closes over the look-back reaches the count.", isPullback, isExit); }
        public static string TrendCloseInBottomTopPercent(bool isPullback = false, bool isExit = false) { return Rule("the close is in the bottom (or top) percent of the day's range.", isPullback, isExit); }
        public static string TrendCloseIsPercentLowerHigherThanOpen(bool isPullback = false, bool isExit = false) { return Rule("the close is the percent lower (or higher) than the open.", isPullback, isExit); }
        public static string TrendConnorsRSI(bool isPullback = false, bool isExit = false) { return Rule("Connors RSI is beyond the level.", isPullback, isExit); }
        public static string TrendConsecutiveUpDown(bool isPullback = false, bool isExit = false) { return Rule("there are the given number of consecutive up (or down) closes.", isPullback, isExit); }
        public static string TrendDIMinus(bool isPullback = false, bool isExit = false) { return Rule("DI- is beyond the level.", isPullback, isExit); }
        public static string TrendDIPlus(bool isPullback = false, bool isExit = false) { return Rule("DI+ is beyond the level.", isPullback, isExit); }
        public static string TrendDMI(bool isPullback = false, bool isExit = false) { return Rule("DI+ is above DI- (below for shorts).", isPullback, isExit); }
        /// <summary>
        /// For example, if the highest high of the look-back is 120, a close at 120 meets the long
        /// side of this rule.
        /// </summary>
        public static string TrendDonchianChannel(bool isPullback = false, bool isExit = false) { return Rule("the close reaches the highest high (or lowest low) of the look-back.", isPullback, isExit); }
        public static string TrendDoublePercentB(bool isPullback = false, bool isExit = false) { return Rule("%B is beyond the level on two bars in a row.", isPullback, isExit); }
        /// <summary>
        /// For example, a previous close of 50 and an open of 51 is a 2% gap up.
        /// </summary>
        public static string TrendGap(bool isPullback = false, bool isExit = false) { return Rule("the open gaps the percent above (or below) the previous close.", isPullback, isExit); }
        /// <summary>
        /// For example, a moving average of 100, an ATR of 2 and a multiple of 1.5 give a channel
        /// from 97 to 103.
        /// </summary>
        public static string TrendKeltnerChannel(bool isPullback = false, bool isExit = false) { return Rule("the close is beyond the Keltner channel (moving average plus/minus ATR multiple).", isPullback, isExit); }
        public static string TrendMACDCrossover(bool isPullback = false, bool isExit = false) { return Rule("the MACD line crosses its signal line.", isPullback, isExit); }
        public static string TrendMoneyFlowIndex(bool isPullback = false, bool isExit = false) { return Rule("the Money Flow Index is beyond the level.", isPullback, isExit); }
        public static string TrendParabolic(bool isPullback = false, bool isExit = false) { return Rule("the close is on the given side of the Parabolic SAR.", isPullback, isExit); }
        public static string TrendPercentB(bool isPullback = false, bool isExit = false) { return Rule("%B (position of the close in its Bollinger Bands) is beyond the level.", isPullback, isExit); }
        /// <summary>
        /// For example, a close going from 100 to 108 over the look-back is an 8% return.
        /// </summary>
        public static string TrendPercentReturn(bool isPullback = false, bool isExit = false) { return Rule("the return over the look-back is beyond the percent.", isPullback, isExit); }
        public static string TrendPriceMA(bool isPullback = false, bool isExit = false) { return Rule("the close is above (or below) its moving average.", isPullback, isExit); }
        public static string TrendRSI(bool isPullback = false, bool isExit = false) { return Rule("RSI is beyond the level.", isPullback, isExit); }
        public static string TrendRelativeStrength(bool isPullback = false, bool isExit = false) { return Rule("the relative strength against the benchmark is beyond the level.", isPullback, isExit); }
        public static string TrendSMACrossOver(bool isPullback = false, bool isExit = false) { return Rule("the fast simple moving average crosses the slow one.", isPullback, isExit); }
        public static string TrendSlope(bool isPullback = false, bool isExit = false) { return Rule("the slope of the moving average is beyond the level.", isPullback, isExit); }
        public static string TrendStochasticK(bool isPullback = false, bool isExit = false) { return Rule("the stochastic %K is beyond the level.", isPullback, isExit); }
        public static string TrendStochasticRSI(bool isPullback = false, bool isExit = false) { return Rule("the stochastic RSI is beyond the level.", isPullback, isExit); }
        /// <summary>
        /// For example, an average of 100, an ATR of 2 and a multiple of 3 mean a close below 94 is
        /// stretched below.
        /// </summary>
        public static string TrendStretchBelowAbove(bool isPullback = false, bool isExit = false) { return Rule("the close is stretched the given ATR multiple below (or above) its average.", isPullback, isExit); }
        public static string TrendVWAP(bool isPullback = false, bool isExit = false) { return Rule("the close is above (or below) the volume weighted average price.", isPullback, isExit); }
        public static string TrendWilliamsR(bool isPullback = false, bool isExit = false) { return Rule("Williams %R is beyond the level.", isPullback, isExit); }
        public static string TrendZScore(bool isPullback = false, bool isExit = false) { return Rule("the z-score of the close is beyond the level.", isPullback, isExit); }

        /// <summary>
        /// Each TechnicalExits method fixes isExit to true, so its text is the matching Trend
        /// fragment with the exit prefix. For example, TechnicalExitsGap() returns "Exit when: the
        /// open gaps the percent above (or below) the previous close." The false isPullback has no
        /// effect because Rule tests isExit first.
        /// </summary>
        public static string TechnicalExitsBollingerBand() { return TrendBollingerBand(false, true); }
        public static string TechnicalExitsDonchianChannel() { return TrendDonchianChannel(false, true); }
        public static string TechnicalExitsGap() { return TrendGap(false, true); }
        public static string TechnicalExitsKeltnerChannel() { return TrendKeltnerChannel(false, true); }
        public static string TechnicalExitsParabolic() { return TrendParabolic(false, true); }
        public static string TechnicalExitsPercentReturn() { return TrendPercentReturn(false, true); }
        public static string TechnicalExitsPriceMA() { return TrendPriceMA(false, true); }
        public static string TechnicalExitsRelativeStrength() { return TrendRelativeStrength(false, true); }
        public static string TechnicalExitsSMACrossOver() { return TrendSMACrossOver(false, true); }
        /// <summary>
        /// The exit wording is taken whole from the Trend fragment, so editing TrendSlope's
        /// condition text changes this exit tip too.
        /// </summary>
        public static string TechnicalExitsSlope() { return TrendSlope(false, true); }
    }
}
