// Stand-in for the message classes of the IB API sample wrapper (IBClient's events), which no registry serves.
namespace CyneVex.messages
{
    public class OrderStatusMessage
    {
        public int OrderId { get; set; }
        public string Status { get; set; }
        public double Filled { get; set; }
        public double Remaining { get; set; }
        public double AvgFillPrice { get; set; }
    }

    public class OpenOrderMessage
    {
        public int OrderId { get; set; }
        public IBApi.Contract Contract { get; set; }
        public IBApi.Order Order { get; set; }
        public IBApi.OrderState OrderState { get; set; }
    }

    public class PositionMessage
    {
        public string Account { get; set; }
        public IBApi.Contract Contract { get; set; }
        public double Position { get; set; }
        public double AverageCost { get; set; }
    }

    public class HistoricalDataMessage
    {
        public int RequestId { get; set; }
        public string Date { get; set; }
        public double Open { get; set; }
        public double High { get; set; }
        public double Low { get; set; }
        public double Close { get; set; }
        public decimal Volume { get; set; }
        public decimal Wap { get; set; }
    }

    public class HistoricalDataEndMessage
    {
        public int RequestId { get; set; }
        /// <summary>
        /// The IBClient stub sets only RequestId, so StartDate and EndDate stay null, whereas TWS's
        /// historicalDataEnd reports both.
        /// </summary>
        public string StartDate { get; set; }
        public string EndDate { get; set; }
    }
}
