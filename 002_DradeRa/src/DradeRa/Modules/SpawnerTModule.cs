using System.Collections.Generic;
using UnityEngine;
using System;
using DradeRa.Runtime;
using System.Reflection;

namespace DradeRa.Modules
{
    public abstract class SpawnerTModule : TrainingModule, ICustomSettingsProvider
    {
        private const int MAX_SPAWN_POSITION_RETRIES = 10;

        [BrainValue("Container Name")]
        [SerializeField] protected string containerName = "Spawner_Entities";
        [BrainValue("Min Player Distance")]
        [SerializeField] protected float fgd = 15;

        // ── Multi-entity support ─────────────────────────────────
        [HideInInspector]
        [BrainValue("Entity Templates")]
        [SerializeField] public List<SpawnerTemplateConfig> moduleTemplates = new List<SpawnerTemplateConfig>();

        [BrainValue("Selected Entity")]
        [SerializeField]
        protected int selectedTemplateIndex = 0;

        // ── Runtime events ───────────────────────────────────────
        [BlackboardEvent("OnEntitySpawned")] protected Action OnEntitySpawnedTrigger;
        [BlackboardEvent("OnEntityKilled")] protected Action OnEntityKilledTrigger;
        [BlackboardEvent("OnEntityFailed")] protected Action OnEntityFailedTrigger;

        // ── Enemy spell hit / miss ────────────────────────────────
        /// <summary>
        /// Fires when an enemy entity whose prefab has a <see cref="SpellCasterManager"/>
        /// component casts a spell that misses its target.
        /// Expose as a blackboard event so the training-side logic can react.
        /// </summary>
        [BlackboardEvent("OnEnemyAbilityMissed")] protected Action OnEnemyAbilityMissedTrigger;

        /// <summary>
        /// Fires when an enemy entity scores a hit with any ability.
        /// </summary>
        [BlackboardEvent("OnEnemyAbilityHit")] protected Action OnEnemyAbilityHitTrigger;

        protected Transform _container;
        protected List<EntityTModule> _activeModules = new();
        protected List<CollectionPool> _collectionPools = new List<CollectionPool>();
        private readonly Dictionary<EntityTModule, string> _instanceKeys = new();
        /// <summary>
        /// This is a private copy taken at Initialize, so pools can be rebuilt on each training
        /// start.
        /// </summary>
        private Dictionary<string, object> _cachedFirestoreData;

        public IReadOnlyList<EntityTModule> ActiveModules => _activeModules;
        public int SelectedTemplateIndex => selectedTemplateIndex;

        // ── Enemy selector panel API ────────────────────────────────

        /// <summary>
        /// Builds a flat list of selectable spawn entries used by the
        /// enemy-selector panel.
        ///
        /// <list type="bullet">
        ///   <item>
        ///     Templates WITHOUT a <c>collectionKey</c> produce a single entry whose
        ///     <see cref="SpawnOption.templateIndex"/> is the list index.
        ///     Selecting it spawns that one template.
        ///   </item>
        ///   <item>
        ///     Templates WITH a <c>collectionKey</c> are expanded to one entry PER
        ///     Firestore key so the user can pick exactly which word / icon to spawn.
        ///     All non-collection templates remain available independently.
        ///   </item>
        /// </list>
        /// </summary>
        public List<SpawnOption> GetExpandedOptions()
        {
            var options = new List<SpawnOption>();

            if (moduleTemplates == null)
                return options;

            for (int i = 0; i < moduleTemplates.Count; i++)
            {
                var cfg = moduleTemplates[i];
                if (cfg?.template == null)
                {
                    options.Add(new SpawnOption { displayName = "(Empty)", templateIndex = i });
                    continue;
                }

                // If this template has a collectionKey, expand it to one entry per key.
                if (!string.IsNullOrEmpty(cfg.collectionKey) && _collectionPools != null)
                {
                    // This prefix must match the fieldPrefix written by SpawnCollectionInstances,
                    // or collection entries will not be found here.
                    string fp = $"moduleTemplates.{i}.template";
                    bool hasCollection = false;
                    foreach (var pool in _collectionPools)
                    {
                        foreach (var entry in pool.entries)
                        {
                            if (entry.fieldPrefix != fp) continue;
                            string contextKey = GetEntryKey(entry.contextPath);
                            options.Add(new SpawnOption
                            {
                                displayName      = contextKey,
                                templateIndex    = i,
                                isCollectionEntry = true,
                                entityKey        = contextKey,
                                contextPath      = entry.contextPath,
                            });
                            hasCollection = true;
                        }
                    }
                    // This is reached when no pool entries exist yet, for example before
                    // OnTrainingStart has built the pools.
                    if (!hasCollection)
                    {
                        // collectionKey configured but DB not populated — treat as a regular entry
                        string fallbackName = GetTemplateOptionName(cfg, i);
                        options.Add(new SpawnOption
                        {
                            displayName      = fallbackName,
                            templateIndex    = i,
                            isCollectionEntry = true,
                            entityKey        = fallbackName,
                        });
                    }
                }
                else
                {
                    // Single-entry option: no Firestore collection for this template.
                    string key;
                    // The key rule (champion key, otherwise type name without "TModule") is
                    // repeated in CollectLiveInstances, SpawnInstance and CreateChildInstance. All
                    // four must stay identical or the enable toggles and live-instance lookups
                    // stop matching.
                    if (cfg.template is SmartChampionTModule smartModule)
                        key = smartModule.championKey.ToString();
                    else
                        key = cfg.template.GetType().Name.Replace("TModule", "");

                    options.Add(new SpawnOption
                    {
                        displayName       = GetTemplateOptionName(cfg, i),
                        templateIndex     = i,
                        isCollectionEntry = false,
                        entityKey         = key,
                    });
                }
            }

            return options;
        }

