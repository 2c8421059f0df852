/*
 * Wraps two classes from CyneVex.Indicators to compute rolling statistics on an equity series fed
 * one value at a time. StatisticsRollingCAGR annualizes the change from the first value in its
 * MovingWindow queue to the newest equity. Its static GetCurrentCAGR is also used by MonteCarlo.
 */
using System;
using System.Linq;

namespace CyneVex.util
{
    class StatisticsRollingCAGR
    {
        CyneVex.Indicators.MovingWindow movingWindow = new CyneVex.Indicators.MovingWindow();
        float years = 1;
        public StatisticsRollingCAGR(int duration)
        {
            movingWindow.Lookback = duration;
            // For example, a duration of 126 gives years = 0.5.
            years = duration / 252f;
        }
        public double ReturnValue(double equity)
        {
            movingWindow.Run((float)equity);
            return GetCurrentCAGR(movingWindow.InternalQueue.ToArray()[0], equity, years);
        }
        /// <summary>
        /// For example, 100 growing to 121 over 2 years gives sqrt(1.21) - 1 = 0.1, so the result
        /// is 10.
        /// </summary>
        public static float GetCurrentCAGR(double initialEquity, double endEquity, float years)
        {
            return (float)(Math.Pow(endEquity / initialEquity, 1f / years) - 1d) * 100f;
        }
    }
    class StatisticsRollingReturns
    {
        CyneVex.Indicators.MovingActualPercentDouble movingActualPercent = new CyneVex.Indicators.MovingActualPercentDouble();
        private int rollingWindow = 126;
        public StatisticsRollingReturns(int duration)
        {
            movingActualPercent.LookBack = duration;
            rollingWindow = duration;
        }

        public double ReturnValue(double equity)
        {
            return movingActualPercent.Run(equity);
        }
    }
}
