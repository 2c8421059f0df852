/*
 * Roles of the orders in one bracket. MainOrder (0) is the default.
 */
namespace QXAutotrader.Helpers
{
    public enum BracketOrderType
    {
        MainOrder = 0,
        StopLossOrder = 1,
        ProfitTargetOrder = 2,
        MarketExitOrder = 3
    }
}
