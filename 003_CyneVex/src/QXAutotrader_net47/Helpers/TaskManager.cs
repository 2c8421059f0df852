using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace CyneVex.Helpers
{
    /// <summary>
    /// Starts background work like Task.Run and keeps count of what is still running, so the window can show
    /// "Background Tasks: n"; also holds the named timers of running tasks (by config name) so that they can
    /// be stopped on cancel.
    /// </summary>
    public static class TaskManager
    {
        private static readonly ConcurrentDictionary<int, Task> running = new ConcurrentDictionary<int, Task>();

        public static ConcurrentDictionary<string, Timer> _timers = new ConcurrentDictionary<string, Timer>();

        public static event Action<Task> TaskRunEvent;
        public static event Action<Task> TaskFinishEvent;

        public static Task Run(Action action) => Track(Task.Run(action));

        public static Task<T> Run<T>(Func<T> function) => Track(Task.Run(function));

        public static Task Run(Func<Task> function) => Track(Task.Run(function));

        public static Task<T> Run<T>(Func<Task<T>> function) => Track(Task.Run(function));

        /// <summary>
        /// Counts a task that was started elsewhere until it ends.
        /// </summary>
        public static Task<T> Wait<T>(Task<T> task) => Track(task);

        public static int getTasksCount() => running.Count;

        public static void StopTimer(string name)
        {
            if (name != null && _timers.TryRemove(name, out Timer timer))
                timer.Dispose();
        }

        public static void StopAllTimers()
        {
            foreach (var name in _timers.Keys)
                StopTimer(name);
        }

        private static TTask Track<TTask>(TTask task) where TTask : Task
        {
            running[task.Id] = task;
            TaskRunEvent?.Invoke(task);
            task.ContinueWith(t =>
            {
                running.TryRemove(t.Id, out _);
                TaskFinishEvent?.Invoke(t);
            }, TaskContinuationOptions.ExecuteSynchronously);
            return task;
        }
    }
}
