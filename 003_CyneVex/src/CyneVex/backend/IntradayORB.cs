/*
 * Holds the settings of one ORB setup for a symbol and formats them into a one-line text summary.
 * GetDetails reads the instrument, the start and end times and three enum choices, appending a
 * fixed phrase for each recognized value. Values with no matching case add nothing, so the summary
 * omits them without any error.
 */
using CyneVex.Models;
using System;
using System.Linq;
using System.Text;

namespace CyneVex.backend
{
    class IntradayORB
    {
        public string Symbol { get; set; }
        public int TickerID { get; set; }
        public InstrumentType InstrumentType { get; set; }

        public DateTime StartORBTime { get; set; }

        public DateTime EndORBTime { get; set; }
        public ORBTypeProcessing ORBTypeProcessing { get; set; }

        public ORBType ORBType { get; set; }

        public ORBPositionType ORBPositionType { get; set; }

        /// <summary>
        /// ProfitMultilier and StopLossMultiplier are not included in the GetDetails text.
        /// </summary>
        public double ProfitMultilier { get; set; }
        public double StopLossMultiplier { get; set; }

        public string GetDetails()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            // A null Symbol concatenates as empty text, giving just "Symbol: ".
            sb.Append("Symbol: " + Symbol);
            // Each switch has no default, so an unlisted enum value leaves that part out rather
            // than throwing.
            switch (InstrumentType)
            {
                case InstrumentType.Forex:
                    sb.Append(" Forex");
                    break;
                case InstrumentType.Future:
                    // Future prints as the plural "Futures", unlike the two other, singular
                    // labels.
                    sb.Append(" Futures");
                    break;
                case InstrumentType.Stock:
                    sb.Append(" Stock");
                    break;
            }
            // The format is 24-hour with no time zone or fractional seconds. The colons are the
            // current culture's time separator, so the output can vary by culture.
            sb.Append(" Start Time: " + StartORBTime.ToString("yyyy-MM-dd HH:mm:ss"));
            sb.Append(" End Time: " + EndORBTime.ToString("yyyy-MM-dd HH:mm:ss"));

            // RANGE and FIRST print as "Range" and "First Bar".
            switch (ORBTypeProcessing)
            {
                case ORBTypeProcessing.RANGE:
                    sb.Append(" ORB Type: Range");
                    break;
                case ORBTypeProcessing.FIRST:
                    sb.Append(" ORB Type: First Bar");
                    break;
            }
            switch (ORBType)
            {
                // Each bar type prints its minute count, with "min" only for 1 and "mins"
                // otherwise.
                case ORBType.minute1:
                    sb.Append(" ORB Bar Type: 1 min");
                    break;
                case ORBType.minute5:
                    sb.Append(" ORB Bar Type: 5 mins");
                    break;
                case ORBType.minute10:
                    sb.Append(" ORB Bar Type: 10 mins");
                    break;
                case ORBType.minute15:
                    sb.Append(" ORB Bar Type: 15 mins");
                    break;
                case ORBType.minute20:
                    sb.Append(" ORB Bar Type: 20 mins");
                    break;
                case ORBType.minute30:
                    sb.Append(" ORB Bar Type: 30 mins");
                    break;
                case ORBType.minute45:
                    sb.Append(" ORB Bar Type: 45 mins");
                    break;
                case ORBType.minute60:
                    sb.Append(" ORB Bar Type: 60 mins");
                    break;
                case ORBType.minute90:
                    sb.Append(" ORB Bar Type: 90 mins");
                    break;
                case ORBType.minute120:
                    sb.Append(" ORB Bar Type: 120 mins");
                    break;
                case ORBType.minute240:
                    sb.Append(" ORB Bar Type: 240 mins");
                    break;
            }
            switch (ORBPositionType)
            {
                case ORBPositionType.BOTH:
                    sb.Append(" ORB Position Type: Both");
                    break;
                case ORBPositionType.LONGONLY:
                    sb.Append(" ORB Position Type: Long Only");
                    break;
                case ORBPositionType.SHORTONLY:
                    sb.Append(" ORB Position Type: Short Only");
                    break;
            }

            // Parts are joined with leading spaces and no other separators, e.g. "Symbol: X Stock
            // Start Time: ... ORB Position Type: Both".
            return (sb.ToString());

        }
    }
}
