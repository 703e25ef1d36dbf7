/*
 * Builds the UI for collection entries: a form for adding an entry, one group of field rows per
 * existing entry, and a confirm dialog that stages an entry's deletion. Each field row keys a
 * FieldDesignConfig in _fieldConfigs by "collection.entry.field". The config is created and
 * prefilled only the first time that key is seen, so later rebuilds keep earlier edits. Every
 * preview refresh writes the config's current value back into _collectionData through
 * OnFieldConfigChanged. As a result, _collectionData mirrors what the rows show, and the
 * row-building code also reads it to decide whether a field is numeric.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

namespace DradeRa.Runtime
{
    public partial class TrainingDesignerConsole : MonoBehaviour
    {
        /// <summary>
        /// Builds the add-entry form from info.templateFields: a name box plus one editor per
        /// template field. Each editor registers a getter in fieldEditors, so values are read only
        /// when Add Entry is pressed, not as the user types.
        /// </summary>
        private VisualElement BuildCollectionAddPanel(
            CollectionInfo info, Color accent, System.Action onCreated)
        {
            VisualElement panel = new VisualElement();
            panel.style.backgroundColor = new StyleColor(new Color(0.10f, 0.14f, 0.10f)); // #1a2419
            panel.style.paddingLeft = panel.style.paddingRight = 14f;
            panel.style.paddingTop = panel.style.paddingBottom = 8f;
            panel.style.borderBottomWidth = 1f; panel.style.borderBottomColor = new StyleColor(P.Border);

            VisualElement nameRow = new VisualElement();
            nameRow.style.flexDirection = FlexDirection.Row; nameRow.style.alignItems = Align.Center;
            nameRow.style.marginBottom = 6f;
            Label nameLbl = new Label("Entry name");
            nameLbl.style.width = 100f; nameLbl.style.fontSize = 11f;
            nameLbl.style.color = new StyleColor(P.TextSecondary);
            nameRow.Add(nameLbl);
            TextField nameField = new TextField { isDelayed = false };
            nameField.style.width = 180f; nameField.style.height = 24f;
            StyleInput(nameField);
            nameRow.Add(nameField);
            panel.Add(nameRow);

            Dictionary<string, System.Func<string>> fieldEditors = new Dictionary<string, System.Func<string>>();
            foreach ((string fieldName, string defaultVal, System.Type fieldType) in info.templateFields)
            {
                VisualElement row = new VisualElement();
                row.style.flexDirection = FlexDirection.Row;
                row.style.alignItems = Align.Center;
                row.style.marginBottom = 4f;
                Label lbl = new Label(fieldName);
                lbl.style.width = 100f; lbl.style.fontSize = 10f;
                lbl.style.color = new StyleColor(P.TextDim);
                lbl.style.overflow = Overflow.Hidden;
                row.Add(lbl);

                if (fieldType != null && fieldType.IsEnum)
                {
                    List<string> enumNames = System.Linq.Enumerable.ToList(System.Enum.GetNames(fieldType));
                    // IndexOf returns -1 when the default is null, empty or not an enum name, and
                    // Max(0, ...) then selects the first name instead.
                    int selIdx = System.Math.Max(0, enumNames.IndexOf(defaultVal ?? ""));
                    Button enumPicker = BuildEnumPicker(enumNames, enumNames[selIdx], null);
                    enumPicker.style.width = 120f;
                    row.Add(enumPicker);
                    // Each foreach iteration has its own enumPicker variable, so each getter reads
                    // its own picker's text rather than the last one built.
                    fieldEditors[fieldName] = () => enumPicker.text;
                }
                else
                {
                    TextField valField = new TextField();
                    valField.value = defaultVal;
                    valField.isDelayed = false;
                    valField.style.width = 120f;
                    valField.style.height = 22f;
                    StyleInput(valField);
                    row.Add(valField);
                    fieldEditors[fieldName] = () => valField.value;
                }
                panel.Add(row);
            }

            VisualElement btnRow = new VisualElement();
            btnRow.style.flexDirection = FlexDirection.Row;
            btnRow.style.justifyContent = Justify.FlexEnd;
            btnRow.style.marginTop = 6f;

            // Cancel only hides the panel; the typed values stay in the fields if the panel is
            // shown again.
            Button cancelCreateBtn = new Button(() => panel.style.display = DisplayStyle.None) { text = "Cancel" };
            cancelCreateBtn.style.fontSize = 10f;
            cancelCreateBtn.style.paddingLeft = cancelCreateBtn.style.paddingRight = 12f;
            cancelCreateBtn.style.paddingTop = cancelCreateBtn.style.paddingBottom = 4f;
            cancelCreateBtn.style.color = new StyleColor(P.TextSecondary);
            cancelCreateBtn.style.backgroundColor = new StyleColor(P.BgRow);
            cancelCreateBtn.style.marginRight = 6f;
            Radius(cancelCreateBtn, 4); NoBorder(cancelCreateBtn);
            btnRow.Add(cancelCreateBtn);

            // Collects every field's current value by calling its getter. onCreated runs only when
            // TryAddEntry reports success, so a rejected entry leaves the form open and filled in.
            Button addBtn = new Button(() =>
            {
                Dictionary<string, string> values = new Dictionary<string, string>();
                foreach (KeyValuePair<string, System.Func<string>> kv in fieldEditors)
                    values[kv.Key] = kv.Value();
                if (TryAddEntry(info, nameField.value, values))
                    onCreated?.Invoke();
            }) { text = "Add Entry" };
            addBtn.style.fontSize = 10f;
            addBtn.style.paddingLeft = addBtn.style.paddingRight = 14f;
            addBtn.style.paddingTop = addBtn.style.paddingBottom = 4f;
            addBtn.style.color = new StyleColor(P.TextPrimary);
            addBtn.style.backgroundColor = new StyleColor(new Color(0.14f, 0.32f, 0.18f));
            Radius(addBtn, 4); NoBorder(addBtn);
            btnRow.Add(addBtn);

            panel.Add(btnRow);
            return panel;
        }

        /// <summary>
        /// Builds one entry's block: a header, then one field row per template field, in template
        /// order. userData carries the entry key so the block can be matched back to its entry.
        /// </summary>
        private VisualElement BuildCollectionEntryGroup(
            CollectionInfo info, string entryKey,
            Dictionary<string, string> currentValues, Color accent,
            VisualElement section)
        {
            VisualElement group = new VisualElement { userData = entryKey };
            group.Add(BuildEntryHeader(info, entryKey, accent));

            // An entry staged for deletion shows only its dimmed header. No field rows are built
            // for it, so none are added to _allFieldRows.
            if (IsPendingDelete(info.collectionKey, entryKey))
            {
                group.style.opacity = 0.6f;
                return group;
            }

            int idx = 0;
            foreach ((string fieldName, string defaultVal, System.Type fieldType) in info.templateFields)
            {
                // TryGetValue leaves fieldValue null when the entry lacks this field, and the ??
                // below then falls back to the template default.
                currentValues.TryGetValue(fieldName, out string fieldValue);
                ValueOverride ov = new ValueOverride
                {
                    fieldName = "collection." + info.collectionKey + "." + entryKey + "." + fieldName,
                    firestoreKey = fieldName,
                    mode = ValueOverride.Mode.Firestore,
                    defaultValue = fieldValue ?? defaultVal
                };
                VisualElement row = BuildFieldRowForCollection(ov, idx, info.collectionKey, entryKey, fieldType);
                group.Add(row);
                // The row is registered with its section and a lowercased path. For example,
                // collection "Items", entry "Sword", field "Damage" gives "items.sword.damage".
                _allFieldRows.Add((row, section, (info.collectionKey + "." + entryKey + "." + fieldName).ToLowerInvariant()));
                idx++;
            }
            return group;
        }

        private void ShowDeleteConfirm(string collectionKey, string entryKey)
        {
            // Confirming only stages the deletion through StageEntryDelete. Cancel passes no
            // action.
            ShowConfirm(
                "Delete entry?",
                "Mark  \"" + entryKey + "\"  in  \"" + collectionKey + "\"  for deletion?"
                + "\n\nNothing changes in Firestore until you Upload — it is then removed from all 10 training levels and the survival document. Until then you can Restore it or Undo.",
                "Mark for deletion", P.Danger, () => StageEntryDelete(collectionKey, entryKey),
                "Cancel", null, true);
        }

        /// <summary>
        /// Builds one editable field row and its shared config. The value kind is chosen first,
        /// then the config is prefilled once, then the row is laid out as name, mode toggle or
        /// spacer, editor, and preview.
        /// </summary>
        private VisualElement BuildFieldRowForCollection(ValueOverride ov, int rowIndex,
                                                         string collectionKey, string entryKey,
                                                         System.Type fieldType)
        {
            // Same path shape as the search key above, but case is kept, so "Items.Sword.Damage"
            // and "items.sword.damage" are separate configs.
            string configKey = collectionKey + "." + entryKey + "." + ov.firestoreKey;
            // A field with no declared type is edited as a string, while enum types go straight to
            // Dropdown.
            System.Type kind = fieldType ?? typeof(string);
            ValueKind valueKind = (fieldType != null && fieldType.IsEnum)
                ? ValueKind.Dropdown : GetValueKind(kind);

            // A field whose stored collection value parses as a number is treated as Numeric.
            if (valueKind != ValueKind.Numeric
                && _collectionData.TryGetValue(collectionKey, out var cd)
                && cd.TryGetValue(entryKey, out var ce)
                && ce.TryGetValue(ov.firestoreKey, out var cs)
                && float.TryParse(cs, System.Globalization.NumberStyles.Float,
                    System.Globalization.CultureInfo.InvariantCulture, out _))
            {
                valueKind = ValueKind.Numeric;
            }

            // Only the first build of a key prefills it. kind and isIntField are refreshed on
            // every build, so a type change still takes effect.
            bool isNew = !_fieldConfigs.ContainsKey(configKey);
            if (isNew) _fieldConfigs[configKey] = new FieldDesignConfig();
            FieldDesignConfig config = _fieldConfigs[configKey];
            config.kind = valueKind;
            config.isIntField = IsIntType(fieldType);
            if (isNew)
            {
                if (valueKind == ValueKind.Numeric) config.isConstant = false;
                // The branches below run after the generic prefill and override it. Precedence is
                // a direct value in the survival collection, then its growth parameters, then a
                // per-level array.
                PreFillConfigFromFirestore(ov.firestoreKey, config, valueKind);

                // Override with per-entry values from the survival collection
                string collectionRawValue = null;
                // Looks up survival → collection → entry → field, and each step must be a
                // Dictionary<string, object>. Any missing level or a null value leaves
                // collectionRawValue null.
                if (_survivalData.TryGetValue(collectionKey, out object collObj) &&
                    collObj is Dictionary<string, object> collDict &&
                    collDict.TryGetValue(entryKey, out object entryObj) &&
                    entryObj is Dictionary<string, object> entryDict &&
                    entryDict.TryGetValue(ov.firestoreKey, out object fieldObj) &&
                    fieldObj != null)
                {
                    collectionRawValue = fieldObj.ToString();
                }

                if (collectionRawValue != null)
                {
                    // Fixed/constant entry in the collection — lock to constant mode
                    config.isConstant = true;
                    config.constantValue = collectionRawValue;
                    // A fixed value is copied into all ten level slots so every level shows the
                    // same number.
                    for (int i = 0; i < 10; i++) config.levelValues[i] = collectionRawValue;
                }
                else if (valueKind == ValueKind.Numeric && _survivalData.TryGetValue(collectionKey, out object survObjOverride) &&
                    survObjOverride is Dictionary<string, object> survDictOverride &&
                    survDictOverride.TryGetValue(entryKey, out object survEntryOverride) &&
                    survEntryOverride is Dictionary<string, object> survEntryDict &&
                    survEntryDict.TryGetValue(ov.firestoreKey + "InitialValue", out object survInit))
                {
                    // Growth entry in the survival collection — restore log-equation params
                    config.isConstant = false;
                    // Each growth parameter is read from "<field>InitialValue",
                    // "<field>ScalingFactor" and "<field>ConstantValue". It is set only if it
                    // parses, so an unparsable one keeps the prefilled value.
                    if (float.TryParse(ToInvariantString(survInit), System.Globalization.NumberStyles.Float,
                        System.Globalization.CultureInfo.InvariantCulture, out float extractedInitial))
                        config.initial = extractedInitial;
                    if (survEntryDict.TryGetValue(ov.firestoreKey + "ScalingFactor", out object scObj))
                    {
                        if (float.TryParse(ToInvariantString(scObj), System.Globalization.NumberStyles.Float,
                            System.Globalization.CultureInfo.InvariantCulture, out float extractedScaling))
                            config.scaling = extractedScaling;
                    }
                    if (survEntryDict.TryGetValue(ov.firestoreKey + "ConstantValue", out object ccObj) &&
                        float.TryParse(ToInvariantString(ccObj), System.Globalization.NumberStyles.Float,
                        System.Globalization.CultureInfo.InvariantCulture, out float extractedLogConst))
                        config.logConstant = extractedLogConst;
                }
                else if (valueKind == ValueKind.Numeric &&
                    _collectionLevelValues.TryGetValue(collectionKey, out var ccLV) &&
                    ccLV.TryGetValue(entryKey, out var entryLV) &&
                    entryLV.TryGetValue(ov.firestoreKey, out var values))
                {
                    // Per-level array from Firestore — preserve all values
                    for (int i = 0; i < 10; i++) config.levelValues[i] = values[i] ?? "";
                    config.constantValue = values[0] ?? "";
                    // Fits growth parameters to the ten stored levels so the row can later switch
                    // to growth mode with matching numbers.
                    FitLogParamsFromLevelValues(config, values);
                }

                // Non-numeric fields with an explicit value in the collection data — use it as the constant.
                if (valueKind != ValueKind.Numeric && _collectionData.TryGetValue(collectionKey, out var ccdDrop) &&
                    ccdDrop.TryGetValue(entryKey, out var entryDropVals) &&
                    entryDropVals.TryGetValue(ov.firestoreKey, out string dropFirestoreVal) &&
                    !string.IsNullOrEmpty(dropFirestoreVal))
                {
                    config.constantValue = dropFirestoreVal;
                }

            }

            // Alternates row colours: index 0 gets the normal row colour, index 1 the alternate,
            // and so on.
            bool alt = (rowIndex % 2) == 1;

            VisualElement row = new VisualElement();
            row.style.flexDirection = FlexDirection.Row;
            row.style.alignItems = Align.Center;
            row.style.paddingTop = row.style.paddingBottom = 7f;
            row.style.paddingLeft = 28f;
            row.style.paddingRight = 12f;
            row.style.backgroundColor = new StyleColor(alt ? P.BgRowAlt : P.BgRow);
            row.style.borderBottomWidth = 1f;
            row.style.borderBottomColor = new StyleColor(P.Border);

            Label nameLabel = new Label(ov.firestoreKey);
            nameLabel.style.width = 180f; nameLabel.style.fontSize = 11f;
            nameLabel.style.color = new StyleColor(P.TextPrimary);
            nameLabel.style.overflow = Overflow.Hidden;
            nameLabel.tooltip = ov.firestoreKey;
            row.Add(nameLabel);

            // Editor container stretches to fill remaining space; preview label sits to its right
            VisualElement editorContainer = new VisualElement();
            editorContainer.style.flexGrow = 1f;
            editorContainer.style.flexShrink = 1f;
            editorContainer.style.minWidth = 0f;

            Label previewLbl = new Label("—");
            previewLbl.style.fontSize = 11f; previewLbl.style.unityFontStyleAndWeight = FontStyle.Bold;
            previewLbl.style.color = new StyleColor(new Color(0.38f, 0.42f, 0.52f));
            previewLbl.style.unityTextAlign = TextAnchor.MiddleCenter;
            previewLbl.style.minWidth = 52f;
            previewLbl.style.paddingLeft = 6f; previewLbl.style.paddingRight = 6f;
            previewLbl.style.paddingTop = 3f; previewLbl.style.paddingBottom = 3f;
            previewLbl.style.borderTopWidth = 1f; previewLbl.style.borderBottomWidth = 1f;
            previewLbl.style.borderLeftWidth = 1f; previewLbl.style.borderRightWidth = 1f;
            previewLbl.style.borderTopColor = new StyleColor(P.Border);
            previewLbl.style.borderBottomColor = new StyleColor(P.Border);
            previewLbl.style.borderLeftColor = new StyleColor(P.Border);
            previewLbl.style.borderRightColor = new StyleColor(P.Border);
            previewLbl.style.borderTopLeftRadius = 3f; previewLbl.style.borderTopRightRadius = 3f;
            previewLbl.style.borderBottomLeftRadius = 3f; previewLbl.style.borderBottomRightRadius = 3f;
            previewLbl.style.marginLeft = 10f;
            previewLbl.style.flexShrink = 0f;

            // Recomputes the preview text and writes the config back into _collectionData. It is
            // registered in _previewRefreshCallbacks so other code can refresh this row without
            // rebuilding it.
            void UpdatePreview()
            {
                previewLbl.text = ComputePreview(config, valueKind);
                OnFieldConfigChanged(ov, config, collectionKey, entryKey);
            }
            UpdatePreview();
            _previewRefreshCallbacks.Add(UpdatePreview);

            // Replaces the editor with one built from the current config and mode, then refreshes
            // the preview. The toggle below needs this because constant and growth configs are
            // edited through the same container.
            void RebuildValueArea()
            {
                editorContainer.Clear();
                editorContainer.Add(BuildValueEditor(config, kind, valueKind, UpdatePreview));
                UpdatePreview();
            }

            // Growth checkbox ("Fix") — only numeric fields get one
            if (valueKind == ValueKind.Numeric)
            {
                Toggle fixedToggle = new Toggle(ModeLabel(config.isConstant));
                fixedToggle.value = config.isConstant;
                fixedToggle.style.width = 52f; fixedToggle.style.flexShrink = 0f;
                fixedToggle.style.marginRight = 10f; fixedToggle.style.fontSize = 10f;
                fixedToggle.style.color = new StyleColor(ModeColor(config.isConstant));
                fixedToggle.RegisterValueChangedCallback(evt =>
                {
                    config.isConstant = evt.newValue;
                    if (evt.newValue)
                    {
                        // Turning Fix on freezes the curve at the first snapshot time, with t at
                        // least 1. For example, initial 5, scaling 2, logConstant 1 and t = 91
                        // give log10(100) = 2, so the constant is 5 + 2 × (2 − 1) = 7.
                        float t = Mathf.Max(1f, _snapshotTimes[0]);
                        float val = config.initial + config.scaling * (Mathf.Log10(t + 9f) - config.logConstant);
                        config.constantValue = val.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        // Turning Fix off starts a flat curve at the constant. logConstant is
                        // log10(10) = 1 and scaling is 0, so the formula returns initial for every
                        // t. If the constant does not parse, the previous growth parameters are
                        // kept.
                        if (float.TryParse(config.constantValue, System.Globalization.NumberStyles.Float,
                            System.Globalization.CultureInfo.InvariantCulture, out float origVal))
                        {
                            config.initial = origVal;
                            config.scaling = 0f;
                            config.logConstant = Mathf.Log10(10f);
                        }
                    }
                    fixedToggle.label = ModeLabel(evt.newValue);
                    fixedToggle.style.color = new StyleColor(ModeColor(evt.newValue));
                    RebuildValueArea();
                });
                row.Add(fixedToggle);
            }
            else
            {
                // Non-numeric fields are always constant; placeholder keeps column alignment
                config.isConstant = true;
                VisualElement spacer = new VisualElement();
                // Width 62 equals the toggle's 52 plus its 10 right margin, so editors line up
                // across numeric and non-numeric rows.
                spacer.style.width = 62f; spacer.style.flexShrink = 0f;
                row.Add(spacer);
            }

            // Runs after the toggle exists, so the first editor and preview reflect any isConstant
            // change made above.
            RebuildValueArea();
            row.Add(editorContainer);
            row.Add(previewLbl);
            // The tools get both the config key and a readable "collection › entry › field" label,
            // plus the preview label they can update.
            AttachRowTools(row, configKey, collectionKey + " › " + entryKey + " › " + ov.firestoreKey,
                ov.firestoreKey, fieldType, collectionKey, entryKey, previewLbl);

            return row;
        }

        /// <summary>
        /// Creates the collection and entry dictionaries on demand, so writing a value for a new
        /// entry cannot fail on a missing key.
        /// </summary>
        private void OnFieldConfigChanged(ValueOverride ov, FieldDesignConfig config,
                                           string collectionKey, string entryKey)
        {
            // Store the current config value back into the collection data.
            if (!_collectionData.ContainsKey(collectionKey))
                _collectionData[collectionKey] = new Dictionary<string, Dictionary<string, string>>();
            if (!_collectionData[collectionKey].ContainsKey(entryKey))
                _collectionData[collectionKey][entryKey] = new Dictionary<string, string>();

            // A constant field stores its constantValue. A growth field stores its logConstant as
            // text. The object casts give the ternary one type, and a null constant is stored as
            // "".
            object storeVal = config.isConstant ? (object)config.constantValue : (object)config.logConstant;
            _collectionData[collectionKey][entryKey][ov.firestoreKey] = storeVal?.ToString() ?? "";
        }

        /// <summary>
        /// Maps only float, double and int to Numeric. Enums count as Text here, unlike the
        /// Dropdown choice when a row is built, and a null type is Text too.
        /// </summary>
        private ValueKind GetValueKindFromType(System.Type type)
        {
            if (type == null) return ValueKind.Text;
            if (type.IsEnum) return ValueKind.Text;
            if (type == typeof(float) || type == typeof(double) || type == typeof(int)) return ValueKind.Numeric;
            return ValueKind.Text;
        }
    }
}
