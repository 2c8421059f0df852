/*
 * Holds the ORB settings for a run and turns them into per-symbol entries. InitalizeDefaultList
 * builds an IntradayORB for each of six fixed stock symbols from the current settings, and RunORB
 * adds one ListView row per entry, hands each entry to StockORBManager and calls its Run. The
 * settings must be set before InitalizeDefaultList, and ListViewActiveSymbolsList and
 * StockORBManager before RunORB.
 */
using IBApi;
using Microsoft.Win32;
using NLog;
using CyneVex.backend;
using CyneVex.Indicators;
using CyneVex.Models;
using QXAutotrader.Helpers;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace QXAutotrader.backend
{
	internal class QXCommunicationParser
	{
		public string StartORBTime { get; set; }
		public string EndORBTime	{ get; set; }
		public ORBType ORBType { get; set; }
		public ORBPositionType ORBPositionType { get; set; }
		
		public ORBTypeProcessing ORBTypeProcessing { get; set; }
		public ListView ListViewActiveSymbolsList { get; set; }
		public ORBManager StockORBManager { get; set; } = null;
		public List<InternalORBAndOrderAssociation> ListIntrayORBS { get; set; } = new List<InternalORBAndOrderAssociation>();

		public QXCommunicationParser()
		{
		}

        public void RunORB()
        {
            foreach (InternalORBAndOrderAssociation otherValue in ListIntrayORBS)
            {
                IntradayORB intradayORB = otherValue.IntradayORD;
                ListViewItem listViewItem = new ListViewItem(new[] { intradayORB.Symbol, "Stock", "", "Waiting...", intradayORB.GetDetails() });
                // The Tag gets a new association sharing the same IntradayORB, and that object is
                // what the manager receives, so orders Run stores on it are reachable from the row
                // rather than from this class's list.
                listViewItem.Tag = new InternalORBAndOrderAssociation { IntradayORD = intradayORB };
                ListViewActiveSymbolsList.Items.Add(listViewItem);
                StockORBManager.ListIntrayORBS.Add((InternalORBAndOrderAssociation)listViewItem.Tag);
			}
            StockORBManager.Run();
        }

        public void InitalizeDefaultList()
        {
			// Every symbol gets a profit multiplier of 3 and a stop multiplier of 0, which places
			// the stop on the far edge of the range.
			InitializeDefaultSymbol(CyneVex.Models.InstrumentType.Stock, "YINN", ORBType, 3, 0);
			InitializeDefaultSymbol(CyneVex.Models.InstrumentType.Stock, "SOXL", ORBType, 3, 0);
			InitializeDefaultSymbol(CyneVex.Models.InstrumentType.Stock, "LABU", ORBType, 3, 0);
			InitializeDefaultSymbol(CyneVex.Models.InstrumentType.Stock, "DUST", ORBType, 3, 0);
			InitializeDefaultSymbol(CyneVex.Models.InstrumentType.Stock, "JNUG", ORBType, 3, 0);
			InitializeDefaultSymbol(CyneVex.Models.InstrumentType.Stock, "TNA", ORBType, 3, 0);			
		}

		private void InitializeDefaultSymbol(CyneVex.Models.InstrumentType instrumentType, string symbol, ORBType ORBType, double profitMultipler, double stopMultiplier)
		{
			// Start and end are today's date joined to the stored time strings and read with
			// DateTime.Parse, so they follow the current culture and throw when a string cannot be
			// read as a time.
			IntradayORB intradayORB = new IntradayORB
			{
				Symbol = symbol,
				InstrumentType = instrumentType,
				StartORBTime = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd ") + StartORBTime),
				EndORBTime = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd ") + EndORBTime),
				ORBPositionType = ORBPositionType,
				ORBType = ORBType,
				ORBTypeProcessing = ORBTypeProcessing,
				StopLossMultiplier = stopMultiplier,
				ProfitMultilier = profitMultipler
			};
			var item = new InternalORBAndOrderAssociation { IntradayORD = intradayORB };
            ListIntrayORBS.Add(item);
		}
	}
}
