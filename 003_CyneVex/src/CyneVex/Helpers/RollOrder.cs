/*
 * Pairs a from-contract and a to-contract, each with its contract id, order and ready flag, plus a
 * Released flag for the pair.
 */
using IBApi;

namespace CyneVex.Helpers
{
    public class RollOrder
    {
        public int FromConId { get; set; }
        public int ToConId { get; set; }

        public Contract FromContract { get; set; }
        public Contract ToContract { get; set; }
        public Order ToOrder { get; set; }
        public Order FromOrder { get; set; }
        public bool FromReady { get; set; }
        public bool ToReady { get; set; }

        public bool Released { get; set; }

    }
}
