/*
 * Maps a price-choice text to a TradePriceType by exact, case-sensitive match.
 */
using CyneVex.Indicators;

namespace CyneVex.Indicators
{
   public  class ReferencePrice
    {
        public static TradePriceType ConvertTextToReferencePrice(string refPriceString)
        {
            // Close is the fallback: any other text, including null or different casing, returns
            // Close because the switch has no default.
            TradePriceType tptReferencePrice = TradePriceType.Close;
            switch (refPriceString)
            {
                case "Close":
                    tptReferencePrice = TradePriceType.Close;
                    break;
                case "High":
                    tptReferencePrice = TradePriceType.High;
                    break;
                case "Low":
                    tptReferencePrice = TradePriceType.Low;
                    break;
                case "Open":
                    tptReferencePrice = TradePriceType.Open;
                    break;
                // "Mid-Price" is the only text whose enum name differs from it; it maps to Medium.
                case "Mid-Price":
                    tptReferencePrice = TradePriceType.Medium;
                    break;
            }

            return (tptReferencePrice);
        }
    }
}
