/*
 * Checks the rolling indicators by feeding short number sequences and comparing each output with
 * hand-worked values, then the price-type labels and the trading-day flags. Each test builds its
 * own indicator, so no state carries from one test to the next. RunAll feeds a list of inputs to
 * one stateful indicator and keeps every intermediate output, so a single assert can cover a whole
 * sequence.
 */
using System.Linq;
using CyneVex.Indicators;
using CyneVex.Models;
using Xunit;

namespace CyneVex.Tests
{
    public class IndicatorTests
    {
        /// <summary>
        /// ToArray evaluates Select in input order, so the indicator sees the values in sequence; a
        /// second call on the same indicator continues where the first stopped, which the EMA, DEMA
        /// and TEMA tests rely on.
        /// </summary>
        private static float[] RunAll(System.Func<float, float> run, params float[] inputs)
        {
            return inputs.Select(run).ToArray();
        }

        [Fact]
        public void MovingWindowSumsTheLastValues()
        {
            // With a lookback of 3 the fourth input pushes out the first: 2+3+4 = 9, and the queue
            // then holds only those three.
            var window = new MovingWindow { Lookback = 3 };
            Assert.Equal(1, window.Run(1));
            Assert.Equal(3, window.Run(2));
            Assert.Equal(6, window.Run(3));
            Assert.Equal(9, window.Run(4));
            Assert.Equal(new float[] { 2, 3, 4 }, window.InternalQueue.ToArray());
        }

        [Fact]
        public void MovingAverageAveragesPartialThenFullWindow()
        {
            var sma = new MovingAverage { LookBack = 3 };
            // 2/1, 6/2, 12/3, then (4+6+8)/3
            Assert.Equal(new float[] { 2, 3, 4, 6 }, RunAll(x => sma.Run(x), 2, 4, 6, 8));
            // CurrentSum is the sum of the held window, 4+6+8 = 18, not of all four inputs.
            Assert.Equal(18, sma.CurrentSum);
            Assert.True(sma.IsComplete);
        }

        [Fact]
        public void EmaSeedsWithTheAverageOfTheFirstLookbackInputs()
        {
            // alpha = 2/(1+3) = 0.5; seed (1+2+3)/3 = 2, then 2+0.5*(4-2) = 3, 4, 5
            var ema = new ExponentialMovingAverage { LookBack = 3 };
            // Outputs are 0 until the lookback-th input, and that call returns the seed itself.
            Assert.Equal(new float[] { 0, 0, 2 }, RunAll(x => ema.Run(x), 1, 2, 3));
            Assert.True(ema.IsComplete);
            Assert.Equal(new float[] { 3, 4, 5 }, RunAll(x => ema.Run(x), 4, 5, 6));
        }

        [Fact]
        public void DemaFollowsARampWithoutLag()
        {
            // E1 = 0,0,2,3,4,5,6; E2 starts on E1's complete values 2,3,4 -> 3, then 4, 5.
            // 2*E1 - E2 = 5, 6, 7 on calls 5 to 7.
            var dema = new DoubleEMA { LookBack = 3 };
            // After four calls E2 has only two complete E1 values, from calls 3 and 4, so it has
            // not seeded and the DEMA is not yet complete.
            RunAll(x => dema.Run(x), 1, 2, 3, 4);
            Assert.False(dema.IsComplete);
            Assert.Equal(new float[] { 5, 6, 7 }, RunAll(x => dema.Run(x), 5, 6, 7));
            Assert.True(dema.IsComplete);
        }

        [Fact]
        public void TemaFollowsARampWithoutLag()
        {
            // E1 = ..,6,7,8; E2 = ..,5,6,7; E3 seeds from E2's 3,4,5 -> 4, then 5, 6.
            // 3*E1 - 3*E2 + E3 = 7, 8, 9 on calls 7 to 9.
            var tema = new TripleEMA { LookBack = 3 };
            // After six calls E3 has only E2's values from calls 5 and 6, one short of its seed,
            // so the TEMA is still incomplete.
            RunAll(x => tema.Run(x), 1, 2, 3, 4, 5, 6);
            Assert.False(tema.IsComplete);
            Assert.Equal(new float[] { 7, 8, 9 }, RunAll(x => tema.Run(x), 7, 8, 9));
            Assert.True(tema.IsComplete);
        }

