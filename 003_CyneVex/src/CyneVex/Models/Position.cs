/*
 * Tracks one trade's size, prices and exit state, and turns them into value, risk, sizing and
 * profit figures for both long and short sides. A short is valued at the mirrored price 2*entry -
 * current, so a falling price raises its value the way a rising one raises a long's. Share counts
 * are scaled by the split factor in PriorSplit, and a factor of 0 makes every value and sizing
 * figure 0. The roll and market-exit setters and the IsStopTriggered getter append exit reasons to
 * a string list, and GetExitDebugInfo joins that list without duplicates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyneVex.Indicators;

namespace CyneVex.Models
{
    public class Position
    {
        private int shares = 0;
        private float entryPrice = 0;
        private float entryStopPrice = 0;
        private float entryProfitPrice = 0;
        private float currentPrice = 0;
        private float backAdjustmentsFutures = 0;
        private bool openclosed = false;
        private string symbol = null;
        /// <summary>
        /// Holds a key with an empty symbol and the Stock type until a real key is assigned through
        /// InstrumentKey.
        /// </summary>
        private InstrumentKey instrumentKey = new InstrumentKey("", CyneVex.Models.InstrumentType.Stock);
        private int symbolIndex = 0;
        private int symbolSuiteIndex = 0;
        private int enterDateInd = 0;
        private int exitDateInd = 0;
        /// <summary>
        /// Split factor that multiplies shares in every value, risk and sizing figure. It starts at
        /// 0, so those figures stay 0 until it is set.
        /// </summary>
        private float priorSplit = 0;
        private int lifeDuration = 0;
        private bool exitTriggered = false;
        private string exitRules = "";
        private string entryRules = "";
        private bool isMarketExitTriggered = false;
        private float previousNotionalValue = 0;
        private float originalStopPrice = 0;
        /// <summary>
        /// Exit reasons stored as text, each ending in a semicolon. Several members write to this
        /// list, and GetExitDebugInfo replaces it with a duplicate-free copy.
        /// </summary>
        List<String> exitRulesList = new List<string>();

        /// <summary>
        /// Assigned once per instance and exposed read-only through UniqueID.
        /// </summary>
        private Guid uniqueID = Guid.NewGuid();

        /// <summary>
        /// Only a getter exists, so callers fill and read this same dictionary instance.
        /// </summary>
        private Dictionary<int, double> ongoingEquityValueDictionary = new Dictionary<int, double>();

        public float TechnicalIntradayStop {get;set;}

        public string BrokerSymbol {
            get {
               return brokerSymbol;
            }
            set {
                brokerSymbol = value;
            }
        }

        private bool longshortDirection = false;

        private bool isFuturesRollTriggered = false;

        private int deliveryMonth = 0;

        private int nextDeliveryMonth = 0;

        private string brokerSymbol;

        public bool IsFuturesRollTriggered {
            get {
                return isFuturesRollTriggered;
            }
            set {
                isFuturesRollTriggered = value;
                // Setting true also raises the general exit flag and records a roll reason.
                // Setting false clears only the roll flag and leaves any exit already triggered in
                // place. Each true assignment appends another copy of the reason.
                if(isFuturesRollTriggered) exitTriggered = value;
                if (isFuturesRollTriggered)
                {
                    exitRulesList.Add("Roll Exit;");
                }
            }
        }

        public Dictionary<int, double> OngoingEquityValueDictionary
        {
            get
            {
                return ongoingEquityValueDictionary;
            }
        }

        public int DeliveryMonth
        {
            get {
                return deliveryMonth;
            }
            set
            {
                deliveryMonth = value;
            }
        }

        public int NextDeliveryMonth {
            get
            {
                return nextDeliveryMonth;
            }
            set
            {
                nextDeliveryMonth = value;
            }
        }

        public Direction PositionDirection { get; set; }

        public InstrumentType InstrumentType { get; set; }

        public List<string> ExitRulesList
        {
            get
            {
                return exitRulesList;
            }
            set
            {
                exitRulesList = value;
            }
        }
        /// <summary>
        /// Returns a new list holding the same strings, so callers can change it without touching
        /// the position's own list.
        /// </summary>
        public List<string> GetExitRulesCopy()
        {
            List<string> ruleListCopy = new List<string>();
            foreach (var v in exitRulesList) ruleListCopy.Add(v);
            return ruleListCopy;
        }

        public float CommissionPaid { get; set; }

        public int SystemID { get; set; }

        public string DebugIndicators { get; set; }

        public double LastSystemEquityValue { get; set; }

        public float OriginalStopPrice
        {
            get
            {
                return originalStopPrice;
            }
            set
            {
                originalStopPrice = value;
            }
        }

        /// <summary>
        /// Commission is subtracted on both sides of the comparison and cancels out. A long
        /// therefore wins when the current price is above entry, and a short when it is below.
        /// </summary>
        public bool Won
        {
            get
            {
                return PositionValue > PositionOriginalValue;
            }
        }

        public int SymbolIndex
        {
            get
            {
                return symbolIndex;
            }
            set
            {
                symbolIndex = value;
            }
        }

        public int SymbolSuiteIndex
        {
            get
            {
                return symbolSuiteIndex;
            }
            set
            {
                symbolSuiteIndex = value;
            }
        }

        public string EntryRules
        {
            get
            {
                return entryRules;
            }
            set
            {
                entryRules = value;
            }
        }

        public bool isExitTriggered
        {
            get
            {
                return exitTriggered;
            }
            set
            {
                exitTriggered = value;
            }
        }

        public bool IsExitMarketTriggered
        {
            get
            {
                return isMarketExitTriggered;
            }
            set
            {
                isMarketExitTriggered = value;
                // Works like the roll setter: true also sets the general exit flag and appends a
                // market-exit reason.
                if (isMarketExitTriggered) exitTriggered = value;
                if (isMarketExitTriggered)
                {
                    exitRulesList.Add("Market Exit triggered;");
                }
            }
        }

        //this is used when there is a triggered exit and we want to overwrite the date with the current date
        public void ResetExitDateForDTSystem()
        {
            // Rewrites every entry that contains the days-exit marker, not just the first one.
            for (int i = 0; i < exitRulesList.Count; i++)
            {
                if (exitRulesList[i].Contains("Days Exit:"))
                {
                    exitRulesList[i] = " Days Exit: 0;";
                }
            }
        }

        public float PriorSplit
        {
            get
            {
                return priorSplit;
            }
            set
            {
                // Rescales shares so the split-adjusted size stays the same. For example, 100
                // shares at factor 1 moved to factor 2 become 100*1/2 = 50, and 50*2 is still 100.
                // The first assignment from 0, or an unchanged value, leaves shares alone, and the
                // integer cast drops any fraction.
                if (priorSplit != 0 && value != priorSplit)
                {
                    shares = (int)((shares * priorSplit) / value);
                }
                priorSplit = value;
            }
        }

        public bool OpenClosed
        {
            get
            {
                return openclosed;
            }
        }

        public int EnterDateInd
        {
            get
            {
                return enterDateInd;
            }
            set
            {
                enterDateInd = value;
            }
        }
        
        public int ExitDateInd
        {
            get
            {
                return exitDateInd;
            }
            set
            {
                exitDateInd = value;
            }
        }

        public bool LongShortDirection {
            get
            {
                return longshortDirection;
            }
            set
            {
                longshortDirection = value;
            }
        }

        public string Symbol
        {
            get
            {
                return symbol;
            }
            set
            {
                symbol = value;
            }
        }

        public InstrumentKey InstrumentKey
        {
            get
            {
                return instrumentKey;
            }
            set
            {
                instrumentKey = value;
            }
        }

        public int Shares
        {
            get
            {
                return shares;
            }
            set
            {
                shares = value;
            }
        }

        /// <summary>
        /// Shares times the split factor, truncated to an integer. The result is 0 while no split
        /// factor is set.
        /// </summary>
        public int SplitAdjustedShares
        {
            get
            {
                return (int)((float)shares * priorSplit);
            }
        }

        public float EntryPrice
        {
            get
            {
                return entryPrice;
            }
            set
            {
                // Writing the entry price also resets the current price to it, so a current price
                // set earlier is lost; set EntryPrice before CurrentPrice.
                entryPrice = value;
                currentPrice = value;
            }
        }

        public float CurrentPrice
        {
            get
            {
                return currentPrice;
            }
            set
            {
                currentPrice = value;
            }
        }

        public float BackAdjustmentsFutures
        {
            get
            {
                return backAdjustmentsFutures;
            }
            set
            {
                backAdjustmentsFutures = value;
            }
        }

        public float CurrentHighPrice { get; set; }
        public float CurrentLowPrice { get; set; }

        public float EntryStopPrice
        {
            get
            {
                return entryStopPrice;
            }
            set
            {
                entryStopPrice = value;
            }
        }

        public double RiskPerStopValueForShares(int reductionShares)
        {
            // A reduction larger than the holding gives 0 shares rather than a negative count. A
            // negative reduction enlarges the share count.
            int tempShares = reductionShares > shares ? 0 : shares - reductionShares;
            return RiskPerStopValueForSharesInternal(tempShares);
        }

        /// <summary>
        /// The parameter hides the field of the same name, so the risk uses the count passed in.
        /// For a long at current 50 with stop 45, 100 shares and factor 1, the result is 500; once
        /// the price falls below the stop the result turns negative.
        /// </summary>
        private float RiskPerStopValueForSharesInternal(int shares)
        {
            if (longshortDirection)
            {
                return (currentPrice - entryStopPrice) * shares * priorSplit;
            }
            else
            {
                return (entryStopPrice - currentPrice) * shares * priorSplit;
            }
        }

        public float RiskPerStopValue{
            get{
                return RiskPerStopValueForSharesInternal(shares);
            }
        }

        public int SharesPerRisk(double riskFactor)
        {
            if (longshortDirection)
            {
                // Example: risk 1000, current 50, stop 45, split 1 gives 1000 / 5 = 200 shares. A
                // price at the stop, or a split factor still 0, gives 0 shares.
                var riskPerShare = (currentPrice - entryStopPrice) * priorSplit;
                return riskPerShare == 0 ? 0 : (int)Math.Abs(riskFactor / riskPerShare);
            }
            else
            {
                // Short risk per share is stop minus current, the mirror of the long case.
                // Math.Abs below makes the count positive either way.
                var riskPerShare = (entryStopPrice - currentPrice) * priorSplit;
                return riskPerShare == 0 ? 0 : (int)Math.Abs(riskFactor / riskPerShare);
            }
        }

        public int SharesPerEquity(double equity)
        {
            if (longshortDirection)
            {
                // Example: equity 10000, current 50, no back adjustment, split 1 gives 200 shares.
                // A short uses the mirrored price 2*entry - current. A split factor still 0 gives 0
                // shares.
                var valuePerShare = (currentPrice + (double)backAdjustmentsFutures) * priorSplit;
                return valuePerShare == 0 ? 0 : (int)Math.Abs(equity / valuePerShare);
            }
            else
            {
                var valuePerShare = (entryPrice + entryPrice - currentPrice + (double)backAdjustmentsFutures) * priorSplit;
                return valuePerShare == 0 ? 0 : (int)Math.Abs(equity / valuePerShare);
            }
        }

        public double PositionValueForShares(int reductionShares)
        {
            // Uses the same clamping as RiskPerStopValueForShares, applied to the value figure,
            // which still subtracts the full CommissionPaid.
            int tempShares = reductionShares > shares ? 0 : shares - reductionShares;
            return PositionValueInternal(tempShares);
        }

        public float EntryProfitPrice
        {
            get
            {
                return entryProfitPrice;
            }
            set
            {
                entryProfitPrice = value;
            }
        }

        public int LifeDuration
        {
            get
            {
                return lifeDuration;
            }
            set
            {
                lifeDuration = value;
            }
        }

        public bool IsIntradayProfit { get; set; }

        public bool IsIntradayStopOrder { get; set; }

        public bool IsIntradayExitTriggered { get; set; }

        public float ShortBorrowPaid{
            get
            {
                // Borrow cost applies only to shorts whose LifeDuration is above 1, prorated over
                // 252 periods. For example, a rate of 0.05 held for 10 periods gives a factor of
                // 0.5/252, about 0.00198, so a mirrored value of 5500 costs about 10.91.
                if(LifeDuration > 1 && !longshortDirection)
                {
                    float borrowFactor = (ShortBorrowRate * LifeDuration)/252;
                    return (float)(Math.Abs(entryPrice + entryPrice - currentPrice+backAdjustmentsFutures)*shares*priorSplit * borrowFactor);

                }
                return 0;
            }
        }

        public float ShortBorrowRate { get; set; }

        private double PositionValueInternal(int shares)
        {
            // Long value is the current price times split-adjusted shares. Short value uses the
            // mirrored price, so entry 50 with current 45 values each share at 55. CommissionPaid
            // comes off both.
            if (longshortDirection)
            {
                return currentPrice * shares * priorSplit - CommissionPaid;
            }
            else
            {
                return (entryPrice + entryPrice - currentPrice) * shares * priorSplit - CommissionPaid;
            }
        }

        public Guid UniqueID
        {
            get
            {
                return uniqueID;
            }
        }

        public double PositionValue
        {
            get
            {
                return PositionValueInternal(shares);
            }
        }

        public void ApplyCommission(float commissionPerTrade, float commissionPerShare)
        {
            // Adds to a running total, so each call charges again. For example, 100 shares at 0.01
            // per share plus 1 per trade adds 2.
            CommissionPaid += shares * commissionPerShare + commissionPerTrade;
        }

        public bool IsStopTriggered
        {
            get
            {
                // Reading this property has side effects. Each read that hits the stop appends
                // another stop reason. A profit hit clears the list so only the profit reason
                // remains, and on the intraday path it also sets IsIntradayExitTriggered.
                bool hitStop = false;
                bool hitProfit = false;
                // A stop of 0 skips the stop test. A long is stopped when the stop is above the
                // current price, and a short when it is below.
                if (entryStopPrice != 0)
                {
                    if (longshortDirection)
                    {
                        hitStop = entryStopPrice > currentPrice;
                        if (hitStop)
                        {
                            // Prices under 0.9 are printed with five decimals, and all others with
                            // two.
                            bool showFive = entryStopPrice < 0.9;
                            exitRulesList.Add(" Stop: $" + entryStopPrice.ToString(showFive ? "f5" : "f2") + ">$" + currentPrice.ToString(showFive ? "f5" : "f2") + ";");
                        }
                    }
                    else
                    {
                        hitStop = entryStopPrice < currentPrice;
                        if (hitStop)
                        {
                            bool showFive = entryStopPrice < 0.9;
                            exitRulesList.Add(" Stop: $" + entryStopPrice.ToString(showFive ? "f5" : "f2") + 
                                "<$" + currentPrice.ToString(showFive ? "f5" : "f2") + ";");
                        }
                    }
                }

                if (entryProfitPrice != 0)
                {
                    if (longshortDirection)
                    {
                        // The intraday check compares against CurrentHighPrice for a long or
                        // CurrentLowPrice for a short instead of the current price. It only counts
                        // once LifeDuration exceeds 1.
                        if (IsIntradayProfit)
                        {
                            hitProfit = entryProfitPrice < CurrentHighPrice && lifeDuration > 1;
                            IsIntradayExitTriggered = hitProfit;
                        }
                        else
                        {
                            hitProfit = entryProfitPrice < currentPrice;
                        }
                    }
                    else
                    {
                        if (IsIntradayProfit)
                        {
                            hitProfit = entryProfitPrice > CurrentLowPrice && lifeDuration > 1;
                            IsIntradayExitTriggered = hitProfit;
                        }
                        else
                        {
                            hitProfit = entryProfitPrice > currentPrice;
                        }
                    }
                    if (hitProfit)
                    {
                        exitRulesList.Clear();
                        bool showFive = entryProfitPrice < 0.9;
                        exitRulesList.Add(" Profit: $" + entryProfitPrice.ToString(showFive ? "f5" : "f2") + (IsIntradayExitTriggered ? " intraday;" : ";"));
                    }
                }
                // An exit flag already set by the roll or market-exit setters, or through
                // isExitTriggered, also makes the result true even when neither price was hit.
                return (hitStop || isExitTriggered) || hitProfit;
            }
        }

        public string GetExitDebugInfo(string prependText = "")
        {
            string exitDebug = "";
            if (exitRulesList.Count > 0)
            {
                // Replaces the field with a new de-duplicated list, so a list obtained earlier
                // through ExitRulesList is no longer the one that gets updated.
                exitRulesList = exitRulesList.Distinct().ToList();
                // The prefix goes before every entry, and entries are joined with nothing between
                // them beyond their own trailing text.
                foreach (string s in exitRulesList) exitDebug += (prependText.Length > 0 ? prependText : "") + s;
            }
            return exitDebug;
        }

        /// <summary>
        /// Unlike IsStopTriggered, this reads the stop set at entry and writes nothing to the rule
        /// list. As there, a stop of 0 means no stop.
        /// </summary>
        public bool IsOriginalStopTriggered
        {
            get
            {
                bool hitStop = false;
                // For a long, a stop of 0 never exceeds a positive price. That is why only the
                // short side needs an explicit zero check.
                if (longshortDirection)
                {
                    hitStop = originalStopPrice > currentPrice;
                }
                else
                {
                    hitStop = originalStopPrice != 0 && originalStopPrice < currentPrice;
                }
                return hitStop;
            }

        }

        public double PositionOriginalValue
        {
            get
            {
                // Entry value net of commission. It leaves out back adjustments, which
                // PositionOriginalValueWithoutCommissions includes.
                return entryPrice * shares * priorSplit - CommissionPaid;
            }
        }

        public double PositionOriginalValueWithoutCommissions
        {
            get
            {
                return (entryPrice + backAdjustmentsFutures) * shares * priorSplit;
            }
        }

        public double PositionPreviousNotionalValue
        {
            get { return previousNotionalValue; }
            // The value is stored as a float, so the double passed in is narrowed to float
            // precision.
            set { previousNotionalValue = (float)value; }
        }

        public double DailyUnrealizedPL
        {
            // Change in current value since the value last stored in
            // PositionPreviousNotionalValue.
            get { return PositionValue - previousNotionalValue; }
        }

        public double Profit{
            get{
                // Commission is already taken off both values and cancels in their difference,
                // then comes off once here along with the borrow cost. For example, a long with
                // entry 50, current 55, 100 shares, factor 1 and commission 2 gives 5498 - 4998 -
                // 2 = 498.
                return PositionValue - PositionOriginalValue - CommissionPaid - ShortBorrowPaid;
            }
        }

        public double ProfitPercent {
            get {
                // Divides by the entry value with back adjustments and without commission. With 0
                // shares or a factor of 0, the double division gives NaN or infinity rather than
                // throwing an exception.
                return Profit / PositionOriginalValueWithoutCommissions;
            }
        }

        public bool ClosePosition()
        {
            // Only clears the flag read by OpenClosed and always reports success. Prices, shares
            // and exit reasons stay as they were.
            openclosed = false;
            return true;
        }
    }
}
