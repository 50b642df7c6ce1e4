/*
 * Exposes the default SpicyPixel Unity task factory and scheduler. HttpLogProvider uses them to
 * start its upload coroutine.
 */
using System.Threading.Tasks;
using SpicyPixel.Threading.Tasks;

namespace TalreBex
{
    public static class UnityThread
    {
        public static TaskFactory Factory
        {
            get { return UnityTaskFactory.Default; }
        }
        public static TaskScheduler Scheduler
        {
            get { return UnityTaskScheduler.Default; }
        }
    }
}