        [Fact]
        public void StdevIsThePopulationDeviationOfTheWindow()
        {
            var stdev = new STDEV { LookBack = 3 };
            var values = RunAll(x => stdev.Run(x), 2, 4, 4);
            // A single value has no spread, so the first output is 0.
            Assert.Equal(0, values[0]);
            Assert.Equal(1, values[1], 4);                        // mean 3, E[x²] 10
            Assert.Equal(System.Math.Sqrt(8.0 / 9), values[2], 4); // mean 10/3, E[x²] 12
            // PreviousValue holds the output of the call before the last (1), not the latest
            // √(8/9).
            Assert.Equal(1, stdev.PreviousValue, 4);
        }

        [Fact]
        public void StdevDownsideClipsPositiveInputsBeforeBothAverages()
        {
            // -1, 3 -> -1, 0: mean -0.5, E[x²] 0.5, variance 0.25
            var stdev = new STDEV { LookBack = 2 };
            stdev.Run(-1, true);
            // The result is the square root of that variance, √0.25 = 0.5.
            Assert.Equal(0.5, stdev.Run(3, true), 4);
        }

        [Fact]
        public void MovingWindowOhlcKeepsTheLastBars()
        {
            var window = new MovingWindowOHLC { Lookback = 2 };
            // Run returns how many bars are held, which stops growing at the lookback of 2.
            var counts = new[] { 1f, 2f, 3f }.Select(c => window.Run(new StockDataStruct { closePrice = c })).ToArray();
            Assert.Equal(new[] { 1, 2, 2 }, counts);
            Assert.Equal(new float[] { 2, 3 }, window.InternalQueue.Select(b => b.closePrice).ToArray());
        }

        [Fact]
        public void MovingActualPercentMeasuresChangeFromTheOldestHeld()
        {
            var percent = new MovingActualPercent { LookBack = 2 };
            // Each output compares the input with the oldest value held: 100 against itself gives
            // 0, 110 against 100 gives 0.1 before the window is full, and 133.1 against 110 gives
            // 0.21. Rounding to 4 places absorbs float error.
            var values = RunAll(x => percent.Run(x), 100, 110, 121, 133.1f);
            Assert.Equal(new[] { 0, 0.1, 0.21, 0.21 }, values.Select(v => System.Math.Round(v, 4)).ToArray());
        }

        [Fact]
        public void MovingActualPercentDoubleIsZeroUntilTheWindowHasFilled()
        {
            // Unlike the float version, this one returns 0 until the window of two has filled and
            // compares each later input with the value two steps back.
            var percent = new MovingActualPercentDouble { LookBack = 2 };
            Assert.Equal(0, percent.Run(100));
            Assert.Equal(0, percent.Run(110));
            Assert.False(percent.IsComplete);
            Assert.Equal(0.21, percent.Run(121), 10);   // 121 against 100
            Assert.Equal(0.21, percent.Run(133.1), 10); // 133.1 against 110
            Assert.True(percent.IsComplete);
        }

        [Fact]
        public void PriceLabelsMapBothWays()
        {
            // Every one of the four basic types must survive the round trip from label to type.
            foreach (var type in new[] { TradePriceType.Close, TradePriceType.High, TradePriceType.Low, TradePriceType.Open })
                Assert.Equal(type, ReferencePrice.ConvertTextToReferencePrice(TradePriceTypeString.GetPriceTypeString(type)));
            // "Mid-Price" maps to Medium, which the loop does not cover.
            Assert.Equal(TradePriceType.Medium, ReferencePrice.ConvertTextToReferencePrice("Mid-Price"));
            // A null label falls back to Close.
            Assert.Equal(TradePriceType.Close, ReferencePrice.ConvertTextToReferencePrice(null));
            // An unknown enum value gives an empty label.
            Assert.Equal("", TradePriceTypeString.GetPriceTypeString((TradePriceType)99));
        }

        [Fact]
        public void NoDayIsValidToTradeUntilSet()
        {
            // The initializer sets only Wednesday, so every other day stays false.
            var days = new DaysValidToTrade { Wednesday = true };
            Assert.Equal(new[] { false, false, true, false, false },
                new[] { days.Monday, days.Tuesday, days.Wednesday, days.Thursday, days.Friday });
        }
    }
}
