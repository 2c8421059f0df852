/*
 * Resamples a list of per-period percent changes held in InputEquity to see how drawdown and
 * compound growth spread across alternative sequences. GetIterationsRun drives the process. For
 * each iteration it draws a seed from one master Random, and GetOneRun either shuffles the changes
 * or samples them with replacement. CombineIntoOutputValues then compounds them into an equity
 * path, which GetDD and GetCAGR score. After the loop it fills StatisticsAfterRun with averages,
 * extremes, medians and the ruin rate, then appends the unresampled sequence to rank it against
 * the runs. InputEquity and Years must be set before GetIterationsRun.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace CyneVex.util
{
    public class MonteCarlo
    {
        List<IterationMonteCarlo> iterationsStatistics = new List<IterationMonteCarlo>();
        List<float> inputEquity;

        MonterCarloStatistics statisticsAfterRun;
        int iterations = 2000;
        /// <summary>
        /// When true, each run uses every change exactly once in a new order; when false, it
        /// samples the changes with replacement.
        /// </summary>
        bool isReordering = true;
        int duration = 100;

        object lockObject = new object();

        public int Iterations { get => iterations; set => iterations = value; }

        public int Duration { get => duration; set => duration = value; }
        public bool IsReordering { get => isReordering; set => isReordering = value; }
        
        public List<float> InputEquity { get => inputEquity; set => inputEquity = value; }

        public float Years { get; set; }
        public List<IterationMonteCarlo> IterationsStatistics => iterationsStatistics;
        public MonterCarloStatistics StatisticsAfterRun => statisticsAfterRun;

        /// <summary>
        /// Splits the series into blocks of blockDuration values and returns each block's percent
        /// change from its first to its last value. Example with 250 values in blocks of 100:
        /// blocks start at 0, 100 and 200, and the last block ends at index 249. Block 0 ends at 99
        /// and block 1 starts at 100, so the step between two blocks is in neither. A block whose
        /// first value is 0 yields infinity or NaN.
        /// </summary>
        public List<float> NormalizeInput(List<float> inputValues, int blockDuration)
        {
            List<float> normalize = new List<float>();
            // j counts the full blocks; a blockDuration of 0 throws DivideByZeroException here.
            var j = inputValues.Count / blockDuration;
            List<int> indexNormalize = new List<int>();
            for (int i = 0; i < j; i++)
            {
                indexNormalize.Add(i * blockDuration);
            }
            if ((int)(((float)inputValues.Count / (float)blockDuration - j) * blockDuration) > 0)
            {
                indexNormalize.Add(j * blockDuration);
                j++;
            }
            foreach (var index in indexNormalize)
            {
                var first = inputValues[index];
                // A block that would run past the end is clamped to the final element.
                int indexLast = blockDuration + index > inputValues.Count() ? inputValues.Count() - 1 : blockDuration + index - 1;
                var last = inputValues[indexLast];
                var value = 100 * (last - first) / first;
                normalize.Add(value);
            }
            return normalize;
        }

        /// <summary>
        /// Each value is a percent change applied to the current equity. For example, starting at
        /// 1000, changes of 10 and -50 give 1100 and then 550. Once equity drops below zero,
        /// isRuined stays true and that point and every later one are 0; for example, a change of
        /// -150 from 1000 gives -500 and is recorded as 0.
        /// </summary>
        public List<float> CombineIntoOutputValues(List<float> inputValues, float startingEquity, out bool isRuined)
        {
            List<float> outupt = new List<float>();
            isRuined = false;

            var iterationEquity = startingEquity;
            for (int i = 0; i < inputValues.Count(); i++)
            {
                iterationEquity = iterationEquity + (inputValues[i] * iterationEquity / 100f);

                if (iterationEquity < 0 || isRuined)
                {
                    isRuined = true;
                    outupt.Add(0);
                }

                else
                {
                    outupt.Add(iterationEquity);
                }
            }
            return outupt;
        }
        public List<float> GetOneRun(int seed, float startingEquity, out bool isRuined)
        {
            List<float> outputEquity = new List<float>();
            Random random = new Random(seed);
            isRuined = false;
            // Returns null when InputEquity is unset, and GetIterationsRun skips such runs.
            if (inputEquity == null) return null;

            if (isReordering)
            {
                lock (lockObject)
                {
                    // Each element gets a random key in 0..Count-1 and the list is sorted by it.
                    // OrderBy is stable, so elements that draw the same key keep their input
                    // order.
                    outputEquity = inputEquity.OrderBy(x => random.Next(inputEquity.Count())).ToList();
                }

            }
            else
            {
                // Draws Count indices with replacement, so some changes repeat and others are left
                // out of the run.
                for (int i = 0; i < inputEquity.Count(); i++)
                {
                    lock (lockObject)
                    {
                        var index = random.Next(inputEquity.Count());
                        outputEquity.Add(inputEquity[index]);
                    }
                }
            }

            outputEquity = CombineIntoOutputValues(outputEquity, startingEquity, out isRuined);
            return outputEquity;
        }

        /// <summary>
        /// Returns the deepest drop below the running peak as a negative percent, or 0 if the
        /// series never falls. For example, 100, 120, 90 gives 100*(90-120)/120 = -25. A ruined run
        /// ends in zeros and gives -100, and an empty list throws at the first index.
        /// </summary>
        public static float GetDD(List<float> iterationEquity)
        {
            var dd = 0f;
            var maxEquity = iterationEquity[0];

            foreach (var equity in iterationEquity)
            {
                if (equity >= maxEquity)
                {
                    maxEquity = equity;
                    continue;
                }
                var currentDD = 100 * (equity - maxEquity) / maxEquity;
                dd = dd > currentDD ? currentDD : dd;
            }
            return dd;
        }
        /// <summary>
        /// The middle of the sorted values, or the mean of the two middle ones for an even count.
        /// </summary>
        private static float Median(IEnumerable<float> values)
        {
            var sorted = values.OrderBy(x => x).ToList();
            // With four sorted values this averages indexes 1 and 2; with five it averages index 2
            // with itself. An empty input throws ArgumentOutOfRangeException.
            return (sorted[(sorted.Count - 1) / 2] + sorted[sorted.Count / 2]) / 2;
        }
        private float GetCAGR(List<float> iterationEquity)
        {
            // Measures from the first point of the run, which is the equity after the first
            // compounded step, to the last point, over Years. A run that ends at 0 gives -100.
            return StatisticsRollingCAGR.GetCurrentCAGR(iterationEquity[0], iterationEquity[iterationEquity.Count - 1], Years);
        }

        private static int GetNextInt32(RNGCryptoServiceProvider rnd)
        {
            byte[] randomInt = new byte[4];
            rnd.GetBytes(randomInt);
            return Convert.ToInt32(randomInt[0]);
        }
        public void GetIterationsRun(int seed, float startingEquity)
        {
            Random random = new Random(seed);
            // Results from any earlier call are cleared, so each call holds only its own runs.
            iterationsStatistics.Clear();

            for (int i = 0; i < iterations; i++)
            {
                bool isRuined = false;
                var equityRun = GetOneRun(random.Next(), startingEquity, out isRuined);
                if (equityRun == null || equityRun.Count <= 0) continue;

                IterationMonteCarlo iterationStat = new IterationMonteCarlo();
                iterationStat.DD = GetDD(equityRun);
                iterationStat.CAGR = GetCAGR(equityRun);
                iterationStat.IsRuined = isRuined;
                iterationsStatistics.Add(iterationStat);
            }

            // Stored DD values are zero or negative, so they are negated to report drawdowns as
            // positive numbers, which makes MinDD the shallowest and MaxDD the deepest. These
            // aggregates throw InvalidOperationException if no run was recorded.
            statisticsAfterRun.AverageDD = -iterationsStatistics.Select(x => x.DD).Average();
            // A CAGR whose text is "NaN" counts as -100 in every CAGR figure.
            statisticsAfterRun.AverageCAGR = iterationsStatistics.Select(x => x.CAGR.ToString()=="NaN"? -100f : x.CAGR).Average();
            statisticsAfterRun.MinDD = -iterationsStatistics.Select(x => x.DD).Max();
            statisticsAfterRun.MaxDD = -iterationsStatistics.Select(x => x.DD).Min();
            statisticsAfterRun.MedianDD = Median(iterationsStatistics.Select(x => -x.DD));
            statisticsAfterRun.MaxCAGR = iterationsStatistics.Select(x => x.CAGR.ToString() == "NaN" ? -100f : x.CAGR).Max();
            statisticsAfterRun.MinCAGR = iterationsStatistics.Select(x => x.CAGR.ToString() == "NaN" ? -100f : x.CAGR).Min();
            statisticsAfterRun.MedianCAGR = Median(iterationsStatistics.Select(x => x.CAGR.ToString() == "NaN" ? -100f : x.CAGR));
            // The worst CAGR is paired with the deepest drawdown and the best with the shallowest;
            // a MinDD of 0 makes MaxMAR infinite or NaN.
            statisticsAfterRun.AverageMAR = statisticsAfterRun.AverageCAGR / statisticsAfterRun.AverageDD;
            statisticsAfterRun.MinMAR = statisticsAfterRun.MinCAGR / statisticsAfterRun.MaxDD;
            statisticsAfterRun.MaxMAR = statisticsAfterRun.MaxCAGR / statisticsAfterRun.MinDD;
            statisticsAfterRun.RuinedPercent = 100 * ((float)iterationsStatistics.Where(x => x.IsRuined).Count() / (float)iterationsStatistics.Count());

            IterationMonteCarlo iterationStatOriginal = new IterationMonteCarlo();
            bool isOriginalRuined = false;

            // The original order is scored the same way and appended, so the list now holds one
            // more entry than there were recorded runs.
            var originalEquity = CombineIntoOutputValues(inputEquity, startingEquity, out isOriginalRuined);
            iterationStatOriginal.DD = GetDD(originalEquity);
            iterationStatOriginal.CAGR = GetCAGR(originalEquity);
            iterationStatOriginal.IsRuined = isOriginalRuined;
            iterationsStatistics.Add(iterationStatOriginal);

            // Sorts ascending, takes the index of the first entry equal to the original's value,
            // multiplies by 100 and divides by iterations + 1. For example, with 2000 iterations
            // and the original at index 1500, the result is 100*1500/2001, about 74.96.
            statisticsAfterRun.CurrentCAGRPercentile = (float)(100 * iterationsStatistics.OrderBy(x => x.CAGR).Select((x, index) => new { test = x.CAGR.Equals(iterationStatOriginal.CAGR), value = index }).Where(x => x.test).Select(x => x.value).First()) / (float)(iterations + 1);
            statisticsAfterRun.CurrentMaxDDPercentile = (float)(100 * iterationsStatistics.OrderBy(x => x.DD).Select((x, index) => new { test = x.DD.Equals(iterationStatOriginal.DD), value = index }).Where(x => x.test).Select(x => x.value).First()) / (float)(iterations + 1);
            // This ratio divides by the stored, signed DD, not by the negated value used for
            // AverageMAR.
            statisticsAfterRun.CurrentMARPercentile = (float)(100 * iterationsStatistics.OrderBy(x => x.CAGR / x.DD).Select((x, index) => new { test = (x.CAGR / x.DD).Equals(iterationStatOriginal.CAGR / iterationStatOriginal.DD), value = index }).Where(x => x.test).Select(x => x.value).First()) / (float)(iterations + 1);
        }
    }
}
