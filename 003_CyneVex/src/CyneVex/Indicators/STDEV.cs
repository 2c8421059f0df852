/*
 * Computes a rolling standard deviation as the square root of the windowed mean of squares minus
 * the squared windowed mean. Both windows are sized by LookBack.
 */
using System;

namespace CyneVex.Indicators
{
    [Serializable()]
    public class STDEV
    {
        private int lookBack = 1;
        private float currentValue = 0.0f;
        private float previousValue = 0.0f;
        private MovingAverage maMeans = new MovingAverage() { LookBack = 1 };
        private MovingAverage maSquaredPrice = new MovingAverage() { LookBack = 1 };
        private bool isComplete = false;

        public bool IsComplete
        {
            get { return isComplete; }
        }

        public Int32 LookBack
        {
            get
            {
                return this.lookBack;
            }
            set
            {
                this.lookBack = value;
                this.maMeans.LookBack = value;
                this.maSquaredPrice.LookBack = value;
            }
        }

        public float CurrentValue
        {
            get { return (this.currentValue); }
        }

        public float PreviousValue
        {
            get { return (this.previousValue); }
        }

        public float Run(float indicator, bool dontIncludePositive = false)
        {
            // Clipping positive inputs to 0 gives a downside-style deviation, as used by
            // Sortino-type measures. Both averages take the clipped value.
            if (dontIncludePositive && indicator  > 0) indicator = 0;

            float lastMA = this.maMeans.Run(indicator);

            // Completion follows the mean's window only; values are still produced during warm-up,
            // averaged over the inputs seen so far.
            isComplete = maMeans.IsComplete;


            float ma = this.maSquaredPrice.Run(indicator * indicator);
            if (ma < 0) ma = 0;


            this.previousValue = this.currentValue;
            
            // Rounding can make the mean of squares fall slightly below the squared mean, and this
            // guard then returns 0 instead of NaN from a negative root. Example: inputs 1 and 3
            // give 5 − 2² = 1, so the result is 1.
            if (ma > lastMA * lastMA)
                this.currentValue = (float)Math.Sqrt(ma - lastMA * lastMA);
            else
                this.currentValue = 0;

            return (currentValue);

        }
    }
}
