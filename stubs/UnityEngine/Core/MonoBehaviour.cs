// Stand-in for UnityEngine's MonoBehaviour (the engine is not here): calls the script's Awake,
// OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy and OnApplication* methods as Unity
// does (found by name, private ones too), and runs its coroutines on the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Base of the game's scripts.</summary>
    public class MonoBehaviour : Behaviour
    {
        private static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();

        internal bool Awoken;
        internal bool Live;
        internal bool Started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return FrameLoop.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            FrameLoop.StopCoroutines(c => c == routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            FrameLoop.StopCoroutines(c => c.Owner == this && c.Routine == routine);
        }

        public void StopAllCoroutines()
        {
            FrameLoop.StopCoroutines(c => c.Owner == this);
        }

        /// <summary>Awake the first time, then OnEnable when enabled; the frame loop then calls Start and Update.</summary>
        internal void Activate()
        {
            if (IsDestroyed)
            {
                return;
            }
            if (!Awoken)
            {
                Awoken = true;
                FrameLoop.Register(this);
                Send("Awake");
            }
            if (enabled && !Live && gameObject.activeInHierarchy && !IsDestroyed)
            {
                Live = true;
                Send("OnEnable");
            }
        }

        internal void Deactivate()
        {
            FrameLoop.StopCoroutines(c => c.Owner == this);
            if (Live)
            {
                Live = false;
                Send("OnDisable");
            }
        }

        internal override void OnEnabledChanged()
        {
            if (enabled && gameObject.activeInHierarchy)
            {
                Activate();
            }
            else if (!enabled && Live)
            {
                Live = false;
                Send("OnDisable");
            }
        }

        internal override void OnDestroying()
        {
            Deactivate();
            if (Awoken)
            {
                Send("OnDestroy");
            }
        }

        /// <summary>Calls the script's method of that name if it has one; what it throws is logged, as Unity does.</summary>
        internal void Send(string message, params object[] args)
        {
            var method = FindMessage(GetType(), message, args.Length);
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(this, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, this);
            }
        }

        private static MethodInfo FindMessage(Type type, string message, int argCount)
        {
            var key = type.FullName + ":" + message + ":" + argCount;
            lock (messages)
            {
                MethodInfo found;
                if (messages.TryGetValue(key, out found))
                {
                    return found;
                }
                for (var t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == argCount && !m.IsGenericMethod);
                }
                messages[key] = found;
                return found;
            }
        }
    }
}
