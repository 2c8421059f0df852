/*
 * Static helpers that format Unix millisecond timestamps and describe or compare IBApi.Contract
 * objects.
 */
using System;

namespace CyneVex.util
{
    class Utils
    {
        public static string UnixMillisecondsToString(long milliseconds, string dateFormat)
        {
            DateTime oReceivedTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            oReceivedTime = oReceivedTime.AddMilliseconds(milliseconds);

            // The format is spliced into a composite format string, so "yyyy-MM-dd" becomes
            // "{0:yyyy-MM-dd}". The time stays in UTC; for example, 86400000 gives 1970-01-02.
            string sDateTimeReceived = string.Format("{0:" + $"{dateFormat}" + "}", oReceivedTime);

            return sDateTimeReceived;
        }
        public static string ContractToString(IBApi.Contract contract)
        {
            return $"{contract.Symbol} {contract.SecType} {contract.Currency} @ {contract.Exchange}";
        }
        /// <summary>
        /// Symbol, SecType and Currency must match, and Exchange is never compared. If either
        /// contract's LastTradeDateOrContractMonth is null, the contracts count as equal;
        /// Multiplier is compared only when both are set. A null Symbol, SecType or Currency on
        /// contractA throws.
        /// </summary>
        public static bool ContractsAreEqual(IBApi.Contract contractA, IBApi.Contract contractB)
        {
            if (!contractA.Symbol.Equals(contractB.Symbol)) return false;
            if (!contractA.SecType.Equals(contractB.SecType)) return false;
            if (!contractA.Currency.Equals(contractB.Currency)) return false;
            if (contractA.LastTradeDateOrContractMonth == null || contractB.LastTradeDateOrContractMonth == null) return true;
            if (!contractA.LastTradeDateOrContractMonth.Equals(contractB.LastTradeDateOrContractMonth)) return false;
            if (contractA.Multiplier != null && contractB.Multiplier != null && !contractA.Multiplier.Equals(contractB.Multiplier)) return false;
            return true;
        }
    }
}
