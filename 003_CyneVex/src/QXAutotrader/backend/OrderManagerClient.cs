// Stand-in for the order manager client of the outside broker library, used only by the hidden intraday
// ORB experiment (ORBManager, IBDataManager). It builds the IB contract of an instrument and keeps the ORB
// order pairs it is given; it places nothing.
using CyneVex.backend;
using CyneVex.Helpers;
using CyneVex.Models;
using IBApi;
using System.Collections.Generic;

namespace QXAutotrader.backend
{
    internal class OrderManagerClient
    {
        public IBClient IBClient { get; set; }

        public List<(CyneVex.Models.Order longOrder, CyneVex.Models.Order shortOrder, ORBPositionType positionType)> ORBOrders { get; } = new List<(CyneVex.Models.Order, CyneVex.Models.Order, ORBPositionType)>();

        public Contract GetOrderContract(IntradayORB intradayORB)
        {
            return new Contract
            {
                Symbol = intradayORB.Symbol,
                SecType = intradayORB.InstrumentType == InstrumentType.Future ? "FUT" : intradayORB.InstrumentType == InstrumentType.Forex ? "CASH" : "STK",
                Currency = "USD",
                Exchange = "SMART"
            };
        }

        public bool CreateORBOrders(CyneVex.Models.Order longOrder, CyneVex.Models.Order shortOrder, ORBPositionType positionType)
        {
            ORBOrders.Add((longOrder, shortOrder, positionType));
            return true;
        }

        public void UpdateCurrentStatus(string status)
        {
            Log.Instance.AddToLog("ORB: " + status);
        }
    }

    /// <summary>
    /// Intraday order generator of the outside broker library; MainForm only declares a field of it.
    /// </summary>
    internal class OrderGeneratorIB
    {
    }
}