        /// <summary>
        /// Derives a short display name for a non-collection template entry in the
        /// enemy-selector panel.  Priority:
        ///   1. The editor-set <c>displayName</c> field (most accurate).
        ///   2. Champion key, or prefab name with Unity's "(Clone)" suffix removed and TModule trimmed.
        ///   3. Positional fallback e.g. "Entity 2".
        /// </summary>
        public virtual string GetTemplateOptionName(SpawnerTemplateConfig cfg, int index)
        {
            if (cfg?.template == null) return "(Empty)";

            // 1. Explicit displayName set in the inspector.
            if (!string.IsNullOrEmpty(cfg.displayName))
                return cfg.displayName;

            // 2. Derive from the prefab / champion key.
            if (cfg.template is SmartChampionTModule smart)
                return smart.championKey.ToString();

            string raw = cfg.template.name
                .Replace("(Clone)", "")
                .Replace("TModule", "")
                .Trim();

            return string.IsNullOrEmpty(raw) ? $"Entity {index}" : raw;
        }

        // ── ICustomSettingsProvider ──────────────────────────────

        public virtual void PopulateExtraControls(SettingsControlContext ctx)
        {
            var options = GetExpandedOptions();

            foreach (var option in options)
            {
                // "(Empty)" is the sentinel GetExpandedOptions uses for unset templates. An
                // editor-set displayName of "(Empty)" would also be hidden.
                if (option.displayName == "(Empty)") continue;

                // Entity enable toggle (t.{Key}.enabled) shared by all instances of this entity.
                // One collapsible foldout per entity type; all spawner configuration lives inside.
                string entityKey  = option.entityKey;
                string identityKey = $"HUD_{ctx.Brain.name}_{ctx.ModuleIndex}_{entityKey}";
                string enabledKey = "t." + entityKey + ".enabled";

                var enableOverride = ctx.GetOrCreateOverride(enabledKey);
                // A new toggle starts enabled, which matches the default of IsEntityKeyEnabled.
                if (string.IsNullOrEmpty(enableOverride.constantValue))
                    enableOverride.constantValue = "True";

                var entityCtx = ctx.ToggleFoldout(entityKey, identityKey, enableOverride);

                var template = moduleTemplates[option.templateIndex]?.template;
                if (template == null) continue;

                var liveInstances  = CollectLiveInstances(entityKey);
                // Live instances are preferred so the controls edit the spawned copies. Otherwise
                // the template asset itself is scanned.
                var scanTarget     = liveInstances.Count > 0 ? liveInstances[0] : template;

                // With nothing spawned yet, the collection item's values are injected into the
                // template so the controls show that word or icon's data.
                if (liveInstances.Count == 0 && !string.IsNullOrEmpty(option.contextPath))
                {
                    ctx.Brain.InjectValues(template, ctx.ModuleIndex,
                        option.contextPath,
                        $"moduleTemplates.{option.templateIndex}.template");
                }

                var scannedFields = UserEditableFieldScanner.GetUserEditableFields(
                    ctx.Brain, scanTarget, ctx.ModuleIndex);

                var extraTargets = BuildExtraTargets(liveInstances);

                foreach (var rawField in scannedFields)
                {
                    // Nest field under this entity's key: t.{Key}.{fieldPath}
                    string nestedFieldName = "t." + entityKey + "." + rawField.fieldPath;

                    var adjustedField = rawField.WithFieldPath(nestedFieldName);

                    // The first live instance is the primary target. Each extra instance with the
                    // same field path is edited in step with it.
                    if (extraTargets.TryGetValue(rawField.fieldPath, out var extras) && extras.Count > 0)
                    {
                        var targets    = new object[1 + extras.Count];
                        targets[0]     = rawField.targetObject;
                        extras.CopyTo(targets, 1);
                        adjustedField.allTargets = targets;
                    }

                    entityCtx.AddControl(adjustedField,
                        entityCtx.GetOrCreateOverride(nestedFieldName));
                }
            }
        }

