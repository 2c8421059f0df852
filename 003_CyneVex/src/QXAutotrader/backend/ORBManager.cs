/*
 * Runs an opening-range breakout for each queued symbol. Run starts a background task that waits
 * until StartORBProcessing plus five seconds, shifted by the gap between the local and broker
 * clocks. For each entry in ListIntrayORBS, the task then asks a new IBDataManager for the range's
 * high and low and derives long and short entry, stop and target prices from the entry's
 * multipliers. It sizes each side with GetPositionSizing, sends both through OrderManagerClient as
 * an OCA pair and stores them back on the entry. StartORBProcessing and the list must be filled
 * before Run, since the task reads them only after the wait.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading.Tasks;

using Newtonsoft.Json;
using NLog;
using CyneVex.backend;
using CyneVex.Indicators;
using CyneVex.Helpers;
using System.Globalization;
using System.Windows.Forms;
using CyneVex.Models;
using QXAutotrader.Helpers;

using AutoUpdaterDotNET;
using System.Drawing.Imaging;
using System.Net.Http;
using System.Text.Json;
using System.Linq.Expressions;
using System.Threading;
using IBApi;


namespace QXAutotrader.backend
{
	/// <summary>
	/// Links one symbol's range settings to the long and short orders Run builds for it; both stay
	/// null until then, and stay null if no request id comes back.
	/// </summary>
	internal class InternalORBAndOrderAssociation
	{
		public CyneVex.backend.IntradayORB IntradayORD { get; set; }
		public CyneVex.Models.Order LongOrder { get; set; }
		public CyneVex.Models.Order ShortOrder { get; set; }
	}

	internal class ORBManager
    {
        public ListView ListViewActiveSymbolsList { get; set; }
        public List<InternalORBAndOrderAssociation> ListIntrayORBS { get; set; } = new List<InternalORBAndOrderAssociation>();
		public DateTime StartORBProcessing { get; set; }
		public PolygonManager PolygonManagerMain { get; set; }

		/// <summary>
		/// Sizing works from this fixed value: with the defaults below a trade risks 2% of it, 100,
		/// and its shares may be worth at most 1.0 times it, 5000.
		/// </summary>
		private double AccountTotal { get; set; } = 5000;

		private CyneVex.Indicators.PositionTypeEnum PositionSizingType { get; set; } = PositionTypeEnum.RiskPercent;
		private double RiskPercent { get; set; } = 0.02;
		private double MaxPercentOfEquity { get; set; } = 1.0;
		private OrderManagerClient OrderManagerClient { get; set; } = null;

		public ORBManager(OrderManagerClient orderManagerClient, PolygonManager polygonManager)
        {
            OrderManagerClient = orderManagerClient;
			PolygonManagerMain = polygonManager;
		}
		public void Run()
        {
            // The wait and order building run on a thread-pool task, so Run returns at once
            // without waiting for any order.
            Task.Run(() =>
            {
                var ServerTime = OrderManagerClient.IBClient.ClientSocket.ServerTime;
                var nowLocal = DateTime.Now;
                var nowAtBroker = DateTime.Now;
                // Only the first 17 characters, "yyyyMMdd HH:mm:ss", are parsed, which drops any
                // time-zone suffix. If the time is missing or parsing fails, the local time is
                // used and the gap is zero.
                var parsed = ServerTime != null && ServerTime.Length >= 17 && DateTime.TryParseExact(ServerTime.Substring(0, 17), "yyyyMMdd HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out nowAtBroker);
                if (!parsed)
                    nowAtBroker = nowLocal;
                // diff is positive when the local clock runs ahead of the broker's. Example: local
                // 10:00:03 against broker 10:00:00 gives 3 seconds, so a StartORBProcessing of
                // 09:35:00 becomes a local target of 09:35:08 with the five-second margin.
                var diff = nowLocal - nowAtBroker;

                nowLocal = StartORBProcessing + diff;
				nowLocal = nowLocal.AddSeconds(5);

                bool isTimeReached = false;

                OrderManagerClient.UpdateCurrentStatus("Waiting for the execution of the ORB...");

                //wait for the ORB to pass
                do
                {
                    if (DateTime.Now > nowLocal)
                    {
                        isTimeReached = true;
                        break;
                    }
                    System.Threading.Thread.Sleep(100);

				} while (isTimeReached == false);

				OrderManagerClient.UpdateCurrentStatus("Starting to process orders for this ORB...");
				//create the OCA orders
				foreach (InternalORBAndOrderAssociation IAE in ListIntrayORBS)
				{
					var item = IAE.IntradayORD;
                    // AddRequestForORB returns a request id; zero or less skips the symbol and
                    // leaves its orders null.
                    var localPolygonManager = new IBDataManager(OrderManagerClient, PolygonManagerMain);
					var reqId = localPolygonManager.AddRequestForORB(item, true);
                    if (reqId > 0)
					{
						//create a long and a short order
						var requestData = localPolygonManager.GetIntradayStockData(reqId);
						// Example with the default multipliers, profit 3 and stop 0: high 20 and
						// low 19 give a range of 1, a long target of 23 and stop of 19, and a
						// short target of 16 and stop of 20, so a stop multiplier of 0 puts each
						// stop on the opposite edge.
						var orbValue = requestData.CurrentHighPrice - requestData.CurrentLowPrice;

						var longTakeProfit = requestData.CurrentHighPrice + item.ProfitMultilier * orbValue;
						var longStopLoss = requestData.CurrentLowPrice + (-item.StopLossMultiplier) * orbValue;

						var shortTakeProfit = requestData.CurrentLowPrice - item.ProfitMultilier * orbValue;
						var shortStopLoss = requestData.CurrentHighPrice + item.StopLossMultiplier * orbValue;

						var longPCSize = GetPositionSizing(requestData.CurrentHighPrice, longStopLoss, CyneVex.Indicators.Direction.Long);
						var shortPCSize = GetPositionSizing(requestData.CurrentLowPrice, shortStopLoss, CyneVex.Indicators.Direction.Short);

						// Both sides enter on a stop at a range edge. EndOrderTime is the range
						// end as a broker time string with a US/Eastern suffix, while
						// EndOrderDateTime is that time moved one hour earlier.
						var longOrder = new CyneVex.Models.Order
						{
							BrokerSymbol = item.Symbol,
							EntryOrderType = CyneVex.Indicators.EntryOrderType.OnStop,
							EntryPrice = requestData.CurrentHighPrice,
							StopPrice = longStopLoss,
							ProfitTargetPrice = longTakeProfit,
							Quantity = longPCSize,
							StartOrderTime = "",
							EndOrderTime = item.EndORBTime.ToString("yyyyMMdd HH:mm:ss") + " US/Eastern",
							EndOrderDateTime = item.EndORBTime.AddHours(-1),
							Symbol = item.Symbol
						};

						var shortOrder = new CyneVex.Models.Order
						{
							BrokerSymbol = item.Symbol,
							EntryOrderType = CyneVex.Indicators.EntryOrderType.OnStop,
							EntryPrice = requestData.CurrentLowPrice,
							StopPrice = shortStopLoss,
							ProfitTargetPrice = shortTakeProfit,
							Quantity = shortPCSize,
							StartOrderTime = "",
							EndOrderTime = item.EndORBTime.ToString("yyyyMMdd HH:mm:ss") + " US/Eastern",
							EndOrderDateTime = item.EndORBTime.AddHours(-1),
							Symbol = item.Symbol							
						};

                        //store the 2 orders
                        IAE.ShortOrder = shortOrder;
						IAE.LongOrder = longOrder;

						//call the api to create the orders
						var rc = OrderManagerClient.CreateORBOrders(longOrder, shortOrder, CyneVex.backend.ORBPositionType.OCA);							
					}
				}
			});
			CreateCancelTask();

		}

		private void CreateCancelTask()
		{
		}

		/// <summary>
		/// Returns whole shares so that the move from entry to stop costs RiskPercent of
		/// AccountTotal, then caps the position value at AccountTotal times MaxPercentOfEquity; an
		/// entry equal to its stop is sized by the cap alone. Example: entry 50 and stop 49 give
		/// 100 shares worth 5000, right at the cap; stop 49.5 gives 200 shares worth 10000, cut
		/// back to 100.
		/// </summary>
		private int GetPositionSizing(double price, double stopLossPrice, CyneVex.Indicators.Direction direction)
		{
			int quantity = 0;
			//adjust the orders
			var maxAllocatedAmount = AccountTotal * MaxPercentOfEquity;
			if (stopLossPrice == price)
			{
				quantity = (int)(maxAllocatedAmount / price);
			}
			else
			{
				if (direction == CyneVex.Indicators.Direction.Long)
				{
					quantity = (int)((AccountTotal * RiskPercent) / (price - stopLossPrice));
				}
				else
				{
					quantity = (int)((AccountTotal * RiskPercent) / (stopLossPrice - price));
				}
			}

			if (quantity * price > maxAllocatedAmount)
			{
				quantity = (int)(maxAllocatedAmount / price);
			}

			return quantity;
		}

		/// <summary>
		/// Runs the delegate on the control's UI thread and blocks until it returns, or calls it
		/// directly when already on that thread.
		/// </summary>
		private void InvokeControl(Control control, MethodInvoker invoker)
		{
			if (control.InvokeRequired)
				control.Invoke(invoker);
			else
				invoker();
		}
    }
}
