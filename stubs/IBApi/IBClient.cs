// Stand-in for the IB API sample wrapper IBClient and EReaderMonitorSignal (with this project's connection
// events OnDoneConnectionTWS / OnConnectionRetry), which no registry serves.
using System;
using System.Globalization;
using System.Threading;
using CyneVex.messages;

namespace IBApi
{
    /// <summary>
    /// Empty in this stub. In the IB API, EReaderMonitorSignal implements EReaderSignal with
    /// issueSignal and waitForSignal; here it is only handed on to EClientSocket.
    /// </summary>
    public class EReaderMonitorSignal
    {
    }

    public class IBClient
    {
        public EClientSocket ClientSocket { get; private set; }
        public int ClientId { get; private set; }
        public int NextOrderId { get; set; }

        public event Action<int> NextValidId;
        public event Action<OrderStatusMessage> OrderStatus;
        public event Action<OpenOrderMessage> OpenOrder;
        public event Action OpenOrderEnd;
        public event Action<PositionMessage> Position;
        public event Action PositionEnd;
        public event Action<long> CurrentTime;
        public event Action<int, int, string, Exception> Error;
        public event Action ConnectionClosed;
        public event Action<HistoricalDataMessage> HistoricalData;
        public event Action<HistoricalDataMessage> HistoricalDataUpdate;
        public event Action<HistoricalDataEndMessage> HistoricalDataEnd;
        public event Action<bool> OnDoneConnectionTWS;
        public event Action<int> OnConnectionRetry;

        public IBClient(EReaderMonitorSignal signal)
        {
            ClientSocket = new EClientSocket(this, signal);
        }

        /// <summary>
        /// Connects, retrying every retryDelayMs up to maxRetries times (OnConnectionRetry gets the retry count),
        /// and reports the outcome through OnDoneConnectionTWS.
        /// </summary>
        public bool Connect(string host, int port, int clientId, int maxRetries, int retryDelayMs, CancellationToken token = default)
        {
            ClientId = clientId;
            int count = 0;
            while (!token.IsCancellationRequested)
            {
                ClientSocket.eConnect(host, port, clientId);
                if (ClientSocket.IsConnected() || count >= maxRetries)
                    break;
                count++;
                OnConnectionRetry?.Invoke(count);
                token.WaitHandle.WaitOne(retryDelayMs);
            }
            bool connected = ClientSocket.IsConnected();
            OnDoneConnectionTWS?.Invoke(connected);
            return connected;
        }

        internal void error(int id, int errorCode, string errorMsg, Exception ex)
        {
            Error?.Invoke(id, errorCode, errorMsg, ex);
        }

        internal void connectionClosed()
        {
            ConnectionClosed?.Invoke();
        }

        /// <summary>
        /// The IB API's IBClient receives these as EWrapper callbacks, whereas this stub raises its
        /// events from one line split on pipes. Nothing here raises HistoricalData or
        /// HistoricalDataUpdate, so a historical request yields only HistoricalDataEnd.
        /// </summary>
        internal void Dispatch(string[] f)
        {
            switch (f[0])
            {
                case "NEXTID":
                    NextOrderId = Int(f[1]);
                    NextValidId?.Invoke(NextOrderId);
                    break;
                case "STATUS":
                    OrderStatus?.Invoke(new OrderStatusMessage { OrderId = Int(f[1]), Status = f[2], Filled = Dbl(f[3]), Remaining = Dbl(f[4]), AvgFillPrice = Dbl(f[5]) });
                    break;
                case "OPEN":
                    OpenOrder?.Invoke(new OpenOrderMessage
                    {
                        OrderId = Int(f[1]),
                        Contract = new Contract { Symbol = f[3], SecType = f[4], Exchange = f[5], Currency = f[6], LastTradeDateOrContractMonth = f[7] },
                        Order = new Order { OrderId = Int(f[1]), Account = f[2], Action = f[8], TotalQuantity = Dbl(f[9]), OrderType = f[10], LmtPrice = Dbl(f[11]), AuxPrice = Dbl(f[12]), Tif = f[13], Transmit = f[14] == "1", OrderRef = f[15], GoodAfterTime = f[16] },
                        OrderState = new OrderState { Status = f[17] }
                    });
                    break;
                case "OPENEND":
                    OpenOrderEnd?.Invoke();
                    break;
                case "POS":
                    Position?.Invoke(new PositionMessage { Account = f[1], Contract = new Contract { Symbol = f[2], SecType = f[3], Currency = f[4] }, Position = Dbl(f[5]), AverageCost = Dbl(f[6]) });
                    break;
                case "POSEND":
                    PositionEnd?.Invoke();
                    break;
                case "TIME":
                    CurrentTime?.Invoke(DateTime.ParseExact(f[1], "yyyyMMdd HH:mm:ss", CultureInfo.InvariantCulture).Ticks);
                    break;
                case "ERR":
                    error(Int(f[1]), Int(f[2]), f[3], null);
                    break;
                case "HISTEND":
                    HistoricalDataEnd?.Invoke(new HistoricalDataEndMessage { RequestId = Int(f[1]) });
                    break;
            }
        }

        private static int Int(string s)
        {
            return int.Parse(s, CultureInfo.InvariantCulture);
        }

        private static double Dbl(string s)
        {
            return string.IsNullOrEmpty(s) ? 0 : double.Parse(s, CultureInfo.InvariantCulture);
        }
    }
}
