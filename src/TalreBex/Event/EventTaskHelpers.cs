/*
 * Chains an EventHub raise, without an argument, after a task. It hands back the original task so
 * its result or fault reaches the caller unchanged.
 */
using System.Threading.Tasks;

namespace TalreBex.Event
{
    public static class EventTaskHelpers
    {
        public static Task<T> UThenRaiseEvent<T>(this Task<T> task, string ev) where T : class 
        {
            return task.SThen(p =>
            {
                EventHub.Instance.RaiseEvent(ev);
                return p;
            });
        }

        public static Task UThenRaiseEvent(this Task task, string ev)
        {
            return task.SThenVoid(p =>
            {
                EventHub.Instance.RaiseEvent(ev);
                return task;
            });
        }
    }
}
