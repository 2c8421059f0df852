using System;
using System.Collections.Generic;
using CyneVex.Indicators;

namespace CyneVex
{
    /// <summary>
    /// One trading system of a suite. StepID 0 is a system, any other value one of its steps.
    /// Deep copies are made with a System.Text.Json round trip, so every member is a public property.
    /// </summary>
    public class SystemSettings
    {
        public int SystemID { get; set; }
        public int StepID { get; set; }
        public string SystemName { get; set; }
        // Bare file name of the stock set in the "Stock Sets" folder.
        public string SystemSetPath { get; set; }
        public bool SystemEnabled { get; set; }
        public bool RunOnlyThisSystem { get; set; }
        public bool LockedForEdition { get; set; }
        public bool PhantomSystem { get; set; }
        public float PercentEquity { get; set; }
        public Direction Direction { get; set; }
        public List<StartEndDateRange> StartEndDateCollection { get; set; }

        public OrderTypeSetting EntryOrderType { get; set; }
        public OrderTypeSetting ExitOrderType { get; set; }
        public StopType StopType { get; set; }
        public EquityManagerSettings EquityManagerIndicators { get; set; }
        public List<IndicatorSetting> EntryIndicators { get; set; } = new List<IndicatorSetting>();
        public List<IndicatorSetting> ExitIndicators { get; set; } = new List<IndicatorSetting>();
        public List<IndicatorSetting> StopIndicators { get; set; } = new List<IndicatorSetting>();
        public List<IndicatorSetting> RankingIndicators { get; set; } = new List<IndicatorSetting>();

        public IndexOnlyEnum IndexOnlySetting { get; set; }
        public float SlippageMOP { get; set; }
        public float SlippageMOC { get; set; }
        public float SlippageLimitOnStop { get; set; }
    }

    /// <summary>An order type chosen by name, with its value (e.g. a limit percent; 0 = none).</summary>
    public class OrderTypeSetting
    {
        public string PropertyName { get; set; }
        public float PropertyValue { get; set; }
    }

    /// <summary>Position sizing of a system.</summary>
    public class EquityManagerSettings
    {
        public string EquityType { get; set; }
        public float PercentRisk { get; set; }
        public float MaxPercentOfEquity { get; set; }
        public int MaxEntryOrders { get; set; }
    }

    /// <summary>One indicator rule: its type, look-back period and value (threshold, multiplier or percent).</summary>
    public class IndicatorSetting
    {
        public IndicatorType Type { get; set; }
        public int LookBack { get; set; }
        public float Value { get; set; }
    }

    /// <summary>A date range a system is allowed to trade in.</summary>
    public class StartEndDateRange
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }
}
