/*
 * Builds the editor row for each Firestore-backed field and loads the Firestore data that seeds
 * those rows. LoadFromFirestoreAsync clears the cached per-level training maps (_firestoreData),
 * the survival map (_survivalData), the field configs and the baseline, refills the maps from one
 * snapshot, and then calls PopulateModuleList. PopulateModuleList clears the row registries,
 * rebuilds the scope map and adds one section per module group, then survival, synthetic and
 * collection sections. BuildFieldRow reads the loaded maps to choose a field's kind and to
 * pre-fill its FieldDesignConfig. That config is kept in _fieldConfigs under the override's
 * UniqueKey, so a rebuilt row keeps its edits until the next load clears them.
 */
namespace DradeRa.Runtime
{
    using global::DradeRa.Modules;
    using Firebase.Firestore;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using JetBrains.Annotations;
    using UnityEngine;
    using UnityEngine.UIElements;
    using Object = UnityEngine.Object;

    public partial class TrainingDesignerConsole : MonoBehaviour
    {
        /// <summary>
        /// Builds one row for a ValueOverride.
        ///
        ///  [Field Name | scope badge | toggle]  [Editor ──────────────────]  [Preview]
        ///
        /// The editor container is rebuilt when the Fixed/Curve toggle changes;
        /// the preview refreshes after every rebuild.
        /// </summary>
        private VisualElement BuildFieldRow(ValueOverride ov, int rowIndex, DradeRa sourceBrain = null)
        {
            // The same key indexes _fieldConfigs and _scalarImportTargets, so rebuilding a row for
            // the same override reuses its existing config instead of starting over.
            string key = ov.UniqueKey;

            // Rows from the survival brain pass it as sourceBrain so the field type comes from
            // that brain; synthetic survival rows pass null and fall back to _brain.
            var fieldType = GetFieldType(ov, sourceBrain ?? _brain);
            var kind      = GetValueKind(fieldType);
            string typeDesc = GetBrainValueDescription(ov, sourceBrain ?? _brain);

            // Force Numeric kind for fields whose Firestore value parses as a number
            // (direct key in level 1, its Training sub-map, or the Survival sub-map).
            if (kind != ValueKind.Numeric && !string.IsNullOrEmpty(ov.firestoreKey))
            {
                // Lookup order is level 1 top-level, then level 1's Training sub-map, then the
                // Survival sub-map; the first non-empty string wins. For example, a string-typed
                // field whose Firestore value is "0.5" is promoted to Numeric and gets the curve
                // toggle.
                string fsVal = "";
                if (_firestoreData.TryGetValue(1, out var lvl1))
                {
                    fsVal = FindValueInData(ov.firestoreKey, lvl1);
                    if (string.IsNullOrEmpty(fsVal) && lvl1.TryGetValue("Training", out var tsObj)
                        && tsObj is Dictionary<string, object> tsMap)
                    {
                        fsVal = FindValueInData(ov.firestoreKey, tsMap);
                    }
                }
                if (string.IsNullOrEmpty(fsVal) && _survivalData.TryGetValue("Survival", out var sObj)
                    && sObj is Dictionary<string, object> sMap)
                {
                    fsVal = FindValueInData(ov.firestoreKey, sMap);
                }
                // Only the success of the parse matters; the value is discarded. InvariantCulture
                // makes "1.5" parse the same on every machine locale.
                if (!string.IsNullOrEmpty(fsVal)
                    && float.TryParse(fsVal, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
                {
                    kind = ValueKind.Numeric;
                }
            }

            // After a load clears _fieldConfigs, every row counts as first-time again and is
            // re-prefilled from the fresh Firestore data.
            bool firstTime = !_fieldConfigs.ContainsKey(key);
            if (firstTime)
                _fieldConfigs[key] = new FieldDesignConfig();
            var config = _fieldConfigs[key];

            // Numeric fields start in Curve mode
            if (firstTime && kind == ValueKind.Numeric)
                config.isConstant = false;

            // kind and isIntField are overwritten on every build, while isConstant and the edited
            // values carry over from the stored config.
            config.kind = kind;
            config.isIntField = IsIntType(fieldType);

            // Pre-fill with any Firestore value found for this key.
            if (firstTime)
                PreFillConfigFromFirestore(ov.firestoreKey, config, kind);

            // Register the field for scalar Firestore import
            _scalarImportTargets[key] = ov.firestoreKey;

            // ---- Outer row container ----
            bool isOdd  = rowIndex % 2 == 1;
            // Rows alternate background by index parity: rows 0 and 2 use BgRow, rows 1 and 3 use
            // BgRowAlt.
            var row = new VisualElement();
            row.style.flexDirection    = FlexDirection.Row;
            row.style.alignItems       = Align.Center;
            row.style.paddingTop       = 7;
            row.style.paddingBottom    = 7;
            row.style.paddingLeft      = 12;
            row.style.paddingRight     = 12;
            row.style.backgroundColor  = new StyleColor(isOdd ? P.BgRowAlt : P.BgRow);
            row.style.borderBottomWidth = 1;
            row.style.borderBottomColor = new StyleColor(P.Border);

            // ---- Column 1: Field name ----
            string displayName = !string.IsNullOrEmpty(ov.firestoreKey) ? ov.firestoreKey : ov.fieldName;
            // The label shows firestoreKey when set, otherwise fieldName. Overflow is hidden at
            // 180 px, so the tooltip repeats the full name.
            var nameLabel = new Label(displayName);
            nameLabel.style.width           = 180;
            nameLabel.style.fontSize        = 11;
            nameLabel.style.color           = new StyleColor(P.TextPrimary);
            nameLabel.style.overflow        = Overflow.Hidden;
            nameLabel.tooltip               = displayName;
            // The type description tooltip goes on the whole row, not only on the name label.
            AttachTooltip(row, typeDesc);
            row.Add(nameLabel);

            // ---- Scope badge — shows where this field is written ----
            if (_scopeMap.TryGetValue(ov.firestoreKey ?? "", out var scope))
            {
                // A null firestoreKey is looked up as "", and a badge appears only when the key is
                // in _scopeMap. Any scope other than TrainingOnly or SurvivalOnly is shown as SHR.
                var (scopeLabel, scopeColor, scopeTip) = scope switch
                {
                    KeyScope.TrainingOnly => ("TRN", new Color(0.35f, 0.75f, 0.42f), "Training-only: written to training docs under Training.{bucket}.{key}"),
                    KeyScope.SurvivalOnly => ("SRV", new Color(0.92f, 0.62f, 0.22f), "Survival-only: written to survival doc under Survival.{bucket}.{key}"),
                    _                     => ("SHR", new Color(0.45f, 0.60f, 0.90f), "Shared: written to both training docs (flat) and survival doc (ExplicitParams)"),
                };
                var badge = new Label(scopeLabel);
                badge.style.width           = 28;
                badge.style.fontSize        = 8;
                badge.style.unityFontStyleAndWeight = FontStyle.Bold;
                badge.style.color           = new StyleColor(scopeColor);
                // The badge background uses the text colour's hue at 15% alpha.
                badge.style.backgroundColor = new StyleColor(new Color(scopeColor.r, scopeColor.g, scopeColor.b, 0.15f));
                badge.style.paddingLeft     = 3; badge.style.paddingRight  = 3;
                badge.style.paddingTop      = 2; badge.style.paddingBottom = 2;
                badge.style.marginRight     = 6;
                badge.style.borderTopLeftRadius     = 3; badge.style.borderTopRightRadius     = 3;
                badge.style.borderBottomLeftRadius  = 3; badge.style.borderBottomRightRadius  = 3;
                badge.style.unityTextAlign  = TextAnchor.MiddleCenter;
                badge.tooltip               = scopeTip;
                row.Add(badge);
            }

            // ---- Column 2: Editor widget (takes remaining flex space) ----
            var editorContainer = new VisualElement();
            // flexShrink together with minWidth 0 lets the editor shrink below its content width,
            // so the fixed-width preview stays inside the row.
            editorContainer.style.flexGrow   = 1;
            editorContainer.style.flexShrink = 1;
            editorContainer.style.minWidth   = 0;

            // ---- Preview label ----
            var previewLbl = new Label("—");
            previewLbl.style.fontSize          = 11;
            previewLbl.style.unityFontStyleAndWeight = FontStyle.Bold;
            previewLbl.style.color             = new StyleColor(new Color(0.38f, 0.42f, 0.52f));
            previewLbl.style.unityTextAlign    = TextAnchor.MiddleCenter;
            previewLbl.style.minWidth          = 52;
            previewLbl.style.paddingLeft       = 6f;
            previewLbl.style.paddingRight      = 6f;
            previewLbl.style.paddingTop        = 3f;
            previewLbl.style.paddingBottom     = 3f;
            previewLbl.style.borderTopWidth    = 1f;
            previewLbl.style.borderBottomWidth = 1f;
            previewLbl.style.borderLeftWidth   = 1f;
            previewLbl.style.borderRightWidth  = 1f;
            previewLbl.style.borderTopColor    = new StyleColor(P.Border);
            previewLbl.style.borderBottomColor = new StyleColor(P.Border);
            previewLbl.style.borderLeftColor   = new StyleColor(P.Border);
            previewLbl.style.borderRightColor  = new StyleColor(P.Border);
            previewLbl.style.borderTopLeftRadius     = 3f;
            previewLbl.style.borderTopRightRadius    = 3f;
            previewLbl.style.borderBottomLeftRadius  = 3f;
            previewLbl.style.borderBottomRightRadius = 3f;
            previewLbl.style.marginLeft        = 10;
            previewLbl.style.flexShrink        = 0;

            // The closure captures config and kind, so every call recomputes the preview from the
            // config's current values. It is registered so other code can refresh all rows;
            // PopulateModuleList clears the list before rebuilding.
            Action updatePreview = () =>
            {
                previewLbl.text = ComputePreview(config, kind);
            };
            updatePreview();
            _previewRefreshCallbacks.Add(updatePreview);

            // ---- Rebuilds the editor container; preview always refreshes after ----
            Action rebuildEditor = null;
            // Clearing first keeps exactly one editor in the container. updatePreview is handed to
            // BuildValueEditor so the editor can refresh the preview on edits.
            rebuildEditor = () =>
            {
                editorContainer.Clear();
                editorContainer.Add(BuildValueEditor(config, fieldType, kind, updatePreview));
                updatePreview();
            };

            // ---- Add toggle ONLY for numeric fields ----
            // Dropdowns, enums, bools, and strings have no Firestore curve to compute —
            // they are always Fixed.
            if (kind == ValueKind.Numeric)
            {
                // Toggle on means Fixed (isConstant); the label and colour follow the mode and are
                // updated again in the change callback.
                var fixedToggle = new Toggle(ModeLabel(config.isConstant));
                fixedToggle.value               = config.isConstant;
                fixedToggle.style.width         = 52;
                fixedToggle.style.flexShrink    = 0;
                fixedToggle.style.marginRight   = 10;
                fixedToggle.style.fontSize      = 10;
                fixedToggle.style.color         = new StyleColor(ModeColor(config.isConstant));

                fixedToggle.RegisterValueChangedCallback(evt =>
                {
                    config.isConstant = evt.newValue;
                    if (evt.newValue)
                    {
                        // Switching to Fixed — carry Initial into constantValue so the editor starts from there
                        var initT = Mathf.Max(1f, _snapshotTimes[0]);
                        // Evaluates the curve value = initial + scaling * (log10(t + 9) -
                        // logConstant) at the first snapshot time, clamped to at least 1. Example:
                        // initial 2, scaling 3, logConstant 1; at t = 1 this gives 2 + 3 * (1 - 1)
                        // = 2, and at t = 91 it gives 2 + 3 * (2 - 1) = 5.
                        var initC = config.initial + config.scaling * (Mathf.Log10(initT + 9f) - config.logConstant);
                        // Stored as an invariant-culture string so the float.TryParse used when
                        // switching back to Curve reads it reliably.
                        config.constantValue = initC.ToString(CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        // Switching back to Curve — restore initial/scaling from constantValue if it's still numeric
                        if (float.TryParse(config.constantValue, NumberStyles.Float, CultureInfo.InvariantCulture, out var parsed))
                        {
                            // Sets up a flat curve: with scaling 0 the value equals initial at
                            // every time. If constantValue does not parse, the previous curve
                            // parameters are kept unchanged.
                            config.initial     = parsed;
                            config.scaling     = 0f;
                            config.logConstant = Mathf.Log10(10f); // steady state: M = log10(10) = 1
                        }
                    }
                    fixedToggle.label           = ModeLabel(evt.newValue);
                    fixedToggle.style.color     = new StyleColor(ModeColor(evt.newValue));
                    // The editor must be rebuilt because Fixed and Curve use different editor
                    // widgets for the same config.
                    rebuildEditor?.Invoke();    // rebuild editor with correct sub-mode; updatePreview runs inside
                });

                row.Add(fixedToggle);
            }
            else
            {
                // Non-numeric: always Fixed, no toggle — just add spacing
                config.isConstant = true;
                // Non-numeric fields are forced to Fixed even if a stored config said otherwise.
                // The spacer is 62 px, the toggle's 52 px width plus its 10 px margin, so editors
                // line up across numeric and non-numeric rows.
                var spacer = new VisualElement();
                spacer.style.width     = 62;
                spacer.style.flexShrink = 0;
                row.Add(spacer);
            }

            // ---- Initial editor ----
            rebuildEditor();
            // Row order is name, optional badge, toggle or spacer, editor, preview; the editor is
            // populated just before it is added.
            row.Add(editorContainer);

            // ---- Preview ----
            row.Add(previewLbl);

            // The path passed is bucket.key when the config has a firestoreBucket, otherwise the
            // bare key; for example, bucket "A" with key "k" gives "A.k".
            AttachRowTools(row, key, string.IsNullOrEmpty(config.firestoreBucket) ? ov.firestoreKey : config.firestoreBucket + "." + ov.firestoreKey, ov.firestoreKey, fieldType, valueLabel: previewLbl);

            return row;
        }

        // -------------------------------------------------------------------------
        // Firestore loading
        // -------------------------------------------------------------------------

        async void LoadFromFirestoreAsync()
        {
            // Ignores a call while a load is running or when no training key is selected, so two
            // loads never interleave.
            if (_isLoading || string.IsNullOrEmpty(_selectedTrainingKey)) return;
            _isLoading = true;

            SetStatus("Loading…", P.TextSecondary);
            // All cached data, configs, pending deletes and the baseline are cleared before the
            // await, so nothing from the previous training survives into the new load, even if the
            // load fails.
            _firestoreData.Clear();
            _survivalData.Clear();
            _fieldConfigs.Clear();
            _pendingEntryDeletes.Clear();
            _baselineState = null;
            SetDirty(false);

            try
            {
                // Snapshot indices 0 through 9 map to level keys 1 through 10. Null levels are
                // skipped, so _firestoreData.Count is the number of levels actually present.
                var snap = await LoadSnapshotAsync(_activeVersionTag);
                for (int i = 0; i < 10; i++)
                {
                    if (snap.levels[i] != null) _firestoreData[i + 1] = snap.levels[i];
                }
                // The survival map reference is replaced when present; otherwise the map stays
                // empty after the clear above.
                if (snap.survival != null) _survivalData = snap.survival;
                // Copies up to the shorter of the two arrays. A NaN entry keeps the current
                // snapshot time, and the matching text field is updated only if it exists.
                if (snap.snapshotTimes != null)
                    for (int i = 0; i < Mathf.Min(snap.snapshotTimes.Length, _snapshotTimes.Length); i++)
                        if (!float.IsNaN(snap.snapshotTimes[i]))
                        {
                            _snapshotTimes[i] = snap.snapshotTimes[i];
                            if (_snapshotTimeFields[i] != null)
                                _snapshotTimeFields[i].value = _snapshotTimes[i].ToString("G0");
                        }

                // Record the loaded values in the history
                RecordHistory(snap, HISTORY_ON_LOAD);

                // Example status: "✓  7/10 levels + survival" when seven levels and a survival doc
                // loaded.
                int loaded = _firestoreData.Count;
                SetStatus($"✓  {loaded}/10 levels{(_survivalData.Count > 0 ? " + survival" : "")}", P.Success);
                // Order matters: collection data is pre-filled, then the module list is rebuilt
                // from the freshly loaded maps, then OnLoadCompleted runs.
                PreFillCollectionDataFromFirestore();
                PopulateModuleList();
                OnLoadCompleted();
            }
            catch (Exception ex)
            {
                // Any exception from loading or rebuilding lands here. The status shows the
                // message, and the data cleared earlier stays cleared.
                SetStatus("✕  " + ex.Message, P.Danger);
                Debug.LogWarning(">>> TrainingDesignerConsole: Firestore load failed — " + ex.Message);
            }
            finally
            {
                // Resetting in finally lets a later load start even after a failure.
                _isLoading = false;
            }
        }

        void SetStatus(string text, Color color)
        {
            // Does nothing until the status label exists.
            if (_statusLabel == null) return;
            _statusLabel.text = text;
            _statusLabel.style.color = new StyleColor(color);
        }

        // -------------------------------------------------------------------------
        // Module list (left panel)
        // -------------------------------------------------------------------------

        void PopulateModuleList()
        {
            // These registries are filled as rows and sections are built, so they are emptied
            // first to drop entries pointing at the discarded UI.
            _moduleScroll.Clear();
            _previewRefreshCallbacks.Clear();
            _allFieldRows.Clear();
            _scalarImportTargets.Clear();
            _rowTargets.Clear();
            _entryMarkers.Clear();

            // With no brain or overrides, the panel is left empty after clearing.
            if (_brain == null || _brain.valueOverrides == null) return;

            // Build scope map BEFORE anything else reads from it
            BuildScopeMap();

            // Build set of (moduleIndex, templateIndex) that have a collectionKey entry
            // in valueOverrides — these templates are rendered in the collection editor,
            // not as regular module fields.
            var templatesWithCollection = new HashSet<(int, int)>();
            // First pass finds templates that own a "moduleTemplates.<n>.collectionKey" override
            // with a non-empty key; in Constant mode the key is constantValue, otherwise
            // firestoreKey. For example, "moduleTemplates.2.collectionKey" on module 4 with
            // constant "items" adds (4, 2).
            foreach (var ov in _brain.valueOverrides)
            {
                if (ov.fieldName.StartsWith("moduleTemplates.") && ov.fieldName.EndsWith(".collectionKey"))
                {
                    var parts = ov.fieldName.Split('.');
                    if (parts.Length >= 2 && int.TryParse(parts[1], out int idx))
                    {
                        string k = ov.mode == ValueOverride.Mode.Constant ? ov.constantValue : ov.firestoreKey;
                        if (!string.IsNullOrEmpty(k))
                            templatesWithCollection.Add((ov.moduleIndex, idx));
                    }
                }
            }
            // Collection-list templates are rendered in collection sections, not module fields.
            var templateFieldNames = new HashSet<string>();
            // Second pass collects the UniqueKey of every override under such a template,
            // including the collectionKey override itself, so none of them become regular field
            // rows.
            foreach (var ov in _brain.valueOverrides)
            {
                if (!ov.fieldName.StartsWith("moduleTemplates.")) continue;
                var parts = ov.fieldName.Split('.');
                if (parts.Length >= 2 && int.TryParse(parts[1], out int idx)
                    && templatesWithCollection.Contains((ov.moduleIndex, idx)))
                    templateFieldNames.Add(ov.UniqueKey);
            }

            // Group fields with a Firestore key by module index
            var groups = _brain.valueOverrides
                .Where(o => o.mode == ValueOverride.Mode.Firestore
                            && !string.IsNullOrEmpty(o.firestoreKey)
                            && !templateFieldNames.Contains(o.UniqueKey))
                .GroupBy(o => o.moduleIndex)
                .OrderBy(g => g.Key);

            // Sections are ordered by ascending module index. sectionIdx keeps counting across all
            // section kinds, so each section gets a distinct index.
            int sectionIdx = 0;
            foreach (var grp in groups)
            {
                var sectionName = GetModuleName(grp.Key);
                var items = grp.ToList();
                _moduleScroll.Add(BuildModuleSection(sectionName, items, sectionIdx++, _brain));
            }

            // Add survival-only sections from the survival brain; filtered only by scope (SurvivalOnly).
            if (_survivalBrain?.valueOverrides != null)
            {
                // The survival brain contributes only keys scoped SurvivalOnly; keys missing from
                // _scopeMap are skipped, and shared keys appear through the main brain's sections.
                var survGroups = _survivalBrain.valueOverrides
                    .Where(o => o.mode == ValueOverride.Mode.Firestore
                                && !string.IsNullOrEmpty(o.firestoreKey)
                                && _scopeMap.TryGetValue(o.firestoreKey, out var sc)
                                && sc == KeyScope.SurvivalOnly)
                    .GroupBy(o => o.moduleIndex)
                    .OrderBy(g => g.Key);

                foreach (var grp in survGroups)
                {
                    // The survival brain is passed so module names resolve against its own Modules
                    // list and display-name overrides.
                    var sectionName = GetModuleName(grp.Key, _survivalBrain);
                    var items       = grp.ToList();
                    _moduleScroll.Add(BuildModuleSection(sectionName, items, sectionIdx++, _survivalBrain));
                }
            }
            else
            {
                // No survival brain — fall back to synthetic fields
                BuildSyntheticSurvivalFields();
                // Synthetic sections are grouped by their moduleName and built with a null brain,
                // so their rows fall back to _brain.
                foreach (var group in _syntheticSurvivalFields.GroupBy(x => x.moduleName))
                {
                    var items = group.Select(x => x.ov).ToList();
                    _moduleScroll.Add(BuildModuleSection(group.Key, items, sectionIdx++, null));
                }
            }

            // Add Collections section — entry editors for scalar lists
            foreach (var info in GetCollectionInfos())
                _moduleScroll.Add(BuildCollectionSection(info, sectionIdx++));

            // Apply the current text filter, then refresh change markers
            ApplyFilter();
            // The filter is applied after every section exists, so newly built rows respect the
            // current filter text.
            RefreshChangeMarkers(true);
        }

        /// <summary>Returns true if the key (or its InitialValue sibling) exists in the
        /// fetched Firestore data (survival doc, its Survival sub-map, or level 1 and its Training sub-map).</summary>
        bool ExistsInFirestore(string firestoreKey)
        {
            // Checks run in this order: a "<key>InitialValue" entry anywhere in the survival doc,
            // then the key or its InitialValue form in the Survival sub-map, then the same two
            // forms in level 1, and finally the bare key in level 1's Training sub-map. For key
            // "speed", a "speedInitialValue" entry counts as a match.
            if (string.IsNullOrEmpty(firestoreKey)) return false;

            // Check 1: InitialValue sibling anywhere in the survival doc
            if (_survivalData.Count > 0
                && !string.IsNullOrEmpty(FindValueInData(firestoreKey + "InitialValue", _survivalData)))
                return true;

            // Check 2: Survival sub-map
            if (_survivalData.TryGetValue("Survival", out var svObj) && svObj is Dictionary<string, object> svMap)
            {
                if (!string.IsNullOrEmpty(FindValueInData(firestoreKey, svMap))) return true;
                if (!string.IsNullOrEmpty(FindValueInData(firestoreKey + "InitialValue", svMap))) return true;
            }

            // Check 3: level 1 training doc
            if (_firestoreData.Count == 0) return false;
            // Only level 1 is consulted; other loaded levels never make this return true.
            if (!_firestoreData.TryGetValue(1, out var lvl1)) return false;

            // Check flat at top-level
            if (!string.IsNullOrEmpty(FindValueInData(firestoreKey, lvl1))) return true;
            if (!string.IsNullOrEmpty(FindValueInData(firestoreKey + "InitialValue", lvl1))) return true;

            // Check inside the Training sub-map
            if (lvl1.TryGetValue("Training", out var tObj) && tObj is Dictionary<string, object> tMap)
                if (!string.IsNullOrEmpty(FindValueInData(firestoreKey, tMap))) return true;

            // No location matched.
            return false;
        }

        // Hide entries that don't match the filter text; hide headers whose entries are all hidden.
        void ApplyFilter()
        {
            // The trimmed filter is lowercased and compared with an ordinal, case-sensitive
            // Contains against each row's filterKey.
            string f = _filterText.Trim().ToLowerInvariant();
            // Maps each header to whether any of its rows is visible. A header with no registered
            // rows is never added and keeps its current display.
            var hiddenHeaders = new Dictionary<VisualElement, bool>();

            foreach (var (container, header, filterKey) in _allFieldRows)
            {
                // An empty filter shows every row.
                bool visible = string.IsNullOrEmpty(f) || filterKey.Contains(f);
                container.style.display = visible ? DisplayStyle.Flex : DisplayStyle.None;
                if (!hiddenHeaders.ContainsKey(header)) hiddenHeaders[header] = false;
                if (visible) hiddenHeaders[header] = true;
            }
            // A header stays shown only if at least one of its rows matched.
            foreach (var (header, anyVisible) in hiddenHeaders)
                header.style.display = anyVisible ? DisplayStyle.Flex : DisplayStyle.None;
        }

        string GetModuleName(int moduleIndex, DradeRa brain = null)
        {
            // Negative indices get a generic label without consulting any brain.
            if (moduleIndex < 0)
                return $"Module {moduleIndex}";
            brain = brain ?? _brain;
            // 1) User's Display Name override.
            // Wins over everything so a designer can rename existing modules.
            var customLabel = brain.GetModuleDisplayNameOverride(moduleIndex);
            // A non-empty display-name override takes priority over the type-derived name.
            if (!string.IsNullOrEmpty(customLabel)) return customLabel;
            // 2) Default label derived from the Modules list element's type.
            if (brain.Modules != null && moduleIndex < brain.Modules.Count && brain.Modules[moduleIndex] != null)
            {
                var m = brain.Modules[moduleIndex];
                // With inherit false, only a ModuleInfoAttribute declared on the module's concrete
                // type is read; an empty MenuName falls back to the type name.
                var attrs = m.GetType().GetCustomAttributes(typeof(ModuleInfoAttribute), false);
                if (attrs.Length > 0 && attrs[0] is ModuleInfoAttribute info && !string.IsNullOrEmpty(info.MenuName))
                    return info.MenuName;
                return m.GetType().Name;
            }
            // An index past the end of Modules, a null element, or a null Modules list falls back
            // to the generic label.
            return $"Module {moduleIndex}";
        }

        // ---------------------------------------------------------------------
        // Firestore data helpers
        // ---------------------------------------------------------------------

        [CanBeNull]
        Dictionary<string, object> GetSurvivalSubMap(string subKey)
        {
            // Returns null when the key is missing or its value is not a nested string-keyed map.
            if (_survivalData.TryGetValue(subKey, out var o) && o is Dictionary<string, object> d)
                return d;
            return null;
        }

        [CanBeNull]
        Dictionary<string, object> GetTrainingSubMap(int level, string subKey)
        {
            // Returns null when that level was not loaded or the sub-key is missing or not a
            // nested map.
            if (!_firestoreData.TryGetValue(level, out var doc)) return null;
            if (doc.TryGetValue(subKey, out var v) && v is Dictionary<string, object> sub)
                return sub;
            return null;
        }
    }
}
