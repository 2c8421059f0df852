using System;
using System.Collections.Generic;
using CyneVex.Models;

namespace CyneVex.Helpers
{
    /// <summary>
    /// The content of the order JSON that CyneVex writes next to its order HTML
    /// (Orders\&lt;name&gt;.json) and QXAutotrader reads (QXOrders.OrdersList).
    /// </summary>
    public class SuiteLiveOrdersList
    {
        public string SuiteName { get; set; }
        public string SuitePath { get; set; }
        /// <summary>
        /// The last bar of the data the orders were made from ("Data has been updated through").
        /// </summary>
        public DateTime LastBarDate { get; set; } = DateTime.MinValue;
        public DateTime GeneratedAt { get; set; } = DateTime.MinValue;
        public double FullEquity { get; set; }
        public List<LiveOrdersList> LiveOrders { get; set; } = new List<LiveOrdersList>();
    }

    /// <summary>
    /// One system's part of the orders: the next-day orders (BUY for a Long entry or a Short exit,
    /// SELL otherwise; price = EntryPrice for limit and stop orders) and the positions the system
    /// holds (CalcPosition.Type "Long"/"Short", Shares positive).
    /// The order sender (QXAutotrader's OrderGeneratorEOD) reads of each Order: BrokerSymbol (else
    /// Symbol), Quantity, OrderDirection, IsExitOrder or EntryOrExitType, EntryOrderType (entries) or
    /// ExitOrderType (exits), EntryPrice (else ProfitTargetPrice for limit, StopPrice for stop exits),
    /// instrumentType and DeliveryMonth (futures, yyyyMM).
    /// </summary>
    public class LiveOrdersList
    {
        public string SystemName { get; set; }
        public int SystemID { get; set; }
        public List<Order> Orders { get; set; } = new List<Order>();
        public List<CalcPosition> OpenPositions { get; set; } = new List<CalcPosition>();
    }
}
