using System.Runtime.CompilerServices;

// Compiled into CyneVex.dll with the licence manager: QXAutotrader's intraday ORB code uses the internal
// IntradayORB and IntradayStockData of 003_CyneVex/src/CyneVex/backend.
[assembly: InternalsVisibleTo("QXAutotrader")]
