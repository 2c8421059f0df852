/*
 * Keeps the last Lookback inputs and returns their running sum, updated by adding the new input
 * and subtracting the one that falls out.
 */
using System;
using System.Collections.Generic;

namespace CyneVex.Indicators
{
    [Serializable()]
    public class MovingWindow
    {
        private readonly Queue<float> queue = new Queue<float>();
        private int lookBack = 1;
        private bool isComplete = false;
        public Int32 Lookback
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
        public Boolean IsComplete
        {
            get { return (this.isComplete); }
        }

        /// <summary>
        /// Returns the live queue; edits made through it are not reflected in the running sum.
        /// </summary>
        public Queue<float> InternalQueue
        {
            get { return queue; }
        }

        private float counter = 0.0f;
        private float oldestIndicator = 0;
        public float Run(float indicator)
        {
            int currentQueueCount = queue.Count;

            if (currentQueueCount == this.lookBack)
                oldestIndicator = queue.Dequeue();
            else
                oldestIndicator = 0.0F;

            queue.Enqueue(indicator);
            // Example with Lookback 2: inputs 1, 2, 3 return 1, 3 and 5, and IsComplete becomes
            // true on the second call.
            counter = counter + indicator - oldestIndicator;

            isComplete = (queue.Count == lookBack);

            return counter;

        }

    }
}
