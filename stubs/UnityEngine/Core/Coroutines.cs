// Stand-in for UnityEngine's coroutine types (the engine is not here): YieldInstruction,
// WaitForSeconds, CustomYieldInstruction and Coroutine, which the frame loop steps each frame
// (yield null, seconds of simulated time, nested enumerators and coroutines, async operations).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Something a coroutine can yield to wait on.</summary>
    public class YieldInstruction
    {
        /// <summary>How long the yielding coroutine waits: while this answers true (null: one frame).</summary>
        internal virtual Func<bool> Waiter()
        {
            return null;
        }
    }

    /// <summary>Waits that many seconds of (simulated) game time.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        private readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }

        internal override Func<bool> Waiter()
        {
            var end = Time.time + seconds;
            return () => Time.time < end;
        }
    }

    /// <summary>Waits while keepWaiting is true.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    /// <summary>A running coroutine; yielding it waits until it ends.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private Func<bool> waiting;
        private int lastFrame = -1;

        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Routine;
        internal bool Done;
        /// <summary>Called once when it ends: null when it ran to its end, else what it threw (then not logged) or an OperationCanceledException when stopped.</summary>
        internal readonly Action<Exception> Ended;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, Action<Exception> ended)
        {
            Owner = owner;
            Routine = routine;
            Ended = ended;
            stack.Push(routine);
        }

        internal override Func<bool> Waiter()
        {
            return () => !Done;
        }

        /// <summary>Runs it to its next wait, once a frame.</summary>
        internal void Step()
        {
            if (Done || lastFrame == Time.frameCount || waiting != null && waiting())
            {
                return;
            }
            lastFrame = Time.frameCount;
            waiting = null;
            try
            {
                while (stack.Count > 0)
                {
                    var top = stack.Peek();
                    var more = top.MoveNext();
                    if (Done)
                    {
                        return;
                    }
                    if (!more)
                    {
                        stack.Pop();
                        continue;
                    }
                    var yielded = top.Current;
                    if (yielded is IEnumerator nested)
                    {
                        stack.Push(nested);
                        continue;
                    }
                    waiting = (yielded as YieldInstruction)?.Waiter();
                    break;
                }
            }
            catch (Exception e)
            {
                if (Ended == null)
                {
                    Debug.LogException(e, Owner);
                }
                Stop(e);
                return;
            }
            if (stack.Count == 0)
            {
                Stop(null);
            }
        }

        internal void Stop(Exception error)
        {
            if (Done)
            {
                return;
            }
            Done = true;
            stack.Clear();
            Ended?.Invoke(error);
        }
    }
}
