/*
 * Keeps a list of callbacks per key and calls those of one key with a value. The extension lets
 * code fire them through the DB service's Broadcaster.
 */
using System;
using System.Collections.Generic;
using BrataRen.Framework.Services.Database;

namespace BrataRen.Framework.Services
{
    //
    //  Listeners per key, told each new value set for their key.
    //
    public class EventBroadcaster<T>
    {
        private readonly Dictionary<object, List<Action<T>>> listeners = new Dictionary<object, List<Action<T>>>();

        public void AddListener(object i_key, Action<T> i_listener)
        {
            if (!listeners.ContainsKey(i_key))
            {
                listeners[i_key] = new List<Action<T>>();
            }
            // The same listener added twice is called twice.
            listeners[i_key].Add(i_listener);
        }

        public void FireListeners(object i_key, T i_value)
        {
            // A key with no listeners fires nothing.
            if (listeners.ContainsKey(i_key))
            {
                // Iterating a copy lets a listener add or remove listeners while firing; ones
                // added now are not called until the next fire.
                foreach (Action<T> listener in listeners[i_key].ToArray())
                {
                    listener(i_value);
                }
            }
        }
    }

    public static class EventBroadcasterExtensions
    {
        public static void FireListeners(this IPersistencyService i_service, object i_key, object i_value)
        {
            i_service.Broadcaster.FireListeners(i_key, i_value);
        }
    }
}
