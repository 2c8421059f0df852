/*
 * Turns a run's dates, daily equity and positions into summary figures, and supplies the series
 * helpers behind them. Compute calls MaxDrawDown and DailyReturns itself. PeriodReturns and
 * Correlation stand alone and take the same kind of equity and date lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyneVex.Models;

namespace CyneVex
{
    /// <summary>Key figures of an equity curve and its trades.</summary>
    public class ResultStatistics
    {
        /// <summary>
        /// Percent figures (CAGR, MaxDD, WinPercent, AvgProfitPercent) are scaled by 100, while
        /// Sharpe, Sortino, MAR and ProfitFactor are plain ratios. Each figure stays 0 when its
        /// input is empty or its divisor is zero.
        /// </summary>
        public double StartEquity, FinalEquity, CAGR, MaxDD, MAR, Sharpe, Sortino, WinPercent, AvgProfitPercent, ProfitFactor, AvgDays, Exposure;
        public int Trades;

        /// <summary>
        /// CAGR over the calendar span from the first to the last date (years of 365.25 days);
        /// MaxDD the deepest fall from a peak in percent (the start counts as a peak); Sharpe and
        /// Sortino of daily returns, annualised with 252 days; trade figures over closed trades.
        /// </summary>
        public static ResultStatistics Compute(double startEquity, List<DateTime> dates, List<double> equity, IEnumerable<Position> trades, List<double> exposure = null)
        {
            var s = new ResultStatistics { StartEquity = startEquity, FinalEquity = equity.Count > 0 ? equity.Last() : startEquity };
            if (equity.Count > 0 && startEquity > 0)
            {
                double years = (dates.Last() - dates.First()).TotalDays / 365.25;
                // Example: 100000 growing to 121000 over 2 years gives (1.21^(1/2) - 1) * 100 =
                // 10. A final equity of zero or less leaves CAGR at 0.
                s.CAGR = years > 0 && s.FinalEquity > 0 ? (Math.Pow(s.FinalEquity / startEquity, 1 / years) - 1) * 100 : 0;
                s.MaxDD = MaxDrawDown(startEquity, equity);
                // Both operands are in percent, so a CAGR of 10 with a MaxDD of 20 gives a MAR of
                // 0.5.
                s.MAR = s.MaxDD > 0 ? s.CAGR / s.MaxDD : 0;
                var returns = DailyReturns(startEquity, equity);
                double mean = returns.Average();
                // Population deviation: it divides by the number of returns, not by one less.
                double sd = Math.Sqrt(returns.Select(r => (r - mean) * (r - mean)).Average());
                // Downside deviation: positive returns count as zero but stay in the average, so
                // the divisor is the full number of days.
                double down = Math.Sqrt(returns.Select(r => r < 0 ? r * r : 0).Average());
                s.Sharpe = sd > 0 ? mean / sd * Math.Sqrt(252) : 0;
                s.Sortino = down > 0 ? mean / down * Math.Sqrt(252) : 0;
            }
            // A trade counts as closed once ExitDateInd is set. An index of 0 is read as still
            // open.
            var closed = trades.Where(t => t.ExitDateInd != 0).ToList();
            s.Trades = closed.Count;
            if (closed.Count > 0)
            {
                s.WinPercent = 100.0 * closed.Count(t => t.Profit > 0) / closed.Count;
                s.AvgProfitPercent = closed.Average(t => t.ProfitPercent) * 100;
                // Losses are negated to a positive sum. Trades with a profit of exactly 0 enter
                // neither gains nor losses.
                double gains = closed.Where(t => t.Profit > 0).Sum(t => t.Profit), losses = -closed.Where(t => t.Profit < 0).Sum(t => t.Profit);
                s.ProfitFactor = losses > 0 ? gains / losses : 0;
                // Date indices count days, so this is the mean number of calendar days held.
                s.AvgDays = closed.Average(t => t.ExitDateInd - t.EnterDateInd);
            }
            if (exposure != null && exposure.Count > 0) s.Exposure = exposure.Average();
            return s;
        }

        public static double MaxDrawDown(double startEquity, IEnumerable<double> equity)
        {
            double peak = startEquity, dd = 0;
            foreach (var e in equity)
            {
                peak = Math.Max(peak, e);
                // Example: start 100, then equity 120 and 90, gives a peak of 120 and a drawdown
                // of 25. A peak of zero or less is skipped because it cannot be divided by.
                if (peak > 0) dd = Math.Max(dd, (peak - e) / peak * 100);
            }
            return dd;
        }

        public static List<double> DailyReturns(double startEquity, List<double> equity)
        {
            var list = new List<double>();
            double previous = startEquity;
            foreach (var e in equity)
            {
                // The first return is measured against startEquity, so there is one return per
                // equity value. A zero predecessor gives 0 instead of infinity.
                list.Add(previous != 0 ? e / previous - 1 : 0);
                previous = e;
            }
            return list;
        }

        /// <summary>Return in percent of each period (year or month key) from the last equity of the period before.</summary>
        public static List<KeyValuePair<DateTime, double>> PeriodReturns(double startEquity, List<DateTime> dates, List<double> equity, bool monthly)
        {
            var list = new List<KeyValuePair<DateTime, double>>();
            double previous = startEquity;
            for (int i = 0; i < dates.Count; i++)
            {
                // A date closes its period when the next date lies in another month (monthly) or
                // another year, or when it is the last date. The || short-circuits before dates[i
                // + 1] is read on the last date.
                bool last = i == dates.Count - 1 || (monthly ? dates[i + 1].Month != dates[i].Month || dates[i + 1].Year != dates[i].Year : dates[i + 1].Year != dates[i].Year);
                if (!last) continue;
                // The key is the first of the month, or 1 January for yearly periods. Example:
                // previous 100000 and a closing equity of 110000 give 10.
                list.Add(new KeyValuePair<DateTime, double>(new DateTime(dates[i].Year, monthly ? dates[i].Month : 1, 1), previous != 0 ? (equity[i] / previous - 1) * 100 : 0));
                previous = equity[i];
            }
            return list;
        }

        public static double Correlation(List<double> a, List<double> b)
        {
            // Only the first n items of each list are paired. Fewer than two pairs, or a flat
            // series, gives 0 instead of the Pearson coefficient.
            int n = Math.Min(a.Count, b.Count);
            if (n < 2) return 0;
            double ma = a.Take(n).Average(), mb = b.Take(n).Average(), cov = 0, va = 0, vb = 0;
            for (int i = 0; i < n; i++)
            {
                cov += (a[i] - ma) * (b[i] - mb);
                va += (a[i] - ma) * (a[i] - ma);
                vb += (b[i] - mb) * (b[i] - mb);
            }
            return va > 0 && vb > 0 ? cov / Math.Sqrt(va * vb) : 0;
        }
    }
}
