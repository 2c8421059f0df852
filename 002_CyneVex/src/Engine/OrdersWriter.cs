/*
 * Builds the HTML page and a SuiteLiveOrdersList together in one pass over the suite's systems,
 * then writes both under one timestamped base name in the folder and returns the HTML path. The
 * suite is changed on the way: its SuitePath is filled in when it was null. Each system adds an
 * HTML block and one LiveOrdersList entry, both taken from the same open positions and
 * NextDayOrders.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using CyneVex.Helpers;
using CyneVex.Indicators;
using CyneVex.Managers;
using CyneVex.Models;
using Newtonsoft.Json;

namespace CyneVex
{
    /// <summary>
    /// Writes the next-day orders of a run to Orders/&lt;suite&gt;_&lt;time&gt;.html and the same-named
    /// .json, the files QXAutotrader reads (QXOrders, Compare.ModifyCyneVexHTML): the SuitePath and
    /// FullEquity lines at the top, per system two h1 headings ("System: name" first) and the
    /// tables "Open positions" and "New orders" with cells side, quantity, symbol, price, extra,
    /// order type; at the end the date of the last bar.
    /// </summary>
    public static class OrdersWriter
    {
        /// <summary>
        /// Invariant culture keeps decimal points and date digits the same whatever the machine's
        /// locale.
        /// </summary>
        private static readonly CultureInfo inv = CultureInfo.InvariantCulture;

        public static string Write(Suite suite, string folder)
        {
            // Creates the folder when missing and does nothing when it exists.
            Directory.CreateDirectory(folder);
            // The suite file: the one the form handed over, else the last suite worked with, as written
            // there (QXOrders looks for that text, e.g. the --suite argument QXAutotrader passed).
            string suitePath = suite.SuitePath ?? new SettingsManager().LoadLastWorkableSuite();
            suite.SuitePath = suitePath;
            // Backslashes become slashes so a Windows path yields its file name on any platform:
            // C:\Suites\Trend.json gives Trend, and a null or empty path gives Suite.
            string suiteName = string.IsNullOrEmpty(suite.SuitePath) ? "Suite" : Path.GetFileNameWithoutExtension(suite.SuitePath.Replace('\\', '/'));
            // The stamp has one-second resolution, so two writes for the same suite within a
            // second share a name and the later overwrites the earlier.
            string baseName = suiteName + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss", inv);
            // With no dates the last-bar line shows 0001-01-01; with no equity points the starting
            // equity is reported.
            DateTime lastBar = suite.Dates.Count > 0 ? suite.Dates.Last() : DateTime.MinValue;
            double equity = suite.Equity.Count > 0 ? suite.Equity.Last() : suite.StartingEquity;

            var html = new StringBuilder();
            html.AppendLine("<html><head><meta charset=\"utf-8\"><title>Orders " + Enc(suiteName) + "</title></head><body>");
            // The path goes in unencoded, exactly as stored.
            html.AppendLine("<p>SuitePath: " + suite.SuitePath + "</p>");
            html.AppendLine("<p>FullEquity: " + equity.ToString("0.00", inv) + "</p>");
            html.AppendLine("<p>Generated: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", inv) + "</p>");
            var list = new SuiteLiveOrdersList { SuiteName = suiteName, SuitePath = suite.SuitePath, LastBarDate = lastBar, GeneratedAt = DateTime.Now, FullEquity = equity };
            foreach (var sys in suite.Systems)
            {
                // Without recorded open positions, trades with ExitDateInd 0 count as still open.
                var open = sys.OpenPositions.Count > 0 ? sys.OpenPositions : sys.Trades.Where(t => t.ExitDateInd == 0).ToList();
                html.AppendLine("<h1>System: " + Enc(sys.SystemName) + "</h1>");
                html.AppendLine("<h1>Orders for the next trading day</h1>");
                html.AppendLine("<table border=\"1\"><caption>Open positions</caption>");
                foreach (var p in open)
                    html.AppendLine(Tr(sys.IsLong ? "Long" : "Short", p.Shares, p.Symbol, p.CurrentPrice, "", ""));
                html.AppendLine("</table>");
                html.AppendLine("<table border=\"1\"><caption>New orders</caption>");
                foreach (var o in sys.NextDayOrders)
                    html.AppendLine(Tr(o.Side, o.Quantity, o.Symbol, o.Price, "", o.OrderType));
                html.AppendLine("</table>");

                list.LiveOrders.Add(new LiveOrdersList
                {
                    SystemName = sys.SystemName,
                    SystemID = sys.SystemID,
                    Orders = sys.NextDayOrders.Select(o => new Order
                    {
                        Symbol = o.Symbol,
                        BrokerSymbol = o.Symbol,
                        Quantity = o.Quantity,
                        LastClosePrice = o.Price,
                        OrderDirection = sys.Direction,
                        OrderDirectionString = sys.Direction.ToString(),
                        EntryOrExitType = o.Side.EndsWith("Exit") ? EntryOrExitType.Exit : EntryOrExitType.Entry,
                        IsExitOrder = o.Side.EndsWith("Exit"),
                        EntryOrderType = EntryOrderType.OnMarket,
                        EntryOrderTypeString = o.OrderType,
                        ExitOrderType = ExitOrderType.OnOpen,
                        ExitOrderTypeString = o.OrderType,
                        instrumentType = o.Symbol.Contains("&") ? InstrumentType.Future : InstrumentType.Stock
                    }).ToList(),
                    OpenPositions = open.Select(p => new CalcPosition
                    {
                        Symbol = p.Symbol,
                        BrokerSymbol = p.BrokerSymbol,
                        Type = sys.IsLong ? "Long" : "Short",
                        Shares = p.Shares,
                        SystemID = sys.SystemID,
                        InstrumentKey = p.InstrumentKey
                    }).ToList()
                });
            }
            html.AppendLine("<p>Data has been updated through at least: " + lastBar.ToString("yyyy-MM-dd", inv) + "</p>");
            html.AppendLine("</body></html>");

            string htmlPath = Path.Combine(folder, baseName + ".html");
            File.WriteAllText(htmlPath, html.ToString());
            File.WriteAllText(Path.Combine(folder, baseName + ".json"), JsonConvert.SerializeObject(list, Formatting.Indented));
            return htmlPath;
        }

        /// <summary>
        /// Null becomes an empty string, and then &lt;, &gt;, &amp; and quotes are encoded.
        /// </summary>
        private static string Enc(string text) => WebUtility.HtmlEncode(text ?? "");

        /// <summary>
        /// Only the symbol is encoded; side, extra and order type go in as given, and price is
        /// written with two decimals.
        /// </summary>
        private static string Tr(string side, int quantity, string symbol, float price, string extra, string orderType) =>
            "<tr><td>" + side + "</td><td>" + quantity.ToString(inv) + "</td><td>" + Enc(symbol) + "</td><td>" + price.ToString("0.00", inv) +
            "</td><td>" + extra + "</td><td>" + orderType + "</td></tr>";
    }
}
