using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using DradeRa.Modules.ActorStrategies;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DradeRa
{
    /// <summary>
    /// Modules are ScriptableObject assets. Referenced ScriptableObject fields are cloned in
    /// Initialize so runtime edits don't reach the shared assets.
    /// </summary>
    public abstract class TrainingModule : ScriptableObject
    {
        [BrainValue("Module Enabled")] [HideInInspector]
        [UserEditable("Enabled", Tooltip = "Turn this part of the training on or off.")]
        public bool isModuleEnabled = true;

        /// <summary>
        /// Must match the field name above, because lookups use this string.
        /// </summary>
        public const string ModuleEnabledFieldName = "isModuleEnabled";

        public TrainingBlackboard Blackboard { get; set; }
        public DradeRa Brain;
        public DradeRaRunner BrainRunner;
        public int ModuleIndex { get; private set; }
        public string ContextPath { get; private set; }

        public virtual void Initialize(DradeRa brain, DradeRaRunner runner, int moduleIndex, string contextPath = null, string fieldNamePrefix = null)
        {
            Brain = brain;
            BrainRunner = runner;
            ModuleIndex = moduleIndex;
            ContextPath = contextPath;
            // Cloning happens before injection so injected values land on the copies rather than
            // the shared assets.
            InstantiateScriptableObjectFields();
            brain.InjectValues(this, moduleIndex, contextPath, fieldNamePrefix);
        }

        /// <summary>
        /// Instantiates all public ScriptableObject fields and lists of ScriptableObjects
        /// to prevent shared asset mutation (following TMS runtime safety pattern).
        /// </summary>
        private void InstantiateScriptableObjectFields()
        {
            var fields = this.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (var field in fields)
            {
                // Skip private fields unless they have [SerializeField]
                if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null)
                    continue;

                var value = field.GetValue(this);
                if (value == null)
                    continue;

                // Handle single ScriptableObject fields
                if (typeof(ScriptableObject).IsAssignableFrom(field.FieldType))
                {
                    var original = (ScriptableObject)value;
                    // Instantiate creates a new ScriptableObject copy, and the field is repointed
                    // to it.
                    field.SetValue(this, Instantiate(original));
                }
                // Handle List<T> where T is ScriptableObject
                else if (typeof(IList).IsAssignableFrom(field.FieldType) && field.FieldType.IsGenericType)
                {
                    var elementType = field.FieldType.GetGenericArguments()[0];
                    var list = (IList)value;

                    // Direct ScriptableObject list (e.g. List<EffectSO>)
                    if (typeof(ScriptableObject).IsAssignableFrom(elementType))
                    {
                        for (int i = 0; i < list.Count; i++)
                        {
                            var item = list[i] as ScriptableObject;
                            if (item != null && item != null)
                            {
                                list[i] = Instantiate(item);
                            }
                        }
                    }
                    // Class/struct wrapper list (e.g. List<EntityEntry>)
                    // Search all public fields within the element type for ScriptableObject references
                    else if (elementType.IsClass && elementType != typeof(string))
                    {
                        // Only one level deep: lists nested inside elements are not visited.
                        // Struct elements are excluded by IsClass.
                        var innerFields = elementType.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                        foreach (var innerField in innerFields)
                        {
                            if (typeof(ScriptableObject).IsAssignableFrom(innerField.FieldType))
                            {
                                for (int i = 0; i < list.Count; i++)
                                {
                                    var element = list[i];
                                    if (element == null) continue;
                                    var innerValue = innerField.GetValue(element) as ScriptableObject;
                                    if (innerValue != null && innerValue != null)
                                    {
                                        innerField.SetValue(element, Instantiate(innerValue));
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called every FixedUpdate while the module is active.
        /// Modules that need frame-based behavior should cache what they need in OnTrainingStart and act here.
        /// </summary>
        public virtual void Tick(float dt) { }

        public virtual void SetLevelingValues(Dictionary<string, object> values) { }
        public virtual void OnRestart() { }

        protected void Publish<T>(string fieldName, T value)
        {
            // A publish made before a blackboard is assigned is dropped.
            if (Blackboard == null) return;

            var publishField = FindPublishField(fieldName);
            // Callers may pass either the C# field name or the attribute key. Both resolve to the
            // field, so overrides always match on the C# name.
            string csharpName = publishField?.Name ?? fieldName;

            string blackboardKey = null;

            // 1. Check for per-instance publish override (highest priority)
            var publishOverride = Brain.valueOverrides.Find(o =>
                o.moduleIndex == ModuleIndex && o.fieldName == csharpName);
            if (publishOverride != null)
            {
                // A disabled override suppresses the publish entirely, even when a default key
                // exists.
                if (!publishOverride.isEnabled) return; // Publishing suppressed via Editor Configuration
                if (!string.IsNullOrEmpty(publishOverride.blackboardKey))
                    blackboardKey = publishOverride.blackboardKey;
            }

            // 2. Fall back to [BlackboardPublish] DefaultKey if no override
            if (string.IsNullOrEmpty(blackboardKey) && publishField != null)
            {
                var publishAttr = publishField.GetCustomAttribute<BlackboardPublishAttribute>();
                if (publishAttr != null) blackboardKey = publishAttr.DefaultKey;
            }

            // 3. Fall back to the field name itself
            if (string.IsNullOrEmpty(blackboardKey))
                blackboardKey = fieldName;

            // Example: _currentRound with attribute key "Current Round" and no override writes
            // "Current Round". An unknown name is written under itself.
            Blackboard.SetValue(blackboardKey, value);
        }

        /// <summary>
        /// The cache is static and keyed per type. Misses are cached as null too, so repeated
        /// unknown names skip reflection.
        /// </summary>
        private static readonly Dictionary<(Type, string), FieldInfo> _publishFieldCache = new();

        private FieldInfo FindPublishField(string fieldName)
        {
            var cacheKey = (GetType(), fieldName);
            if (_publishFieldCache.TryGetValue(cacheKey, out var cached)) return cached;

            // Walks base types up to ScriptableObject. Within one type, an exact field name wins
            // over a matching attribute key.
            for (Type type = GetType(); type != null && type != typeof(ScriptableObject); type = type.BaseType)
            {
                var field = type.GetField(fieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    _publishFieldCache[cacheKey] = field;
                    return field;
                }

                var fields = type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                foreach (var f in fields)
                {
                    var attr = f.GetCustomAttribute<BlackboardPublishAttribute>();
                    if (attr != null && attr.DefaultKey == fieldName)
                    {
                        _publishFieldCache[cacheKey] = f;
                        return f;
                    }
                }
            }
            _publishFieldCache[cacheKey] = null;
            return null;
        }

        /// <summary>
        /// Called when the module starts running.
        /// </summary>
        public virtual void OnTrainingStart()
        {
            // Watchers are set up before strategies so values published while strategies
            // initialize reach the watchers.
            SetupBlackboardWatchers();
            InitializeStrategies();
        }

        private void InitializeStrategies()
        {
            for (Type type = this.GetType(); type != null && type != typeof(ScriptableObject); type = type.BaseType)
            {
                var fields = type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                foreach (var field in fields)
                {
                    var value = field.GetValue(this);
                    
                    if (value is ActorSetupStrategy strategy)
                    {
                        strategy.Initialize(this);
                    }
                    else if (value is IList list)
                    {
                        foreach (var item in list)
                        {
                            if (item is ActorSetupStrategy listItemStrategy)
                            {
                                listItemStrategy.Initialize(this);
                            }
                        }
                    }
                }
            }
        }

        private readonly List<(string key, Action<object> callback)> _keyWatches = new();

        private void SetupBlackboardWatchers()
        {
            if (Blackboard == null) return;

            for (Type type = GetType(); type != null && type != typeof(ScriptableObject); type = type.BaseType)
            {
                var methods = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                foreach (var method in methods)
                {
                    var attributes = method.GetCustomAttributes<BlackboardWatchAttribute>();
                    foreach (var attr in attributes)
                    {
                        // The lookup runs on the concrete type without DeclaredOnly, so private
                        // key fields declared in a base class are not found.
                        var keyField = GetType().GetField(attr.KeyFieldName,
                            BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

                        if (keyField == null || keyField.FieldType != typeof(string))
                        {
                            Debug.LogWarning($"[BlackboardWatch] Field '{attr.KeyFieldName}' not found or not a string in {GetType().Name}");
                            continue;
                        }

                        string key = keyField.GetValue(this) as string;
                        // The key is read once here. Changing the field later does not move the
                        // subscription.
                        if (string.IsNullOrEmpty(key))
                        {
                            Debug.LogWarning($"[BlackboardWatch] Key field '{attr.KeyFieldName}' is empty on {GetType().Name}.{method.Name} — set it in the editor");
                            continue;
                        }

                        var parameters = method.GetParameters();
                        if (parameters.Length == 0)
                        {
                            // A parameterless handler ignores the value and just runs.
                            Action<object> callback = (_) => { method.Invoke(this, null); };
                            _keyWatches.Add((key, callback));
                            Blackboard.SubscribeToKey(key, callback);
                        }
                        else if (parameters.Length == 1)
                        {
                            var paramType = parameters[0].ParameterType;
                            Action<object> callback = (obj) =>
                            {
                                // A value of another type is skipped without a warning. Null is
                                // passed through.
                                if (obj == null || paramType.IsAssignableFrom(obj.GetType()))
                                {
                                    method.Invoke(this, new[] { obj });
                                }
                            };
                            _keyWatches.Add((key, callback));
                            Blackboard.SubscribeToKey(key, callback);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Manually watch a blackboard key at runtime. Prefer [BlackboardWatch] for static wiring.
        /// Callback is automatically unsubscribed when the training ends.
        /// </summary>
        protected void WatchValue<T>(string key, Action<T> callback)
        {
            if (Blackboard == null || callback == null) return;
            Action<object> wrapper = (obj) => { if (obj is T typed) callback(typed); };
            // Recorded so OnTrainingEnd can unsubscribe it.
            _keyWatches.Add((key, wrapper));
            Blackboard.SubscribeToKey(key, wrapper);
        }

        /// <summary>
        /// Called when the module ends running.
        /// </summary>
        public virtual void OnTrainingEnd()
        {
            foreach (var (key, wrapper) in _keyWatches)
                Blackboard?.UnsubscribeFromKey(key, wrapper);
            // Cleared so a second end doesn't unsubscribe the same callbacks again.
            _keyWatches.Clear();

            CleanupStrategies();
        }

        private void CleanupStrategies()
        {
            for (Type type = this.GetType(); type != null && type != typeof(ScriptableObject); type = type.BaseType)
            {
                var fields = type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                foreach (var field in fields)
                {
                    var value = field.GetValue(this);
                    
                    if (value is ActorSetupStrategy strategy)
                    {
                        // Strategies receive the blackboard so they can undo their own
                        // subscriptions.
                        strategy.OnTrainingEnd(Blackboard);
                    }
                    else if (value is IList list)
                    {
                        foreach (var item in list)
                        {
                            if (item is ActorSetupStrategy listItemStrategy)
                            {
                                listItemStrategy.OnTrainingEnd(Blackboard);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A utility method to mark logs as error in the DradeRa tool. 
        /// We must make sure to remove these logs before shipping the final product since compiler ignores conditional code in builds.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        protected void WarnEditor(string msg)
        {
            // The Conditional attribute removes calls outside the editor, including evaluation of
            // their arguments.
            Debug.LogWarning($"[{GetType().Name}] {msg}");
        }

        /// <summary>
        /// Return a list of dynamic events.
        /// The first const string is the event name, and the second bool is true if entities can bind to it, and false if code internal.
        /// (ex. Meteor explosion would be defined in code, so the internal should be true. Whereas, on touch would be false, since entities can enable this through connectors)
        /// </summary>
        public virtual IEnumerable<(string, bool)> GetDynamicEvents()
        {
            // Defaults to no events.
            yield break;
        }

        /// <summary>
        /// Return a list of strings that will be tabulated and shown to the side of a module when it is enabled during runtime.<para>
        /// Tuple is the keypair (ex. ("Lives",health))
        /// Use only in TestTModule, not IncrementalTModule.</para>
        /// </summary>
        public virtual IEnumerable<(string, string)> GetDebugInfo()
        {
            yield break;
        }
    }
}
