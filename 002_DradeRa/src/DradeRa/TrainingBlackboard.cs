using System;
using System.Collections.Generic;
using UnityEngine;

namespace DradeRa
{
    /// <summary>
    /// The Blackboard is a shared memory space for values and events.
    /// It decouples GameLogic from specific Training implementations.
    /// </summary>
    public class TrainingBlackboard
    {
        private readonly Dictionary<string, object> _data = new Dictionary<string, object>();
        private readonly Dictionary<string, Delegate> _events = new Dictionary<string, Delegate>();
        private readonly Dictionary<string, List<Action<object>>> _keySubscribers = new Dictionary<string, List<Action<object>>>();

        /// <summary>
        /// Fired whenever any value on the blackboard is updated.
        /// Use sparingly; prefer Subscribe(key) for specific keys.
        /// </summary>
        public event Action<string, object> OnValueUpdated;

        #region Values

        public void SetValue<T>(string key, T value)
        {
            if (string.IsNullOrEmpty(key)) return;
            
            // The value is stored before anyone is notified, so listeners calling GetValue inside
            // a callback see the new value.
            _data[key] = value;
            OnValueUpdated?.Invoke(key, value);

            if (_keySubscribers.TryGetValue(key, out var subs))
            {
                // Callbacks must not subscribe or unsubscribe this key while running, because the
                // list is enumerated directly.
                foreach (var sub in subs) sub?.Invoke(value);
            }
        }

        public T GetValue<T>(string key, T defaultValue = default)
        {
            if (string.IsNullOrEmpty(key)) return defaultValue;
            
            if (_data.TryGetValue(key, out object val))
            {
                // An exact type match comes first. Otherwise conversion is tried: a stored int 3
                // read as float gives 3f, and a stored "abc" read as int returns defaultValue.
                if (val is T typedVal) return typedVal;
                try { return (T)Convert.ChangeType(val, typeof(T)); }
                catch { /* fail silently, return default */ }
            }
            return defaultValue;
        }

        /// <summary>
        /// A key set to null still counts as present, though GetValue then returns the default.
        /// </summary>
        public bool HasValue(string key) => _data.ContainsKey(key);

        /// <summary>
        /// This also drops all event handlers and key subscribers, so they must register again
        /// afterwards.
        /// </summary>
        public void Clear()
        {
            _data.Clear();
            _events.Clear();
            _keySubscribers.Clear();
        }

        #endregion

        #region Subscriptions

        /// <summary>
        /// Listen for updates to a specific key. Callback receives the new value.
        /// </summary>
        public void SubscribeToKey(string key, Action<object> callback, bool invokeIfExists = true)
        {
            if (string.IsNullOrEmpty(key) || callback == null) return;

            if (!_keySubscribers.ContainsKey(key))
                _keySubscribers[key] = new List<Action<object>>();

            _keySubscribers[key].Add(callback);

            // The callback is added before this immediate call, so it also receives any later
            // updates.
            if (invokeIfExists && _data.TryGetValue(key, out var val))
                callback(val);
        }

        public void UnsubscribeFromKey(string key, Action<object> callback)
        {
            if (string.IsNullOrEmpty(key) || callback == null) return;
            if (_keySubscribers.TryGetValue(key, out var list))
                list.Remove(callback);
        }

        #endregion

        #region Events

        /// <summary>
        /// Register a callback to a specific event key.
        /// Event keys usually represent game actions e.g. "WordCorrect".
        /// </summary>
        public void RegisterEvent(string key, Action callback)
        {
            if (string.IsNullOrEmpty(key)) return;
            if (!_events.ContainsKey(key)) _events[key] = null;
            // Combining with a null entry yields the callback itself, and a null callback leaves
            // the entry unchanged.
            _events[key] = (Action)Delegate.Combine(_events[key], callback);
        }

        public void UnregisterEvent(string key, Action callback)
        {
            if (string.IsNullOrEmpty(key) || !_events.ContainsKey(key)) return;
            // Removing the last handler leaves a null entry, which TriggerEvent then ignores.
            _events[key] = Delegate.Remove(_events[key], callback);
        }

        public void TriggerEvent(string key)
        {
            if (string.IsNullOrEmpty(key) || !_events.TryGetValue(key, out var eventDelegate)) return;
            if (eventDelegate is Action action) action.Invoke();
        }

        #endregion
    }
}
