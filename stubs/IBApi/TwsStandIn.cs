// Stand-in for Interactive Brokers Trader Workstation (TWS) itself, which is not rebuilt: a small TCP server on
// 127.0.0.1 speaking the line protocol of EClientSocket.cs. It keeps the orders it is given and the account's
// positions, and answers with order status, open orders and positions from that state. A market order that is
// transmitted, not "at the open" (Tif OPG) and not "good after" a time fills at once at its limit/aux price (0 when none) and moves the
// position; every other order stays working until it is cancelled.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace IBApi
{
    public class TwsStandIn : IDisposable
    {
        public class StandInOrder
        {
            public int OrderId;
            public string Account, Symbol, SecType, Exchange, Currency, Expiry, Action, OrderType, Tif, OrderRef, GoodAfterTime, Status;
            public double Quantity, LmtPrice, AuxPrice, Filled;
            public bool Transmit;
        }

        private readonly TcpListener listener;
        private readonly object sync = new object();
        private readonly List<StandInOrder> orders = new List<StandInOrder>();
        private readonly Dictionary<string, double[]> positions = new Dictionary<string, double[]>();
        private readonly Dictionary<string, string> positionSecTypes = new Dictionary<string, string>();
        private int nextId = 1;

        public string Account { get; }
        public int Port { get; }

        public TwsStandIn(int port, string account = "DU000001")
        {
            Account = account;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        public List<StandInOrder> Orders
        {
            get { lock (sync) return orders.ToList(); }
        }

        public void SetPosition(string symbol, string secType, double quantity, double averageCost)
        {
            lock (sync)
            {
                positions[symbol] = new[] { quantity, averageCost };
                positionSecTypes[symbol] = secType;
            }
        }

        public double GetPosition(string symbol)
        {
            lock (sync) return positions.TryGetValue(symbol, out var p) ? p[0] : 0;
        }

        public void Dispose()
        {
            listener.Stop();
        }

        private void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception) { }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                var reader = new StreamReader(stream);
                var writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\n" };
                Action<string[]> send = fields => { lock (writer) writer.WriteLine(string.Join("|", fields)); };
                try
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                        lock (sync) Handle(line.Split('|'), send);
                }
                catch (Exception) { }
            }
        }

        private static string Num(double value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        private static double Dbl(string s)
        {
            return string.IsNullOrEmpty(s) ? 0 : double.Parse(s, CultureInfo.InvariantCulture);
        }

        private void Handle(string[] f, Action<string[]> send)
        {
            switch (f[0])
            {
                case "CONNECT":
                case "REQIDS":
                    send(new[] { "NEXTID", nextId.ToString(CultureInfo.InvariantCulture) });
                    break;
                case "TIME":
                    send(new[] { "TIME", DateTime.Now.ToString("yyyyMMdd HH:mm:ss", CultureInfo.InvariantCulture) });
                    break;
                case "PLACE":
                    Place(f, send);
                    break;
                case "CANCEL":
                    var toCancel = orders.FirstOrDefault(o => o.OrderId == int.Parse(f[1], CultureInfo.InvariantCulture));
                    if (toCancel == null || !IsWorking(toCancel))
                        send(new[] { "ERR", f[1], "10147", "OrderId " + f[1] + " that needs to be cancelled is not found." });
                    else
                        Cancel(toCancel, send);
                    break;
                case "GLOBALCANCEL":
                    foreach (var o in orders.Where(IsWorking).ToList())
                        Cancel(o, send);
                    break;
                case "REQOPEN":
                    foreach (var o in orders.Where(IsWorking))
                        send(new[] { "OPEN", o.OrderId.ToString(CultureInfo.InvariantCulture), o.Account, o.Symbol, o.SecType, o.Exchange, o.Currency, o.Expiry,
                            o.Action, Num(o.Quantity), o.OrderType, Num(o.LmtPrice), Num(o.AuxPrice), o.Tif, o.Transmit ? "1" : "0", o.OrderRef, o.GoodAfterTime, o.Status });
                    send(new[] { "OPENEND" });
                    break;
                case "REQPOS":
                    // Only non-zero positions are sent, each with currency USD whatever was
                    // traded. Unlike TWS, the average cost is the price of the last fill, not an
                    // average over the holding.
                    foreach (var p in positions.Where(p => p.Value[0] != 0))
                        send(new[] { "POS", Account, p.Key, positionSecTypes[p.Key], "USD", Num(p.Value[0]), Num(p.Value[1]) });
                    send(new[] { "POSEND" });
                    break;
                case "HIST":
                    // No bars are sent, only the end message, while TWS sends the requested bars
                    // before it.
                    send(new[] { "HISTEND", f[1] });
                    break;
            }
        }

        private static bool IsWorking(StandInOrder o)
        {
            return o.Status == "Submitted" || o.Status == "PreSubmitted" || o.Status == "Inactive";
        }

        private void Cancel(StandInOrder o, Action<string[]> send)
        {
            o.Status = "Cancelled";
            send(new[] { "STATUS", o.OrderId.ToString(CultureInfo.InvariantCulture), o.Status, Num(o.Filled), Num(o.Quantity - o.Filled), "0" });
        }

        private void Place(string[] f, Action<string[]> send)
        {
            int id = int.Parse(f[1], CultureInfo.InvariantCulture);
            if (orders.Any(o => o.OrderId == id))
            {
                send(new[] { "ERR", f[1], "103", "Duplicate order id" });
                return;
            }
            var order = new StandInOrder
            {
                OrderId = id, Account = string.IsNullOrEmpty(f[2]) ? Account : f[2], Symbol = f[3], SecType = f[4], Exchange = f[5], Currency = f[6], Expiry = f[7],
                Action = f[8], Quantity = Dbl(f[9]), OrderType = f[10], LmtPrice = Dbl(f[11]), AuxPrice = Dbl(f[12]), Tif = f[13], Transmit = f[14] == "1",
                OrderRef = f[15], GoodAfterTime = f[16]
            };
            if (order.Account != Account)
            {
                send(new[] { "ERR", f[1], "321", "Error validating request: invalid account code " + order.Account });
                return;
            }
            if (order.Quantity <= 0 || (order.Action != "BUY" && order.Action != "SELL"))
            {
                send(new[] { "ERR", f[1], "321", "Error validating request: invalid action or quantity" });
                return;
            }
            nextId = Math.Max(nextId, id + 1);
            orders.Add(order);
            if (!order.Transmit)
                order.Status = "Inactive";
            else if (order.OrderType == "MKT" && order.Tif != "OPG" && string.IsNullOrEmpty(order.GoodAfterTime))
            {
                order.Status = "Filled";
                order.Filled = order.Quantity;
                double price = order.LmtPrice != 0 ? order.LmtPrice : order.AuxPrice;
                if (!positions.TryGetValue(order.Symbol, out var p))
                    positions[order.Symbol] = p = new double[2];
                positionSecTypes[order.Symbol] = order.SecType;
                p[0] += order.Action == "BUY" ? order.Quantity : -order.Quantity;
                // The average cost is replaced by this fill's price instead of being averaged with
                // the earlier holding as TWS does.
                p[1] = price;
            }
            else
                order.Status = "Submitted";
            // The average fill price field is always 0 here, even for a filled order, while TWS
            // reports the fill price.
            send(new[] { "STATUS", f[1], order.Status, Num(order.Filled), Num(order.Quantity - order.Filled), "0" });
        }
    }
}
