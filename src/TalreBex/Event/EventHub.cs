/*
 * A global publish/subscribe hub keyed by event name. Each name maps to one multicast delegate,
 * which RaiseEvent calls synchronously with an optional argument.
 */
using System;
using System.Collections.Generic;

namespace TalreBex.Event
{
    public class EventHub
    {
        public static readonly EventHub Instance = new EventHub();

        private readonly Dictionary<string, Action<object>> listeners =
            new Dictionary<string, Action<object>>();

        public void Subscribe(string ev, Action<object> listener)
        {
            if (listeners.ContainsKey(ev))
            {
                // Delegates combine, so subscribing the same listener twice makes it run twice per
                // raise.
                listeners[ev] += listener;
            }
            else
            {
                listeners.Add(ev, listener);
            }
        }

        public void Unsubscribe(string ev, Action<object> listener)
        {
            if (listeners.ContainsKey(ev))
            {
                listeners[ev] -= listener;
                // Removing the last listener leaves null, so the key is dropped to keep RaiseEvent
                // from calling a null delegate.
                if (listeners[ev] == null)
                {
                    listeners.Remove(ev);
                }
            }
        }

        public void UnsubscribeAll()
        {
            listeners.Clear();
        }

        public void RaiseEvent(string ev, object argument)
        {
            Action<object> listener;
            if (listeners.TryGetValue(ev, out listener))
            {
                // Listeners run in subscription order, and an exception from one stops the rest
                // and reaches the caller. Raising an unknown name does nothing.
                listener(argument);
            }
        }

        public void RaiseEvent(string ev)
        {
            RaiseEvent(ev, null);
        }
    }


    /// <summary>
    /// Marks a method for EventDrivenComponent; its EventType is used as the EventHub key.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class EventListenerAttribute : Attribute
    {
        private readonly string eventType;

        public EventListenerAttribute(string eventType)
        {
            this.eventType = eventType;
        }

        public string EventType
        {
            get { return eventType; }
        }
    }
}
