/*
 * Keeps the most recent Lookback bars in a queue, dropping the oldest once the queue is full, and
 * returns how many bars are held.
 */
using System;
using System.Collections.Generic;
using CyneVex.Models;

namespace CyneVex.Indicators
{
    [Serializable()]
    public class MovingWindowOHLC
    {
        private readonly Queue<StockDataStruct> queue = new Queue<StockDataStruct>();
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

        public Queue<StockDataStruct> InternalQueue
        {
            get { return queue; }
        }

        private StockDataStruct oldestIndicator;
        public int Run(StockDataStruct indicator)
        {
            int currentQueueCount = queue.Count;

            // The dropped bar stays in oldestIndicator until the next drop; while the queue is
            // short, nothing is dequeued.
            if (currentQueueCount == this.lookBack)
                oldestIndicator = queue.Dequeue();

            queue.Enqueue(indicator);

            isComplete = (queue.Count == lookBack);

            // With Lookback 3 the returns are 1, 2, 3, 3, and so on.
            return (queue.Count);

        }

    }
}
