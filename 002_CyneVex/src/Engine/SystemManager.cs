using System;
using System.Collections.Generic;
using System.Linq;
using CyneVex.Indicators;
using CyneVex.Models;
using Newtonsoft.Json;

namespace CyneVex
{
    /// <summary>
    /// One system of a run: its rules, its positions and its daily equity. A suite keeps one per
    /// system it runs (Suite.Systems, and RenderingSystems for the views).
    /// </summary>
    public class SystemManager
    {
        public int SystemID { get; set; }
        public string SystemName { get; set; }
        public Direction Direction { get; set; }
        /// <summary>Share of the suite's starting equity, in percent.</summary>
        public float PercentEquity { get; set; }
        public double StartingEquity { get; set; }
        public SystemRules Rules { get; set; } = new SystemRules();
        public List<string> Symbols { get; set; } = new List<string>();

        /// <summary>Every position taken; those still open at the end have ExitDateInd 0.</summary>
        public List<Position> Trades { get; set; } = new List<Position>();
        /// <summary>Equity, open positions, entries, exits, candidates and exposure, one a test day.</summary>
        public List<double> Equity { get; set; } = new List<double>();
        public List<int> DailyPositions { get; set; } = new List<int>();
        public List<int> DailyOrders { get; set; } = new List<int>();
        public List<int> DailyTrades { get; set; } = new List<int>();
        public List<int> DailyCandidates { get; set; } = new List<int>();
        public List<double> DailyExposure { get; set; } = new List<double>();
        /// <summary>Orders for the day after the last bar.</summary>
        public List<SuiteOrder> NextDayOrders { get; set; } = new List<SuiteOrder>();

        [JsonIgnore]
        internal double Cash;
        [JsonIgnore]
        internal List<Position> OpenPositions = new List<Position>();
        [JsonIgnore]
        internal List<SuiteOrder> PendingEntries = new List<SuiteOrder>();

        [JsonIgnore]
        public bool IsLong => Direction == Direction.Long;
    }

    /// <summary>
    /// The rule values a system runs with, read by From from its settings where the engine has
    /// the rule: entry SMA/SMACross/SMAAboveBelow (look-back), exit SMA/SMACross/SMAAboveBelow and
    /// TimedExit (look-back), stop PercentStop and PercentProfit (value), sizing from
    /// EquityManagerIndicators. Other indicator types are not run.
    /// </summary>
    public class SystemRules
    {
        /// <summary>Entry when the close crosses the simple moving average of this many bars (above for long, below for short).</summary>
        public int EntrySMADays { get; set; } = 50;
        /// <summary>Exit when the close is back on the other side of this average; 0 = no such exit.</summary>
        public int ExitSMADays { get; set; } = 50;
        /// <summary>Stop at this percent from the entry price (checked on the close, filled next open); 0 = none.</summary>
        public float StopPercent { get; set; }
        public float ProfitTargetPercent { get; set; }
        /// <summary>Exit after this many bars in the trade; 0 = none.</summary>
        public int DaysInTrade { get; set; }
        public PositionTypeEnum PositionType { get; set; } = PositionTypeEnum.SizePercent;
        /// <summary>Percent of equity per position (SizePercent) or risked to the stop (RiskPercent).</summary>
        public float PositionPercent { get; set; } = 10;
        public float MaxPercentOfEquity { get; set; } = 100;
        /// <summary>New entry orders a day at most.</summary>
        public int MaxEntryOrders { get; set; } = int.MaxValue;
        public int MaxPositions { get; set; } = int.MaxValue;
        /// <summary>With StopType.DuringDay the stop fills during the bar it is touched (at the stop, or the open when it gaps through).</summary>
        public StopType StopType { get; set; }
        /// <summary>Slippage of the fills at the open, in percent of the price (against the trade).</summary>
        public float SlippageOpenPercent { get; set; }
        /// <summary>Date ranges new entries are allowed in; none = always.</summary>
        public List<StartEndDateRange> TradingDates { get; set; } = new List<StartEndDateRange>();
        public float CommissionPerTrade { get; set; }
        public float CommissionPerShare { get; set; }

        private static bool IsAverage(IndicatorSetting i) => i.Type == IndicatorType.SMA || i.Type == IndicatorType.SMACross || i.Type == IndicatorType.SMAAboveBelow;

        public static SystemRules From(SystemSettings system)
        {
            var rules = new SystemRules { StopType = system.StopType, SlippageOpenPercent = system.SlippageMOP, TradingDates = system.StartEndDateCollection ?? new List<StartEndDateRange>() };
            var entry = system.EntryIndicators?.FirstOrDefault(i => IsAverage(i) && i.LookBack > 0);
            if (entry != null) rules.EntrySMADays = rules.ExitSMADays = entry.LookBack;
            var exits = (system.ExitIndicators ?? new List<IndicatorSetting>()).Concat(system.StopIndicators ?? new List<IndicatorSetting>()).ToList();
            var exit = exits.FirstOrDefault(i => IsAverage(i) && i.LookBack > 0);
            if (exit != null) rules.ExitSMADays = exit.LookBack;
            foreach (var i in exits)
            {
                if (i.Type == IndicatorType.TimedExit) rules.DaysInTrade = i.LookBack > 0 ? i.LookBack : (int)i.Value;
                if (i.Type == IndicatorType.PercentStop) rules.StopPercent = i.Value;
                if (i.Type == IndicatorType.PercentProfit) rules.ProfitTargetPercent = i.Value;
            }
            var equity = system.EquityManagerIndicators;
            if (equity != null)
            {
                if (Enum.TryParse(equity.EquityType, true, out PositionTypeEnum type)) rules.PositionType = type;
                if (equity.PercentRisk > 0) rules.PositionPercent = equity.PercentRisk;
                if (equity.MaxPercentOfEquity > 0) rules.MaxPercentOfEquity = equity.MaxPercentOfEquity;
                if (equity.MaxEntryOrders > 0) rules.MaxEntryOrders = equity.MaxEntryOrders;
            }
            return rules;
        }

        /// <summary>Shares for an order at price; the stop distance is StopPercent of the price.</summary>
        public int Shares(double equity, double price)
        {
            if (price <= 0) return 0;
            double shares = equity * PositionPercent / 100 / price;
            if (PositionType == PositionTypeEnum.RiskPercent && StopPercent > 0)
                shares = equity * PositionPercent / 100 / (price * StopPercent / 100);
            shares = Math.Min(shares, equity * MaxPercentOfEquity / 100 / price);
            return (int)Math.Floor(shares);
        }
    }

    /// <summary>An order for the next day (side "Long Entry", "Long Exit", "Short Entry", "Short Exit").</summary>
    public class SuiteOrder
    {
        public int SystemID { get; set; }
        public string SystemName { get; set; }
        public string Side { get; set; }
        public string Symbol { get; set; }
        public int Quantity { get; set; }
        public float Price { get; set; }
        public string OrderType { get; set; } = "On open";
        /// <summary>Ranking value of an entry (distance of the close from its average).</summary>
        public float Rank { get; set; }
    }
}
