// Not a Unity API: the stand-in engine's frame loop, for the host and the tests. Each frame
// advances the simulated Time, runs the work posted for the main thread, Start, Update, the
// coroutines, LateUpdate and the due Destroys.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    /// <summary>Not a Unity API: the stand-in engine's frame loop, for the host and the tests.</summary>
    public static class FrameLoop
    {
        /// <summary>Simulated seconds a frame adds to Time.time/deltaTime.</summary>
        public static float FrameTime = 1f / 30;
        /// <summary>The host sets it: frames are paced with the wall clock.</summary>
        public static bool RealTime;

        private static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Object> destroys = new List<Object>();
        private static readonly SynchronizationContext context = new MainThreadContext();
        private static int stepThread = -1;

        internal static bool Quit;

        /// <summary>True on the thread running a frame, inside it.</summary>
        internal static bool OnMainThread
        {
            get { return stepThread == Thread.CurrentThread.ManagedThreadId; }
        }

        /// <summary>One frame: Time, main-thread queue, Starts, Update, coroutines, LateUpdate, destroys.</summary>
        public static void Step()
        {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            stepThread = Thread.CurrentThread.ManagedThreadId;
            try
            {
                Time.Advance(FrameTime);
                for (var count = posted.Count; count > 0 && posted.TryDequeue(out var action); count--)
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
                foreach (var b in behaviours.ToList().Where(b => b.Live && !b.Started && !b.IsDestroyed))
                {
                    b.Started = true;
                    b.Send("Start");
                }
                SendAll("Update");
                foreach (var c in coroutines.ToList())
                {
                    c.Step();
                }
                SendAll("LateUpdate");
                foreach (var due in destroys.ToList())
                {
                    destroys.Remove(due);
                    Object.DestroyImmediate(due);
                }
                behaviours.RemoveAll(b => b.IsDestroyed);
                coroutines.RemoveAll(c => c.Done);
            }
            finally
            {
                stepThread = -1;
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        private static void SendAll(string message)
        {
            foreach (var b in behaviours.ToList().Where(b => b.Live && b.Started && !b.IsDestroyed))
            {
                b.Send(message);
            }
        }

        /// <summary>Pumps frames until done() (true) or Application.Quit or maxSeconds of wall-clock time (false).</summary>
        public static bool RunUntil(Func<bool> done, float maxSeconds = 60)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                if (Quit || clock.Elapsed.TotalSeconds > maxSeconds)
                {
                    return false;
                }
                PacedStep();
            }
            return true;
        }

        /// <summary>Pumps frames for that much simulated time (or until Quit).</summary>
        public static void RunFor(float seconds)
        {
            for (var frames = Math.Round(seconds / FrameTime); frames > 0 && !Quit; frames--)
            {
                PacedStep();
            }
        }

        private static void PacedStep()
        {
            var clock = Stopwatch.StartNew();
            Step();
            var rest = FrameTime - clock.Elapsed.TotalSeconds;
            if (RealTime && rest > 0)
            {
                Thread.Sleep(TimeSpan.FromSeconds(rest));
            }
        }

        /// <summary>Thread-safe main-thread queue, run at the next Step.</summary>
        public static void Post(Action action)
        {
            posted.Enqueue(action);
        }

        /// <summary>A fresh engine for a test: no objects, queues or coroutines, Time at 0, no quit, PlayerPrefs of that folder.</summary>
        public static void Reset(string persistentDataPath)
        {
            foreach (var go in GameObject.AllRoots())
            {
                Object.DestroyImmediate(go);
            }
            posted.Clear();
            behaviours.Clear();
            coroutines.Clear();
            destroys.Clear();
            Time.Reset();
            Quit = false;
            Application.persistentDataPath = persistentDataPath;
            PlayerPrefs.Reload();
        }

        internal static void Register(MonoBehaviour behaviour)
        {
            behaviours.Add(behaviour);
        }

        internal static IEnumerable<MonoBehaviour> Behaviours()
        {
            return behaviours.Where(b => !b.IsDestroyed).ToList();
        }

        /// <summary>Runs it to its first wait now, then once a frame; `ended` (if given) hears how it ended.</summary>
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, Action<Exception> ended = null)
        {
            var coroutine = new Coroutine(owner, routine, ended);
            coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        internal static void StopCoroutines(Func<Coroutine, bool> which)
        {
            foreach (var c in coroutines.Where(c => !c.Done && which(c)).ToList())
            {
                c.Stop(new OperationCanceledException("The coroutine was stopped."));
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            destroys.Add(obj);
        }

        /// <summary>Sends async continuations of the main thread back to the frame loop.</summary>
        private sealed class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                FrameLoop.Post(() => d(state));
            }
        }
    }
}
