// Replacement for SpicyPixel.Threading.Tasks' fiber extensions (the library is not here): a
// coroutine started as a task runs on the stand-in engine's frame loop (through a hidden
// GameObject) and ends its task: done, faulted with what it threw, or cancelled when stopped.
using System;
using System.Collections;
using System.Threading.Tasks;
using UnityEngine;

namespace SpicyPixel.Threading.Tasks
{
    /// <summary>Starts coroutines as tasks.</summary>
    public static class FiberTaskExtensions
    {
        private static FiberRunner runner;

        /// <summary>The hidden object whose coroutines the fibers are (made again after a FrameLoop.Reset destroyed it).</summary>
        private sealed class FiberRunner : MonoBehaviour
        {
        }

        public static Task StartNew(this TaskFactory factory, IEnumerator coroutine)
        {
            return StartNew(factory, coroutine, UnityTaskScheduler.Default);
        }

        /// <summary>The fiber runs on the frame loop whatever the scheduler.</summary>
        public static Task StartNew(this TaskFactory factory, IEnumerator coroutine, TaskScheduler scheduler)
        {
            var tcs = new TaskCompletionSource<object>();
            Action start = () =>
            {
                if (runner == null)
                {
                    runner = new GameObject("SpicyPixel.FiberRunner").AddComponent<FiberRunner>();
                }
                FrameLoop.StartCoroutine(runner, coroutine, error =>
                {
                    if (error == null)
                    {
                        tcs.TrySetResult(null);
                    }
                    else if (error is OperationCanceledException)
                    {
                        tcs.TrySetCanceled();
                    }
                    else
                    {
                        tcs.TrySetException(error);
                    }
                });
            };
            if (FrameLoop.OnMainThread)
            {
                start();
            }
            else
            {
                FrameLoop.Post(start);
            }
            return tcs.Task;
        }
    }
}
