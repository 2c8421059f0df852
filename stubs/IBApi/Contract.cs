// Stand-in for the Interactive Brokers TWS C# API (IBApi, "CSharpAPI"), which no package registry serves.
// It holds only what this project's code uses.
namespace IBApi
{
    public class Contract
    {
        public string Symbol { get; set; }
        public string SecType { get; set; }
        public string Currency { get; set; }
        public string Exchange { get; set; }
        public string LastTradeDateOrContractMonth { get; set; }
        public string Multiplier { get; set; }
    }

    public class Order
    {
    }
}
