/*
 * Pairs one StockDataStruct record with an integer counter.
 */
namespace CyneVex.Models
{
    internal struct WeeklyStockData
    {
        public StockDataStruct stockDate;
        public int counter;
    }
}
