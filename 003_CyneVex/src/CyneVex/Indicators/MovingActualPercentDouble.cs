/*
 * Same fractional-change window as MovingActualPercent, but in double precision. It reports 0
 * until the queue has been full once, then returns the change against the value LookBack inputs
 * back.
 */
using System;
using System.Collections.Generic;

namespace CyneVex.Indicators
{
    [Serializable()]
    public class MovingActualPercentDouble
    {
        private int lookBack = 1;
        private double currentAverage = 0.0;
        private double oldestIndicator = 0.0;
        private readonly Queue<double> queue = new Queue<double>();
        private double currentValue = 0.0;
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

        public double CurrentValue
        {
            get { return (this.currentValue); }
        }

        public Boolean IsComplete
        {
            get { return (this.isComplete); }
        }

        public double Run(double indicator)
        {
            int currentQueueCount = queue.Count;

            if (currentQueueCount == this.lookBack)
            {
                oldestIndicator = queue.Dequeue();
                // This first happens on call LookBack + 1 and then stays set. With LookBack 2 and
                // inputs 100, 110, 121 the outputs are 0, 0 and 0.21.
                isComplete = true;
            }   
            else
            {
                if (queue.Count == 0)
                    oldestIndicator = indicator;
                else
                    oldestIndicator = queue.Peek();
            }

            queue.Enqueue(indicator);
            // Division by an oldest value of 0 gives infinity or NaN, not an exception.
            currentAverage = ((indicator - oldestIndicator) / oldestIndicator);

            currentValue = currentAverage;

            if (!isComplete) currentValue = 0;

            return currentValue;
        }
    }
}
