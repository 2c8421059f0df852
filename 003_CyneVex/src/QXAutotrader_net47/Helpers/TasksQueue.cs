/*
 * Chains each added task onto the previous one, so a task starts only after the earlier one ends,
 * whether it finished, failed or was cancelled. The lock keeps two callers from chaining onto the
 * same predecessor. Each link runs through TaskManager.Run and is counted as background work.
 * Exceptions are caught and reported as Failed, so they never break the chain.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CyneVex.Helpers
{
    /// <summary>
    /// Runs the queued tasks one after another in the order they were added (the runs of all profiles share
    /// TWS and CyneVex), and reports each step through onTasksQueueEvent.
    /// </summary>
    public static class TasksQueue
    {
        public enum TasksQueueEventType
        {
            Added,
            Started,
            Finished,
            Cancelled,
            Failed
        }

        public delegate void TasksQueueEvent(TasksQueueEventType eventType, string message, object arguments);

        public static event TasksQueueEvent onTasksQueueEvent;

        /// <summary>
        /// Starting from a completed task lets the first added task run at once.
        /// </summary>
        private static Task last = Task.CompletedTask;
        private static readonly object queueLock = new object();

        public static Task AddTask(Func<Task> task, string label, CancellationToken cancellationToken = default)
        {
            // Added is raised outside the lock, so when callers race it can reach listeners in a
            // different order than the tasks are chained.
            Raise(TasksQueueEventType.Added, $"Task queued: {label}", label);

            lock (queueLock)
            {
                last = last.ContinueWith(_ => TaskManager.Run(async () =>
                {
                    // The token is checked only when the task's turn comes, and a task that has
                    // already started is not stopped by it.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        Raise(TasksQueueEventType.Cancelled, $"Task cancelled: {label}", label);
                        return;
                    }

                    Raise(TasksQueueEventType.Started, $"Task started: {label}", label);
                    try
                    {
                        await task();
                        Raise(TasksQueueEventType.Finished, $"Task finished: {label}", label);
                    }
                    catch (Exception ex)
                    {
                        // Failed passes the exception as its argument, whereas the other events
                        // pass the label.
                        Raise(TasksQueueEventType.Failed, $"Task failed: {label}: {ex.Message}", ex);
                    }
                })).Unwrap();
                // Unwrap makes last complete only when the inner async work ends, not merely when
                // it is started, which is what keeps queued tasks from overlapping.
                return last;
            }
        }

        private static void Raise(TasksQueueEventType eventType, string message, object arguments)
        {
            onTasksQueueEvent?.Invoke(eventType, message, arguments);
        }
    }
}
