/*
 * Identifies an instrument by symbol plus instrument type. Equality needs both parts to match, and
 * ordering sorts by symbol and then type. Hashing uses the symbol alone, so keys that are equal
 * under Equals always share a hash code.
 */
using System;

namespace CyneVex.Models
{
    /// <summary>
    /// Unique key for an instrument
    /// </summary>
    [Serializable()]
    public class InstrumentKey : IComparable<InstrumentKey>, IEquatable<InstrumentKey>
    {
        public InstrumentKey(string symbol, InstrumentType type)
        {
            Symbol = symbol;
            Type = type;
        }

        public string Symbol { get; set; }

        public InstrumentType Type { get; set; }

        public bool Equals(InstrumentKey instrumentKey)
        {
            return (instrumentKey.Symbol == Symbol && instrumentKey.Type == Type);
        }

        public int CompareTo(InstrumentKey key)
        {
            // Sorts by Symbol, then by Type, so only equal keys compare as 0.
            if (key == null)
                return 1;
            else if (Symbol != key.Symbol)
                return Symbol.CompareTo(key.Symbol);
            else
                return Type.CompareTo(key.Type);
        }

        /// <summary>
        /// Keys with the same symbol but different types get the same hash. A null symbol falls
        /// back to the per-object hash.
        /// </summary>
        public override int GetHashCode()
        {
            return Symbol != null ? Symbol.GetHashCode() : base.GetHashCode();
        }

    }
}
