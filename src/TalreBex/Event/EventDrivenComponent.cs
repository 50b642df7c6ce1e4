/*
 * Wires an object's non-public instance methods marked with EventListenerAttribute to the global
 * EventHub. Initialize finds these methods by reflection, stores one delegate per event name and
 * then subscribes them all. Destroy removes exactly those stored delegates, so each Initialize is
 * meant to be paired with a Destroy.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace TalreBex.Event
{
    public class EventDrivenComponent
    {
        /// <summary>
        /// Keyed by event name, so a second method listening to the same event replaces the first
        /// one.
        /// </summary>
        private readonly Dictionary<string, Action<object>> eventListeners =
            new Dictionary<string, Action<object>>();

        public void Initialize(object obj)
        {
            var type = obj.GetType();
            // Only non-public methods are scanned; a public method carrying the attribute is
            // ignored.
            var methods = type.GetMethods(
                BindingFlags.NonPublic | BindingFlags.Instance);
            
            foreach (var method in methods)
            {
                EventListenerAttribute attribute = null;
                var attributes = method.GetCustomAttributes(true);
                for (var i = 0; i < attributes.Length && attribute == null; i++)
                {
                    attribute = attributes[i] as EventListenerAttribute;
                }

                if (attribute != null)
                {
                    var parameters = method.GetParameters();
                    
                    if (parameters.Length == 0)
                    {
                        // for no parameters
                        eventListeners[attribute.EventType] = argument => method.Invoke(obj, null);
                    }
                    else
                    {
                        // The event argument is passed as the single parameter. Exceptions thrown
                        // by the target surface wrapped in TargetInvocationException.
                        eventListeners[attribute.EventType] =
                            argument => method.Invoke(obj, new object[] {argument});
                    }
                }
            }

            Subscribe();
        }

        public void Destroy()
        {
            // Unsubscribe needs the same delegate instances that were subscribed, so the map is
            // cleared only afterwards.
            Unsubscribe();
            eventListeners.Clear();
        }

        private void Subscribe()
        {
            foreach (var pair in eventListeners)
            {
                EventHub.Instance.Subscribe(pair.Key, pair.Value);
            }
        }

        private void Unsubscribe()
        {
            foreach (var pair in eventListeners)
            {
                EventHub.Instance.Unsubscribe(pair.Key, pair.Value);
            }
        }
    }
}
