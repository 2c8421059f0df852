// Stand-in for the IB API's EClientSocket (CSharpAPI), which no registry serves. It talks a small line protocol
// with the TWS stand-in (TwsStandIn.cs) and connects only to a TWS on this machine.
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
    public class EClientSocket
    {
        private readonly IBClient wrapper;
        private TcpClient tcp;
        private StreamWriter writer;
        private readonly object sync = new object();

        public string ServerTime { get; private set; }

        /// <summary>
        /// The signal is ignored in this stub. In the IB API an EReader waits on it, while here
        /// eConnect starts its own reading thread.
        /// </summary>
        public EClientSocket(IBClient wrapper, EReaderMonitorSignal signal)
        {
            this.wrapper = wrapper;
        }

        public void eConnect(string host, int port, int clientId)
        {
            try
            {
                IPAddress address = Dns.GetHostAddresses(host).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
                // This stub refuses any host that is not loopback with error 502, whereas the IB
                // API connects to any host given.
                if (address == null || !IPAddress.IsLoopback(address))
                {
                    wrapper.error(-1, 502, "Couldn't connect to TWS: only a TWS on this machine is reached", null);
                    return;
                }
                tcp = new TcpClient();
                tcp.Connect(address, port);
                var stream = tcp.GetStream();
                writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\n" };
                var reader = new StreamReader(stream);
                new Thread(() => ReadLoop(reader)) { IsBackground = true }.Start();
                Send("CONNECT", clientId.ToString(CultureInfo.InvariantCulture));
            }
            catch (Exception ex)
            {
                tcp = null;
                wrapper.error(-1, 502, "Couldn't connect to TWS: " + ex.Message, ex);
            }
        }

        public void eDisconnect()
        {
            try { tcp?.Close(); } catch (Exception) { }
            tcp = null;
        }

        public bool IsConnected()
        {
            return tcp != null && tcp.Connected;
        }

        public void placeOrder(int id, Contract contract, Order order)
        {
            Send("PLACE", id.ToString(CultureInfo.InvariantCulture), order.Account, contract.Symbol, contract.SecType, contract.Exchange,
                contract.Currency, contract.LastTradeDateOrContractMonth, order.Action, Num(order.TotalQuantity), order.OrderType,
                Num(order.LmtPrice), Num(order.AuxPrice), order.Tif, order.Transmit ? "1" : "0", order.OrderRef, order.GoodAfterTime);
        }

        public void cancelOrder(int id)
        {
            Send("CANCEL", id.ToString(CultureInfo.InvariantCulture));
        }

        public void reqGlobalCancel()
        {
            Send("GLOBALCANCEL");
        }

        public void reqAllOpenOrders()
        {
            Send("REQOPEN");
        }

        public void reqPositions()
        {
            Send("REQPOS");
        }

        public void reqIds(int numIds)
        {
            Send("REQIDS");
        }

        public void reqCurrentTime()
        {
            Send("TIME");
        }

        public void reqHistoricalData(int tickerId, Contract contract, string endDateTime, string durationStr, string barSizeSetting,
            string whatToShow, int useRTH, int formatDate, bool keepUpToDate, List<TagValue> chartOptions)
        {
            // The stand-in keeps no prices: it ends the request without bars.
            Send("HIST", tickerId.ToString(CultureInfo.InvariantCulture));
        }

        private static string Num(double value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        private void Send(params string[] fields)
        {
            if (!IsConnected())
            {
                wrapper.error(-1, 504, "Not connected", null);
                return;
            }
            lock (sync)
                writer.WriteLine(string.Join("|", fields.Select(f => (f ?? "").Replace("|", "/").Replace("\n", " "))));
        }

        private void ReadLoop(StreamReader reader)
        {
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string[] f = line.Split('|');
                    if (f[0] == "TIME")
                        ServerTime = f[1];
                    wrapper.Dispatch(f);
                }
            }
            catch (Exception) { }
            eDisconnect();
            wrapper.connectionClosed();
        }
    }
}
