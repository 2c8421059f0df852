// Starts the stand-in for Interactive Brokers TWS (IBApi.TwsStandIn) on 127.0.0.1, for running QXAutotrader by
// hand: TwsStandIn.exe [port, default 7497] [account, default DU000001]. It runs until the process is ended.
using System;
using System.Globalization;
using System.Threading;

namespace TwsStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 7497;
            var tws = new IBApi.TwsStandIn(port, args.Length > 1 ? args[1] : "DU000001");
            Console.WriteLine($"TWS stand-in on 127.0.0.1:{tws.Port}, account {tws.Account}");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
