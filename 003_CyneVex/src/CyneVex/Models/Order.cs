/*
 * Holds one order's instrument, size, prices, direction and timing as plain settable properties.
 * Several of the values are kept both as an enum and as a string. MakeCopy builds a new Order and
 * copies every property except OrderId, which stays 0 in the copy.
 */
using System;
using CyneVex.Indicators;

namespace CyneVex.Models
{
    [Serializable]
    public class Order
    {
        //this is the ID returned by the broker after the order is succesfully entered
        public int OrderId { get; set; }

        public string Symbol { get; set; }

        public string BrokerSymbol { get; set; }

        public int Quantity { get; set; }

        public double EntryPrice { get; set; }

        public double StopPrice { get; set; }

        public double ProfitTargetPrice { get; set; }

        public bool IsIntradayProfit { get; set; }

        /// <summary>
        /// The string form and the enum form are separate properties that nothing here keeps in
        /// step, so a change to one needs a matching change to the other.
        /// </summary>
        public string EntryOrderTypeString { get; set; }
        public EntryOrderType EntryOrderType { get; set; }

        public string OrderDirectionString { get; set; }
        public Direction OrderDirection { get; set; }

        public ExitOrderType ExitOrderType { get; set; }
        public string ExitOrderTypeString { get; set; }
        public EntryOrExitType EntryOrExitType { get; set; }

        public double LastClosePrice { get; set; }

        public InstrumentType instrumentType { get; set; }

        public int DeliveryMonth { get; set; }

        public bool IsFutureRoll { get; set; }

        public bool IsBrokerSync { get; set; }

        public string GoodAfterTime { get; set; }

        public bool IsExitOrder { get; set; }

        public string StartOrderTime { get; set; }

        public string EndOrderTime { get; set; }
        /// <summary>
        /// Starts at DateTime.MinValue, which is also the type's default, until a value is
        /// assigned.
        /// </summary>
        public DateTime EndOrderDateTime { get; set; } = DateTime.MinValue;

        public Order MakeCopy()
        {
            // Values are copied property by property, so any new property must be added here too
            // or the copy will carry its default. The strings are shared between the two orders,
            // which is harmless because strings are immutable.
            Order order = new Order();
            order.Symbol = this.Symbol;
            order.BrokerSymbol = this.BrokerSymbol;
            order.Quantity = this.Quantity;
            order.EntryPrice = this.EntryPrice;
            order.StopPrice = this.StopPrice;
            order.ProfitTargetPrice = this.ProfitTargetPrice;
            order.IsIntradayProfit = this.IsIntradayProfit;
            order.EntryOrderTypeString = this.EntryOrderTypeString;
            order.EntryOrderType = this.EntryOrderType;
            order.OrderDirectionString = this.OrderDirectionString;
            order.OrderDirection = this.OrderDirection;
            order.ExitOrderType = this.ExitOrderType;
            order.ExitOrderTypeString = this.ExitOrderTypeString;
            order.EntryOrExitType = this.EntryOrExitType;
            order.LastClosePrice = this.LastClosePrice;
            order.instrumentType = this.instrumentType;
            order.DeliveryMonth = this.DeliveryMonth;
            order.IsFutureRoll = this.IsFutureRoll;
            order.IsBrokerSync = this.IsBrokerSync;
            order.GoodAfterTime = this.GoodAfterTime;
            order.IsExitOrder = this.IsExitOrder;
            order.StartOrderTime = this.StartOrderTime;
            order.EndOrderTime = this.EndOrderTime;
            order.EndOrderDateTime = this.EndOrderDateTime;
            return order;
        }
    }
}
