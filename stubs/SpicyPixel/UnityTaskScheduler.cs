// Replacement for SpicyPixel.Threading.Tasks' Unity scheduler and factory (the library is not
// here): tasks run on the main-thread queue of the stand-in engine's frame loop.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace SpicyPixel.Threading.Tasks
{
    /// <summary>Runs tasks on the Unity main thread, at the next frame (or at once when already there and asked to inline).</summary>
    public sealed class UnityTaskScheduler : TaskScheduler
    {
        public static new readonly UnityTaskScheduler Default = new UnityTaskScheduler();

        private UnityTaskScheduler()
        {
        }

        protected override void QueueTask(Task task)
        {
            FrameLoop.Post(() => TryExecuteTask(task));
        }

        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            return FrameLoop.OnMainThread && TryExecuteTask(task);
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            return Enumerable.Empty<Task>();
        }
    }

    /// <summary>The task factory of the Unity main thread.</summary>
    public static class UnityTaskFactory
    {
        public static readonly TaskFactory Default = new TaskFactory(UnityTaskScheduler.Default);
    }
}
