/*
 * Computes an exponential moving average that stays 0 until LookBack inputs have arrived and seeds
 * itself with their simple average. After that it blends each new input in with weight Smoothing /
 * (1 + LookBack). The weights are stored when LookBack is set, and the running sum and counter
 * advance from the first Run, so LookBack must be set before the first Run.
 */
using System;

namespace CyneVex.Indicators
{
    [Serializable()]
    public class ExponentialMovingAverage
    {
        private float smoothing = 2.0F;
        private int lookBack = 1;
        private float smaSum = 0.0F;
        private int counter = 0;
        private float currentValue = 0.0F;
        private float currDay = 0.0F;
        private float prevDay = 0.0F;
        private bool isComplete = false;
        private MovingAverage ma = new MovingAverage();


        public float Smoothing
        {
            get
            {
                return (this.smoothing);
            }
            set
            {
                this.smoothing = value;
            }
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
                // Example: Smoothing 2 and LookBack 3 give currDay 0.5 and prevDay 0.5. Changing
                // Smoothing alone later does not refresh these weights; they are only recomputed
                // here and in the constructor.
                this.currDay = this.smoothing / (1 + value);
                this.prevDay = 1 - this.currDay;
                ma.LookBack = value;
            }
        }

        public float CurrentValue
        {
            get { return (this.currentValue); }
        }

        public Boolean IsComplete
        {
            get { return (this.isComplete); }
        }

        public ExponentialMovingAverage()
        {
            currDay = this.smoothing / (1 + this.lookBack);
            prevDay = 1 - this.currDay;
        }

        /// <summary>
        /// Returns 0 for the first n-1 calls. The n-th call outputs the seed, the simple average
        /// of the first n inputs.
        /// </summary>
        public float Run(float indicator)
        {
            if (this.counter < this.lookBack)
            {
                this.smaSum += indicator;
                this.currentValue = 0;
            }

            if (counter == this.lookBack - 1)
            {
                this.currentValue = ((float)this.smaSum / this.lookBack);
                this.isComplete = true;
            }

            if (this.counter >= this.lookBack)
            {
                // After the seed, each step moves the value a fraction currDay toward the input.
                // With LookBack 3 and inputs 1, 2, 3 the seed is 2, and a fourth input of 6 gives
                // 2 + 0.5 × (6 − 2) = 4.
                this.currentValue = this.currentValue + this.currDay * (indicator - this.currentValue);
            }
            this.counter++;

            return this.currentValue;
        }
    }
}
