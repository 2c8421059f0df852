/*
 * Maps each named TradePriceType value to the matching word, for display or labels. It returns
 * that word, or an empty string for any value the switch does not list.
 */
using System;

namespace CyneVex.Indicators
{
    /// <summary>
    /// Possible prices to perform a calculation with (often entries, stops, exits)
    /// </summary>
    public class TradePriceTypeString
    {
        public static string GetPriceTypeString(TradePriceType typeValue)
        {
            // Starts empty and is returned unchanged when no case matches, so a caller gets an
            // empty string rather than an exception.
            String type = "";

            switch(typeValue){

                case TradePriceType.Close:
                    type = "Close";
                    break;
                case TradePriceType.High:
                    type = "High";
                    break;
                case TradePriceType.Low:
                    type = "Low";
                    break;
                case TradePriceType.Open:
                    type = "Open";
                    break;
                case TradePriceType.Medium:
                    type = "Medium";
                    break;
            }

            return type;
        }
    }
}
