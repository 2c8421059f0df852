using System;
using Newtonsoft.Json;

namespace CyneVex.Indicators
{
    /// <summary>
    /// Double EMA: 2*EMA(x) - EMA(EMA(x)), with both stages sharing one Lookback.
    /// </summary>
    [Serializable()]
    public class DoubleEMA
    {
        private ExponentialMovingAverage emaN = new ExponentialMovingAverage();
        private ExponentialMovingAverage emaSmoothed = new ExponentialMovingAverage();
        private float currentValue = 0.0f;

        public Int32 LookBack
        {
            get
            {
                return this.emaN.LookBack;
            }
            set
            {
                // Both stages must get the same period. The setter keeps them in step.
                emaN.LookBack = value;
                emaSmoothed.LookBack = value;
            }
        }

        public Boolean IsComplete
        {
            // Completion follows the second stage, which is fed only complete first-stage values,
            // so it fills Lookback - 1 samples after the first one does.
            get { return (this.emaSmoothed.IsComplete); }
        }

        public float CurrentValue
        {
            get { return (this.currentValue); }
        }

        public float Run(float indicator)
        {
            this.currentValue = emaN.Run(indicator);
            float emaSmoothed = emaN.IsComplete ? this.emaSmoothed.Run(this.currentValue) : 0;
            //form it into 2 * EMA(n) - EMA(EMA(n)
            this.currentValue = 2 * this.currentValue - emaSmoothed;

            return this.currentValue;
        }
    }
}
