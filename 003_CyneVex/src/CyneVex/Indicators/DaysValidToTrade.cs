using System;
using CyneVex.Indicators;
using CyneVex.Models;

namespace CyneVex.Indicators
{
    /// <summary>
    /// Flags to show whether trading is allowed to occur on a certain day
    /// </summary>
    [Serializable]
    public class DaysValidToTrade
    {
        /// <summary>
        /// All days default to false, so no day is valid until it is set. There are no weekend
        /// flags.
        /// </summary>
        public bool Monday { get; set; }

        public bool Tuesday { get; set; }

        public bool Wednesday { get; set; }

        public bool Thursday { get; set; }

        public bool Friday { get; set; }
    }
}
