/*
 * Records a submitted IBApi order with its id, contract, type label and error text, plus a
 * cancel-by time and a cancelled flag.
 */
using IBApi;
using System;

namespace CyneVex.Helpers
{
    public class OrderSubmittedDetails
    {
        public int OrderID { get; set; }
        public Order Order { get; set; }
        public string ErrorMessage { get; set; }
        public string OrderTypeString { get; set; }
        public Contract Contract { get; set; }

        public DateTime DateTimeToCancel { get; set; }

        public bool IsCancelled { get; set; }

    }
}
