/*
 * Pairs an IBApi order and its contract with the order id.
 */
using IBApi;

namespace CyneVex.Helpers
{
   public class OrderForSubmission
    {
        public int OrderID { get; set; }
        public Order Order { get; set; }
        public Contract Contract { get; set; }
    }
}
