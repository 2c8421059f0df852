/*
 * Sends a suite's next-day orders to TWS and reports on them. RunOrders drives one pass on a
 * background task. ConnectAsync subscribes a fresh TwsState to the client's events and waits for a
 * next valid id, and RequestAccountState fills that state with open orders and positions. Optional
 * cancels follow; then BuildOrders, SplitCrossRelated and BuildAdjustments turn the suite into
 * ReportOrder rows. Place sends them, WaitForStatuses gives TWS up to ten seconds to answer, and
 * WriteReport and SendReport produce and mail the HTML. Handlers are kept per state in
 * stateHandlers so the same delegates can be removed, and each connecting operation unsubscribes
 * and disconnects in a finally block. Held-back cross-related orders go to a per-profile JSON file
 * and are placed later by a timer.
 */
using CyneVex.Helpers;
using CyneVex.Indicators;
using CyneVex.messages;
using CyneVex.Models;
using IBApi;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace QXAutotrader
{
    /// <summary>
    /// The end-of-day order engine: connects to TWS at IBHost/IBPort/IBClientID, cancels the account's working
    /// orders when asked, sends CyneVex's next-day orders for the instruments IBAutoSubmitOrders lets through,
    /// adjusts positions that differ from the ones CyneVex holds, keeps cross-related orders (both sides of a
    /// symbol) back for the market, writes its HTML report (the layout Compare reads) and mails the report with
    /// the compare against CyneVex's order file.
    /// </summary>
    public class OrderGeneratorEOD
    {
        public int IBPort { get; set; }
        public string IBHost { get; set; }
        public int IBClientID { get; set; }
        public string IBAccount { get; set; }
        public bool IBAuthorizeLiveTrading { get; set; }
        /// <summary>
        /// The default All lets every instrument type through IsSubmitted.
        /// </summary>
        public SumbitOrdersFor IBAutoSubmitOrders { get; set; } = SumbitOrdersFor.All;
        /// <summary>
        /// When false, orders are placed with Transmit off; the close-all-positions orders transmit
        /// regardless.
        /// </summary>
        public bool IBAutoTransmit { get; set; }
        public bool IBAutoAdjustment { get; set; }
        public bool IBCancelOrders { get; set; }
        /// <summary>
        /// A fraction of the expected position in BuildAdjustments (0.1 means 10 %), unlike the two
        /// values below, which are divided by 100.
        /// </summary>
        public float AdjustmentsPercent { get; set; }
        public float ShortAdjustmentsPercent { get; set; }
        public float LongAdjustmentsPercent { get; set; }
        /// <summary>
        /// Copied unchanged into GoodAfterTime and the report comment of emulated MOC orders.
        /// </summary>
        public string MOCEmulatedTime { get; set; }
        /// <summary>
        /// Copied unchanged into GoodTillDate of limit entries when
        /// IsCancelDTOrderBeforeMarketClose is set.
        /// </summary>
        public string CancelDTOrderBeforeMarketCloseTime { get; set; }
        public bool IsCancelDTOrderBeforeMarketClose { get; set; }
        public bool UseEmulatedMOC { get; set; }
        public bool SendDTOrdersNextDay { get; set; }
        public bool AllowCancelAdjustmentShort { get; set; }
        public bool AllowCancelAdjustmentLong { get; set; }
        public bool IsAllowCheckCrossRelatedOrders { get; set; }
        public bool ShowOnlyCurrentAccountInReport { get; set; }
        /// <summary>
        /// Makes the report mark an order that TWS reports Cancelled, but that this engine did not
        /// cancel, as cancelled by the system.
        /// </summary>
        public bool CheckCancelledBySystemOrdersOnMaket { get; set; }
        public bool isAllowStoringAccountSummary { get; set; }
        public bool isAllowStoringPositions { get; set; }
        public string LastHTMLOrderFile { get; set; }
        public SendEmails sendEmailsSettings { get; set; }
        public string _mainConfigName { get; set; }
        public int _minutesBeforeReRun { get; set; }
        public int configIdx { get; set; }
        public Guid configID { get; set; }
        public DataGridView dgSelector { get; set; }
        public string _userLogFilePath { get; set; }
        public string _debugLogFilePath { get; set; }

        /// <summary>
        /// Called with the profile name and the message; when null, nothing is logged.
        /// </summary>
        public Action<string, string> _addToLogFile { get; set; }
        public Action<string> setFailedRunning { get; set; }
        public Action resetFailedRunning { get; set; }
        public Func<string, string, string> _generateCompareReport { get; set; }
        public Func<string, string, string> _generateCompareFile { get; set; }
        public Action<string> _setRunStatusRunning { get; set; }
        public Action<Guid> _setSuccessfullCrossOrderCheck { get; set; }
        /// <summary>
        /// Awaited once when the first connect fails, before one more connect attempt.
        /// </summary>
        public Func<Task> OnRestartTWS { get; set; }
        /// <summary>
        /// Minutes after the 9:30 Eastern open before cross-related orders go out; a null delegate
        /// counts as 0.
        /// </summary>
        public Func<decimal> onGetCrossRelatedDelayAfterOpen { get; set; }

        public event Action<int, string> CatchError;
        public event Action<IBClient, EReaderMonitorSignal> OnRefreshIBClient;
        public event Func<Guid, Task> onCheckSelectedConfig;
        public event Func<string, bool> IsSymbolExcludedFromAdjustment;

        /// <summary>
        /// Written on the background task; volatile so other threads read the latest value. It is
        /// false from RunOrders until that task's finally block.
        /// </summary>
        public volatile bool DoneSendingOrders = true;
        /// <summary>
        /// Replaced on each RunOrders, so Stop cancels only the latest run.
        /// </summary>
        public CancellationTokenSource _taskCancellationTokenSource = new CancellationTokenSource();

        /// <summary>
        /// The HTML report of the last run.
        /// </summary>
        public string LastReportFile { get; private set; }

        /// <summary>
        /// Next to the program; created on the first report write.
        /// </summary>
        public static string ReportFolder => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "QXAutotrader Trading Summary");

        /// <summary>
        /// One file per profile: the Guid in "N" format (32 hex digits, no dashes) keeps profiles
        /// apart.
        /// </summary>
        private string CrossOrdersFile => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CrossRelatedOrders-" + configID.ToString("N") + ".json");

        /// <summary>
        /// One order of the run, as placed and as shown in the report.
        /// </summary>
        public class ReportOrder
        {
            /// <summary>
            /// Public fields, which Json.NET writes and reads by default, so orders round-trip
            /// through the cross-related file.
            /// </summary>
            public string Account, Symbol, SecType, Action, Status, System, OrderType, Tif, GoodAfterTime, GoodTillDate, Comment, Exchange, Currency, Expiry;
            public int OrderId;
            public double Price, Quantity;
        }

        /// <summary>
        /// Collects one connection's callbacks. The dictionaries are concurrent and the lists are
        /// locked on add, because callbacks write them while another thread reads them.
        /// </summary>
        private class TwsState
        {
            public readonly ConcurrentDictionary<int, string> Statuses = new ConcurrentDictionary<int, string>();
            public readonly ConcurrentDictionary<int, string> Errors = new ConcurrentDictionary<int, string>();
            public readonly List<OpenOrderMessage> OpenOrders = new List<OpenOrderMessage>();
            public readonly List<PositionMessage> Positions = new List<PositionMessage>();
            public readonly ManualResetEventSlim NextId = new ManualResetEventSlim();
            public readonly ManualResetEventSlim OpenOrdersEnd = new ManualResetEventSlim();
            public readonly ManualResetEventSlim PositionsEnd = new ManualResetEventSlim();
            /// <summary>
            /// Ids this engine cancelled, so its own cancels are not reported as system cancels.
            /// </summary>
            public readonly HashSet<int> CancelledByUs = new HashSet<int>();
        }

        private void AddToLog(string message)
        {
            _addToLogFile?.Invoke(_mainConfigName, message);
        }

        public void Stop()
        {
            _taskCancellationTokenSource.Cancel();
        }

        /// <summary>
        /// Sends the orders on a background task; DoneSendingOrders turns true when it ends.
        /// </summary>
        public void RunOrders(SuiteLiveOrdersList orders, IBClient client, EReaderMonitorSignal signal)
        {
            // Set before the task starts, so a caller polling DoneSendingOrders does not see true
            // between the call and the start.
            DoneSendingOrders = false;
            _taskCancellationTokenSource = new CancellationTokenSource();
            CancellationToken token = _taskCancellationTokenSource.Token;
            TaskManager.Run(async () =>
            {
                TwsState state = null;
                try
                {
                    // Order of steps: clear the old failure, let the host check the profile, show
                    // the running status, then connect.
                    resetFailedRunning?.Invoke();
                    if (onCheckSelectedConfig != null)
                        await onCheckSelectedConfig(configID).ConfigureAwait(false);
                    _setRunStatusRunning?.Invoke("Sending orders to TWS");

                    state = await ConnectAsync(client, signal, token);
                    // A failed connect has already reported itself and unsubscribed; the finally
                    // block still disconnects.
                    if (state == null || token.IsCancellationRequested)
                        return;
                    RequestAccountState(client, state);

                    var cancelled = new List<ReportOrder>();
                    // Cancels go out without waiting. They cover the own account only, or every
                    // account when IBAccount is empty, and their final status is read after
                    // WaitForStatuses.
                    if (IBCancelOrders)
                        foreach (var open in state.OpenOrders.Where(o => IsOwnAccount(o.Order.Account)))
                        {
                            state.CancelledByUs.Add(open.OrderId);
                            client.ClientSocket.cancelOrder(open.OrderId);
                            // Price shows the limit price, or the aux (stop) price when no limit
                            // is set.
                            cancelled.Add(new ReportOrder { Account = open.Order.Account, Symbol = open.Contract.Symbol, SecType = open.Contract.SecType, Action = open.Order.Action, Status = "Cancelled", OrderId = open.OrderId, System = open.Order.OrderRef, OrderType = open.Order.OrderType, Price = open.Order.LmtPrice != 0 ? open.Order.LmtPrice : open.Order.AuxPrice, Quantity = open.Order.TotalQuantity, Tif = open.Order.Tif });
                        }

                    List<ReportOrder> newOrders = BuildOrders(orders);
                    // Cross-related orders are removed from newOrders before anything is placed.
                    List<ReportOrder> crossOrders = IsAllowCheckCrossRelatedOrders ? SplitCrossRelated(newOrders) : new List<ReportOrder>();
                    // Adjustments use the positions read before the cancels and new orders were
                    // sent.
                    List<ReportOrder> adjustments = IBAutoAdjustment ? BuildAdjustments(orders, state.Positions) : new List<ReportOrder>();

                    foreach (var order in newOrders.Concat(adjustments))
                    {
                        if (token.IsCancellationRequested)
                            break;
                        // Without live-trading authorization nothing is placed. Such orders keep
                        // OrderId 0 and a comment saying why, and still appear in the report.
                        if (IBAuthorizeLiveTrading)
                            Place(client, order);
                        else
                            order.Comment = Join(order.Comment, "not sent: live trading is not authorized");
                    }
                    foreach (var order in crossOrders)
                        order.Comment = Join(order.Comment, "cross related: sent on the market after the open");
                    if (crossOrders.Count > 0)
                    {
                        // Written before the timer is set, replacing any file left by an earlier
                        // run of this profile.
                        File.WriteAllText(CrossOrdersFile, JsonConvert.SerializeObject(crossOrders));
                        ScheduleCrossRelatedOrders(client, signal);
                    }

                    // Only placed orders (OrderId > 0) are waited on; the cancelled orders' ids
                    // are not in this list.
                    WaitForStatuses(state, newOrders.Concat(adjustments).Where(o => o.OrderId > 0).Select(o => o.OrderId), token);
                    foreach (var order in cancelled.Concat(newOrders).Concat(adjustments))
                    {
                        // When TWS sent no status in time, the order keeps "Sent" or "Cancelled"
                        // as set here.
                        if (state.Statuses.TryGetValue(order.OrderId, out string status))
                            order.Status = status;
                        // Errors are stored as "code => message". The system-cancel note uses the
                        // same form with 202, and the "=>" test for the mail relies on it.
                        if (state.Errors.TryGetValue(order.OrderId, out string error))
                            order.Comment = Join(order.Comment, error);
                        else if (CheckCancelledBySystemOrdersOnMaket && order.OrderId > 0 && status == "Cancelled" && !state.CancelledByUs.Contains(order.OrderId))
                            order.Comment = Join(order.Comment, "202 => Order cancelled by the system");
                    }

                    List<PositionMessage> positions = null;
                    if (isAllowStoringPositions)
                    {
                        // A second TwsState with its own handlers, so the positions list starts
                        // empty instead of holding those read before placing.
                        var after = new TwsState();
                        Subscribe(client, after, true);
                        client.ClientSocket.reqPositions();
                        // Waits up to ten seconds; on timeout the report gets whatever positions
                        // arrived.
                        after.PositionsEnd.Wait(10000);
                        Subscribe(client, after, false);
                        positions = after.Positions.Where(p => !ShowOnlyCurrentAccountInReport || IsOwnAccount(p.Account)).ToList();
                    }

                    // The report's new-orders table includes the held-back cross-related orders.
                    LastReportFile = WriteReport(cancelled, newOrders.Concat(crossOrders).ToList(), adjustments, positions);
                    AddToLog("Report written: " + LastReportFile);
                    // hasErrors is true when any placed or adjustment order has "=>" in its
                    // comment, i.e. a TWS error or a system cancel. The not-authorized and
                    // emulated-MOC comments contain no "=>".
                    SendReport(newOrders.Concat(adjustments).Any(o => !string.IsNullOrEmpty(o.Comment) && o.Comment.Contains("=>")));
                }
                catch (Exception ex)
                {
                    // A failure before WriteReport leaves no report; the failure goes to
                    // CatchError and setFailedRunning.
                    AddToLog("Error sending orders to TWS: " + ex.Message + "\n" + ex.StackTrace);
                    Fail("Error sending orders to TWS: " + ex.Message);
                }
                finally
                {
                    // Unsubscribing removes this state's handlers, so later connections do not
                    // feed it.
                    if (state != null)
                        Subscribe(client, state, false);
                    // Disconnect runs even when the connect failed or was cancelled.
                    client.ClientSocket.eDisconnect();
                    DoneSendingOrders = true;
                }
            });
        }

        /// <summary>
        /// Places the cross-related orders kept back by the last run as market orders, once the market has been
        /// open for the delay the profile sets.
        /// </summary>
        public void TradeCrossRelatedOrdersOnMarket(IBClient client, EReaderMonitorSignal signal, string configName)
        {
            if (!File.Exists(CrossOrdersFile))
                return;
            // Example: with a 5-minute delay at 09:20 Eastern, 09:30 + 5 minutes gives a wait of
            // 15 minutes. The timer is set again for that wait and nothing is placed now.
            TimeSpan wait = MarketOpenEastern().AddMinutes((double)(onGetCrossRelatedDelayAfterOpen?.Invoke() ?? 0)) - NowEastern();
            if (wait > TimeSpan.Zero)
            {
                ScheduleCrossRelatedOrders(client, signal, wait);
                return;
            }
            var orders = JsonConvert.DeserializeObject<List<ReportOrder>>(File.ReadAllText(CrossOrdersFile));
            // Blocks on the connect with no cancellation.
            var state = ConnectAsync(client, signal, CancellationToken.None).Result;
            if (state == null)
                return;
            try
            {
                foreach (var order in orders)
                {
                    // Each held-back order becomes a day market order, with its GoodAfterTime and
                    // GoodTillDate cleared.
                    order.OrderType = "MKT";
                    order.Tif = "DAY";
                    order.GoodAfterTime = null;
                    order.GoodTillDate = null;
                    Place(client, order);
                    AddToLog($"[{configName}] cross related order {order.Action} {order.Quantity} {order.Symbol} sent, id {order.OrderId}");
                }
                WaitForStatuses(state, orders.Select(o => o.OrderId), CancellationToken.None);
                // Deleted only after placing and waiting; an exception before this point leaves
                // the file in place.
                File.Delete(CrossOrdersFile);
                _setSuccessfullCrossOrderCheck?.Invoke(configID);
            }
            finally
            {
                Subscribe(client, state, false);
                client.ClientSocket.eDisconnect();
            }
        }

        /// <summary>
        /// Closes every position of the account with market orders.
        /// </summary>
        public void CloseAllPositions(IBClient client, EReaderMonitorSignal signal)
        {
            var state = ConnectAsync(client, signal, CancellationToken.None).Result;
            if (state == null)
                return;
            try
            {
                RequestAccountState(client, state);
                // Each own-account non-zero position gets an opposite market order, e.g. -200
                // gives BUY 200. Stocks route to SMART; others keep the position's exchange.
                var orders = state.Positions.Where(p => IsOwnAccount(p.Account) && p.Position != 0).Select(p => new ReportOrder
                {
                    Account = p.Account, Symbol = p.Contract.Symbol, SecType = p.Contract.SecType, Currency = p.Contract.Currency, Exchange = p.Contract.SecType == "STK" ? "SMART" : p.Contract.Exchange,
                    Action = p.Position > 0 ? "SELL" : "BUY", Quantity = Math.Abs(p.Position), OrderType = "MKT", Tif = "DAY", System = "Close all"
                }).ToList();
                foreach (var order in orders)
                    Place(client, order, true);
                WaitForStatuses(state, orders.Select(o => o.OrderId), CancellationToken.None);
                AddToLog($"Close all positions: {orders.Count} orders sent");
            }
            finally
            {
                Subscribe(client, state, false);
                client.ClientSocket.eDisconnect();
            }
        }

        /// <summary>
        /// Cancels every working order.
        /// </summary>
        public void CloseAllOrders(IBClient client, EReaderMonitorSignal signal)
        {
            var state = ConnectAsync(client, signal, CancellationToken.None).Result;
            if (state == null)
                return;
            try
            {
                // reqGlobalCancel cancels all open orders, not only this account's.
                // RequestAccountState then waits up to ten seconds per list and throws
                // TimeoutException if TWS does not finish either.
                client.ClientSocket.reqGlobalCancel();
                RequestAccountState(client, state);
                AddToLog("Close all orders: global cancel sent");
            }
            finally
            {
                Subscribe(client, state, false);
                client.ClientSocket.eDisconnect();
            }
        }

        private void Fail(string message)
        {
            // Reports both to the error event, with the profile index, and to the profile's
            // failure text.
            CatchError?.Invoke(configIdx, message);
            setFailedRunning?.Invoke(message);
        }

        private bool IsOwnAccount(string account)
        {
            // An empty IBAccount makes every account count as own.
            return string.IsNullOrEmpty(IBAccount) || account == IBAccount;
        }

        private static string Join(string a, string b)
        {
            // Example: Join("a", "b") gives "a; b"; Join(null, "b") gives "b".
            return string.IsNullOrEmpty(a) ? b : a + "; " + b;
        }

        private async Task<TwsState> ConnectAsync(IBClient client, EReaderMonitorSignal signal, CancellationToken token)
        {
            // Handlers are subscribed before connecting, so the next valid id answer is not
            // missed.
            var state = new TwsState();
            Subscribe(client, state, true);
            AddToLog($"Connecting to TWS {IBHost}:{IBPort} (client id {IBClientID})");
            // An existing connection is reused.
            bool connected = client.ClientSocket.IsConnected() || client.Connect(IBHost, IBPort, IBClientID, 3, 2000, token);
            // Only one restart and one more connect, and only when a restart handler is set and
            // the run was not cancelled.
            if (!connected && !token.IsCancellationRequested && OnRestartTWS != null)
            {
                await OnRestartTWS().ConfigureAwait(false);
                OnRefreshIBClient?.Invoke(client, signal);
                connected = client.Connect(IBHost, IBPort, IBClientID, 3, 2000, token);
            }
            if (connected)
            {
                // The connection counts only once TWS answers reqIds with a next valid id within
                // ten seconds; a socket that connects but stays silent fails here.
                client.ClientSocket.reqIds(1);
                connected = state.NextId.Wait(10000);
            }
            if (!connected)
            {
                Subscribe(client, state, false);
                // A cancelled connect returns null without reporting a failure.
                if (!token.IsCancellationRequested)
                    Fail($"Couldn't connect to TWS at {IBHost}:{IBPort} (client id {IBClientID})");
                return null;
            }
            AddToLog("Connected to TWS");
            return state;
        }

        private void Subscribe(IBClient client, TwsState state, bool add)
        {
            // Delegates are built once per state and stored, because removing an event handler
            // needs the same delegate instance that was added.
            if (!stateHandlers.TryGetValue(state, out var handlers))
            {
                // Array order matters: 0 next id, 1 order status, 2 error, 3 open order, 4
                // open-order end, 5 position, 6 position end. Errors with an id of 0 or less are
                // only logged; a later error for an id replaces the earlier one.
                handlers = new Delegate[]
                {
                    new Action<int>(id => state.NextId.Set()),
                    new Action<OrderStatusMessage>(m => state.Statuses[m.OrderId] = m.Status),
                    new Action<int, int, string, Exception>((id, code, msg, ex) => { if (id > 0) state.Errors[id] = code + " => " + msg; AddToLog($"TWS error {id} {code}: {msg}"); }),
                    new Action<OpenOrderMessage>(m => { lock (state.OpenOrders) state.OpenOrders.Add(m); }),
                    new Action(() => state.OpenOrdersEnd.Set()),
                    new Action<PositionMessage>(m => { lock (state.Positions) state.Positions.Add(m); }),
                    new Action(() => state.PositionsEnd.Set()),
                };
                stateHandlers[state] = handlers;
            }
            if (add)
            {
                client.NextValidId += (Action<int>)handlers[0];
                client.OrderStatus += (Action<OrderStatusMessage>)handlers[1];
                client.Error += (Action<int, int, string, Exception>)handlers[2];
                client.OpenOrder += (Action<OpenOrderMessage>)handlers[3];
                client.OpenOrderEnd += (Action)handlers[4];
                client.Position += (Action<PositionMessage>)handlers[5];
                client.PositionEnd += (Action)handlers[6];
            }
            else
            {
                client.NextValidId -= (Action<int>)handlers[0];
                client.OrderStatus -= (Action<OrderStatusMessage>)handlers[1];
                client.Error -= (Action<int, int, string, Exception>)handlers[2];
                client.OpenOrder -= (Action<OpenOrderMessage>)handlers[3];
                client.OpenOrderEnd -= (Action)handlers[4];
                client.Position -= (Action<PositionMessage>)handlers[5];
                client.PositionEnd -= (Action)handlers[6];
                // Removing also drops the stored delegates, so a later add builds new ones.
                stateHandlers.TryRemove(state, out _);
            }
        }

        /// <summary>
        /// Keyed by the TwsState instance.
        /// </summary>
        private readonly ConcurrentDictionary<TwsState, Delegate[]> stateHandlers = new ConcurrentDictionary<TwsState, Delegate[]>();

        private void RequestAccountState(IBClient client, TwsState state)
        {
            // Both requests go out before any wait; each end signal has its own ten-second limit,
            // so this can take up to twenty seconds.
            client.ClientSocket.reqAllOpenOrders();
            client.ClientSocket.reqPositions();
            if (!state.OpenOrdersEnd.Wait(10000) || !state.PositionsEnd.Wait(10000))
                throw new TimeoutException("TWS did not answer with the open orders and positions");
        }

        private void Place(IBClient client, ReportOrder order, bool transmit = false)
        {
            // The id is taken from client.NextOrderId, which is advanced, so each placed order
            // gets the next number.
            order.OrderId = client.NextOrderId++;
            if (string.IsNullOrEmpty(order.Account))
                order.Account = IBAccount;
            var contract = new Contract { Symbol = order.Symbol, SecType = order.SecType, Exchange = order.Exchange, Currency = order.Currency, LastTradeDateOrContractMonth = order.Expiry };
            // With emulated MOC, an MOC order goes to TWS as MKT while the ReportOrder keeps MOC
            // for the report.
            string orderType = order.OrderType == "MOC" && UseEmulatedMOC ? "MKT" : order.OrderType;
            // Only LMT gets a limit price and only STP an aux (stop) price; MKT and MOC send 0 for
            // both.
            var ibOrder = new IBApi.Order
            {
                OrderId = order.OrderId, Account = order.Account, Action = order.Action, TotalQuantity = order.Quantity, OrderType = orderType,
                LmtPrice = orderType == "LMT" ? order.Price : 0, AuxPrice = orderType == "STP" ? order.Price : 0, Tif = order.Tif,
                GoodAfterTime = order.GoodAfterTime, GoodTillDate = order.GoodTillDate, OrderRef = order.System, Transmit = transmit || IBAutoTransmit
            };
            // Set before placing; RunOrders later replaces it with the TWS status if one arrives.
            order.Status = "Sent";
            client.ClientSocket.placeOrder(order.OrderId, contract, ibOrder);
        }

        private static void WaitForStatuses(TwsState state, IEnumerable<int> ids, CancellationToken token)
        {
            var list = ids.ToList();
            // Polls every 50 ms for up to ten seconds until every id has a status or an error. It
            // returns early on cancellation and does not throw on timeout.
            DateTime until = DateTime.Now.AddSeconds(10);
            while (DateTime.Now < until && !token.IsCancellationRequested && list.Any(id => !state.Statuses.ContainsKey(id) && !state.Errors.ContainsKey(id)))
                Thread.Sleep(50);
        }

        private bool IsSubmitted(InstrumentType type)
        {
            // Example: FuturesAndStocks accepts every type but Forex. A value not listed submits
            // nothing.
            switch (IBAutoSubmitOrders)
            {
                case SumbitOrdersFor.All: return true;
                case SumbitOrdersFor.Stocks: return type == InstrumentType.Stock;
                case SumbitOrdersFor.Futures: return type == InstrumentType.Future;
                case SumbitOrdersFor.FOREX: return type == InstrumentType.Forex;
                case SumbitOrdersFor.FuturesAndStocks: return type != InstrumentType.Forex;
                case SumbitOrdersFor.FuturesAndFOREX: return type != InstrumentType.Stock;
                case SumbitOrdersFor.StocksAndFOREX: return type != InstrumentType.Future;
                default: return false;
            }
        }

        /// <summary>
        /// Every contract is in USD unless a dotted forex symbol names its currency. Anything other
        /// than futures or dotted forex goes to SMART as STK.
        /// </summary>
        private static void SetContract(ReportOrder order, InstrumentType type, string symbol, int deliveryMonth)
        {
            order.Symbol = symbol;
            order.Currency = "USD";
            if (type == InstrumentType.Future)
            {
                order.SecType = "FUT";
                // A DeliveryMonth of 0 or less leaves the expiry unset; a positive one is written
                // as invariant digits.
                order.Expiry = deliveryMonth > 0 ? deliveryMonth.ToString(CultureInfo.InvariantCulture) : null;
            }
            else if (type == InstrumentType.Forex && symbol != null && symbol.Contains("."))
            {
                order.SecType = "CASH";
                order.Exchange = "IDEALPRO";
                order.Symbol = symbol.Split('.')[0];
                order.Currency = symbol.Split('.')[1];
            }
            else
            {
                order.SecType = "STK";
                order.Exchange = "SMART";
            }
        }

        /// <summary>
        /// CyneVex's orders as TWS orders: on open = MKT at the opening (OPG), on close = MOC (with emulated MOC a
        /// market order good after MOCEmulatedTime), limit = LMT (a day-trade limit entry is cancelled at
        /// CancelDTOrderBeforeMarketCloseTime when asked), on stop = STP.
        /// </summary>
        private List<ReportOrder> BuildOrders(SuiteLiveOrdersList orders)
        {
            var result = new List<ReportOrder>();
            foreach (var system in orders?.LiveOrders ?? new List<LiveOrdersList>())
                foreach (var order in system.Orders)
                {
                    // Orders with zero or negative quantity are skipped without a log line.
                    if (order.Quantity <= 0)
                        continue;
                    if (!IsSubmitted(order.instrumentType))
                    {
                        AddToLog($"{order.Symbol} ({order.instrumentType}) of {system.SystemName} is not sent: orders are sent for {IBAutoSubmitOrders}");
                        continue;
                    }
                    // Either exit flag makes the order an exit.
                    bool isExit = order.IsExitOrder || order.EntryOrExitType == EntryOrExitType.Exit;
                    string type = isExit ? ExitType(order.ExitOrderType) : EntryType(order.EntryOrderType);
                    // A long entry or a short exit buys; a short entry or a long exit sells. MKT
                    // goes at the opening (OPG), everything else DAY. LMT uses the entry price or
                    // else the profit target, STP the entry price or else the stop, and MKT and
                    // MOC use 0.
                    var report = new ReportOrder
                    {
                        System = system.SystemName, Quantity = order.Quantity, OrderType = type, Tif = type == "MKT" ? "OPG" : "DAY",
                        Action = (order.OrderDirection == Direction.Long) != isExit ? "BUY" : "SELL",
                        Price = type == "LMT" ? (order.EntryPrice != 0 ? order.EntryPrice : order.ProfitTargetPrice) : type == "STP" ? (order.EntryPrice != 0 ? order.EntryPrice : order.StopPrice) : 0
                    };
                    // A BrokerSymbol, when set, replaces the suite symbol for TWS.
                    SetContract(report, order.instrumentType, string.IsNullOrEmpty(order.BrokerSymbol) ? order.Symbol : order.BrokerSymbol, order.DeliveryMonth);
                    // Emulated MOC keeps OrderType MOC and Tif DAY here; Place sends it as MKT
                    // with this GoodAfterTime.
                    if (type == "MOC" && UseEmulatedMOC)
                    {
                        report.GoodAfterTime = MOCEmulatedTime;
                        report.Comment = "MOC emulated: market order after " + MOCEmulatedTime;
                    }
                    // Only limit entries become GTD; limit exits keep DAY.
                    if (type == "LMT" && !isExit && IsCancelDTOrderBeforeMarketClose)
                    {
                        report.Tif = "GTD";
                        report.GoodTillDate = CancelDTOrderBeforeMarketCloseTime;
                    }
                    result.Add(report);
                }
            return result;
        }

        private static string EntryType(EntryOrderType type)
        {
            switch (type)
            {
                case EntryOrderType.Limit: return "LMT";
                case EntryOrderType.OnStop: return "STP";
                case EntryOrderType.OnMarketClose: return "MOC";
                // Any other entry type maps to a market order.
                default: return "MKT";
            }
        }

        private static string ExitType(ExitOrderType type)
        {
            switch (type)
            {
                case ExitOrderType.Limit: return "LMT";
                case ExitOrderType.OnStop: return "STP";
                case ExitOrderType.OnClose: return "MOC";
                default: return "MKT";
            }
        }

        /// <summary>
        /// Where one symbol has orders on both sides, the orders of the side that is not the symbol's first order
        /// are taken out (TWS refuses opposite orders of one symbol) and kept for the market.
        /// </summary>
        private static List<ReportOrder> SplitCrossRelated(List<ReportOrder> orders)
        {
            var cross = new List<ReportOrder>();
            // Grouped by symbol and security type, so a stock and a future with one symbol stay
            // apart. Example: AAPL BUY, SELL, BUY keeps both BUYs and holds back the SELL.
            foreach (var group in orders.GroupBy(o => o.Symbol + "|" + o.SecType))
            {
                string firstAction = group.First().Action;
                cross.AddRange(group.Where(o => o.Action != firstAction));
            }
            // Removes the held-back instances from the list passed in, so the caller's newOrders
            // loses them.
            orders.RemoveAll(cross.Contains);
            return cross;
        }

        /// <summary>
        /// Positions that differ from the ones CyneVex's systems hold are brought to them at the open. A
        /// difference that reduces a long (short) position is made only when cancelling adjustments are allowed
        /// for longs (shorts) and it is at least Long(Short)AdjustmentsPercent % of the position; any other
        /// difference must be over AdjustmentsPercent (a fraction) of the position CyneVex holds.
        /// </summary>
        private List<ReportOrder> BuildAdjustments(SuiteLiveOrdersList orders, List<PositionMessage> positions)
        {
            // The expected net position is summed per symbol over all systems, with shorts
            // negative. Example: long 100 in one system and short 30 in another gives 70.
            var expected = new Dictionary<string, double>();
            var types = new Dictionary<string, CalcPosition>();
            foreach (var system in orders?.LiveOrders ?? new List<LiveOrdersList>())
                foreach (var p in system.OpenPositions)
                {
                    string symbol = string.IsNullOrEmpty(p.BrokerSymbol) ? p.Symbol : p.BrokerSymbol;
                    expected.TryGetValue(symbol, out double sum);
                    expected[symbol] = sum + (string.Equals(p.Type, "Short", StringComparison.OrdinalIgnoreCase) ? -p.Shares : p.Shares);
                    // Keeps the last system's position entry per symbol, for its instrument type
                    // and delivery month.
                    types[symbol] = p;
                }
            // Actual positions of own accounts, summed per TWS symbol; expected is keyed by broker
            // symbol when one is set, so the two meet only where the names agree.
            var actual = positions.Where(p => IsOwnAccount(p.Account)).GroupBy(p => p.Contract.Symbol).ToDictionary(g => g.Key, g => g.Sum(p => p.Position));

            var result = new List<ReportOrder>();
            // The union covers symbols held but not expected (want 0) and expected but not held
            // (have 0).
            foreach (string symbol in expected.Keys.Union(actual.Keys))
            {
                expected.TryGetValue(symbol, out double want);
                actual.TryGetValue(symbol, out double have);
                double diff = want - have;
                if (diff == 0)
                    continue;
                if (IsSymbolExcludedFromAdjustment != null && IsSymbolExcludedFromAdjustment(symbol))
                {
                    AddToLog($"{symbol}: adjustment of {diff} skipped, the symbol is excluded from adjustment");
                    continue;
                }
                // A reduction moves toward zero without crossing it, e.g. have 100 and want 40 or
                // 0.
                bool reduces = Math.Abs(want) < Math.Abs(have) && (want == 0 || Math.Sign(want) == Math.Sign(have));
                // Example: have 100, want 40, LongAdjustmentsPercent 50 gives diff -60, and -60 ≥
                // 50 allows SELL 60 if AllowCancelAdjustmentLong. A flip (have 100, want -50) is
                // no reduction: 150 > AdjustmentsPercent 0.1 × 50.
                bool allowed = reduces
                    ? (have > 0 ? AllowCancelAdjustmentLong && Math.Abs(diff) >= LongAdjustmentsPercent / 100 * Math.Abs(have)
                                : AllowCancelAdjustmentShort && Math.Abs(diff) >= ShortAdjustmentsPercent / 100 * Math.Abs(have))
                    : Math.Abs(diff) > AdjustmentsPercent * Math.Abs(want);
                if (!allowed)
                    continue;
                // The first TWS position of the symbol, from any account, supplies the security
                // type only when the suite has none.
                var position = positions.FirstOrDefault(p => p.Contract.Symbol == symbol);
                // A positive diff buys and a negative one sells, both at the opening.
                var order = new ReportOrder { System = "Adjustment", Action = diff > 0 ? "BUY" : "SELL", Quantity = Math.Abs(diff), OrderType = "MKT", Tif = "OPG" };
                // With neither the suite nor TWS giving a type, the symbol is treated as a stock.
                InstrumentType type = types.TryGetValue(symbol, out var calc) && calc.InstrumentKey != null ? calc.InstrumentKey.Type
                    : position?.Contract.SecType == "FUT" ? InstrumentType.Future : position?.Contract.SecType == "CASH" ? InstrumentType.Forex : InstrumentType.Stock;
                // IBAutoSubmitOrders filters adjustments too, without a log line.
                if (!IsSubmitted(type))
                    continue;
                // calc is null when the suite holds no position in the symbol, which gives
                // delivery month 0.
                SetContract(order, type, symbol, calc?.DeliveryMonth ?? 0);
                result.Add(order);
            }
            return result;
        }

        private void ScheduleCrossRelatedOrders(IBClient client, EReaderMonitorSignal signal, TimeSpan? wait = null)
        {
            // Without a given wait, the target is the next 9:30 Eastern open (tomorrow once
            // today's has passed) plus the delay. Example: at 16:00 with a 5-minute delay, due is
            // 17h35m.
            TimeSpan due = wait ?? MarketOpenEastern().AddDays(MarketOpenEastern() < NowEastern() ? 1 : 0).AddMinutes((double)(onGetCrossRelatedDelayAfterOpen?.Invoke() ?? 0)) - NowEastern();
            // A negative due is clamped so the timer fires at once.
            if (due < TimeSpan.Zero)
                due = TimeSpan.Zero;
            string name = _mainConfigName ?? configID.ToString();
            // One timer per profile name: the old one is stopped before the new one is stored
            // under the same key.
            TaskManager.StopTimer(name);
            // A one-shot timer (infinite period); if it fires before the open plus delay,
            // TradeCrossRelatedOrdersOnMarket schedules itself again.
            TaskManager._timers[name] = new System.Threading.Timer(_ =>
            {
                try { TradeCrossRelatedOrdersOnMarket(client, signal, name); }
                catch (Exception ex) { AddToLog("Cross related orders failed: " + ex.Message); }
            }, null, due, Timeout.InfiniteTimeSpan);
            AddToLog($"Cross related orders are sent in {due}");
        }

        /// <summary>
        /// This zone id covers both standard and daylight time.
        /// </summary>
        private static TimeZoneInfo Eastern => TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time");

        private static DateTime NowEastern() => TimeZoneInfo.ConvertTime(DateTime.Now, Eastern);

        /// <summary>
        /// 9:30 on today's Eastern date.
        /// </summary>
        private static DateTime MarketOpenEastern() => NowEastern().Date.AddHours(9.5);

        private static string Cell(object value)
        {
            // Formats invariantly (a dot for decimals) and HTML-encodes, so symbols and comments
            // cannot alter the table markup.
            return "<td>" + WebUtility.HtmlEncode(Convert.ToString(value, CultureInfo.InvariantCulture) ?? "") + "</td>";
        }

        private static void AppendOrders(StringBuilder html, string caption, List<ReportOrder> orders)
        {
            html.AppendLine($"<table border=\"1\"><caption>{caption}</caption>");
            html.AppendLine("<tr><th>#</th><th>Account</th><th>Symbol</th><th>SecType</th><th>Action</th><th>Status</th><th>Order Id</th><th>System</th><th>Order Type</th><th>Price</th><th>Quantity</th><th>TIF</th><th>Comment</th></tr>");
            int i = 1;
            foreach (var o in orders)
                html.AppendLine("<tr>" + Cell(i++) + Cell(o.Account) + Cell(o.Symbol) + Cell(o.SecType) + Cell(o.Action) + Cell(o.Status) + Cell(o.OrderId)
                    + Cell(o.System) + Cell(o.OrderType) + Cell(o.Price) + Cell(o.Quantity) + Cell(o.Tif) + Cell(o.Comment) + "</tr>");
            html.AppendLine("</table>");
        }

        /// <summary>
        /// The run's report: tables "Cancelled orders", "New orders", "Adjustment orders" (columns: #, account,
        /// symbol, sec. type, action, status, order id, system, order type, price, quantity, TIF, comment) and
        /// "Open positions" (#, symbol, sec. type, account, currency, position, average cost).
        /// </summary>
        private string WriteReport(List<ReportOrder> cancelled, List<ReportOrder> newOrders, List<ReportOrder> adjustments, List<PositionMessage> positions)
        {
            var html = new StringBuilder();
            html.AppendLine("<html><head><meta charset=\"utf-8\"><title>QXAutotrader orders</title></head><body>");
            html.AppendLine($"<h1>QXAutotrader orders - {WebUtility.HtmlEncode(_mainConfigName)}</h1>");
            html.AppendLine($"<p>Sent: {DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)}, TWS {WebUtility.HtmlEncode(IBHost)}:{IBPort}, account {WebUtility.HtmlEncode(IBAccount)}, CyneVex orders: {WebUtility.HtmlEncode(LastHTMLOrderFile)}</p>");
            if (cancelled.Count > 0)
                AppendOrders(html, "Cancelled orders", cancelled);
            // New orders always get a table, even an empty one; cancels and adjustments only when
            // there are any.
            AppendOrders(html, "New orders", newOrders);
            if (adjustments.Count > 0)
                AppendOrders(html, "Adjustment orders", adjustments);
            // Positions are null unless storing positions is on, and the table is then left out.
            if (positions != null)
            {
                html.AppendLine("<table border=\"1\"><caption>Open positions</caption>");
                html.AppendLine("<tr><th>#</th><th>Symbol</th><th>SecType</th><th>Account</th><th>Currency</th><th>Position</th><th>Average Cost</th></tr>");
                int i = 1;
                foreach (var p in positions)
                    html.AppendLine("<tr>" + Cell(i++) + Cell(p.Contract.Symbol) + Cell(p.Contract.SecType) + Cell(p.Account) + Cell(p.Contract.Currency) + Cell(p.Position) + Cell(p.AverageCost) + "</tr>");
                html.AppendLine("</table>");
            }
            html.AppendLine("</body></html>");

            Directory.CreateDirectory(ReportFolder);
            // Invalid file-name characters are dropped from the profile name, e.g. "A/B" becomes
            // "AB"; the timestamp to the second keeps runs apart.
            string file = Path.Combine(ReportFolder, $"Autotrader-{string.Concat((_mainConfigName ?? "").Split(Path.GetInvalidFileNameChars()))}-{DateTime.Now:yyyy-MM-dd-HH-mm-ss}.html");
            File.WriteAllText(file, html.ToString());
            return file;
        }

        /// <summary>
        /// Mails the report, with the compare against CyneVex's order file when there is one.
        /// </summary>
        private void SendReport(bool hasErrors)
        {
            // The mail body is the report itself unless a compare report replaces it.
            string body = File.ReadAllText(LastReportFile);
            var files = new List<string> { LastReportFile };
            // A compare is made only when the order HTML file still exists.
            if (!string.IsNullOrEmpty(LastHTMLOrderFile) && File.Exists(LastHTMLOrderFile))
            {
                if (_generateCompareReport != null)
                    body = _generateCompareReport(LastReportFile, LastHTMLOrderFile);
                string compareFile = _generateCompareFile?.Invoke(LastReportFile, LastHTMLOrderFile);
                if (compareFile != null && File.Exists(compareFile))
                    files.Add(compareFile);
            }
            // Both log files are attached to every mail.
            files.Add(_userLogFilePath);
            files.Add(_debugLogFilePath);
            // The subject names the profile; hasErrors and 100000 are passed straight to
            // SendEmail.
            sendEmailsSettings?.SendEmail($"[ {_mainConfigName} ] - Orders sent to TWS", body, true, files, hasErrors, 100000);
        }
    }
}
