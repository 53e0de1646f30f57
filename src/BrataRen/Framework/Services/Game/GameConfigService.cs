/*
 * Keeps the game's settings in memory once a caller passes them to Load, and tells waiting
 * listeners. It has no source of its own and does nothing in its lifecycle methods.
 */
using System;
using System.Collections.Generic;

namespace BrataRen.Framework.Services.Game
{
    /// <summary>
    /// The game's settings, ready once Load has given them; a missing key reads as 0 or null.
    /// </summary>
    public class GameConfigService : AbstractService, IService
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        private readonly List<Action> _readyListeners = new List<Action>();
        private bool _ready;

        public GameConfigService() : base(null) {}

        public void Awake() {}

        public void Start() {}

        public void Destroy() {}

        public void Load(Dictionary<string, object> values)
        {
            foreach (KeyValuePair<string, object> value in values)
            {
                // A later Load merges: given keys are overwritten, other keys stay.
                _values[value.Key] = value.Value;
            }
            // Set before the listeners run, so a listener calling IsReady sees true.
            _ready = true;
            // A copy, since a listener removes itself when called.
            foreach (Action listener in _readyListeners.ToArray())
            {
                listener();
            }
        }

        public bool IsReady()
        {
            return _ready;
        }

        public void AddReadyListener(Action listener)
        {
            // A listener added after Load is not called until the next Load; check IsReady first.
            _readyListeners.Add(listener);
        }

        public void RemoveReadyListener(Action listener)
        {
            _readyListeners.Remove(listener);
        }

        public int GetInt(string key)
        {
            // Convert.ToInt32 accepts other numeric types and numeric strings: "5" gives 5, and
            // the double 2.7 rounds to 3.
            return _values.ContainsKey(key) ? Convert.ToInt32(_values[key]) : 0;
        }

        public string GetString(string key)
        {
            // A stored value that is not a string makes this cast throw.
            return _values.ContainsKey(key) ? (string)_values[key] : null;
        }
    }
}
