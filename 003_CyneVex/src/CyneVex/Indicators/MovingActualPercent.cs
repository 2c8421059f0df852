/*
 * Returns the fractional change from the value LookBack inputs back, or from the oldest value kept
 * while fewer inputs have arrived. IsComplete is always true, so early outputs are not flagged.
 */
using System;
using System.Collections.Generic;

namespace CyneVex.Indicators
{
    [Serializable()]
    public class MovingActualPercent
    {
        private int lookBack = 1;
        private float currentAverage = 0.0f;
        private float oldestIndicator = 0;
        private readonly Queue<float> queue = new Queue<float>();
        private float currentValue = 0.0f;

        public Int32 LookBack
        {
            get
            {
                return this.lookBack;
            }
            set
            {
                lookBack = value;
            }
        }

        public float CurrentValue
        {
            get { return (this.currentValue); }
        }

        public Boolean IsComplete
        {
            get { return (true); }
        }

        public float Run(float indicator)
        {
            int currentQueueCount = queue.Count;

            if (currentQueueCount == this.lookBack)
                oldestIndicator = queue.Dequeue();
            else
            {
                if (queue.Count == 0)
                    oldestIndicator = indicator;
                else
                    oldestIndicator = queue.Peek();
            }

            queue.Enqueue(indicator);
            // Example with LookBack 2: inputs 100, 110, 121 give 0, 0.1 and (121 − 100) / 100 =
            // 0.21. An oldest value of 0 yields infinity or NaN rather than an exception.
            currentAverage = ((indicator - oldestIndicator) / oldestIndicator);

            currentValue = currentAverage;

            return currentValue;
        }
    }
}
