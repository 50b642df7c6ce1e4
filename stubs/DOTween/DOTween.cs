// Replacement for DOTween (DG.Tweening), the tweening library (not here): tweeners and sequences
// that move their values with the ease over Time.deltaTime, stepped each frame by a hidden
// updater object made on first use; loops, delays, relative and speed-based tweens, callbacks,
// Kill/Complete/Goto and WaitForCompletion, with the members the game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    /// <summary>A callback of a tween.</summary>
    public delegate void TweenCallback();

    /// <summary>Reads the tweened value.</summary>
    public delegate T DOGetter<out T>();

    /// <summary>Writes the tweened value.</summary>
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>Ease curves (OutQuad is the tweeners' default, Linear the sequences').</summary>
    public enum Ease
    {
        Linear,
        OutQuad,
        InCubic,
        InOutSine,
        InBack,
        OutBack,
        InOutBounce
    }

    /// <summary>How a tween loops: Restart plays each loop from the start.</summary>
    public enum LoopType
    {
        Restart
    }

    /// <summary>Fast turns the shortest way; FastBeyond360 turns by the full angles given.</summary>
    public enum RotateMode
    {
        Fast,
        FastBeyond360
    }

    /// <summary>Makes tweens and sequences and controls them by target.</summary>
    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static Updater updater;

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return FloatTo(getter, setter, endValue, duration, null);
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return Add(new TweenerCore<int>(getter, setter, endValue, duration, null,
                (a, b, t) => (int)Math.Round(a + (b - a) * (double)t), (a, b) => a + b, (a, b) => Math.Abs(b - a)));
        }

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return Vector2To(getter, setter, endValue, duration, null);
        }

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        /// <summary>Kills the running tweens of that target (completing them first if asked).</summary>
        public static void Kill(object target, bool complete = false)
        {
            foreach (var tween in tweens.Where(t => t.target == target).ToList())
            {
                tween.KillTween(complete);
            }
        }

        public static bool IsTweening(object target)
        {
            return tweens.Any(t => t.target == target);
        }

        /// <summary>Tweens are not pooled here, so there is no cache to clear.</summary>
        public static void ClearCachedTweens()
        {
        }

        internal static TweenerCore<float> FloatTo(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration, object target)
        {
            return Add(new TweenerCore<float>(getter, setter, endValue, duration, target,
                (a, b, t) => a + (b - a) * t, (a, b) => a + b, (a, b) => Math.Abs(b - a)));
        }

        internal static TweenerCore<Vector2> Vector2To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration, object target)
        {
            return Add(new TweenerCore<Vector2>(getter, setter, endValue, duration, target,
                (a, b, t) => a + (b - a) * t, (a, b) => a + b, (a, b) => (b - a).magnitude));
        }

        internal static TweenerCore<Vector3> Vector3To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration, object target)
        {
            return Add(new TweenerCore<Vector3>(getter, setter, endValue, duration, target,
                (a, b, t) => a + (b - a) * t, (a, b) => a + b, (a, b) => (b - a).magnitude));
        }

        internal static TweenerCore<Color> ColorTo(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration, object target)
        {
            return Add(new TweenerCore<Color>(getter, setter, endValue, duration, target,
                (a, b, t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t),
                (a, b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a), (a, b) => Math.Abs(b.a - a.a)));
        }

        /// <summary>Starts running a new tween (after Reset destroyed the updater, the old ones are dropped).</summary>
        private static T Add<T>(T tween) where T : Tween
        {
            if (updater == null)
            {
                tweens.Clear();
                var go = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(go);
                updater = go.AddComponent<Updater>();
            }
            tweens.Add(tween);
            return tween;
        }

        internal static void Remove(Tween tween)
        {
            tweens.Remove(tween);
        }

        /// <summary>Steps every running tween once a frame.</summary>
        private sealed class Updater : MonoBehaviour
        {
            private void Update()
            {
                foreach (var tween in tweens.ToList())
                {
                    try
                    {
                        tween.Advance(Time.deltaTime);
                    }
                    catch (Exception e)
                    {
                        // As DOTween's safe mode: a tween that throws is dropped, the others go on.
                        Debug.LogException(e);
                        tween.active = false;
                        tweens.Remove(tween);
                    }
                }
            }
        }
    }

    /// <summary>A tweener or a sequence: its timing, loops, callbacks and state.</summary>
    public abstract class Tween
    {
        internal object target;
        /// <summary>One loop, without the delay.</summary>
        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal Ease ease;
        internal float overshoot = Easing.DefaultOvershoot;
        internal Func<float, float> curve;
        internal bool isRelative;
        internal bool isSpeedBased;
        internal TweenCallback onComplete;
        internal TweenCallback onKill;
        internal Sequence parent;
        internal bool active = true;
        internal bool isPlaying = true;
        internal bool isComplete;
        private bool started;
        private float elapsedDelay;
        private float position;
        private int loop;

        internal Tween(Ease ease)
        {
            this.ease = ease;
        }

        internal float FullDuration
        {
            get { return loops < 0 ? float.PositiveInfinity : duration * loops; }
        }

        /// <summary>Called at the first render: a tweener reads its start value here.</summary>
        internal virtual void Startup()
        {
        }

        /// <summary>Shows that time of one loop, moving forward or back from the last one shown.</summary>
        internal abstract void Render(float loopTime, bool withCallbacks);

        internal float Eased(float t)
        {
            return curve != null ? curve(t) : Easing.Evaluate(ease, t, overshoot);
        }

        /// <summary>One frame of a running top-level tween: the delay first, then its time.</summary>
        internal void Advance(float deltaTime)
        {
            if (!active || !isPlaying || parent != null)
            {
                return;
            }
            if (target is Object unityTarget && unityTarget == null)
            {
                // As DOTween's safe mode: a tween whose target was destroyed is dropped.
                active = false;
                DOTween.Remove(this);
                return;
            }
            if (elapsedDelay < delay)
            {
                elapsedDelay += deltaTime;
                if (elapsedDelay < delay)
                {
                    return;
                }
                deltaTime = elapsedDelay - delay;
            }
            MoveTo(position + deltaTime, true);
        }

        /// <summary>Goes to that time of all loops; at the end it completes (and a top-level tween is killed).</summary>
        internal void MoveTo(float to, bool withCallbacks)
        {
            if (!started)
            {
                started = true;
                Startup();
            }
            var full = FullDuration;
            to = Math.Max(0, Math.Min(to, full));
            var complete = to >= full;
            int newLoop;
            float loopTime;
            if (complete)
            {
                newLoop = loops - 1;
                loopTime = duration;
            }
            else if (duration <= 0)
            {
                newLoop = 0;
                loopTime = 0;
            }
            else
            {
                newLoop = (int)(to / duration);
                loopTime = to - newLoop * duration;
            }
            if (newLoop > loop)
            {
                Render(duration, withCallbacks);
                Render(0, false);
            }
            loop = newLoop;
            position = to;
            Render(loopTime, withCallbacks);
            if (!active)
            {
                // A callback killed it.
                return;
            }
            var wasComplete = isComplete;
            isComplete = complete;
            if (complete && !wasComplete)
            {
                onComplete?.Invoke();
                if (parent == null)
                {
                    isPlaying = false;
                    KillTween(false);
                }
            }
        }

        internal void KillTween(bool complete)
        {
            if (!active || parent != null)
            {
                return;
            }
            if (complete)
            {
                Complete();
                if (!active)
                {
                    return;
                }
            }
            active = false;
            isPlaying = false;
            DOTween.Remove(this);
            onKill?.Invoke();
        }

        /// <summary>Jumps to the end (not for endless loops), without the sequences' inner callbacks.</summary>
        public void Complete()
        {
            if (active && parent == null && loops >= 0)
            {
                MoveTo(FullDuration, false);
            }
        }

        /// <summary>Jumps to that time (delay skipped) and pauses there.</summary>
        public void Goto(float to)
        {
            if (active && parent == null)
            {
                isPlaying = false;
                elapsedDelay = delay;
                MoveTo(to, false);
            }
        }

        public bool IsPlaying()
        {
            return active && isPlaying;
        }

        /// <summary>Back to the start, delay included, and playing.</summary>
        public void Restart()
        {
            if (active && parent == null)
            {
                elapsedDelay = 0;
                MoveTo(0, false);
                isPlaying = true;
            }
        }

        public YieldInstruction WaitForCompletion()
        {
            return new WaitForCompletionInstruction(this);
        }
    }

    /// <summary>A tween of one value from where it is at the start to an end value.</summary>
    public abstract class Tweener : Tween
    {
        internal Tweener() : base(Ease.OutQuad)
        {
        }
    }

    /// <summary>The tweener of a value type, with its interpolation.</summary>
    internal sealed class TweenerCore<T> : Tweener
    {
        private readonly DOGetter<T> getter;
        private readonly DOSetter<T> setter;
        private readonly Func<T, T, float, T> lerp;
        private readonly Func<T, T, T> add;
        private readonly Func<T, T, float> distance;
        private T start;
        private T end;
        /// <summary>Turns the end value once the start is known (DORotate's shortest way).</summary>
        internal Func<T, T, T> aim;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, object target,
            Func<T, T, float, T> lerp, Func<T, T, T> add, Func<T, T, float> distance)
        {
            this.getter = getter;
            this.setter = setter;
            this.lerp = lerp;
            this.add = add;
            this.distance = distance;
            this.target = target;
            this.duration = duration;
            end = endValue;
        }

        internal override void Startup()
        {
            start = getter();
            if (isRelative)
            {
                end = add(start, end);
            }
            if (aim != null)
            {
                end = aim(start, end);
            }
            if (isSpeedBased && parent == null)
            {
                duration = distance(start, end) / duration;
            }
        }

        internal override void Render(float loopTime, bool withCallbacks)
        {
            if (target is Object unityTarget && unityTarget == null)
            {
                return;
            }
            setter(lerp(start, end, Eased(duration > 0 ? loopTime / duration : 1)));
        }
    }

    /// <summary>A timeline of tweens, intervals and callbacks, itself a tween.</summary>
    public sealed class Sequence : Tween
    {
        private List<Item> items = new List<Item>();
        private float lastInsert;
        /// <summary>Where the current loop was last shown; -1 before its start.</summary>
        private float at = -1;

        internal Sequence() : base(Ease.Linear)
        {
        }

        public Sequence Append(Tween tween)
        {
            return Insert(duration, tween);
        }

        public Sequence Join(Tween tween)
        {
            return Insert(lastInsert, tween);
        }

        /// <summary>Nests the tween at that time (plus its own delay); it then runs only as part of this.</summary>
        public Sequence Insert(float atPosition, Tween tween)
        {
            DOTween.Remove(tween);
            atPosition += tween.delay;
            tween.delay = 0;
            tween.parent = this;
            if (tween.loops < 0)
            {
                tween.loops = 1;
            }
            lastInsert = atPosition;
            items.Add(new Item(atPosition, atPosition + tween.FullDuration, tween, null));
            duration = Math.Max(duration, atPosition + tween.FullDuration);
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            return InsertCallback(duration, callback);
        }

        public Sequence InsertCallback(float atPosition, TweenCallback callback)
        {
            lastInsert = atPosition;
            items.Add(new Item(atPosition, atPosition, null, callback));
            duration = Math.Max(duration, atPosition);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            lastInsert = duration;
            duration += interval;
            return this;
        }

        /// <summary>SetDelay of a sequence: everything moves later by the interval, in each loop.</summary>
        internal void PrependInterval(float interval)
        {
            lastInsert = 0;
            duration += interval;
            items = items.Select(i => new Item(i.Start + interval, i.End + interval, i.Tween, i.Callback)).ToList();
        }

        internal override void Startup()
        {
            items = items.OrderBy(i => i.Start).ToList();
        }

        internal override void Render(float loopTime, bool withCallbacks)
        {
            var to = duration > 0 ? Eased(loopTime / duration) * duration : 0;
            var from = at;
            at = to;
            if (to >= from)
            {
                for (var i = 0; i < items.Count; i++)
                {
                    var item = items[i];
                    if (item.Tween == null)
                    {
                        if (withCallbacks && from < item.Start && item.Start <= to)
                        {
                            item.Callback();
                            if (!active)
                            {
                                return;
                            }
                        }
                    }
                    else if (item.Start <= to && item.End >= from)
                    {
                        item.Tween.MoveTo(to - item.Start, withCallbacks);
                    }
                }
                return;
            }
            for (var i = items.Count - 1; i >= 0; i--)
            {
                var item = items[i];
                if (item.Tween != null && item.Start <= from && item.End >= to)
                {
                    item.Tween.MoveTo(Math.Max(0, to - item.Start), withCallbacks);
                }
            }
            if (to <= 0)
            {
                at = -1;
            }
        }

        private struct Item
        {
            public readonly float Start;
            public readonly float End;
            public readonly Tween Tween;
            public readonly TweenCallback Callback;

            public Item(float start, float end, Tween tween, TweenCallback callback)
            {
                Start = start;
                End = end;
                Tween = tween;
                Callback = callback;
            }
        }
    }

    /// <summary>The standard ease curves, from 0 to 1 over t in 0..1.</summary>
    internal static class Easing
    {
        internal const float DefaultOvershoot = 1.70158f;

        internal static float Evaluate(Ease ease, float t, float overshoot)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InCubic:
                    return t * t * t;
                case Ease.InOutSine:
                    return -0.5f * ((float)Math.Cos(Math.PI * t) - 1);
                case Ease.InBack:
                    return t * t * ((overshoot + 1) * t - overshoot);
                case Ease.OutBack:
                    t -= 1;
                    return t * t * ((overshoot + 1) * t + overshoot) + 1;
                case Ease.InOutBounce:
                    return t < 0.5f ? (1 - OutBounce(1 - t * 2)) * 0.5f : OutBounce(t * 2 - 1) * 0.5f + 0.5f;
                default:
                    return -t * (t - 2);
            }
        }

        private static float OutBounce(float t)
        {
            if (t < 1 / 2.75f)
            {
                return 7.5625f * t * t;
            }
            if (t < 2 / 2.75f)
            {
                t -= 1.5f / 2.75f;
                return 7.5625f * t * t + 0.75f;
            }
            if (t < 2.5f / 2.75f)
            {
                t -= 2.25f / 2.75f;
                return 7.5625f * t * t + 0.9375f;
            }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }
    }

    /// <summary>Waits in a coroutine until the tween completes or is killed.</summary>
    internal sealed class WaitForCompletionInstruction : YieldInstruction, IEnumerator
    {
        private readonly Tween tween;

        internal WaitForCompletionInstruction(Tween tween)
        {
            this.tween = tween;
        }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return tween.active && !tween.isComplete;
        }

        public void Reset()
        {
        }
    }
}
