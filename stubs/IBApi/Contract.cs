// Stand-in for the Interactive Brokers TWS C# API (IBApi, "CSharpAPI"), which no package registry serves.
// It holds only what this project's code uses.
using System.Collections.Generic;

namespace IBApi
{
    public class Contract
    {
        public string Symbol { get; set; }
        public string SecType { get; set; }
        public string Currency { get; set; }
        public string Exchange { get; set; }
        public string PrimaryExch { get; set; }
        public string LastTradeDateOrContractMonth { get; set; }
        public string Multiplier { get; set; }
    }

    public class Order
    {
        public int OrderId { get; set; }
        public string Account { get; set; }
        public string Action { get; set; }
        public double TotalQuantity { get; set; }
        public string OrderType { get; set; }
        /// <summary>
        /// LmtPrice and AuxPrice default to 0 in this stub, whereas the IB API's Order starts them
        /// at double.MaxValue, its unset value.
        /// </summary>
        public double LmtPrice { get; set; }
        public double AuxPrice { get; set; }
        public string Tif { get; set; }
        public string GoodAfterTime { get; set; }
        public string GoodTillDate { get; set; }
        public string OrderRef { get; set; }
        public bool Transmit { get; set; } = true;
    }

    public class OrderState
    {
        public string Status { get; set; }
    }

    public class TagValue
    {
        public string Tag { get; set; }
        public string Value { get; set; }
    }
}
