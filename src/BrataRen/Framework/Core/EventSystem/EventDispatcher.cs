/*
 * Keeps one static table from event key to an ordered list of listeners, shared by every caller in
 * the process. AddEventListener appends to it, RemoveEventListener prunes it, and DispatchEvent
 * calls the handlers in the order they were added.
 */
using System.Collections.Generic;

namespace BrataRen.Framework.Core.EventSystem
{
    //
    //  Global string-keyed events. A listener added with once = true is removed when it first fires.
    //
    public static class EventDispatcher
    {
        public delegate void EventDispatchAction(string i_eventType, Dictionary<string, object> i_payload);

        private class Listener
        {
            public EventDispatchAction Handler;
            public bool Once;
        }

        private static readonly Dictionary<string, List<Listener>> listeners = new Dictionary<string, List<Listener>>();

        public static void AddEventListener(string i_eventType, EventDispatchAction i_handler, bool i_once = false)
        {
            if (!listeners.ContainsKey(i_eventType))
            {
                listeners[i_eventType] = new List<Listener>();
            }
            // Nothing stops the same handler from being added twice; it then runs twice per
            // dispatch.
            listeners[i_eventType].Add(new Listener { Handler = i_handler, Once = i_once });
        }

        public static void RemoveEventListener(string i_eventType, EventDispatchAction i_handler)
        {
            if (listeners.ContainsKey(i_eventType))
            {
                // A list that becomes empty stays in the table.
                listeners[i_eventType].RemoveAll(l => l.Handler == i_handler);
            }
        }

        //
        //  Runs over a copy, so handlers may add or remove listeners; one removed meanwhile is skipped.
        //
        public static void DispatchEvent(string i_eventType, Dictionary<string, object> i_payload)
        {
            List<Listener> current;
            // A key nobody listens to is a no-op, and no list is created for it.
            if (!listeners.TryGetValue(i_eventType, out current))
            {
                return;
            }

            // Listeners added during this pass are not in the snapshot, so they first run on the
            // next dispatch.
            foreach (Listener l in current.ToArray())
            {
                if (!current.Contains(l))
                {
                    continue;
                }
                // A once listener leaves the list before its handler runs. It is gone even if the
                // handler throws, and a handler that re-dispatches the same event does not reach
                // it again.
                if (l.Once)
                {
                    current.Remove(l);
                }
                l.Handler(i_eventType, i_payload);
            }
        }
    }
}
