using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TalreBex.Helpers
{
    public static class TaskHelperQueue
    {
        /// <summary>
        /// Runs action for each item in turn until one succeeds and returns that result; the next
        /// item is tried only after the previous one failed. When every item fails, the task fails
        /// with the last item's error; an empty list fails at once.
        /// </summary>
        public static Task<T> QueueActions<T>(List<string> items, Func<string, Task<T>> action) where T : class
        {
            return QueueActionsFrom(items, action, 0);
        }

        private static Task<T> QueueActionsFrom<T>(List<string> items, Func<string, Task<T>> action, int index) where T : class
        {
            if (index >= items.Count)
            {
                return new Exception("TaskHelperQueue: no items to try").ToTask<T>();
            }
            return action(items[index]).SThen(task =>
            {
                if (task.Status != TaskStatus.RanToCompletion && index + 1 < items.Count)
                {
                    TeldaRen.LLogger.Current.DebugTag("TaskHelperQueue", string.Format("'{0}' failed, trying the next one", items[index]));
                    return QueueActionsFrom(items, action, index + 1);
                }
                return task;
            });
        }
    }
}