        private List<EntityTModule> CollectLiveInstances(string entityKey)
        {
            var result = new List<EntityTModule>();
            if (_activeModules == null) return result;
            foreach (var module in _activeModules)
            {
                if (module == null) continue;
                string key = _instanceKeys.TryGetValue(module, out var storedKey) ? storedKey
                    : module is SmartChampionTModule smart
                    ? smart.championKey.ToString()
                    : module.GetType().Name.Replace("TModule", "");
                if (key == entityKey) result.Add(module);
            }
            return result;
        }

        private Dictionary<string, List<object>> BuildExtraTargets(
            List<EntityTModule> liveInstances)
        {
            var map = new Dictionary<string, List<object>>();
            // This loop starts at 1 because instance 0 is already the scan target in
            // PopulateExtraControls.
            for (int li = 1; li < liveInstances.Count; li++)
            {
                var instFields = UserEditableFieldScanner.GetUserEditableFields(
                    Brain, liveInstances[li], ModuleIndex);
                foreach (var fi in instFields)
                {
                    if (!map.ContainsKey(fi.fieldPath))
                        map[fi.fieldPath] = new List<object>();
                    map[fi.fieldPath].Add(fi.targetObject);
                }
            }
            return map;
        }

        /// <summary>
        /// This takes the last path segment and strips a leading "enemy", ignoring case. For
        /// example, "roster.EnemyGoblin" becomes "Goblin". Two entries that differ only by that
        /// prefix share one toggle.
        /// </summary>
        protected static string GetEntryKey(string contextPath)
        {
            if (string.IsNullOrEmpty(contextPath)) return "Unknown";
            int dot = contextPath.LastIndexOf('.');
            string key = dot >= 0 ? contextPath.Substring(dot + 1) : contextPath;
            // Strip leading "Enemy" / "enemy" prefix (case-insensitive) so roster
            // entries yield clean keys.
            if (key.StartsWith("enemy", StringComparison.OrdinalIgnoreCase))
                key = key.Substring("enemy".Length);

            return key;
        }

