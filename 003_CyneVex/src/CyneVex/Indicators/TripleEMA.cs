/*
 * Chains three ExponentialMovingAverage stages, feeding each stage only once the one before it is
 * complete. The stages are combined as 3·E1 − 3·E2 + E3.
 */
using System;
using Newtonsoft.Json;

namespace CyneVex.Indicators
{
    [Serializable()]
    public class TripleEMA
    {
        private ExponentialMovingAverage emaN = new ExponentialMovingAverage();
        private ExponentialMovingAverage emaSmoothed1 = new ExponentialMovingAverage();
        private ExponentialMovingAverage emaSmoothed2 = new ExponentialMovingAverage();
        private float currentValue = 0.0f;

        public Int32 LookBack
        {
            get
            {
                return this.emaN.LookBack;
            }
            set
            {
                emaN.LookBack = value;
                emaSmoothed1.LookBack = value;
                emaSmoothed2.LookBack = value;
            }
        }

        public Boolean IsComplete
        {
            // Each stage completes LookBack − 1 calls after it starts. With LookBack 3 the stages
            // complete on calls 3, 5 and 7, so this becomes true on call 7.
            get { return (this.emaSmoothed2.IsComplete); }
        }

        public float CurrentValue
        {
            get { return (this.currentValue); }
        }

        public float Run(float indicator)
        {
            this.currentValue = emaN.Run(indicator);
            float emaSmoothed1 = emaN.IsComplete ? this.emaSmoothed1.Run(this.currentValue) : 0;
            // Before a later stage completes, it either returns 0 or is skipped, so outputs before
            // IsComplete mix only the stages that have started.
            float emaSmoothed2 = this.emaSmoothed1.IsComplete ? this.emaSmoothed2.Run(emaSmoothed1) : 0;

            //form it into 3 * EMA(n) - 3 * EMA(EMA(n) + EMA(EMA(EMA(n)
            this.currentValue = 3 * this.currentValue - 3 * emaSmoothed1 + emaSmoothed2;

            return this.currentValue;
        }
    }
}
