using System.Collections.Generic;

namespace QXAutotrader.backend
{
    /// <summary>
    /// Answer of Polygon.io's aggregates (bars) request.
    /// </summary>
    internal class AggregateBarsCollection
    {
        public int resultsCount { get; set; }
        public List<PolygonStockData> results { get; set; } = new List<PolygonStockData>();
    }

    /// <summary>
    /// One bar: t = start in Unix milliseconds, open/high/low/close, volume and volume-weighted price.
    /// </summary>
    internal class PolygonStockData
    {
        public double t { get; set; }
        public double o { get; set; }
        public double h { get; set; }
        public double l { get; set; }
        public double c { get; set; }
        public double v { get; set; }
        public double vw { get; set; }
    }

    /// <summary>
    /// The opening-range bar being collected from the minute bars of one day.
    /// </summary>
    internal class PolygonStockDataInternal
    {
        public PolygonStockData res { get; set; }
        public bool isOpenFound { get; set; }
        public bool isCollected { get; set; }
    }

    /// <summary>
    /// Answer of Polygon.io's snapshot request (its content is not read).
    /// </summary>
    internal class SnapshotTicker
    {
        public string status { get; set; }
    }

    /// <summary>
    /// A minute aggregate of Polygon.io's websocket ("AM"): e = end in Unix milliseconds.
    /// </summary>
    internal class WebSocketAggregate
    {
        public string sym { get; set; }
        public long e { get; set; }
        public double o { get; set; }
        public double h { get; set; }
        public double l { get; set; }
        public double c { get; set; }
    }
}