        /// <summary>
        /// Returns true when the per-entity enable override for <paramref name="entityKey"/>
        /// is not explicitly set to False.  Missing override defaults to True (enabled).
        /// </summary>
        protected bool IsEntityKeyEnabled(string entityKey)
        {
            var ov = Brain?.valueOverrides?.Find(x =>
                x.moduleIndex == ModuleIndex &&
                x.fieldName == "t." + entityKey + ".enabled");
            // Only a Constant override holding "False", in any case, disables an entity. Any other
            // mode or value counts as enabled.
            if (ov == null || ov.mode != ValueOverride.Mode.Constant
                || string.IsNullOrEmpty(ov.constantValue)) return true;
            return !ov.constantValue.Equals("False", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Looks up the per-entity enable toggle (t.{entityKey}.enabled) from the
        /// brain's value overrides.  Returns true when no override exists yet.
        /// </summary>
        protected bool IsEntryEnabled(string contextPath)
            => IsEntityKeyEnabled(GetEntryKey(contextPath));

        /// <summary>
        /// Picks an entry from a pool considering entity-enable overrides and spawn-weight.
        /// Disabled entries are excluded unless all entries are disabled (fallback to full list).
        /// </summary>
        private PendingSpawn PickFromPool(CollectionPool pool)
        {
            // Step 1: filter by global entity-enable overrides.
            var enabled = new List<PendingSpawn>();
            foreach (var e in pool.entries)
                if (IsEntryEnabled(e.contextPath)) enabled.Add(e);
            // Once disabling would empty a pool, every entry in it is spawnable again, so an
            // all-off pool is treated as all-on.
            if (enabled.Count == 0) enabled = pool.entries; // all disabled → fallback

            // Step 2: weighted pick within the filtered list.
            float total = 0f;
            foreach (var e in enabled) total += e.spawnWeight;
            if (total <= 0f) return enabled[UnityEngine.Random.Range(0, enabled.Count)];

            float roll = UnityEngine.Random.Range(0f, total);
            foreach (var e in enabled)
            {
                // This is a cumulative-weight walk. With weights 1 and 3 the total is 4, so a roll
                // below 1 picks the first entry and any other roll picks the second.
                if (roll < e.spawnWeight) return e;
                roll -= e.spawnWeight;
            }
            // This is only reached through float rounding, where the roll survives every
            // subtraction.
            return enabled[enabled.Count - 1];
        }

        // ── Collection pools ─────────────────────────────────────────────
        // Each Firestore-backed template becomes its own independent pool.
        // PickCollectionPool() repeats this selection every spawn event.
        // PickFromPool() then picks a single word/icon within the chosen pool.
        protected class CollectionPool
        {
            public float weight;
            public List<PendingSpawn> entries = new List<PendingSpawn>();
        }

        /// <summary>
        /// Selects one collection pool for the current spawn event, weighted by
        /// pool.weight.  When all pool weights are zero the pool is picked uniformly.
        ///
        /// Called once per spawn event, so each individual spawn independently chooses
        /// its pool using weighted random selection.
        /// </summary>
        private CollectionPool PickCollectionPool()
        {
            float totalWeight = 0f;
            foreach (var p in _collectionPools)
                totalWeight += p.weight;

            // Zero-weight pools are skipped by the weighted walk unless every pool is zero, in
            // which case the pick is uniform.
            if (totalWeight <= 0f)
                return _collectionPools[UnityEngine.Random.Range(0, _collectionPools.Count)];

            float roll = UnityEngine.Random.Range(0f, totalWeight);
            foreach (var p in _collectionPools)
            {
                if (roll < p.weight) return p;
                roll -= p.weight;
            }

            return _collectionPools[_collectionPools.Count - 1];
        }

        /// <summary>
        /// Pre-populates _collectionPools with the Firestore-backed template collections.
        /// Each template that has a non-empty collectionKey and existing Firestore data
        /// becomes its own CollectionPool containing all loaded entries with a positive weight.
        ///
        /// Actual spawn selection happens in SpawnInstance(), which runs
        /// PickCollectionPool() / PickFromPool() before each CreateChildInstance() call.
        /// </summary>
        private void SpawnCollectionInstances()
        {
            if (moduleTemplates == null || moduleTemplates.Count == 0) return;

            var cache = _cachedFirestoreData;
            if (cache == null || cache.Count == 0) return;

            // Restore the cache so FSConverter can resolve collectionKey paths via Brain._firestoreCache.
            typeof(DradeRa).GetField("_firestoreCache", BindingFlags.NonPublic | BindingFlags.Instance)?
                .SetValue(Brain, new Dictionary<string, object>(cache));

            for (int i = 0; i < moduleTemplates.Count; i++)
            {
                var cfg = moduleTemplates[i];
                if (cfg == null || cfg.template == null) continue;
                if (string.IsNullOrEmpty(cfg.collectionKey)) continue;
                if (!FSConverter.ExistsInDatabase(cfg.collectionKey, cache)) continue;

                string fieldPrefix  = $"moduleTemplates.{i}.template";
                string weightSuffix = string.IsNullOrEmpty(cfg.entryWeightKey) ? "spawnWeight" : cfg.entryWeightKey;
                var templateEntries = new List<PendingSpawn>();

                // Collection is a Firestore map: { wordKey: { en: "...", spawnWeight: 2 }, ... }
                var dictData = FSConverter.ToDictionary(cfg.collectionKey, cache);
                if (dictData != null && dictData.Count > 0)
                {
                    foreach (var kvp in dictData)
                    {
                        string contextPath = cfg.collectionKey + "." + kvp.Key;
                        float spawnWeight = 1f;
                        // Items that are not maps keep a weight of 1. A map without the weight
                        // field gets whatever FSConverter.ToFloat returns.
                        if (kvp.Value is Dictionary<string, object> itemDict)
                            spawnWeight = FSConverter.ToFloat(weightSuffix, itemDict);
                        // Items with zero or negative weight are left out entirely, so they can
                        // never spawn, even through the all-disabled fallback.
                        if (spawnWeight <= 0f) continue;
                        templateEntries.Add(new PendingSpawn { template = cfg.template, contextPath = contextPath, fieldPrefix = fieldPrefix, spawnWeight = spawnWeight });
                    }
                }
                else
                {
                    // Backward compat: Firestore array format
                    var listData = FSConverter.ToList(cfg.collectionKey, cache);
                    if (listData != null && listData.Count > 0)
                    {
                        for (int li = 0; li < listData.Count; li++)
                        {
                            string contextPath = $"{cfg.collectionKey}.{li}";
                            float spawnWeight = 1f;
                            if (listData[li] is Dictionary<string, object> itemDict)
                                spawnWeight = FSConverter.ToFloat(weightSuffix, itemDict);
                            if (spawnWeight <= 0f) continue;
                            templateEntries.Add(new PendingSpawn { template = cfg.template, contextPath = contextPath, fieldPrefix = fieldPrefix, spawnWeight = spawnWeight });
                        }
                    }
                }

                // Add a pool only when at least one entry has a positive weight.
                if (templateEntries.Count > 0)
                    _collectionPools.Add(new CollectionPool { weight = Mathf.Max(0f, cfg.weight), entries = templateEntries });
            }
        }

        protected struct PendingSpawn
        {
            public EntityTModule template;
            public string contextPath;
            public string fieldPrefix;
            public float spawnWeight;
        }

        /// <summary>
        /// Descriptor returned by <see cref="GetExpandedOptions"/>.
        /// Every entry—whether it has a collection or not—carries
        /// <see cref="templateIndex"/> so the caller knows which
        /// SpawnerTemplateConfig to use.  For one-to-one templates
        /// (no collectionKey) the entry is unchanged; for collection
        /// templates multiple entries share the same templateIndex but
        /// differ by contextPath.
        /// </summary>
        public struct SpawnOption
        {
            public string displayName;
            public int templateIndex;

            // Collection metadata — null/false for single-entry templates.
            public bool isCollectionEntry;
            public string entityKey;
            public string contextPath;
        }

        // ── Abstract methods ─────────────────────────────────
        protected abstract void ResetState();
        protected abstract bool ShouldSpawn(float dt);
        protected abstract Vector3 GetSpawnPosition();

        // ── Lifecycle ────────────────────────────────────────
        public override void Initialize(DradeRa brain, DradeRaRunner runner, int moduleIndex, string contextPath = null, string fieldNamePrefix = null)
        {
            base.Initialize(brain, runner, moduleIndex, contextPath, fieldNamePrefix);

            // Keep a copy of the brain's Firestore cache for building collection pools at training start.
            var cache = typeof(DradeRa).GetField("_firestoreCache", BindingFlags.NonPublic | BindingFlags.Instance)?
                .GetValue(brain) as Dictionary<string, object>;
            // An empty or missing cache leaves any earlier copy in place.
            if (cache != null && cache.Count > 0)
                _cachedFirestoreData = new Dictionary<string, object>(cache);
        }

        public override void OnTrainingStart()
        {
            base.OnTrainingStart();

            if (_container == null)
            {
                _container = new GameObject($"{containerName}_{ModuleIndex}").transform;
                _container.position = Vector3.zero;
            }

            // Pools are cleared and rebuilt on every start. Leaving the clear out would double
            // each pool's entries across sessions.
            ResetState();
            _activeModules.Clear();
            _collectionPools.Clear();
            _instanceKeys.Clear();

            SpawnCollectionInstances();
        }

        public override void Tick(float dt)
        {
            base.Tick(dt);

            // ── Entity spawning ───────────────────────────────
            if (moduleTemplates != null && moduleTemplates.Count > 0)
            {
                if (ShouldSpawn(dt))
                    SpawnInstance();
            }

            // This runs in reverse so RemoveAt does not skip the next element. Entities whose
            // prefab has been destroyed are dropped, and that frees room under the alive cap.
            for (int i = _activeModules.Count - 1; i >= 0; i--)
            {
                EntityTModule module = _activeModules[i];
                if (module == null || module.GetEntityPrefab() == null)
                {
                    _activeModules.RemoveAt(i);
                    if (module is not null) _instanceKeys.Remove(module);
                    continue;
                }

                module.Tick(dt);
            }
        }

        public override void OnTrainingEnd()
        {
            // End training for every active entity before cleanup.
            foreach (EntityTModule module in _activeModules)
                if (module != null)
                    module.OnTrainingEnd();

            _activeModules.Clear();
            _collectionPools.Clear();
            _instanceKeys.Clear();
            // Destroying the container also destroys every spawned prefab parented under it.
            // _container is not nulled, though Unity's null check still treats a destroyed object
            // as null on the next start.
            if (_container != null) Destroy(_container.gameObject);
            base.OnTrainingEnd();
        }

        /// <summary>
        /// When collection pools exist, picks a pool and then a single entry from it and
        /// spawns that entry.  Otherwise picks one enabled non-collection template by weight.
        /// All collection entries live in _collectionPools (built once at training start).
        /// </summary>
        protected virtual void SpawnInstance()
        {
            // Once any collection pool exists, templates without a collection are never spawned by
            // this method.
            if (_collectionPools.Count > 0)
            {
                CollectionPool pool = PickCollectionPool();
                PendingSpawn entry = PickFromPool(pool);
                CreateChildInstance(entry.template, entry.contextPath, entry.fieldPrefix);
                return;
            }

            if (moduleTemplates == null || moduleTemplates.Count == 0) return;

            // Collect non-collection entity identified by enabled overrides.
            var candidates = new List<(SpawnerTemplateConfig cfg, int idx)>();
            for (int i = 0; i < moduleTemplates.Count; i++)
            {
                var cfg = moduleTemplates[i];
                if (cfg == null || cfg.template == null) continue;
                if (!string.IsNullOrEmpty(cfg.collectionKey)) continue;
                string key = cfg.template is SmartChampionTModule s ? s.championKey.ToString()
                             : cfg.template.GetType().Name.Replace("TModule", "");
                if (IsEntityKeyEnabled(key))
                    candidates.Add((cfg, i));
            }
            if (candidates.Count == 0) return;

            SpawnerTemplateConfig selected = null;
            int selectedIdx = -1;
            float total = 0f;
            foreach (var (cfg, _) in candidates) total += Mathf.Max(0f, cfg.weight);

            if (total <= 0f) { int r = UnityEngine.Random.Range(0, candidates.Count); selected = candidates[r].cfg; selectedIdx = candidates[r].idx; }
            else
            {
                float roll = UnityEngine.Random.Range(0f, total);
                foreach (var (cfg, idx) in candidates)
                {
                    float w = Mathf.Max(0f, cfg.weight);
                    if (roll < w) { selected = cfg; selectedIdx = idx; break; }
                    roll -= w;
                }
            }
            // This covers the rounding case where no candidate caught the roll.
            if (selected == null) { selected = candidates[0].cfg; selectedIdx = candidates[0].idx; }

            string fieldPrefix = selectedIdx >= 0 ? $"moduleTemplates.{selectedIdx}.template" : null;
            CreateChildInstance(selected.template, null, fieldPrefix);
        }

        private void CreateChildInstance(EntityTModule template, string contextPath = null, string fieldPrefix = null)
        {
            EntityTModule instance = UnityEngine.Object.Instantiate(template);
            instance.isModuleEnabled = true;

            // Initialize with the runtime context (e.g. a specific word/image) so every
            // module subclass has a complete view of the context at structural setup time.
            instance.Initialize(Brain, BrainRunner, ModuleIndex, contextPath, fieldPrefix);

            // Collection values are injected first, then the t.{Key} overrides below. The user's
            // overrides are applied after the Firestore data.
            if (!string.IsNullOrEmpty(contextPath) && !string.IsNullOrEmpty(fieldPrefix))
                Brain.InjectValues(instance, ModuleIndex, contextPath, fieldPrefix);

            // Inject per-entity values from the t.{Key} overrides.
            // No instance index — every champion of the same type is controlled together.
            string injectKey;
            if (!string.IsNullOrEmpty(contextPath))
                injectKey = GetEntryKey(contextPath);
            else
            {
                var sc = instance as SmartChampionTModule;
                injectKey = sc != null ? sc.championKey.ToString() : instance.GetType().Name.Replace("TModule", "");
            }

            // Injecting by entity key rather than instance means all spawned copies of one type
            // share the same settings.
            Brain.InjectValues(instance, ModuleIndex, contextPath, "t." + injectKey);

            // Manual spawn mode: must be set before OnTrainingStart() because the module's
            // own OnTrainingStart will call Spawn() when this flag is true.
            instance.SetSpawnOnStart(false);

            instance.OnEntityKilledEvent += (x) => {
                OnEntityKilledTrigger?.Invoke();
            };
            instance.OnEntityFailedEvent += (x) => {
                OnEntityFailedTrigger?.Invoke();
            };
            
            // Start must come before Spawn; it runs here with spawn-on-start turned off.
            instance.OnTrainingStart();

            Vector3 randomPos = GetSpawnPosition();
            if (fgd > 0)
            {
                var champion = MobaTrainingParent.GetChampionPlayer();
                GameObject player = champion != null ? champion.gameObject : null;
                if (player != null)
                {
                    float minDistSqr = fgd * fgd;
                    int maxRetries = MAX_SPAWN_POSITION_RETRIES;
                    // This re-rolls at most 10 times. After that the last position is used even if
                    // it is still too close.
                    while (maxRetries-- > 0 && (randomPos - player.transform.position).sqrMagnitude < minDistSqr)
                        randomPos = GetSpawnPosition();
                }
            }

            instance.Spawn(randomPos, Quaternion.identity);

            GameObject newEnemy = instance.GetEntityPrefab();
            if (newEnemy != null)
            {
                if (_container != null)
                    newEnemy.transform.SetParent(_container);

                // Wire enemy spell events to blackboard triggers.
                SpellCasterManager spellCaster = newEnemy.GetComponent<SpellCasterManager>();
                if (spellCaster != null)
                {
                    spellCaster.AddCallbackOnMiss(new Delegates.VoidVoidDelegate(() => OnEnemyAbilityMissedTrigger?.Invoke()));
                    spellCaster.AddCallbackOnHit(new Delegates.VoidVoidDelegate(() => OnEnemyAbilityHitTrigger?.Invoke()));
                }
            }

            OnAfterEntitySpawned(instance);
            // The instance is counted as alive only after spawning, so ShouldSpawn's cap check
            // sees it from the next tick.
            _activeModules.Add(instance);
            _instanceKeys[instance] = injectKey;
            OnEntitySpawnedTrigger?.Invoke();
        }

        /// <summary>Optional post-spawn hook for subclasses.</summary>
        protected virtual void OnAfterEntitySpawned(EntityTModule instance) { }

        // ── Debug panel ──────────────────────────────────────
        public override IEnumerable<(string, string)> GetDebugInfo()
        {
            yield return ("Active", _activeModules?.Count.ToString() ?? "0");

            if (_collectionPools == null) yield break;
            if (_collectionPools.Count == 0) yield break;

            float poolTotal = 0f;
            foreach (var p in _collectionPools) poolTotal += p.weight;

            for (int pi = 0; pi < _collectionPools.Count; pi++)
            {
                var pool = _collectionPools[pi];

                // Chances shown here are relative to the stored weights. They ignore the enable
                // toggles and the zero-weight uniform fallback that the actual pick uses.
                string poolChance = poolTotal > 0f
                    ? $"({pool.weight / poolTotal * 100f:F0}%)"
                    : "";
                yield return ($"Pool {pi}", $"w:{pool.weight:F1} {poolChance} · {pool.entries.Count} entries");

                float entryTotal = 0f;
                foreach (var e in pool.entries) entryTotal += e.spawnWeight;

                foreach (var entry in pool.entries)
                {
                    string entryChance = entryTotal > 0f
                        ? $"({entry.spawnWeight / entryTotal * 100f:F0}%)"
                        : "";
                    string name = entry.template != null ? entry.template.name : "?";
                    yield return ($"  {name}", $"w:{entry.spawnWeight:F1} {entryChance}");
                }
            }
        }
    }
}
