/*
 * Keeps a running sum over the last LookBack inputs and divides it by how many inputs are held, so
 * warm-up outputs average fewer values. IsComplete turns true once the window is full.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CyneVex.Indicators
{
    [Serializable()]
    public class MovingAverage
    {
        private int lookBack = 1;
        private float currentAverage = 0.0f;
        private float oldestIndicator = 0;
        private readonly Queue<float> queue = new Queue<float>();
        private float currentValue = 0.0f;
        private bool isComplete = false;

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
        public float CurrentSum
        {
            // Despite the name, this returns the window's running sum, not an average.
            get { return (this.currentAverage); }
        }

        public Int32 Count
        {
            get { return queue.Count; }
        }

        public Boolean IsComplete
        {
            get { return (this.isComplete); }
        }

        /// <summary>
        /// Exposes the live queue; changing its contents outside Run leaves the running sum out of
        /// step with it.
        /// </summary>
        public Queue<float> InternalQueue
        {
            get { return queue; }
        }

        public float Run(float indicator, bool lessN = false)
        {
            int currentQueueCount = queue.Count;

            if (currentQueueCount == this.lookBack)
                oldestIndicator = queue.Dequeue();
            else
                oldestIndicator = 0.0F;

            queue.Enqueue(indicator);
            currentAverage = currentAverage + indicator - oldestIndicator;

            isComplete = (queue.Count == lookBack);

            int denominator = (isComplete) ? lookBack : currentQueueCount + 1;
            // lessN divides by one fewer value. With LookBack 3 and inputs 2, 4, 6, the
            // full-window result is 12 / 2 = 6 instead of 4. On the very first call it divides by
            // 0.
            if(lessN)
                denominator--;

            currentValue = currentAverage / ((float)denominator);

            return currentValue;
        }
    }
}
