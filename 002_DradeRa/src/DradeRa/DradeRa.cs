/*
 * Applies configured overrides to training-module fields by reflection. Values come from inline
 * constants, a cached Firestore document tree or a training blackboard, and the same module fields
 * and methods are also wired to blackboard values and events. SetFirestoreData stores a
 * case-insensitive copy of the document, and TryFindValue and TryGetFromFirestore search that copy
 * by key, optionally scoped by a dotted context path. InjectValues filters overrides by module
 * index and field prefix and walks each dotted path through ApplyOverride. ApplyValueToField or
 * ApplyValueToCollection then writes the value, converting text through TryConvertValue. Problems
 * found on the way are appended to InjectionIssues and logged, and the reflection lookups are
 * cached in static dictionaries shared by every asset.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System;
using System.Globalization;

namespace DradeRa
{
    /// <summary>
    /// A ScriptableObject asset created from the Training menu; it holds the ordered module list
    /// and the per-module overrides that the injection methods below read by module index.
    /// </summary>
    [CreateAssetMenu(menuName = "Training/Create DradeRa", fileName = "DradeRa")]
    public class DradeRa : ScriptableObject
    {
        /// <summary>
        /// A module's position in this list is its moduleIndex: Serialize counts modules this way,
        /// and the override, name and toggle entries refer back by that index.
        /// </summary>
        [SerializeField] List<TrainingModule> trainingModules = new List<TrainingModule>();

        public ScoreStrategySO scoreStrategy;

        [Header("Modular Results Configuration")]
        [Tooltip("List of ResultsBase subclass names to instantiate.")]
        [ResultComponentType] 
        public List<string> resultComponentTypes = new List<string>();

        [Tooltip("Mappings from Blackboard Events to Result Fields.")]
        public List<ResultFieldMapping> resultMappings = new List<ResultFieldMapping>();

        [Tooltip("When enabled, this training's results are saved/uploaded. Disable to run without publishing results.")]
        public bool shareResults = true;


        [Header("HUD")]
        public List<HUDMapping> hudMappings = new List<HUDMapping>();

        /// <summary>
        /// Entries are matched by moduleIndex plus fieldName. fieldName may be a dotted path with
        /// list indices such as "rounds.2.speed", and mode picks whether the value comes from a
        /// constant, a Firestore key or a blackboard key.
        /// </summary>
        public List<ValueOverride> valueOverrides = new List<ValueOverride>();

        /// <summary>
        /// Entries written through SetModuleDisplayNameOverride are updated in place, so that
        /// method keeps one entry per module index.
        /// </summary>
        public List<ModuleNameOverride> moduleNameOverrides = new List<ModuleNameOverride>();

        [Tooltip("Modules the player may switch on/off from the custom mode panel, and the state each starts in.")]
        public List<ModulePlayerToggle> playerToggleableModules = new List<ModulePlayerToggle>();
        
        public List<TrainingModule> Modules => trainingModules;

        // Reflection caches, keyed by Type.
        private static Dictionary<Type, FieldInfo[]> _typeFieldCache = new Dictionary<Type, FieldInfo[]>();
        /// <summary>
        /// Filled lazily by GetCachedFields and GetCachedMethods; each type's array is computed
        /// once and then reused for as long as the static field lives.
        /// </summary>
        private static Dictionary<Type, MethodInfo[]> _typeMethodCache = new Dictionary<Type, MethodInfo[]>();
        /// <summary>
        /// Also stores null for names that were looked up and not found, so a repeated miss skips
        /// the base-type walk.
        /// </summary>
        private static Dictionary<Type, Dictionary<string, FieldInfo>> _typeSingleFieldCache = new Dictionary<Type, Dictionary<string, FieldInfo>>();

        // Actionable list of override problems found while injecting.
        [NonSerialized]
        public List<string> InjectionIssues = new List<string>();

        /// <summary>
        /// Holds the tree set by SetFirestoreData. Before that call it is empty with the default
        /// case-sensitive comparer, so every lookup misses.
        /// </summary>
        private Dictionary<string, object> _firestoreCache = new Dictionary<string, object>();

        /// <summary>
        /// Returns the name from the first entry for the index, or null when there is no entry or
        /// its name is empty.
        /// </summary>
        public string GetModuleDisplayNameOverride(int moduleIndex)
        {
            var entry = moduleNameOverrides?.Find(x => x.moduleIndex == moduleIndex);
            if (entry == null || string.IsNullOrEmpty(entry.name)) return null;
            return entry.name;
        }

        /// <summary>
        /// Updates an existing entry rather than adding a second one. Passing null or an empty name
        /// keeps the entry, but GetModuleDisplayNameOverride then reports no override.
        /// </summary>
        public void SetModuleDisplayNameOverride(int moduleIndex, string name)
        {
            if (moduleNameOverrides == null) moduleNameOverrides = new List<ModuleNameOverride>();
            var entry = moduleNameOverrides.Find(x => x.moduleIndex == moduleIndex);
            if (entry != null)
            {
                entry.name = name;
                return;
            }
            moduleNameOverrides.Add(new ModuleNameOverride { moduleIndex = moduleIndex, name = name });
        }

        /// <summary>
        /// A module is toggleable exactly when it has a non-null entry in playerToggleableModules.
        /// </summary>
        public bool IsPlayerToggleable(int moduleIndex)
        {
            return FindPlayerToggle(moduleIndex) != null;
        }

        /// <summary>
        /// Modules with no toggle entry report true, so a module the player cannot toggle is
        /// treated as starting enabled.
        /// </summary>
        public bool GetPlayerToggleDefault(int moduleIndex)
        {
            var toggle = FindPlayerToggle(moduleIndex);
            return toggle == null || toggle.defaultEnabled;
        }

        /// <summary>
        /// Passing false removes the module's entry. Passing true either updates the existing
        /// entry's default or adds a new entry, which keeps one entry per index when edits go
        /// through this method.
        /// </summary>
        public void SetPlayerToggleable(int moduleIndex, bool value, bool defaultEnabled = true)
        {
            if (playerToggleableModules == null) playerToggleableModules = new List<ModulePlayerToggle>();
            var toggle = FindPlayerToggle(moduleIndex);
            if (!value)
            {
                if (toggle != null) playerToggleableModules.Remove(toggle);
                return;
            }
            if (toggle != null)
            {
                toggle.defaultEnabled = defaultEnabled;
                return;
            }
            playerToggleableModules.Add(new ModulePlayerToggle { moduleIndex = moduleIndex, defaultEnabled = defaultEnabled });
        }

        /// <summary>
        /// Does nothing for a module that has no toggle entry; SetPlayerToggleable has to add the
        /// entry first.
        /// </summary>
        public void SetPlayerToggleDefault(int moduleIndex, bool defaultEnabled)
        {
            var toggle = FindPlayerToggle(moduleIndex);
            if (toggle != null) toggle.defaultEnabled = defaultEnabled;
        }

        /// <summary>
        /// Null entries in the list are skipped, and a null list yields null rather than throwing.
        /// </summary>
        public ModulePlayerToggle FindPlayerToggle(int moduleIndex)
        {
            return playerToggleableModules?.Find(x => x != null && x.moduleIndex == moduleIndex);
        }

        // Record an actionable override problem on this brain and log a warning.
        private void ReportInjectionIssue(string message, bool severe)
        {
            // This class only appends to the list, so one asset can collect entries from many
            // injection runs.
            InjectionIssues.Add(message);
            // Passing this as the log context lets the Unity console select the asset when the
            // warning is clicked.
            Debug.LogWarning($">>> DradeRa [{name}]: {message}", this);
        }

        public void SetFirestoreData(Dictionary<string, object> data)
        {
            // A null document replaces any earlier cache with an empty case-insensitive one, so
            // later lookups miss instead of reading the previous document's data.
            if (data == null)
            {
                _firestoreCache = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                Debug.LogWarning(">>> DradeRa: SetFirestoreData received a NULL dictionary!");
                return;
            }

            // `ToCaseInsensitive` already returns a case-insensitive dictionary for the root,
            // so we don't need to copy it again.
            _firestoreCache = (Dictionary<string, object>)ToCaseInsensitive(data);
        }

        // Recursively converts a Firestore document tree into OrdinalIgnoreCase dictionaries.
        // Lists are converted in place. Anything that isn't a dictionary or an IList passes
        // through unchanged.
        private static object ToCaseInsensitive(object value)
        {
            // Each nested Dictionary<string, object> is rebuilt with an OrdinalIgnoreCase
            // comparer. When two source keys differ only in case, whichever is enumerated last
            // overwrites the other.
            if (value is Dictionary<string, object> dict)
            {
                var result = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                foreach (var kvp in dict)
                    result[kvp.Key] = ToCaseInsensitive(kvp.Value);
                return result;
            }

            // Lists are not copied: their elements are replaced in place, so the caller's list
            // objects end up holding the converted dictionaries too.
            if (value is System.Collections.IList list)
            {
                for (int i = 0; i < list.Count; i++)
                    list[i] = ToCaseInsensitive(list[i]);
                return list;
            }

            return value;
        }

        // Resolves a dot-separated path against the firestore tree. Returns false if any
        // segment is missing.
        private static bool TryNavigatePath(Dictionary<string, object> root, string dotPath, out object result)
        {
            result = null;
            // Example: "Training.level3.speed" splits into three segments, each looked up
            // case-insensitively in the dictionary reached so far. Reaching a scalar or a missing
            // key before the last segment ends the walk with false.
            if (root == null || string.IsNullOrEmpty(dotPath)) return false;

            object current = root;
            foreach (var seg in dotPath.Split('.'))
            {
                if (current is Dictionary<string, object> d && d.TryGetValue(seg, out var next))
                    current = next;
                else
                {
                    result = null;
                    return false;
                }
            }

            result = current;
            // A path that exists but holds null also yields false.
            return result != null;
        }

        // Whether the type declares a [BlackboardEvent] method with this name.
        private static bool IsBlackboardEventMethod(Type type, string name)
        {
            // Lets ApplyOverride tell an override aimed at an event method apart from a misspelled
            // field, so such overrides are skipped without a DEAD report.
            var mi = type.GetMethod(name, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            return mi != null && mi.GetCustomAttribute<BlackboardEventAttribute>() != null;
        }

        // Wrapper keys that namespace domain data in the Firestore document tree.
        private static readonly HashSet<string> _bucketWrapperKeys = new HashSet<string>
        {
            "Training", "Survival"
        };

        // When a lookup fails, list the keys under a wrapper so the operator can see
        // where the value actually sits. Empty string when there is nothing useful to print.
        private string DescribeWrapper(string wrapperKey)
        {
            // Example: if Training holds a "level" map with speed and gap, followed by a scalar
            // "mode", the result is " | Training: [level.{speed, gap}, mode]". The leading
            // separator lets it be appended straight onto the TryFindValue warning.
            if (_firestoreCache == null || !_firestoreCache.TryGetValue(wrapperKey, out var w) ||
                !(w is Dictionary<string, object> wd))
                return "";
            var keys = new List<string>();
            foreach (var kv in wd)
                keys.Add(kv.Value is Dictionary<string, object> vd ? $"{kv.Key}.{{{string.Join(", ", vd.Keys)}}}" : kv.Key);
            return $" | {wrapperKey}: [{string.Join(", ", keys)}]";
        }

        // Scalar: non-null, not a dictionary, and either a string or not enumerable.
        private static bool IsScalarValue(object value)
        {
            // Strings are enumerable but count as scalars; dictionaries, lists and null do not. A
            // key that names a map or list is therefore passed over and the search goes on.
            return value != null && !(value is Dictionary<string, object>) && (value is string || !(value is System.Collections.IEnumerable));
        }

        // Returns the first scalar match found for `key`, searching (in priority order):
        //   1. Context-specific path ("<contextPath>.<key>").
        //   2. Any top-level dictionary that is not a domain wrapper.
        //   3. The "Training" and then "Survival" wrappers, directly or one level down.
        //   4. Root-level field.
        private bool TryFindValue(string key, out object result, string contextPath = null, bool suppressWarning = false)
        {
            result = null;
            if (_firestoreCache == null) return false;

            // 1) Context-specific scope first (highest priority).
            if (!string.IsNullOrEmpty(contextPath))
            {
                // Example: key "speed" with contextPath "Training.level3" checks
                // Training.level3.speed; only a scalar at exactly that path wins at this step.
                if (TryNavigatePath(_firestoreCache, contextPath + "." + key, out result) && IsScalarValue(result)) return true;
            }

            // 2) Top-level wrappers other than the domain wrappers.
            foreach (var w in _firestoreCache)
            {
                // Domain wrappers are skipped here, so any other top-level map, searched one level
                // deep in enumeration order, outranks them.
                if (_bucketWrapperKeys.Contains(w.Key)) continue;
                if (w.Value is Dictionary<string, object> wDict && wDict.TryGetValue(key, out result) && IsScalarValue(result)) return true;
            }

            // 3) Domain wrappers: Training, then Survival.
            if (_firestoreCache.TryGetValue("Training", out var tObj) && tObj is Dictionary<string, object> tDict)
            {
                if (tDict.TryGetValue(key, out result) && IsScalarValue(result)) return true;
                // After a direct Training hit fails, each child map of Training is searched in
                // enumeration order. A key present under several children returns whichever child
                // comes first, not necessarily the one that contextPath names.
                foreach (var child in tDict)
                    if (child.Value is Dictionary<string, object> childDict && childDict.TryGetValue(key, out result) && IsScalarValue(result)) return true;
            }
            if (_firestoreCache.TryGetValue("Survival", out var sObj) && sObj is Dictionary<string, object> sDict)
            {
                if (sDict.TryGetValue(key, out result) && IsScalarValue(result)) return true;
                foreach (var child in sDict)
                    if (child.Value is Dictionary<string, object> childDict && childDict.TryGetValue(key, out result) && IsScalarValue(result)) return true;
            }

            // 4) Root-level field
            if (_firestoreCache.TryGetValue(key, out result) && IsScalarValue(result)) return true;

            // Cleared again before failing, so a non-scalar value picked up by an earlier
            // TryGetValue never leaks out to the caller.
            result = null;
            if (!suppressWarning)
            {
                // The warning lists the root keys and both wrappers' contents. Callers probing
                // optional keys pass suppressWarning to avoid it.
                Debug.LogWarning($">>> TryFindValue: '{key}' (ctx='{contextPath}') not found. Cache root keys: [{string.Join(", ", _firestoreCache.Keys)}]" + DescribeWrapper("Training") + DescribeWrapper("Survival"));
            }
            return false;
        }

        // Warns when a resolved numeric override looks mis-authored: out of the field's
        // declared [UserEditable] range, or 0 where a non-zero default was authored.
        private void WarnOnImplausibleValue(FieldInfo field, ValueOverride setting, object value)
        {
            // Only numeric values are checked; strings, bools and other types return here.
            if (!TryGetNumeric(value, out float v)) return;

            var editable = field.GetCustomAttribute<UserEditableAttribute>();
            if (editable != null)
            {
                // Example: [UserEditable] with Min 1 and Max 10 and a resolved 12 reports a severe
                // issue and skips the zero check. The value has already been written to the field
                // by then; this only reports.
                if (v < editable.Min || v > editable.Max)
                {
                    ReportInjectionIssue(
                        $"Firestore key '{setting.firestoreKey}' resolved '{setting.fieldName}' to {v}, " +
                        $"outside its allowed range [{editable.Min}..{editable.Max}].", severe: true);
                    return;
                }
            }

            // Example: a resolved 0 with defaultValue "3" reports a non-severe issue. A
            // defaultValue that is empty, non-numeric or itself 0 reports nothing.
            if (v != 0f) return;
            if (float.TryParse(setting.defaultValue, NumberStyles.Float, CultureInfo.InvariantCulture, out float def) && def != 0f)
            {
                ReportInjectionIssue(
                    $"Firestore key '{setting.firestoreKey}' resolved '{setting.fieldName}' to 0, " +
                    $"but its defaultValue is '{setting.defaultValue}'. Check the document — 0 is rarely intended where a non-zero default was authored.", severe: false);
            }
        }

        /// <summary>
        /// Maps the numeric shapes the injector produces onto a float. The logarithmic types
        /// contribute their GetValue result, and double is narrowed to float.
        /// </summary>
        private static bool TryGetNumeric(object value, out float number)
        {
            switch (value)
            {
                case int i: number = i; return true;
                case float f: number = f; return true;
                case double d: number = (float)d; return true;
                case IntLogaritmic il: number = il.GetValue(); return true;
                case FloatLogaritmic fl: number = fl.GetValue(); return true;
                default: number = 0f; return false;
            }
        }

        // Safely parses an object into a float; returns false (and reports) if the object is a
        // bool or not a valid number string.
        private bool TryToFloatObj(string key, object obj, out float value)
        {
            value = 0f;
            // Null returns false without a report; callers treat that the same as a value that
            // failed to parse.
            if (obj == null) { return false; }
            // Checked before parsing so that a bool gets its own message instead of the generic
            // not-a-number one below.
            if (obj is bool)
            {
                ReportInjectionIssue($"Firestore key '{key}' holds a boolean where a number was expected. The override default applies instead.", severe: true);
                return false;
            }
            // Boxed numbers round-trip through invariant text, e.g. the long 3 becomes "3" and
            // then 3f. A map or list produces non-numeric text and is reported below.
            var s = Convert.ToString(obj, CultureInfo.InvariantCulture);
            if (float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f))
            {
                value = f;
                return true;
            }
            else
            {
                ReportInjectionIssue($"Firestore key '{key}' holds {obj.GetType().Name}, not a number " +
                    $"(value: '{obj}'). The override default applies instead — check the document " +
                    $"for a map or list sharing this key name.", severe: true);
                return false;
            }
        }

        /// <summary>
        /// Applies this module's enabled overrides to rootObject. With fieldNamePrefix set, only
        /// overrides named "&lt;prefix&gt;.…" are kept and the prefix is stripped before walking,
        /// so a nested object can be injected on its own. contextPath scopes Firestore lookups to a
        /// sub-tree of the document.
        /// </summary>
        public void InjectValues(object rootObject, int moduleIndex, string contextPath = null, string fieldNamePrefix = null)
        {
            if (valueOverrides == null) return;

            var moduleOverrides = valueOverrides.FindAll(x => x.moduleIndex == moduleIndex);
            
            // Filter to only include overrides that belong to this object (by prefix)
            if (!string.IsNullOrEmpty(fieldNamePrefix))
            {
                string prefixWithDot = fieldNamePrefix + ".";
                // Example: prefix "rounds" keeps "rounds.0.speed" but not "roundsMax", because the
                // dot is part of the test.
                moduleOverrides = moduleOverrides.FindAll(x => x.fieldName.StartsWith(prefixWithDot));
            }

            // Outer-most overrides (no dot) are applied before specific ones (with dots).
            moduleOverrides.Sort((a, b) => a.fieldName.Count(c => c == '.').CompareTo(b.fieldName.Count(c => c == '.')));

            // Fields that carry an effective value of their own.
            var declaredFields = new HashSet<string>();
            // Records only enabled overrides that would actually produce a value: a Firestore
            // override with a key, or a Constant with text. These names act as parents in the skip
            // check below.
            foreach (var ov in moduleOverrides)
            {
                if (!ov.isEnabled) continue;
                if (ov.mode == ValueOverride.Mode.Firestore && !string.IsNullOrEmpty(ov.firestoreKey))
                    declaredFields.Add(ov.fieldName);
                else if (ov.mode == ValueOverride.Mode.Constant && !string.IsNullOrEmpty(ov.constantValue))
                    declaredFields.Add(ov.fieldName);
            }

            foreach (var setting in moduleOverrides)
            {
                if (!setting.isEnabled) continue;

                // A constant nested under a parent that already has its own value is skipped.
                if (setting.mode == ValueOverride.Mode.Constant)
                {
                    // Example: with an enabled Constant on "t" declared, a Constant on "t.limit"
                    // is skipped, and the sort above has already placed "t" first. Firestore and
                    // Blackboard overrides under a declared parent are not skipped.
                    bool coveredByParent = false;
                    foreach (var parent in declaredFields)
                    {
                        if (setting.fieldName.StartsWith(parent + "."))
                        {
                            coveredByParent = true;
                            break;
                        }
                    }
                    if (coveredByParent) continue;
                }

                string fieldPath = setting.fieldName;
                // Example: prefix "rounds" with fieldName "rounds.0.speed" leaves "0.speed" to
                // walk from rootObject.
                if (!string.IsNullOrEmpty(fieldNamePrefix))
                    fieldPath = setting.fieldName.Substring(fieldNamePrefix.Length + 1);

                ApplyOverride(rootObject, setting, fieldPath, contextPath);
            }
        }

        private void ApplyOverride(object rootObject, ValueOverride setting, string fieldPath, string contextPath = null)
        {
            // fieldPath may target nested fields, e.g. "t.limit" → rootObject.t.limit
            try
            {
                // Walks segments left to right. Numeric ones index into an IList held by current,
                // and the others name fields found through the cached GetField. finalField ends up
                // as the field owning the last segment.
                string[] parts = fieldPath.Split('.');
                object current = rootObject;
                FieldInfo finalField = null;

                for (int i = 0; i < parts.Length; i++)
                {
                    // A null intermediate value ends the walk silently; nothing is reported.
                    if (current == null) return;

                    if (int.TryParse(parts[i], out int idx))
                    {
                        var listObj = current as System.Collections.IList;
                        if (listObj != null)
                        {
                            // Grow resizable lists up to the index instead of failing.
                            if (idx >= listObj.Count && !listObj.IsFixedSize && !listObj.IsReadOnly)
                            {
                                // Growth needs a list that is neither fixed-size nor read-only, so
                                // arrays never grow. New elements are an empty string for string
                                // lists, a fresh instance for value types or classes with a
                                // parameterless constructor, and null otherwise. Example: Count 2
                                // with index 4 appends three elements.
                                var elemType = listObj.GetType().IsGenericType ? listObj.GetType().GetGenericArguments()[0] : typeof(object);
                                while (listObj.Count <= idx)
                                {
                                    object newElem = null;
                                    if (elemType == typeof(string)) newElem = "";
                                    else if (!elemType.IsAbstract && !elemType.IsInterface && (elemType.IsValueType || elemType.GetConstructor(Type.EmptyTypes) != null))
                                        newElem = Activator.CreateInstance(elemType);
                                    listObj.Add(newElem);
                                }
                            }
                            // An index still out of range, such as a negative one or one past the
                            // end of an array, ends the walk without a report.
                            if (idx >= 0 && idx < listObj.Count)
                            {
                                if (i == parts.Length - 1)
                                {
                                    // A numeric last segment writes the element itself through
                                    // ApplyValueToCollection instead of writing a field.
                                    ApplyValueToCollection(listObj, idx, setting, contextPath);
                                    return; // done
                                }
                                else
                                {
                                    current = listObj[idx];
                                    continue;
                                }
                            }
                            return;
                        }
                    }

                    // A numeric segment on something that is not a list falls through to here and
                    // is looked up as a field name.
                    var type = current.GetType();
                    // Cached field lookup (walks base types)
                    finalField = GetField(type, parts[i]);

                    if (finalField == null)
                    {
                        if (IsBlackboardEventMethod(type, parts[i]))
                        {
                            // Members wired as blackboard events are not value targets.
                            return;
                        }

                        // Overrides on "t" or anything below it are dropped silently when the
                        // member is missing; any other path is recorded as a DEAD override in
                        // InjectionIssues.
                        if (setting.fieldName != "t" && !setting.fieldName.StartsWith("t."))
                        {
                            ReportInjectionIssue($"DEAD override '{setting.fieldName}' — '{parts[i]}' does not exist on {type.Name}. The configured value is silently ignored.", severe: true);
                        }
                        return;
                    }

                    // Only intermediate segments descend. For the last segment, current stays the
                    // owner object so the field can be written on it.
                    if (i < parts.Length - 1)
                    {
                        // Navigate into nested object for next iteration
                        current = finalField.GetValue(current);
                    }
                }

                if (finalField != null && current != null)
                {
                    ApplyValueToField(finalField, current, setting, contextPath);
                }
            }
            catch (System.Exception ex)
            {
                // Any reflection or conversion exception, such as a SetValue type mismatch, is
                // recorded instead of thrown, so one bad override does not stop the rest of
                // InjectValues.
                ReportInjectionIssue($"Failed to inject value for '{setting.fieldName}': {ex.Message}", severe: true);
            }
        }

        // Helper to get field with caching; searches the type and its base types.
        private FieldInfo GetField(Type type, string fieldName)
        {
            // Type.GetField with NonPublic does not return private fields declared on base types,
            // so the loop walks BaseType explicitly and the most derived match wins.
            if (!_typeSingleFieldCache.TryGetValue(type, out var fieldsByName))
            {
                fieldsByName = new Dictionary<string, FieldInfo>();
                _typeSingleFieldCache[type] = fieldsByName;
            }

            if (fieldsByName.TryGetValue(fieldName, out var cached)) return cached;

            for (Type t = type; t != null; t = t.BaseType)
            {
                var field = t.GetField(fieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (field != null)
                {
                    fieldsByName[fieldName] = field;
                    return field;
                }
            }

            // Misses are cached as null as well, so each missing name is resolved once per type.
            fieldsByName[fieldName] = null;
            return null;
        }

        private void ApplyValueToField(FieldInfo field, object target, ValueOverride setting, string contextPath = null)
        {
            // Constant mode writes either a Unity object reference or converted text. A
            // Unity-typed field ignores constantValue, and a null unityObjectValue leaves the
            // field as it is.
            bool expectsUnityObject = typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType);
            if (setting.mode == ValueOverride.Mode.Constant)
            {
                if (expectsUnityObject)
                {
                    if (setting.unityObjectValue != null)
                    {
                        // ScriptableObjects are cloned with Instantiate, so the module gets its
                        // own copy and run-time changes do not touch the referenced asset.
                        if (setting.unityObjectValue is ScriptableObject sOBj) { field.SetValue(target, UnityEngine.Object.Instantiate(sOBj)); return; }
                        field.SetValue(target, setting.unityObjectValue);
                        return;
                    }
                }
                else
                {
                    // Comma-separated string lists
                    if (field.FieldType == typeof(System.Collections.Generic.List<string>) ||
                        field.FieldType == typeof(string[]))
                    {
                        // Example: "easy, hard" becomes ["easy", "hard"]. Empty entries between
                        // adjacent commas are dropped, while a blank entry such as " " survives as
                        // "" after trimming.
                        if (!string.IsNullOrEmpty(setting.constantValue))
                        {
                            var items = setting.constantValue.Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
                            List<string> list = new List<string>();
                            foreach (var str in items) list.Add(str.Trim());
                            
                            if (field.FieldType == typeof(string[])) field.SetValue(target, list.ToArray());
                            else field.SetValue(target, list);
                            return; // Done
                        }
                    }

                    if (!string.IsNullOrEmpty(setting.constantValue))
                    {
                        // ConvertValue returns the type's default when parsing fails, so an
                        // unparsable constant writes 0, false or null rather than leaving the
                        // field unchanged.
                        var valueToSet = ConvertValue(setting.constantValue, field.FieldType);
                        field.SetValue(target, valueToSet);
                        return;
                    }
                }
            }
            else if (setting.mode == ValueOverride.Mode.Firestore && !string.IsNullOrEmpty(setting.firestoreKey))
            {
                // Only this call passes useScaling; list elements always use the flat lookup.
                if (TryGetFromFirestore(setting.firestoreKey, field.FieldType, out object firestoreVal, contextPath, setting.useScaling))
                {
                    field.SetValue(target, firestoreVal);
                    WarnOnImplausibleValue(field, setting, firestoreVal);
                    return;
                }

                // Firestore key was specified but not found — surface it and fall back to the
                // configured default, if any.
                bool hasDefault = !string.IsNullOrEmpty(setting.defaultValue);
                // The issue is severe only when no default exists. When useScaling is set, the
                // message names the three scaling keys that were probed.
                ReportInjectionIssue(
                    $"Firestore key '{setting.firestoreKey}' for '{setting.fieldName}' not found in document" +
                    (setting.useScaling ? $" (scaling lookup: {setting.firestoreKey}InitialValue/ScalingFactor/ConstantValue)" : "") +
                    (hasDefault ? $" — using defaultValue '{setting.defaultValue}'." : " — NO defaultValue set, module default applies."),
                    severe: !hasDefault);
                // Without a default, the field keeps the value it already had.
                if (hasDefault)
                {
                    field.SetValue(target, ConvertValue(setting.defaultValue, field.FieldType));
                }
            }
        }

        /// <summary>
        /// Element counterpart of ApplyValueToField; the element type is the array's element type
        /// or the list's first generic argument.
        /// </summary>
        private void ApplyValueToCollection(System.Collections.IList list, int index, ValueOverride setting, string contextPath = null)
        {
            System.Type fieldType = list.GetType().IsArray ? list.GetType().GetElementType() : list.GetType().GetGenericArguments()[0];

            bool expectsUnityObject = typeof(UnityEngine.Object).IsAssignableFrom(fieldType);
            if (setting.mode == ValueOverride.Mode.Constant)
            {
                if (expectsUnityObject)
                {
                    // Unlike the field path, the Unity object must be assignable to the element
                    // type, otherwise nothing is written.
                    if (setting.unityObjectValue != null && fieldType.IsAssignableFrom(setting.unityObjectValue.GetType()))
                    {
                        if (setting.unityObjectValue is ScriptableObject sOBj) { list[index] = UnityEngine.Object.Instantiate(sOBj); return; }
                        list[index] = setting.unityObjectValue;
                        return;
                    }
                }
                else if (!string.IsNullOrEmpty(setting.constantValue))
                {
                    // Elements get no comma-list handling; the text goes straight to ConvertValue,
                    // which writes the type's default when parsing fails.
                    var valueToSet = ConvertValue(setting.constantValue, fieldType);
                    list[index] = valueToSet;
                    return;
                }
            }
            else if (setting.mode == ValueOverride.Mode.Firestore && !string.IsNullOrEmpty(setting.firestoreKey))
            {
                // Scaling is not requested here, so logarithmic elements read a flat value.
                if (TryGetFromFirestore(setting.firestoreKey, fieldType, out object firestoreVal, contextPath))
                {
                    list[index] = firestoreVal;
                    return;
                }

                // This miss is only logged; it is not added to InjectionIssues.
                UnityEngine.Debug.LogWarning($">>> DradeRa Warning: key '{setting.firestoreKey}' for list element '{setting.fieldName}[{index}]' not found in Firestore data. Using default.");
                if (!string.IsNullOrEmpty(setting.defaultValue))
                {
                    list[index] = ConvertValue(setting.defaultValue, fieldType);
                }
            }
        }

        /// <summary>
        /// Returns public and non-public instance fields. Private fields declared on base types are
        /// not in the array, unlike the results of GetField's walk.
        /// </summary>
        private FieldInfo[] GetCachedFields(Type type)
        {
            if (!_typeFieldCache.TryGetValue(type, out var fields))
            {
                fields = type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                _typeFieldCache[type] = fields;
            }
            return fields;
        }

        private MethodInfo[] GetCachedMethods(Type type)
        {
            if (!_typeMethodCache.TryGetValue(type, out var methods))
            {
                methods = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                _typeMethodCache[type] = methods;
            }
            return methods;
        }

        /// <summary>
        /// Reads blackboard values into the module in two passes. The first covers top-level
        /// [BrainValue] fields with a Blackboard-mode override and key; the second covers each
        /// Blackboard-mode override whose fieldName is a dotted path.
        /// </summary>
        public void InjectBlackboardValues(TrainingModule module, int moduleIndex, TrainingBlackboard blackboard)
        {
            if (blackboard == null) return;

            var fields = GetCachedFields(module.GetType());
            foreach (var field in fields)
            {
                // Fields without [BrainValue] are ignored in this pass, even if an override names
                // them.
                if (field.GetCustomAttribute<BrainValueAttribute>() != null)
                {
                    // Find override for this field
                    var setting = valueOverrides.Find(x => x.moduleIndex == moduleIndex && x.fieldName == field.Name);
                    // Only the first override matching both index and name is considered.
                    if (setting != null && setting.mode == ValueOverride.Mode.Blackboard && !string.IsNullOrEmpty(setting.blackboardKey))
                    {
                        ApplyBlackboardValueToField(field, module, setting.blackboardKey, blackboard);
                    }
                }
            }

            // Post-pass: field-path overrides land in nested sub-fields
            var fpBlackboardOverrides = valueOverrides.FindAll(x =>
                x.moduleIndex == moduleIndex && x.mode == ValueOverride.Mode.Blackboard &&
                x.fieldName.Contains('.') && !string.IsNullOrEmpty(x.blackboardKey));
            // Dotted paths are resolved from the module root and need no [BrainValue] attribute.
            foreach (var fpOverride in fpBlackboardOverrides)
            {
                ApplyBlackboardOverrideByPath(module, fpOverride.fieldName, fpOverride.blackboardKey, blackboard);
            }

        }

        /// <summary>
        /// A [BlackboardKey] string field receives the key name itself. Any other field receives
        /// the stored value, and a key the blackboard lacks leaves the field untouched.
        /// </summary>
        private void ApplyBlackboardValueToField(FieldInfo field, object target, string blackboardKey, TrainingBlackboard blackboard)
        {
            // Check if the field is marked with [BlackboardKey]
            if (field.GetCustomAttribute<BlackboardKeyAttribute>() != null && field.FieldType == typeof(string))
            {
                // A [BlackboardKey] string field stores the key itself.
                field.SetValue(target, blackboardKey);
            }
            else
            {
                // Fetch value from the blackboard and set it
                if (blackboard.HasValue(blackboardKey))
                {
                    // The field's current value is passed as GetValue's second argument.
                    // Convert.ChangeType then converts IConvertible values, so a stored double 4.0
                    // becomes int 4 for an int field, and a conversion that throws is only logged.
                    object val = blackboard.GetValue(blackboardKey, field.GetValue(target));
                    try
                    {
                        // Handle conversion if needed
                        field.SetValue(target, Convert.ChangeType(val, field.FieldType));
                    }
                    catch
                    {
                        UnityEngine.Debug.LogWarning($">>> DradeRa Failed to convert blackboard value '{blackboardKey}' to {field.FieldType}");
                    }
                }
            }
        }

        /// <summary>
        /// Same walk as ApplyOverride but without list growth or issue reports. A missing field, a
        /// null value or an out-of-range index stops silently, and exceptions are only logged.
        /// </summary>
        private void ApplyBlackboardOverrideByPath(object root, string fieldPath, string blackboardKey, TrainingBlackboard blackboard)
        {
            try
            {
                string[] parts = fieldPath.Split('.');
                object current = root;
                FieldInfo finalField = null;

                for (int i = 0; i < parts.Length; i++)
                {
                    if (current == null) return;

                    if (int.TryParse(parts[i], out int idx))
                    {
                        var listObj = current as System.Collections.IList;
                        if (listObj != null && idx >= 0 && idx < listObj.Count)
                        {
                            current = listObj[idx];
                            continue;
                        }

                        return;
                    }

                    finalField = GetField(current.GetType(), parts[i]);
                    if (finalField == null)
                        return;

                    if (i < parts.Length - 1)
                        current = finalField.GetValue(current);
                }

                if (finalField != null && current != null)
                    ApplyBlackboardValueToField(finalField, current, blackboardKey, blackboard);
            }
            catch (Exception ex)
            {
                Debug.LogWarning($"[InjectBlackboardValues] Failed for path '{fieldPath}': {ex.Message}");
            }
        }

        // Feedback channel: each [BlackboardPublish] field is written under its attribute key
        // unless an override redirects it (different name) or an override exists but is disabled.
        public void PublishValues(TrainingModule module, int moduleIndex, TrainingBlackboard blackboard)
        {
            if (blackboard == null) return;
            var fields = GetCachedFields(module.GetType());
            for (int fi = 0; fi < fields.Length; fi++)
            {
                var field = fields[fi];
                var publish = field.GetCustomAttribute<BlackboardPublishAttribute>();
                if (publish == null) continue;

                // Example: a field whose DefaultKey is "score" is published under "score", unless
                // an enabled override for that field supplies another blackboardKey. A disabled
                // override suppresses publishing of that field altogether.
                string key = publish.DefaultKey;
                var setting = valueOverrides.Find(x => x.moduleIndex == moduleIndex && x.fieldName == field.Name);
                if (setting != null)
                {
                    if (!setting.isEnabled) continue;
                    if (!string.IsNullOrEmpty(setting.blackboardKey)) key = setting.blackboardKey;
                }

                // The boxed current value is written on each call; overrides are matched by
                // top-level field name only.
                object val = field.GetValue(module);
                blackboard.SetValue(key, val);
            }
        }

        // Event channel: wire [BlackboardEvent] Action fields and [BlackboardEvent] methods
        // to blackboard events.
        public void InjectBlackboardEvents(TrainingModule module, int moduleIndex, TrainingBlackboard blackboard)
        {
            if (blackboard == null) return;
            var type = module.GetType();

            foreach (var field in GetCachedFields(type))
            {
                var evtAttr = field.GetCustomAttribute<BlackboardEventAttribute>();
                // Only fields typed exactly as Action are wired; other delegate types carrying the
                // attribute are skipped.
                if (evtAttr == null || field.FieldType != typeof(Action)) continue;

                var capturedField = field;
                string key = GetEventKey(moduleIndex, field.Name, evtAttr.DefaultKey, out bool autoEnabled);
                
                // A disabled override leaves the field's existing delegate in place.
                if (autoEnabled)
                {
                    // The key may list several comma-separated events; trigger each of them.
                    var keys = key.Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
                    // The keys are split once and captured, so later edits to the overrides do not
                    // change an action that is already wired. Example: "roundEnd, bonus" triggers
                    // roundEnd, then bonus.
                    Action action = () => {
                        foreach (var k in keys) blackboard.TriggerEvent(k.Trim());
                    };
                    capturedField.SetValue(module, action);
                }
            }

            // [BlackboardEvent] methods are registered as listeners for their events.
            foreach (var method in GetCachedMethods(type))
            {
                var evtAttr = method.GetCustomAttribute<BlackboardEventAttribute>();
                if (evtAttr == null) continue;

                string key = GetEventKey(moduleIndex, method.Name, evtAttr.DefaultKey, out bool autoEnabled);
                if (autoEnabled)
                {
                    var keys = key.Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
                    try
                    {
                        // CreateDelegate throws for methods that take parameters or return a
                        // value; the catch logs the failure and the loop moves on to the next
                        // method.
                        Action boundAction = (Action)Delegate.CreateDelegate(typeof(Action), module, method);
                        foreach (var k in keys) blackboard.RegisterEvent(k.Trim(), boundAction);
                    }
                    catch (Exception ex)
                    {
                        UnityEngine.Debug.LogWarning($">>> DradeRa Failed to bind method '{method.Name}' as event '{key}': {ex.Message}");
                    }
                }
            }
        }

        // A configured override for the member decides whether the event is enabled and,
        // when it carries a key, which key is used; otherwise the default key applies.
        private string GetEventKey(int moduleIndex, string memberName, string defaultKey, out bool isEnabled)
        {
            // Events start enabled. Only a null blackboardKey falls back to the default, so an
            // override with an empty key returns "", which the callers split into no keys and wire
            // nothing.
            isEnabled = true;
            var configured = valueOverrides.Find(x => x.moduleIndex == moduleIndex && x.fieldName == memberName);
            if (configured != null)
            {
                isEnabled = configured.isEnabled;
                if (configured.blackboardKey != null) return configured.blackboardKey;
            }
            return defaultKey;
        }

        // Converts string value to target type safely
        private object ConvertValue(string value, Type targetType)
        {
            // Failure still returns a value, namely the target type's default, such as 0 for int
            // or null for a class.
            if (TryConvertValue(value, targetType, out object result))
            {
                return result;
            }
            return GetDefault(targetType);
        }

        private bool TryConvertValue(string value, Type targetType, out object result)
        {
            // result starts at the default, so each false return leaves it there.
            result = GetDefault(targetType);
            if (string.IsNullOrWhiteSpace(value)) return false;

            try
            {
                if (targetType == typeof(string))
                {
                    result = value;
                    return true;
                }
                else if (targetType == typeof(int))
                {
                    // Parsing uses the current culture and rejects decimals, so "2.5" fails for an
                    // int field.
                    if (int.TryParse(value, out int i))
                    {
                        result = i;
                        return true;
                    }
                    return false;
                }
                else if (targetType == typeof(float))
                {
                    // The invariant culture is tried first, matching the Firestore path, so "1.5"
                    // parses whatever the device locale; text the settings controls wrote in the
                    // device culture still parses as before.
                    if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) || float.TryParse(value, out f))
                    {
                        result = f;
                        return true;
                    }
                    return false;
                }
                else if (targetType == typeof(bool))
                {
                    // Accepts "true" or "false" in any letter case.
                    if (bool.TryParse(value, out bool b))
                    {
                        result = b;
                        return true;
                    }
                    return false;
                }
                else if (targetType == typeof(double))
                {
                    if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) || double.TryParse(value, out d))
                    {
                        result = d;
                        return true;
                    }
                    return false;
                }
                else if (targetType.IsEnum)
                {
                    // Names match ignoring case, so "hard" parses into a member named Hard.
                    if (Enum.TryParse(targetType, value, true, out object e))
                    {
                        result = e;
                        return true;
                    }
                    else if (int.TryParse(value, out int intVal))
                    {
                        if (Enum.IsDefined(targetType, intVal))
                        {
                            result = Enum.ToObject(targetType, intVal);
                            return true;
                        }
                    }
                    return false;
                }
                else if (targetType == typeof(UnityEngine.Vector2))
                {
                    // Vectors, colours and ranges are read as JsonUtility JSON, e.g. {"x":1,"y":2}
                    // for a Vector2. Malformed JSON throws, and the catch returns false.
                    result = JsonUtility.FromJson<UnityEngine.Vector2>(value);
                    return true;
                }
                else if (targetType == typeof(UnityEngine.Vector3))
                {
                    result = JsonUtility.FromJson<UnityEngine.Vector3>(value);
                    return true;
                }
                else if (targetType == typeof(UnityEngine.Color))
                {
                    result = JsonUtility.FromJson<UnityEngine.Color>(value);
                    return true;
                }
                else if (targetType == typeof(RangeValues))
                {
                    result = JsonUtility.FromJson<RangeValues>(value);
                    return true;
                }
                else if (targetType == typeof(OptionalInt))
                {
                    // Example: "2.6" gives an enabled OptionalInt holding 3; any value that parses
                    // switches the option on.
                    if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float val))
                    {
                        result = new OptionalInt { enabled = true, value = Mathf.RoundToInt(val) };
                        return true;
                    }
                    return false;
                }
                else if (targetType == typeof(OptionalFloat))
                {
                    if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float val))
                    {
                        result = new OptionalFloat { enabled = true, value = val };
                        return true;
                    }
                    return false;
                }
                else if (targetType == typeof(FloatLogaritmic))
                {
                    // A plain number builds the value directly; any other text is read as
                    // JsonUtility JSON.
                    if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float val))
                    {
                        result = new FloatLogaritmic(val);
                        return true;
                    }
                    result = JsonUtility.FromJson<FloatLogaritmic>(value);
                    return true;
                }
                else if (targetType == typeof(IntLogaritmic))
                {
                    // Whole numbers are tried first; "3.7" fails int parsing and is rounded to 4
                    // in the float branch. Text that is neither falls through to the general
                    // conversion below.
                    if (int.TryParse(value, out int val))
                    {
                        result = new IntLogaritmic(val);
                        return true;
                    }
                    else if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float fVal))
                    {
                        result = new IntLogaritmic(Mathf.RoundToInt(fVal));
                        return true;
                    }
                }

                if (targetType == typeof(RangeValuesProgression))
                {
                    // Built from the same JSON shape as RangeValues.
                    if (TryConvertValue(value, typeof(RangeValues), out object valRange))
                    {
                        result = new RangeValuesProgression((RangeValues)valRange);
                        return true;
                    }
                }

                // Remaining types go through Convert.ChangeType with the current culture, e.g. "5"
                // for a long gives 5L. Types the string cannot convert to throw, and the catch
                // turns that into false.
                result = Convert.ChangeType(value, targetType);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Resolves key into a value of targetType from the cached document. RangeValues and the
        /// two logarithmic types are assembled from derived keys; every other type is one
        /// TryFindValue lookup followed by conversion.
        /// </summary>
        private bool TryGetFromFirestore(string key, Type targetType, out object result, string contextPath = null, bool useScaling = false)
        {
            result = GetDefault(targetType);
            if (_firestoreCache == null) return false;

            try
            {
                // Ranges are built from the <key>Min / <key>Max keys.
                if (targetType == typeof(RangeValues))
                {
                    // Example: key "speed" reads "speedMin" = 1 and "speedMax" = 3 into
                    // RangeValues(1, 3). Both keys must exist and parse, and each missing one logs
                    // a TryFindValue warning.
                    string minKey = key + "Min";
                    string maxKey = key + "Max";
                    bool hasMin = TryFindValue(minKey, out object minObj, contextPath);
                    bool hasMax = TryFindValue(maxKey, out object maxObj, contextPath);

                    if (hasMin && hasMax)
                    {
                        if (!TryToFloatObj(key + "Min", minObj, out float vMin) ||
                        !TryToFloatObj(key + "Max", maxObj, out float vMax)) { return false; }
                        result = new RangeValues(vMin, vMax);
                        return true;
                    }
                    return false;
                }

                // Composed numeric progressions: <key>InitialValue / <key>ScalingFactor /
                // <key>ConstantValue when scaling is requested. Otherwise (or when none of those
                // keys exist) a flat per-entry value at "<contextPath>.<key>" is used, and
                // without scaling a plain key lookup follows.
                if (targetType == typeof(FloatLogaritmic))
                {
                    if (useScaling)
                    {
                        bool hasInit = TryFindValue(key + "InitialValue", out object iv, contextPath, suppressWarning: true);
                        bool hasScale = TryFindValue(key + "ScalingFactor", out object sv, contextPath, suppressWarning: true);
                        bool hasConst = TryFindValue(key + "ConstantValue", out object cv, contextPath, suppressWarning: true);
                        // Any one of the three keys is enough, and absent ones enter as 0f.
                        // Example: only "gapInitialValue" = 2 yields data whose ScalingFactor and
                        // ConstantValue are 0. The entries keep their full names, and key is
                        // passed to the constructor alongside them.
                        if (hasInit || hasScale || hasConst)
                        {
                            var composedData = new Dictionary<string, object>
                            {
                                [key + "InitialValue"] = iv ?? 0f,
                                [key + "ScalingFactor"] = sv ?? 0f,
                                [key + "ConstantValue"] = cv ?? 0f,
                            };
                            result = new FloatLogaritmic(key, composedData);
                            return true;
                        }
                    }

                    // Reached when scaling is off or found none of its keys. This path lookup
                    // skips the scalar check, so a map stored at the path is rejected and reported
                    // by TryToFloatObj.
                    if (!string.IsNullOrEmpty(contextPath) && TryNavigatePath(_firestoreCache, contextPath + "." + key, out var navObj))
                    {
                        UnityEngine.Debug.LogWarning($"[Inject] '{contextPath}.{key}' using flat per-entry value = {navObj}" + (useScaling ? " (no *InitialValue keys for this entry — scaling fell back to flat)" : ""));
                        if (!TryToFloatObj(key, navObj, out float ffv)) return false;
                        result = new FloatLogaritmic(ffv);
                        return true;
                    }
                    // With scaling requested and no per-entry value, the plain key is not tried;
                    // the lookup fails and the caller reports the key as not found.
                    if (!useScaling && TryFindValue(key, out object flatVal, contextPath))
                    {
                        if (!TryToFloatObj(key, flatVal, out float ffv)) return false;
                        result = new FloatLogaritmic(ffv);
                        return true;
                    }
                    return false;
                }
                if (targetType == typeof(IntLogaritmic))
                {
                    if (useScaling)
                    {
                        bool hasInit = TryFindValue(key + "InitialValue", out object iv, contextPath, suppressWarning: true);
                        bool hasScale = TryFindValue(key + "ScalingFactor", out object sv, contextPath, suppressWarning: true);
                        bool hasConst = TryFindValue(key + "ConstantValue", out object cv, contextPath, suppressWarning: true);
                        if (hasInit || hasScale || hasConst)
                        {
                            var composedData = new Dictionary<string, object>
                            {
                                [key + "InitialValue"] = iv ?? 0f,
                                [key + "ScalingFactor"] = sv ?? 0f,
                                [key + "ConstantValue"] = cv ?? 0f,
                            };
                            result = new IntLogaritmic(key, composedData);
                            return true;
                        }
                    }

                    if (!string.IsNullOrEmpty(contextPath) && TryNavigatePath(_firestoreCache, contextPath + "." + key, out var navIObj))
                    {
                        UnityEngine.Debug.LogWarning($"[Inject] '{contextPath}.{key}' using flat per-entry value = {navIObj}" + (useScaling ? " (no *InitialValue keys for this entry — scaling fell back to flat)" : ""));
                        if (!TryToFloatObj(key, navIObj, out float ffvI)) return false;
                        // Fractions are rounded to the nearest integer, e.g. 4.6 becomes 5.
                        result = new IntLogaritmic(Mathf.RoundToInt(ffvI));
                        return true;
                    }
                    if (!useScaling && TryFindValue(key, out object flatVal, contextPath))
                    {
                        if (!TryToFloatObj(key, flatVal, out float ffvI)) return false;
                        result = new IntLogaritmic(Mathf.RoundToInt(ffvI));
                        return true;
                    }
                    return false;
                }

                // Regular Direct Access path
                if (!TryFindValue(key, out object val, contextPath)) return false;

                // Scalars become invariant text before type-specific parsing, so 1.5 stays "1.5"
                // whatever the device locale.
                string valStr = Convert.ToString(val, CultureInfo.InvariantCulture) ?? "";

                if (targetType == typeof(string))
                {
                    result = valStr;
                    return true;
                }
                if (targetType == typeof(float))
                {
                    if (!TryToFloatObj(key, val, out float fv)) return false;
                    result = fv;
                    return true;
                }
                if (targetType == typeof(int))
                {
                    // Int fields accept fractional document values by rounding, e.g. 2.6 becomes
                    // 3; booleans are rejected by TryToFloatObj.
                    if (!TryToFloatObj(key, val, out float fv)) return false;
                    result = Mathf.RoundToInt(fv);
                    return true;
                }
                if (targetType == typeof(bool))
                {
                    // A native bool is used as is; text such as "true" is parsed as a fallback.
                    if (val is bool boolVal) { result = boolVal; return true; }
                    if (bool.TryParse(valStr, out bool bVal)) { result = bVal; return true; }
                    return false;
                }
                if (targetType == typeof(double))
                {
                    if (double.TryParse(valStr, NumberStyles.Float, CultureInfo.InvariantCulture, out double dVal))
                    {
                        result = dVal;
                        return true;
                    }
                    return false;
                }

                // Other types, such as enums or JSON-encoded vectors stored as strings, go through
                // the same text conversion used for constants.
                return TryConvertValue(valStr, targetType, out result);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private object GetDefault(Type type)
        {
            // Value types yield their zeroed instance, e.g. 0, false or Vector3.zero; reference
            // types yield null.
            if (type.IsValueType) return Activator.CreateInstance(type);
            return null;
        }

        // Writes the current value of each Firestore-mapped [BrainValue] field under its key.
        public void Serialize(Dictionary<string, object> fs)
        {
            if (trainingModules == null) return;

            for (int moduleIndex = 0; moduleIndex < trainingModules.Count; moduleIndex++)
            {
                var module = trainingModules[moduleIndex];
                if (module == null) continue;

                foreach (var field in GetCachedFields(module.GetType()))
                {
                    if (field.GetCustomAttribute<BrainValueAttribute>() == null) continue;

                    // Only top-level fields with a Firestore-mode override are considered. The
                    // firestoreKey is written as a flat key of fs, not as a dotted path.
                    var setting = valueOverrides.Find(x => x.moduleIndex == moduleIndex && x.fieldName == field.Name);
                    if (setting != null && setting.mode == ValueOverride.Mode.Firestore)
                    {
                        object val = field.GetValue(module);
                        // Null values are skipped, and the raw field value is stored, e.g. a
                        // FloatLogaritmic instance rather than a number. Modules are visited by
                        // index, so when two modules map the same key the higher index is written
                        // last and wins.
                        if (val != null && !string.IsNullOrEmpty(setting.firestoreKey))
                            fs[setting.firestoreKey] = val;
                    }
                }
            }
        }
    }
}
