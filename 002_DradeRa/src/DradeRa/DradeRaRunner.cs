/*
 * Sets up and drives one run of a configured training. Initialize clones each module from the
 * config, builds a fresh blackboard and result, and binds blackboard keys and events to result
 * fields and HUD parameters through reflection and closures. After Initialize, the owner calls
 * OnTrainingStart, then Tick each frame, then OnTrainingEnd, which ends started modules and
 * computes the score. The set of started modules is shared across these calls. A module gets
 * OnTrainingStart once when it first runs enabled, and OnTrainingEnd when it is disabled or
 * training ends, so toggling isModuleEnabled mid-run starts and stops it from Tick.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using System.Linq;
using YoutubePlayer;
using DradeRa.Modules;
using DradeRa.Runtime;

using System.Text;

namespace DradeRa
{
    /// <summary>
    /// Owns one run of a dradera: copies its modules, wires the blackboard to result fields
    /// and the HUD, and drives module start, tick and end.
    /// </summary>
    public class DradeRaRunner
    {
        /// <summary>
        /// Stored only when a HUDController exists in the scene. Both stay null otherwise, which
        /// makes RefreshHudValueMappings do nothing.
        /// </summary>
        private HUDController _hud;
        private List<HUDMapping> _hudMappings;

        public TrainingBlackboard Blackboard { get; private set; }
        public TrainingParent Parent { get; private set; }
        public ModularResult CurrentResult { get; private set; }
        
        public IReadOnlyList<TrainingModule> RuntimeModules => _runtimeModules;
        
        /// <summary>
        /// Clones made in Initialize, in config order, with null slots left out; this list, not
        /// config.Modules, is what runs.
        /// </summary>
        private List<TrainingModule> _runtimeModules = new List<TrainingModule>();
        /// <summary>
        /// Modules whose OnTrainingStart has run without a matching OnTrainingEnd. StartModule and
        /// EndModule use the Add and Remove results as a guard, so a module is never started or
        /// ended twice in a row.
        /// </summary>
        private readonly HashSet<TrainingModule> _startedModules = new HashSet<TrainingModule>();

        public DradeRaRunner(TrainingParent trainingParent)
        {
            Parent = trainingParent;
        }

        public void Initialize(DradeRa config)
        {
            // A null config leaves Blackboard and CurrentResult as they were (null on a first
            // call) and wires nothing.
            if (config == null) return;

            // Reset any issues recorded on a prior run before this one registers
            // its own (mirrors CurrentResult just below).
            config.InjectionIssues.Clear();

            // Each call builds a new blackboard and result, so the subscriptions made below attach
            // only to this run's instances.
            Blackboard = new TrainingBlackboard();
            CurrentResult = new ModularResult();

            // 0a. Setup Results
            List<ResultsBase> resultComponents = new List<ResultsBase>();
            foreach (var typeName in config.resultComponentTypes)
            {
                // Names may be full or simple type names. An unresolved name, or a type not
                // deriving from ResultsBase, is skipped with a warning, and the result is built
                // from the rest.
                Type t = GetTypeByString(typeName);
                if (t != null && typeof(ResultsBase).IsAssignableFrom(t))
                {
                    var instance = (ResultsBase)Activator.CreateInstance(t);
                    
                    // Neutralize ints mapped from blackboard
                    var fields = t.GetFields(BindingFlags.Public | BindingFlags.Instance);
                    foreach (var f in fields)
                    {
                        // Only public int fields are checked here, while the mapping resolution
                        // below also finds non-public ones.
                        if (f.FieldType == typeof(int))
                        {
                            // If it's -1 and mapped, reset to 0
                            if ((int)f.GetValue(instance) == -1 && IsMappedField(config, t, f.Name))
                            {
                                f.SetValue(instance, 0);
                            }
                        }
                    }
                    resultComponents.Add(instance);
                }
                else
                {
                    Debug.LogWarning($"DradeRaRunner: Could not find or instantiate Result Component '{typeName}'");
                }
            }
            CurrentResult.Initialize(resultComponents, config.scoreStrategy);

            // 0b. Wire result field mappings (event and value)
            foreach (var mapping in config.resultMappings)
            {
                // A mapping needs both ends; one without a target path or a source key is dropped
                // without a warning.
                if (string.IsNullOrEmpty(mapping.targetFieldPath) || string.IsNullOrEmpty(mapping.sourceKey))
                    continue;

                // Resolve target field via reflection in CurrentResult components
                object targetComponent = null;
                FieldInfo targetField = null;
                // A path such as "Comp.field" limits the search to the component whose type name
                // is Comp, while a bare "field" matches any component. With more than two parts,
                // only the first and last are used.
                string[] parts = mapping.targetFieldPath.Split('.');
                string targetCompName = parts.Length > 1 ? parts[0] : null;
                string targetFieldName = parts[parts.Length - 1];
                
                foreach (var comp in resultComponents)
                {
                    // Components are searched in the order of config.resultComponentTypes, and the
                    // first one holding the field wins.
                    if (targetCompName != null && comp.GetType().Name != targetCompName) continue;
                    var f = comp.GetType().GetField(targetFieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                    if (f != null)
                    {
                        targetComponent = comp;
                        targetField = f;
                        break;
                    }
                }

                if (targetComponent == null || targetField == null)
                {
                    Debug.LogWarning($">>> DradeRaRunner: Could not resolve result mapping field '{mapping.targetFieldPath}' (source: '{mapping.sourceKey}').");
                    continue;
                }

                if (mapping.isEvent)
                {
                    // Event mode applies the operation with a value of 1 on each raise: Increment
                    // adds 1, and Set writes 1.
                    Blackboard.RegisterEvent(mapping.sourceKey, () =>
                    {
                        ApplyOperation(targetField, targetComponent, mapping.operation, 1);
                    });
                }
                else
                {
                    // Capture all locals explicitly to ensure proper binding in closures
                    string capturedKey = mapping.sourceKey;
                    FieldInfo capturedField = targetField;
                    object capturedComponent = targetComponent;
                    ResultOperation capturedOp = mapping.operation;

                    // Value mode applies each published value to the captured field through the
                    // captured operation.
                    Blackboard.SubscribeToKey(capturedKey, (val) =>
                    {
                        // Null values are ignored and leave the field unchanged.
                        if (val == null) return;
                        try
                        {
                            // An int field is updated only by a boxed int. Any other value for an
                            // int field, such as 2.5f, falls through both branches and is ignored.
                            if (capturedField.FieldType == typeof(int) && val is int)
                            {
                                int intVal = (int)val;
                                ApplyOperation(capturedField, capturedComponent, capturedOp, intVal);
                            }
                            else if (capturedField.FieldType == typeof(float))
                            {
                                // A float field accepts any value Convert.ToSingle can convert, so
                                // an int 3 becomes 3f. A value it cannot convert throws, and the
                                // catch below logs it instead of letting the exception leave the
                                // callback.
                                float floatVal = (val is float) ? (float)val : System.Convert.ToSingle(val);
                                ApplyOperationFloat(capturedField, capturedComponent, capturedOp, floatVal);
                            }
                        }
                        catch (Exception ex)
                        {
                            Debug.LogError($">>> DradeRaRunner: Value mapping error for '{capturedKey}': {ex.Message}");
                        }
                    }, invokeIfExists: true);
                }
            }

            // 1. Initialize Modules
            int index = 0;
            // The index counts every slot, null ones included, so it stays equal to the module's
            // position in config.Modules, which the toggle and injection calls take as their
            // module index.
            foreach (var prefabModule in config.Modules)
            {
                if (prefabModule == null) 
                {
                    index++;
                    continue;
                }
                
                // MAKE A RUNTIME COPY
                var runtimeModule = UnityEngine.Object.Instantiate(prefabModule);
                
                // Blackboard is assigned after Initialize and before the injection calls, which
                // also receive the same blackboard as an argument.
                runtimeModule.Initialize(config, this, index, null, null);
                runtimeModule.Blackboard = Blackboard;
                
                // Player-settable isModuleEnabled: honor the player's saved pick
                // over the brain config. The serialized value is just the
                // authored default until the player has chosen.
                ApplyPlayerToggleDefault(config, runtimeModule, index);

                // Anything these calls add to config.InjectionIssues is included in the warning
                // built after the loop.
                config.InjectBlackboardValues(runtimeModule, index, Blackboard);
                config.InjectBlackboardEvents(runtimeModule, index, Blackboard);
                config.PublishValues(runtimeModule, index, Blackboard);
                
                _runtimeModules.Add(runtimeModule);
                index++;
            }

            // A null module slot left this brain partially built — its logic and
            // overrides silently never run. Surface that instead of failing quietly.
            int nullModuleCount = config.Modules.Count(m => m == null);
            // The warning is logged with config as its context and lists every recorded issue;
            // with no null slots and no issues, nothing is logged.
            if (nullModuleCount > 0 || config.InjectionIssues.Count > 0)
            {
                var issueReport = new StringBuilder();
                issueReport.AppendLine($"[DradeRaRunner] ===== '{config.name}' STARTED WITH " +
                                       $"{nullModuleCount} NULL MODULE(S) AND {config.InjectionIssues.Count} INJECTION ISSUE(S) =====");
                issueReport.AppendLine("    Values below fell back to defaults, so the training is not running its authored configuration.");
                if (nullModuleCount > 0)
                    issueReport.AppendLine($"    {nullModuleCount} module slot(s) are null — broken asset references in the brain.");
                foreach (var issue in config.InjectionIssues)
                    issueReport.AppendLine("    " + issue);
                Debug.LogWarning(issueReport.ToString(), config);
            }

            bool hasHudMappings = config.hudMappings != null && config.hudMappings.Count > 0;

            // Without a HUD the method returns here, so no HUD bindings or value listener are
            // added, while the result and module wiring above remains in place.
            var hud = UnityEngine.Object.FindObjectOfType<HUDController>();
            if (hud == null)
            {
                if (hasHudMappings)
                    Debug.LogWarning("[DradeRaRunner] HUD mappings are configured but no HUDController was found in the scene. HUD will not update.");
                return;
            }

            // Check for Timer TModule Presence
            bool hasTimerModule = _runtimeModules.Any(m => m is TimerTModule);
            bool timerHandled = false;

            ScoreType enabledParams = ScoreType.None;
            if (hasHudMappings)
            {
                foreach (var m in config.hudMappings)
                {
                    if (m.scoreType != ScoreType.None)
                    {
                        // ScoreType values combine as bit flags, so mappings to Score and Timer
                        // give Score | Timer.
                        enabledParams |= m.scoreType;
                    }
                    if (m.scoreType == ScoreType.Timer)
                    {
                        timerHandled = true;
                    }
                }
            }

            // Timer is handled if a module provides it or it is mapped
            if (hasTimerModule)
            {
                timerHandled = true;
            }

            if (timerHandled)
            {
                // If timer is mapped or handled by module, ensure the flag is set (don't touch progression)
                enabledParams |= ScoreType.Timer;
            }
            else
            {
                // If NOT handled, disable progression timer visually
                hud.RemoveParameters(ScoreType.Timer);
            }

            // Flags come only from the mappings, plus Timer when it is handled, so a score type
            // with no mapping is not enabled.
            hud.SetParameters(enabledParams);

            _hud = hud;
            _hudMappings = config.hudMappings;

            // If mapped to blackboard, subscribe
            Dictionary<ScoreType, int> _eventCounts = new Dictionary<ScoreType, int>();

            // Here a null hudMappings list is treated as empty.
            foreach (var map in config.hudMappings ?? new List<HUDMapping>())
            {
                if (!string.IsNullOrEmpty(map.blackboardKey) && map.scoreType != ScoreType.None)
                {
                    // Supports both Value Mode (current value) and Event Mode (counter)
                    if (Blackboard.HasValue(map.blackboardKey))
                    {
                        UnityEngine.Debug.Log($"[HUD] Binding '{map.blackboardKey}' to {map.scoreType} as VALUE.");
                        var val = Blackboard.GetValue<object>(map.blackboardKey);
                        // A null value is shown as 0.
                        if (val != null) hud.UpdateParameter(map.scoreType, val.ToString());
                        else hud.UpdateParameter(map.scoreType, "0");
                    }
                    else
                    {
                        UnityEngine.Debug.Log($"[HUD] Binding '{map.blackboardKey}' to {map.scoreType} as EVENT/COUNTER.");
                        hud.UpdateParameter(map.scoreType, "0");
                        // Counters are keyed by score type, not by blackboard key, so two event
                        // keys mapped to the same score type share one count: one raise of each
                        // shows 2.
                        if (!_eventCounts.ContainsKey(map.scoreType)) _eventCounts[map.scoreType] = 0;

                        Blackboard.RegisterEvent(map.blackboardKey, () =>
                        {
                            if (_eventCounts.ContainsKey(map.scoreType))
                            {
                                _eventCounts[map.scoreType]++;
                                hud.UpdateParameter(map.scoreType, _eventCounts[map.scoreType].ToString());
                            }
                        });
                    }
                }
            }

            // General listener for all value updates from modules
            Blackboard.OnValueUpdated += (key, val) =>
            {
                // The handler reads config.hudMappings on each update. Every mapping whose key
                // matches pushes the new value as text, with null shown as 0.
                if (config == null || config.hudMappings == null) return;
                foreach (var map in config.hudMappings)
                {
                    if (map.blackboardKey == key && map.scoreType != ScoreType.None)
                    {
                        hud.UpdateParameter(map.scoreType, val != null ? val.ToString() : "0");
                    }
                }
            };
        }

        /// <summary>
        /// For a player-toggleable slot, sets isModuleEnabled from the player's saved choice. This
        /// is skipped when the config holds an enabled Constant override of isModuleEnabled with a
        /// non-empty value for the same index; a disabled, non-constant or empty override does not
        /// count.
        /// </summary>
        private static void ApplyPlayerToggleDefault(DradeRa config, TrainingModule instance, int moduleIndex)
        {
            if (!config.IsPlayerToggleable(moduleIndex))
                return;

            // An authored value-override on isModuleEnabled is authoritative —
            // expert control, like a constant Direct input. Only a module that
            // was never configured by its author defers to the player's pick.
            bool authoredOverride = config.valueOverrides.Exists(ov =>
                ov.moduleIndex == moduleIndex &&
                ov.fieldName == nameof(TrainingModule.isModuleEnabled) &&
                ov.isEnabled &&
                ov.mode == ValueOverride.Mode.Constant &&
                !string.IsNullOrEmpty(ov.constantValue));

            if (!authoredOverride)
                instance.isModuleEnabled = config.GetPlayerToggleDefault(moduleIndex);
        }

        /// <summary>
        /// Returns true when any result mapping's path names this field, using the same split as
        /// the wiring in Initialize: "Comp.field" needs the type name to match, and a bare "field"
        /// matches any component type. Unlike the wiring, a mapping with an empty source key still
        /// counts here.
        /// </summary>
        private static bool IsMappedField(DradeRa config, Type componentType, string fieldName)
        {
            foreach (var m in config.resultMappings)
            {
                if (string.IsNullOrEmpty(m.targetFieldPath)) continue;
                string[] parts = m.targetFieldPath.Split('.');
                string fieldPart = parts[parts.Length - 1];
                string compPart = parts.Length > 1 ? parts[0] : null;

                if (fieldPart == fieldName && (compPart == null || compPart == componentType.Name))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Applies a float to an int or float field. For an int field the value is cast, which
        /// truncates toward zero, so Increment by 2.9 adds 2. An operation other than Increment or
        /// Set writes the current value back unchanged, and fields of other types are left alone.
        /// </summary>
        private void ApplyOperationFloat(FieldInfo field, object target, ResultOperation op, float value)
        {
            try
            {
                if (field.FieldType == typeof(float))
                {
                    float current = (float)field.GetValue(target);
                    if (op == ResultOperation.Increment) current += value;
                    else if (op == ResultOperation.Set) current = value;
                    field.SetValue(target, current);
                }
                else if (field.FieldType == typeof(int))
                {
                    int current = (int)field.GetValue(target);
                    if (op == ResultOperation.Increment) current += (int)value;
                    else if (op == ResultOperation.Set) current = (int)value;
                    field.SetValue(target, current);
                }
            }
            catch (Exception ex) { Debug.LogError($">>> DradeRaRunner: Error applying float op: {ex.Message}"); }
        }

        /// <summary>
        /// Int counterpart used by event mappings and int value mappings. On a float field the int
        /// widens, so Increment by 1 on 0.5 gives 1.5. Exceptions from the reflection calls are
        /// logged, not rethrown.
        /// </summary>
        private void ApplyOperation(FieldInfo field, object target, ResultOperation op, int value)
        {
            try
            {
                if (field.FieldType == typeof(int))
                {
                    int current = (int)field.GetValue(target);
                    if (op == ResultOperation.Increment) current += value;
                    else if (op == ResultOperation.Set) current = value;
                    field.SetValue(target, current);
                }
                else if (field.FieldType == typeof(float))
                {
                    float current = (float)field.GetValue(target);
                    if (op == ResultOperation.Increment) current += value;
                    else if (op == ResultOperation.Set) current = value;
                    field.SetValue(target, current);
                }
            }
            catch (Exception ex) { Debug.LogError($">>>ModularResult Error applying op: {ex.Message}"); }
        }

        /// <summary>
        /// Scans loaded assemblies in order, trying the full name in each and then any type whose
        /// simple name matches. A simple-name match in an earlier assembly therefore wins over a
        /// full-name match in a later one, and null is returned when nothing matches.
        /// </summary>
        private Type GetTypeByString(string name)
        {
            foreach (var asm in System.AppDomain.CurrentDomain.GetAssemblies())
            {
                var t = asm.GetType(name);
                if (t != null) return t;
                
                // Fall back to matching the simple type name
                foreach (var type in asm.GetTypes())
                {
                    if (type.Name == name) return type;
                }
            }
            return null;
        }

        /// <summary>
        /// Calls ProgressionTimer.StartProgression before starting only the enabled modules;
        /// disabled ones are started later by Tick if they become enabled.
        /// </summary>
        public void OnTrainingStart()
        {
            ProgressionTimer.StartProgression();

            foreach (var module in _runtimeModules)
            {
                if (module.isModuleEnabled)
                {
                    StartModule(module);
                }
            }

            // Starting-point initialisation may have published Blackboard
            // values after the HUD subscribed in Initialize(); refresh the
            // HUD so seeded Score/Timer values show at 0:00:00 instead of
            // blank from the first frame. Subscribed score keys refresh via
            // the general OnValueUpdated listener.
            RefreshHudValueMappings();
        }

        /// <summary>
        /// Pushes the current value of each mapped key that exists on the blackboard. Keys without
        /// a value, such as event counters, keep what the HUD already shows.
        /// </summary>
        private void RefreshHudValueMappings()
        {
            if (_hud == null || _hudMappings == null || Blackboard == null) return;
            foreach (var map in _hudMappings)
            {
                if (map == null || string.IsNullOrEmpty(map.blackboardKey) || map.scoreType == ScoreType.None) continue;
                if (!Blackboard.HasValue(map.blackboardKey)) continue;
                var val = Blackboard.GetValue<object>(map.blackboardKey);
                _hud.UpdateParameter(map.scoreType, val != null ? val.ToString() : "0");
            }
        }

        /// <summary>
        /// Runs modules in list order. A module enabled since the last frame is started and ticked
        /// in the same frame, and one disabled while started gets OnTrainingEnd and no Tick.
        /// </summary>
        public void Tick(float dt)
        {
            foreach (var module in _runtimeModules)
            {
                if (module.isModuleEnabled)
                {
                    if (!_startedModules.Contains(module))
                    {
                        StartModule(module);
                    }
                    module.Tick(dt);
                }
                else if (_startedModules.Contains(module))
                {
                    EndModule(module);
                }
            }
        }

        private void StartModule(TrainingModule module)
        {
            if (module == null || !_startedModules.Add(module)) return;
            module.OnTrainingStart();
        }

        private void EndModule(TrainingModule module)
        {
            if (module == null || !_startedModules.Remove(module)) return;
            module.OnTrainingEnd();
        }

        /// <summary>
        /// Ends only modules that are still started, so a module never started gets no
        /// OnTrainingEnd; the score is computed after all ends have run.
        /// </summary>
        public void OnTrainingEnd()
        {
            foreach (var module in _runtimeModules)
            {
                if (_startedModules.Contains(module))
                {
                    EndModule(module);
                }
            }

            if(CurrentResult != null)
            {
                CurrentResult.CalculateScore();
            }
        }

        /// <summary>
        /// Checks the runtime clones, disabled ones included.
        /// </summary>
        public bool HasPlayerModule()
        {
            foreach(var m in _runtimeModules)
            {
                if (m is PlayerTModule) return true;
            }
            return false;
        }

        /// <summary>
        /// Calls OnRestart only on modules that are both enabled and started. The started set is
        /// left as is, so no module gets a new OnTrainingStart.
        /// </summary>
        public void OnTrainingRestart()
        {
            foreach (var module in _runtimeModules)
            {
                if (module.isModuleEnabled && _startedModules.Contains(module))
                {
                    module.OnRestart();
                }
            }
        }

        /// <summary>
        /// Hands ending to Parent and does nothing when no parent was given.
        /// </summary>
        public void EndTraining()
        {
            if(Parent != null)
            {
                Parent.ForceEndTraining();
            }
        }
    }
}
