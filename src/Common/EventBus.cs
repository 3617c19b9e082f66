/*
 * Event bus keyed by GameEventType. Each key holds its own list of listeners, created on first
 * subscribe, and Publish passes an object array to every listener of that key in subscription
 * order. Subscribe and unsubscribe calls made while a publish is running are queued and applied
 * once the outermost publish ends. This keeps the list unchanged while it is being enumerated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Common
{
    /// <summary>
    /// A queued listener change: add true means subscribe, false means unsubscribe.
    /// </summary>
    public struct EventBusListenerStatus
    {
        public readonly Action<object[]> listener;
        public readonly bool add;

        public EventBusListenerStatus(Action<object[]> listener, bool add)
        {
            this.listener = listener;
            this.add = add;
        }
    }
    public class EventBusListeners
    {
        private readonly List<Action<object[]>> listeners = new List<Action<object[]>>();
        private readonly List<EventBusListenerStatus> listenersToBeChanged = new List<EventBusListenerStatus>();
        private bool publishing = false;

        public void Subscribe(Action<object[]> listener)
        {
            if (publishing)
            {
                listenersToBeChanged.Add(new EventBusListenerStatus(listener, true));
                return;
            }
            // The same delegate may be added more than once and is then invoked once per entry.
            listeners.Add(listener);
        }

        public void UnSubscribe(Action<object[]> listener)
        {
            if (publishing)
            {
                listenersToBeChanged.Add(new EventBusListenerStatus(listener, false));
                return;
            }
            // Removes only the first matching entry.
            listeners.Remove(listener);
        }

        public void Publish(object[] parameters)
        {
            if (listeners.Count == 0)
            {
                return;
            }

            // A publish from inside a listener leaves the flag set and the queue to the outer one.
            var wasPublishing = publishing;
            publishing = true;
            // A listener that unsubscribes itself here is still in the list until the loop ends,
            // and is removed by the queued change.
            foreach (var listener in listeners)
            {
                listener.Invoke(parameters);
            }

            publishing = wasPublishing;

            if (publishing || listenersToBeChanged.Count == 0)
            {
                return;
            }

            // Queued changes are applied in the order they were made, so a subscribe followed by
            // an unsubscribe of the same delegate leaves it absent.
            foreach (var listenerStatus in listenersToBeChanged)
            {
                if (listenerStatus.add)
                {
                    listeners.Add(listenerStatus.listener);
                }
                else
                {
                    listeners.Remove(listenerStatus.listener);
                }
            }
            
            listenersToBeChanged.Clear();
        }
    }

    public class EventBus
    {
        private readonly Dictionary<GameEventType, EventBusListeners> listenerGroups = new Dictionary<GameEventType, EventBusListeners>();
        
        public void Subscribe(GameEventType key, Action<object[]> listener)
        {
            // The None key is ignored by subscribe, unsubscribe and publish.
            if (key == GameEventType.None)
            {
                return;
            }

            if (!listenerGroups.TryGetValue(key, out var listeners))
            {
                listeners = new EventBusListeners();
                listenerGroups.Add(key, listeners);
            }
            listeners.Subscribe(listener);
        }

        public void UnSubscribe(GameEventType key, Action<object[]> listener)
        {
            if (key == GameEventType.None)
            {
                return;
            }
            
            if (listenerGroups.TryGetValue(key, out var listeners))
            {
                listeners.UnSubscribe(listener);
            }
        }

        public void Publish(GameEventType key, params object[] parameters)
        {
            if (key == GameEventType.None)
            {
                return;
            }
            
            if (listenerGroups.TryGetValue(key, out var listeners))
            {
                listeners.Publish(parameters);
            }
        }

        public void Clear()
        {
            // Drops every group, including its queued changes.
            listenerGroups.Clear();
        }
    }
}
