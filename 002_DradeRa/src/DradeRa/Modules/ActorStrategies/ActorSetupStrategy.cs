using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace DradeRa.Modules.ActorStrategies
{
    /// <summary>
    /// Base of the strategies a module applies to each actor it spawns. The module clones the
    /// strategy asset, calls Initialize when the training starts, Apply for every spawned actor and
    /// OnTrainingEnd when it ends.
    /// </summary>
    public abstract class ActorSetupStrategy : ScriptableObject
    {
        private List<(string key, Action<object> callback)> _keyWatches = new();
        private TrainingBlackboard _blackboard;

        public abstract void Apply(GameObject actorInstance, TrainingModule context);

        /// <summary>
        /// Subscribes the strategy's [BlackboardWatch] methods to the keys held in their key
        /// fields, the same way a module does, so a strategy follows blackboard values too.
        /// </summary>
        public virtual void Initialize(TrainingModule context)
        {
            // A fresh list per call, so a clone made from this asset never shares its subscriptions.
            _keyWatches = new List<(string key, Action<object> callback)>();
            _blackboard = context?.Blackboard;
            if (_blackboard == null) return;

            for (Type type = GetType(); type != null && type != typeof(ScriptableObject); type = type.BaseType)
            {
                var methods = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                foreach (var method in methods)
                {
                    foreach (var attr in method.GetCustomAttributes<BlackboardWatchAttribute>())
                    {
                        var keyField = type.GetField(attr.KeyFieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                        if (keyField == null || keyField.FieldType != typeof(string))
                        {
                            Debug.LogWarning($"[BlackboardWatch] Field '{attr.KeyFieldName}' not found or not a string in {GetType().Name}");
                            continue;
                        }

                        string key = keyField.GetValue(this) as string;
                        if (string.IsNullOrEmpty(key))
                        {
                            Debug.LogWarning($"[BlackboardWatch] Key field '{attr.KeyFieldName}' is empty on {GetType().Name}.{method.Name} — set it in the editor");
                            continue;
                        }

                        var parameters = method.GetParameters();
                        Action<object> callback;
                        if (parameters.Length == 0)
                        {
                            callback = _ => method.Invoke(this, null);
                        }
                        else if (parameters.Length == 1)
                        {
                            var paramType = parameters[0].ParameterType;
                            callback = obj =>
                            {
                                if (obj == null || paramType.IsAssignableFrom(obj.GetType()))
                                {
                                    method.Invoke(this, new[] { obj });
                                }
                            };
                        }
                        else
                        {
                            continue;
                        }

                        _keyWatches.Add((key, callback));
                        _blackboard.SubscribeToKey(key, callback);
                    }
                }
            }
        }

        /// <summary>
        /// Undoes the subscriptions made in Initialize.
        /// </summary>
        public virtual void OnTrainingEnd(TrainingBlackboard blackboard)
        {
            var board = blackboard ?? _blackboard;
            foreach (var (key, callback) in _keyWatches)
                board?.UnsubscribeFromKey(key, callback);
            _keyWatches.Clear();
            _blackboard = null;
        }
    }
}
