namespace CyneVex.util
{
    /// <summary>Drawdown (negative percent), CAGR (percent) and ruin of one Monte Carlo path.</summary>
    public class IterationMonteCarlo
    {
        public float DD { get; set; }
        public float CAGR { get; set; }
        public bool IsRuined { get; set; }
    }

    /// <summary>
    /// The summary of a Monte Carlo run. A struct: MonteCarlo fills the fields of its
    /// never-assigned statisticsAfterRun in place.
    /// </summary>
    public struct MonterCarloStatistics
    {
        public float AverageDD;
        public float AverageCAGR;
        public float MinDD;
        public float MaxDD;
        public float MedianDD;
        public float MaxCAGR;
        public float MinCAGR;
        public float MedianCAGR;
        public float AverageMAR;
        public float MinMAR;
        public float MaxMAR;
        public float RuinedPercent;
        public float CurrentCAGRPercentile;
        public float CurrentMaxDDPercentile;
        public float CurrentMARPercentile;
    }
}
