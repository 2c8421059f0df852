/*
 * Plain data holder for one position: symbol, type text, share count as a double so it can hold
 * fractional amounts, a system id, and instrument and delivery-month details.
 */
using CyneVex.Models;

namespace CyneVex.Helpers
{
    public class CalcPosition
    {
        public string Symbol { get; set; }
        public string Type { get; set; }
        public double Shares { get; set; }
        public int SystemID { get; set; }

        public InstrumentKey InstrumentKey { get; set; }
        public string BrokerSymbol { get; set; }
        public int DeliveryMonth { get; set; }
        public int NextDeliveryMonth { get; set; }



    }

}
