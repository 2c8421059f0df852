/*
 * Holds four IB API orders of one trade, the entry, stop loss, profit target and market exit, as
 * plain settable properties with no behaviour.
 */
using Newtonsoft.Json;
using NLog;
using CyneVex.backend;
using CyneVex.Helpers;
using CyneVex.Models;
using QXAutotrader.Helpers;
using System.Windows.Forms;

namespace QXAutotrader.Helpers
{
	internal class BracketOrder
	{
		public IBApi.Order MainOrder { get; set; }
		public IBApi.Order StopLossOrder { get; set; }
		public IBApi.Order ProfitTargetOrder { get; set; }
		public IBApi.Order ExitMarketOrder { get; set; }

		public BracketOrder()
		{
		}
	}
}
