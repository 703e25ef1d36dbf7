/*
 * Turns the brain's value overrides into a list of Firestore-backed collections, fills per-entry
 * and per-level field values for them from the loaded survival map and level maps, and builds one
 * UI section per collection. GetCollectionInfos finds collections by reading overrides whose field
 * names point into moduleTemplates.N.template, and resolves each nested field's type by reflecting
 * over the template asset. PreFillCollectionDataFromFirestore calls it and writes the results into
 * _collectionData and _collectionLevelValues. BuildCollectionSection reads _collectionData, so the
 * pre-fill must run first or every section shows the empty-state label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;
using Firebase;
using Firebase.Auth;
using Firebase.Firestore;
using Newtonsoft.Json;

namespace DradeRa.Runtime
{
    public partial class TrainingDesignerConsole : MonoBehaviour
    {
        // ── Collection helpers ────────────────────────────────────────────────

        private Label ModalBadge(string text, Color color)
        {
            // The background is the same color at 15% alpha, so a color of (1, 0.5, 0) gives a
            // background of (1, 0.5, 0, 0.15).
            var badge = new Label(text)
            {
                style =
                {
                    fontSize         = 9,  color              = new StyleColor(color),
                    backgroundColor  = new StyleColor(new Color(color.r, color.g, color.b, 0.15f)),
                    paddingLeft      = 7,  paddingRight       = 7,
                    paddingTop       = 3,  paddingBottom      = 3,
                    marginLeft       = 6
                }
            };
            Radius(badge, 8);
            return badge;
        }

        private List<CollectionInfo> GetCollectionInfos()
        {
            var result = new List<CollectionInfo>();
            // With no brain or no override list there are no collections, and callers get an empty
            // list.
            if (_brain?.valueOverrides == null) return result;

            // Map (moduleIndex, templateIndex) -> (firestoreKey, fieldName, defaultValue, fieldType)
            var tmplEntryFields = new Dictionary<(int mod, int tmpl), List<(string fsKey, string field, string defVal, Type fieldType)>>();
            // First pass: group the Firestore-mode template field overrides by (module index,
            // template index).
            foreach (var ov in _brain.valueOverrides)
            {
                if (ov.mode != ValueOverride.Mode.Firestore || string.IsNullOrEmpty(ov.firestoreKey)) continue;
                if (!ov.fieldName.StartsWith("moduleTemplates.")) continue;
                var parts = ov.fieldName.Split('.');
                // For example, "moduleTemplates.2.template.distribution.default" splits into five
                // parts, giving template index 2 and nested field "distribution.default"; shorter
                // names such as "moduleTemplates.2.collectionKey" are skipped.
                if (parts.Length < 4 || parts[2] != "template") continue;
                if (!int.TryParse(parts[1], out int tmplIdx)) continue;
                string nestedField = string.Join(".", parts.Skip(3));
                var key = (ov.moduleIndex, tmplIdx);
                if (!tmplEntryFields.ContainsKey(key))
                    tmplEntryFields[key] = new List<(string, string, string, Type)>();
                // The type slot is left null here and filled later by walking the template asset;
                // duplicate Firestore keys are allowed at this stage and removed during
                // resolution.
                tmplEntryFields[key].Add((ov.firestoreKey!, nestedField, ov.defaultValue ?? "", null));
            }

            // Each collection key is reported once; if two templates share a key, only the first
            // one reached is used and the other's fields are dropped.
            var seen = new HashSet<string>();
            foreach (var kv in tmplEntryFields)
            {
                var modIdx = kv.Key.mod;
                var tmplIdx = kv.Key.tmpl;

                // Find the collectionKey override for this template
                var colKeyOv = _brain.valueOverrides
                    .Find(o => o.moduleIndex == modIdx
                               && o.fieldName == $"moduleTemplates.{tmplIdx}.collectionKey"
                               && o.mode == ValueOverride.Mode.Constant);
                string collectionKey = colKeyOv?.constantValue;
                // A template without a Constant-mode collectionKey override is not a collection,
                // so all of its grouped fields are ignored.
                if (string.IsNullOrEmpty(collectionKey)) continue;
                if (!seen.Add(collectionKey)) continue;

                // Resolve the live template asset to get actual types for nested fields
                EntityTModule template = null;
                var tmplOv = _brain.valueOverrides
                    .Find(o => o.moduleIndex == modIdx
                               && o.fieldName == $"moduleTemplates.{tmplIdx}.template");
                // If there is no template override, or its object is not an EntityTModule,
                // template stays null and every field of this collection keeps a null type.
                if (tmplOv != null) template = tmplOv.unityObjectValue as EntityTModule;

                // Resolve each nested field walking both override objects and live asset instances
                var resolvedFields = new List<(string key, string defaultValue, Type fieldType)>();
                var seenKeys = new HashSet<string>();
                foreach (var f in kv.Value)
                {
                    // The first occurrence of a Firestore key wins; later duplicates are skipped.
                    if (!seenKeys.Add(f.fsKey)) continue;
                    Type fieldType = null;
                    if (template != null)
                    {
                        // Walk the nested path (e.g. "distribution.default" or just "spawnedByTag")
                        // Start with the live asset root, then switch to override objects for nested parts
                        object cur = template;
                        Type curType = cur.GetType();
                        string[] parts   = f.field.Split('.');
                        // cumPath is built in the same form as override field names, so each path
                        // prefix can be matched against an override while walking.
                        string   cumPath = $"moduleTemplates.{tmplIdx}.template";
                        foreach (var part in parts)
                        {
                            cumPath += "." + part;
                            // After a segment fails to resolve, the remaining segments only extend
                            // cumPath and the field type stays null.
                            if (curType == null) break;

                            // A numeric segment is treated as an index into an array or list.
                            if (int.TryParse(part, out int arrIdx))
                            {
                                // Array index segment — check if there's a populated override
                                var arrOv = _brain.valueOverrides.Find(o =>
                                    o.moduleIndex == modIdx && o.fieldName == cumPath);
                                // An override holding a Unity object takes precedence over the
                                // element stored in the live list.
                                if (arrOv != null && arrOv.unityObjectValue != null)
                                {
                                    cur     = arrOv.unityObjectValue;
                                    curType = cur.GetType();
                                }
                                else if (cur is System.Collections.IList list && arrIdx >= 0 && arrIdx < list.Count)
                                {
                                    cur     = list[arrIdx];
                                    // A null element has no runtime type, so the declared element
                                    // type is used instead: the array element type, or the first
                                    // generic argument.
                                    curType = cur?.GetType()
                                              ?? (curType.IsArray ? curType.GetElementType() : curType.GetGenericArguments()[0]);
                                }
                                else
                                {
                                    // When the index is out of range or there is no live list, the
                                    // walk continues on the declared element type with no value,
                                    // so types can still be resolved from field declarations
                                    // alone.
                                    curType = curType.IsArray                ? curType.GetElementType()
                                             : curType.IsGenericType         ? curType.GetGenericArguments()[0]
                                             : null;
                                    cur = null;
                                }
                            }
                            else
                            {
                                // Named field — search full hierarchy
                                System.Reflection.FieldInfo fi = null;
                                // Walks up the base types because a private field declared on a
                                // base class is not returned by GetField on the derived type.
                                for (var t = curType; t != null && fi == null; t = t.BaseType)
                                    fi = t.GetField(part,
                                        System.Reflection.BindingFlags.Public |
                                        System.Reflection.BindingFlags.NonPublic |
                                        System.Reflection.BindingFlags.Instance);

                                if (fi != null)
                                {
                                    // Check override objects first (populated by ApplyValueOverridesToAssets)
                                    var fieldOv = _brain.valueOverrides.Find(o =>
                                        o.moduleIndex == modIdx && o.fieldName == cumPath);
                                    // An override's Unity object replaces the live field value, so
                                    // later segments are read from the override object.
                                    if (fieldOv != null && fieldOv.unityObjectValue != null)
                                        cur = fieldOv.unityObjectValue;
                                    else
                                        cur = cur != null ? fi.GetValue(cur) : null;

                                    // The runtime type is preferred, so a field declared as a base
                                    // type but holding a subclass resolves against the subclass; a
                                    // null value falls back to the declared field type.
                                    curType = cur != null ? cur.GetType() : fi.FieldType;
                                }
                                else { curType = null; cur = null; }
                            }
                        }
                        // The final type is that of the last segment, for example a boxed float
                        // leaf gives System.Single.
                        if (curType != null) fieldType = curType;
                        else Debug.LogWarning($">>> TrainingDesignerConsole: Could not resolve nested field '{f.field}' on {template.GetType().Name}.");
                    }
                    // Fields whose type could not be resolved are still added, with a null type.
                    resolvedFields.Add((f.fsKey, f.defVal, fieldType));
                }
                // Only inject entryWeightKey if it has its own Firestore override that isn't already in the list
                var entryWeightOv = _brain.valueOverrides
                    .Find(o => o.moduleIndex == modIdx
                               && o.fieldName == $"moduleTemplates.{tmplIdx}.entryWeightKey"
                               && o.mode == ValueOverride.Mode.Firestore
                               && !string.IsNullOrEmpty(o.firestoreKey));
                // The entry weight key goes first, with default "1" and type float, unless one of
                // the template fields already uses that Firestore key.
                if (entryWeightOv != null && resolvedFields.All(f => f.key != entryWeightOv.firestoreKey))
                    resolvedFields.Insert(0, (entryWeightOv.firestoreKey!, "1", typeof(float)));

                result.Add(new CollectionInfo
                {
                    collectionKey  = collectionKey,
                    moduleIndex    = modIdx,
                    moduleName     = GetModuleName(modIdx, null),
                    templateFields = resolvedFields
                });
            }

            return result;
        }

        /// <summary>
        /// Pre-fill <c>_collectionData</c> and <c>_collectionLevelValues</c> from the maps stored in
        /// <c>_survivalData</c> and <c>_firestoreData</c>.
        /// </summary>
        private void PreFillCollectionDataFromFirestore()
        {
            // Both maps are cleared first, so collections that no longer have data do not keep
            // stale values from an earlier load.
            _collectionData.Clear();
            _collectionLevelValues.Clear();
            var collectionInfos = GetCollectionInfos();

            // Fallback from SurvivalMap
            if (_survivalData.Count > 0)
            {
                foreach (var info in collectionInfos)
                {
                    // The survival value must be a map from entry id to a map of that entry's
                    // fields; anything else is skipped.
                    if (!_survivalData.TryGetValue(info.collectionKey, out var survVal)) continue;
                    if (survVal is not Dictionary<string, object> survDict) continue;
                    var collData = new Dictionary<string, Dictionary<string, string>>();
                    foreach (var entry in survDict)
                    {
                        if (entry.Value is not Dictionary<string, object> entryFields) continue;
                        var fieldMap = new Dictionary<string, string>();
                        foreach (var kvp in entryFields)
                        {
                            // Keys with these suffixes are left out of the plain copy; a null
                            // value becomes an empty string.
                            if (kvp.Key.EndsWith("InitialValue") || kvp.Key.EndsWith("ScalingFactor") || kvp.Key.EndsWith("ConstantValue")) continue;
                            fieldMap[kvp.Key] = kvp.Value?.ToString() ?? "";
                        }
                        foreach (var kvp in entryFields)
                        {
                            // An "xInitialValue" key fills "x" only when no plain "x" key exists,
                            // so {speedInitialValue: 3, speedScalingFactor: 0.1} becomes {speed:
                            // "3"}, and scaling-factor and constant-value keys are dropped.
                            if (!kvp.Key.EndsWith("InitialValue")) continue;
                            var jsonName = kvp.Key.Substring(0, kvp.Key.Length - "InitialValue".Length);
                            if (!fieldMap.ContainsKey(jsonName))
                                fieldMap[jsonName] = kvp.Value?.ToString() ?? "";
                        }
                        collData[entry.Key] = fieldMap;
                    }
                    // A collection with no map-shaped entries is not stored, so its section shows
                    // the empty-state label.
                    if (collData.Count > 0)
                        _collectionData[info.collectionKey] = collData;
                }
            }

            if (_firestoreData.Count == 0) return;
            // Without level 1 data, both the level-1 fallback and the per-level loop below are
            // skipped, even if other levels were loaded.
            if (!_firestoreData.TryGetValue(1, out var level0fallback)) return;

            // Fallback from the level 1 maps for collections not filled above
            foreach (var info in collectionInfos)
            {
                // Data already taken from the survival map takes precedence over the level-1 maps.
                if (_collectionData.ContainsKey(info.collectionKey)) continue;
                if (!level0fallback.TryGetValue(info.collectionKey, out var mapVal)) continue;
                if (mapVal is not Dictionary<string, object> entries) continue;

                var collData = new Dictionary<string, Dictionary<string, string>>();
                foreach (var entry in entries)
                {
                    if (entry.Value is not Dictionary<string, object> entryDict) continue;
                    var fieldMap = new Dictionary<string, string>();
                    foreach (var kvp in entryDict)
                        fieldMap[kvp.Key] = kvp.Value?.ToString() ?? "";
                    collData[entry.Key] = fieldMap;
                }
                if (collData.Count > 0)
                    _collectionData[info.collectionKey] = collData;
            }

            // Only levels 1 to 10 are read; level lv is stored at array index lv - 1.
            for (int lv = 1; lv <= 10; lv++)
            {
                if (!_firestoreData.TryGetValue(lv, out var levelDict)) continue;

                // Per-level values are kept only for collections that are absent from the survival
                // map.
                foreach (var info in collectionInfos)
                {
                    // Preserve per-level values for collections not present in SurvivalMap
                    if (!_survivalData.ContainsKey(info.collectionKey) &&
                        levelDict.TryGetValue(info.collectionKey, out var perLevelVal) &&
                        perLevelVal is Dictionary<string, object> perLevelEntries)
                    {
                        if (!_collectionLevelValues.ContainsKey(info.collectionKey))
                            _collectionLevelValues[info.collectionKey] = new Dictionary<string, Dictionary<string, string[]>>();
                        foreach (var entry in perLevelEntries)
                        {
                            if (entry.Value is not Dictionary<string, object> perLevelEntryFields) continue;
                            if (!_collectionLevelValues[info.collectionKey].ContainsKey(entry.Key))
                                _collectionLevelValues[info.collectionKey][entry.Key]
                                    = new Dictionary<string, string[]>();
                            foreach (var fld in perLevelEntryFields)
                            {
                                if (!_collectionLevelValues[info.collectionKey][entry.Key].ContainsKey(fld.Key))
                                    _collectionLevelValues[info.collectionKey][entry.Key][fld.Key] = new string[10];
                                _collectionLevelValues[info.collectionKey][entry.Key][fld.Key][lv - 1]
                                    = fld.Value?.ToString() ?? "";
                            }
                        }
                    }
                }
            }

        }

        private VisualElement BuildCollectionSection(CollectionInfo info, int sectionIndex)
        {
            // The section index picks the module accent color used by the title, the left border
            // and the child rows.
            var modAccent = P.ModuleAccent(sectionIndex);
            var outer     = new VisualElement();
            outer.style.marginTop    = 12;
            outer.style.marginLeft   = 12;
            outer.style.marginRight  = 12;
            outer.style.marginBottom = 4;

            // Header
            var header = new VisualElement();
            header.style.flexDirection   = FlexDirection.Row;
            header.style.alignItems      = Align.Center;
            header.style.paddingLeft     = 10;
            header.style.paddingRight    = 10;
            header.style.paddingTop      = 7;
            header.style.paddingBottom   = 7;
            header.style.backgroundColor = new StyleColor(P.BgSurface);
            header.style.borderTopLeftRadius  = 6;
            header.style.borderTopRightRadius = 6;
            header.style.borderLeftWidth = 3;
            header.style.borderLeftColor = new StyleColor(modAccent);
            header.style.borderTopWidth  = 1; header.style.borderTopColor  = new StyleColor(P.Border);
            header.style.borderRightWidth= 1; header.style.borderRightColor= new StyleColor(P.Border);

            // For example, module "spawner" with collection key "enemies" gives the title "SPAWNER
            // ›  enemies".
            var titleLbl = new Label($"{info.moduleName.ToUpper()}  ›  {info.collectionKey}");
            titleLbl.style.flexGrow = 1; titleLbl.style.fontSize = 11;
            titleLbl.style.unityFontStyleAndWeight = FontStyle.Bold;
            titleLbl.style.color = new StyleColor(modAccent);
            header.Add(titleLbl);

            var badge = new Label("COLLECTION");
            badge.style.fontSize = 9;
            badge.style.color             = new StyleColor(new Color(0.4f, 0.85f, 0.55f));
            badge.style.backgroundColor   = new StyleColor(new Color(0.12f, 0.3f, 0.18f));
            badge.style.paddingLeft = 6; badge.style.paddingRight = 6;
            badge.style.paddingTop = 2; badge.style.paddingBottom = 2;
            badge.style.marginRight = 8;
            Radius(badge, 8);
            header.Add(badge);

            // "+ Add Entry" button
            var addEntryBtn = new Button { text = "+ Add Entry" };
            addEntryBtn.style.fontSize          = 10;
            addEntryBtn.style.paddingLeft       = 10; addEntryBtn.style.paddingRight = 10;
            addEntryBtn.style.paddingTop        = 4;  addEntryBtn.style.paddingBottom= 4;
            addEntryBtn.style.color             = new StyleColor(P.TextPrimary);
            addEntryBtn.style.backgroundColor   = new StyleColor(new Color(0.14f, 0.32f, 0.18f));
            Radius(addEntryBtn, 4); NoBorder(addEntryBtn);
            header.Add(addEntryBtn);

            outer.Add(header);

            // Body
            var body = new VisualElement();
            body.style.borderLeftWidth  = 3;
            body.style.borderLeftColor  = new StyleColor(new Color(modAccent.r, modAccent.g, modAccent.b, 0.22f));
            body.style.borderBottomWidth= 1; body.style.borderBottomColor = new StyleColor(P.Border);
            body.style.borderRightWidth = 1; body.style.borderRightColor  = new StyleColor(P.Border);
            body.style.borderBottomLeftRadius  = 6;
            body.style.borderBottomRightRadius = 6;
            body.style.overflow = Overflow.Hidden;

            // Toggle Add Entry inline form
            var addPanel = BuildCollectionAddPanel(info, modAccent, () => PopulateModuleList());
            // The add panel starts hidden, and the button switches it between None and Flex.
            addPanel.style.display = DisplayStyle.None;
            body.Add(addPanel);
            addEntryBtn.clicked += () =>
                addPanel.style.display = addPanel.style.display == DisplayStyle.None
                    ? DisplayStyle.Flex : DisplayStyle.None;

            // Reads the data filled by PreFillCollectionDataFromFirestore; a missing key falls
            // through to the empty-state label.
            if (_collectionData.TryGetValue(info.collectionKey, out var entries))
            {
                var entryGroups = new List<VisualElement>();
                foreach (var kvp in entries)
                {
                    // The outer section element is passed along with each entry group.
                    var group = BuildCollectionEntryGroup(info, kvp.Key, kvp.Value, modAccent, outer);
                    entryGroups.Add(group);
                    body.Add(group);
                }
                // Insert before the COLLECTION badge
                header.Insert(header.IndexOf(badge), BuildEntryFilterField(info.collectionKey, entryGroups));
                header.Insert(header.IndexOf(badge), BuildCollectionBulkButton(info.collectionKey));
            }
            else
            {
                // Shown when there is no data for this collection key, including when the survival
                // and level-1 maps had no usable entries.
                var empty = new Label("  No entries loaded — use Load to fetch from Firestore.");
                empty.style.fontSize   = 10;
                empty.style.color      = new StyleColor(P.TextDim);
                empty.style.paddingLeft= 14; empty.style.paddingTop  = 8; empty.style.paddingBottom = 8;
                body.Add(empty);
            }

            outer.Add(body);
            return outer;
        }
    }
}
