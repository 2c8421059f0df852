/*
 * Exercises OrderGeneratorEOD and Compare without a window. Orders are built in code or written as
 * a CyneVex HTML order file. RunOrders sends them to a TwsStandIn through an IBClient, and each
 * test polls DoneSendingOrders before reading the orders TWS recorded, the mail held by an
 * SmtpListener or the engine's report file. MainFormTasksTests also uses WriteCyneVexOrders to
 * feed its script.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using CyneVex.Helpers;
using CyneVex.Indicators;
using CyneVex.Models;
using IBApi;
using QXAutotrader;
using QXAutotrader_net47.Helpers;
using Xunit;

namespace QXAutotrader.Tests.Orders
{
    public class OrderEngineTests
    {
        /// <summary>
        /// CyneVex's order file of one system (the layout of its orders writer) and the same orders as JSON.
        /// </summary>
        internal static SuiteLiveOrdersList WriteCyneVexOrders(string htmlPath)
        {
            // System S1 lists an open long IBM position of 5, a new AAPL limit entry of 10 at 100,
            // an ES entry of 1 on open, and an "updated through" line.
            File.WriteAllText(htmlPath, "<html><body><p>SuitePath: x</p><h1>System: S1</h1><h1>Orders</h1>"
                + "<table><caption>Open positions</caption><tr><td>Long</td><td>5</td><td>IBM</td><td>0</td><td></td><td></td></tr></table>"
                + "<table><caption>New orders</caption><tr><td>Long Entry</td><td>10</td><td>AAPL</td><td>100</td><td></td><td>Limit</td></tr>"
                + "<tr><td>Long Entry</td><td>1</td><td>ES</td><td>0</td><td></td><td>On Open</td></tr></table>"
                + "<p>Data has been updated through at least: 2026-12-17</p></body></html>");
            // The returned list mirrors the HTML: suite x, AAPL as a stock, ES as a future and IBM
            // as the open position.
            return new SuiteLiveOrdersList
            {
                SuiteName = "x",
                LiveOrders = { new LiveOrdersList { SystemName = "S1", Orders = {
                    new CyneVex.Models.Order { Symbol = "AAPL", Quantity = 10, OrderDirection = Direction.Long, EntryOrderType = EntryOrderType.Limit, EntryPrice = 100, instrumentType = InstrumentType.Stock },
                    new CyneVex.Models.Order { Symbol = "ES", Quantity = 1, OrderDirection = Direction.Long, EntryOrderType = EntryOrderType.OnMarket, instrumentType = InstrumentType.Future } },
                    OpenPositions = { new CalcPosition { Symbol = "IBM", Type = "Long", Shares = 5 } } } }
            };
        }

        /// <summary>
        /// Aims the engine at the given TWS with client id 3 and auto-submits and transmits stock
        /// orders only. Both compare delegates call one shared Compare, so the report and the
        /// compare file come from the same instance.
        /// </summary>
        private static OrderGeneratorEOD Engine(TwsStandIn tws)
        {
            var compare = new Compare();
            return new OrderGeneratorEOD
            {
                IBHost = "127.0.0.1", IBPort = tws.Port, IBClientID = 3, IBAccount = tws.Account, IBAuthorizeLiveTrading = true, IBAutoTransmit = true,
                IBAutoSubmitOrders = SumbitOrdersFor.Stocks, isAllowStoringPositions = true, _mainConfigName = "Test",
                _generateCompareReport = (a, q) => compare.GenerateCompareReport(a, q),
                _generateCompareFile = (a, q) => compare.GenerateCompareFile(a, q)
            };
        }

        [Fact]
        public void StockOrdersAreSentAndTheComparedReportIsMailed()
        {
            string html = Path.Combine(Path.GetTempPath(), "compare-orders.html");
            var orders = WriteCyneVexOrders(html);
            using (var tws = new TwsStandIn(0))
            using (var smtp = new SmtpListener())
            {
                // TWS already holds the 5 IBM shares that the file lists as open.
                tws.SetPosition("IBM", "STK", 5, 90);
                var engine = Engine(tws);
                engine.LastHTMLOrderFile = html;
                engine.sendEmailsSettings = new SendEmails { SmtpServer = "127.0.0.1", SmtpPort = smtp.Port, ToEmail = "user@example.com" };
                // RunOrders returns before sending ends, so DoneSendingOrders is polled every 50
                // ms with no time limit.
                engine.RunOrders(orders, new IBClient(new EReaderMonitorSignal()), new EReaderMonitorSignal());
                while (!engine.DoneSendingOrders)
                    Thread.Sleep(50);

                var sent = Assert.Single(tws.Orders);
                // Only AAPL is sent, as a limit at 100 with its system S1 as the order reference.
                // ES is a future and is left out under stocks-only submission.
                Assert.Equal("AAPL BUY 10 LMT 100 Submitted S1", $"{sent.Symbol} {sent.Action} {sent.Quantity} {sent.OrderType} {sent.LmtPrice} {sent.Status} {sent.OrderRef}");
                Assert.Single(smtp.Messages);
                // Both symbols agree with CyneVex (green): the new AAPL order and the IBM position.
                string mail = smtp.Messages[0].Replace("=\r\n", "").Replace("=3D", "=");
                Assert.Contains("#008000", mail.Substring(mail.IndexOf("Symbol: AAPL") - 300, 300));
                Assert.Contains("#008000", mail.Substring(mail.IndexOf("Symbol: IBM") - 300, 300));
                // The side-by-side compare page goes with it.
                Assert.Contains("Orders-Compare-", mail);
            }
        }

        [Fact]
        public void CrossRelatedOrdersWaitForTheMarket()
        {
            // Two systems trade AAPL in opposite directions: S1 buys 10 at 100 and S2 sells short
            // 5 at 110.
            var orders = new SuiteLiveOrdersList { LiveOrders = {
                new LiveOrdersList { SystemName = "S1", Orders = { new CyneVex.Models.Order { Symbol = "AAPL", Quantity = 10, OrderDirection = Direction.Long, EntryOrderType = EntryOrderType.Limit, EntryPrice = 100 } } },
                new LiveOrdersList { SystemName = "S2", Orders = { new CyneVex.Models.Order { Symbol = "AAPL", Quantity = 5, OrderDirection = Direction.Short, EntryOrderType = EntryOrderType.Limit, EntryPrice = 110 } } } } };
            using (var tws = new TwsStandIn(0))
            {
                var engine = Engine(tws);
                engine.IsAllowCheckCrossRelatedOrders = true;
                engine.configID = Guid.NewGuid();
                engine.onGetCrossRelatedDelayAfterOpen = () => 5;
                Guid checkedConfig = Guid.Empty;
                // Records which config id the engine reports as having passed the cross-related
                // check.
                engine._setSuccessfullCrossOrderCheck = id => checkedConfig = id;
                var client = new IBClient(new EReaderMonitorSignal());
                engine.RunOrders(orders, client, new EReaderMonitorSignal());
                while (!engine.DoneSendingOrders)
                    Thread.Sleep(50);
                // Stops the TaskManager timer kept under the engine's _mainConfigName, Test.
                TaskManager.StopTimer("Test");
                // At first only the buy goes out, and the report file notes the held order as
                // cross related.
                Assert.Equal("BUY", Assert.Single(tws.Orders).Action);
                Assert.Contains("cross related", File.ReadAllText(engine.LastReportFile));

                // Once the market has been open for the delay, they are sent.
                engine.onGetCrossRelatedDelayAfterOpen = () => -1440;
                // Sends the held S2 order as a market sell of 5 and reports the engine's configID
                // through _setSuccessfullCrossOrderCheck.
                engine.TradeCrossRelatedOrdersOnMarket(client, null, "Test");
                Assert.Equal("SELL 5 MKT S2", $"{tws.Orders[1].Action} {tws.Orders[1].Quantity} {tws.Orders[1].OrderType} {tws.Orders[1].OrderRef}");
                Assert.Equal(engine.configID, checkedConfig);
            }
        }

        [Fact]
        public void UpperCaseAndClassedReportRowsAreTaggedWithTheSymbolFirst()
        {
            string cyneVex = Compare.ModifyCyneVexHTML("<h1>System: S1</h1><h1>Orders</h1><TABLE><CAPTION>New orders</CAPTION>"
                + "<TR><TD>Long Entry</TD><TD>10</TD><TD>AAPL</TD><TD>100</TD><TD></TD><TD>Limit</TD></TR></TABLE>");
            // Each upper-case row gets a class of symbol~quantity~row type~system~caption with
            // underscores for spaces~order type~. Here Limit becomes LMT.
            Assert.Contains("<TR class=\"AAPL~10~Long Entry~S1~New_orders~LMT~\">", cyneVex);

            // A row that already has a class ends up with a class that starts with its symbol.
            string autotrader = Compare.ModifyAutotraderHTML("<table><caption>Orders</caption>"
                + "<tr class=\"odd\"><td>1</td><td>STK</td><td>AAPL</td><td>10</td></tr></table>");
            Assert.Contains("class=\"AAPL~", autotrader);
        }
    }
}
