/*
 * Carries the tick parameters reported for one ticker id as immutable values.
 */
namespace CyneVex.messages
{
    internal class TickReqParamsMessage
    {
        public int TickerId { get; private set; }
        public double MinTick { get; private set; }
        public string BboExchange { get; private set; }
        public int SnapshotPermissions { get; private set; }

        /// <summary>
        /// The setters are private, so the constructor is the only place these values are assigned.
        /// </summary>
        public TickReqParamsMessage(int tickerId, double minTick, string bboExchange,
            int snapshotPermissions)
        {
            TickerId = tickerId;
            MinTick = minTick;
            BboExchange = bboExchange;
            SnapshotPermissions = snapshotPermissions;
        }
    }
}
