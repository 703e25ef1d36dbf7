/*
 * Builds a collapsible UI Toolkit card for one training module and writes the user's edits into
 * the brain's shared valueOverrides list, with one entry per module index and field path.
 * Reflection collects the module's fields and methods into four sections: attribute-marked read
 * values, published results, event triggers and event listeners. Fields that hold
 * ScriptableObjects are drilled into recursively, and their rows get dotted paths. Each row finds
 * its ValueOverride or creates one, then binds widgets whose callbacks change that entry, raise
 * OnChanged and, when the editors must change shape, rebuild the whole body through BuildUI.
 * Expanded or collapsed states for the card and its sections are kept in PlayerPrefs, so they
 * survive those rebuilds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DradeRa.Modules;
using UnityEngine;
using UnityEngine.UIElements;

namespace DradeRa.Runtime
{
    /// <summary>
    /// A dynamic module card that builds editable override rows for a training module's fields.
    /// </summary>
    public class RuntimeModuleCard : VisualElement
    {
        /// <summary>
        /// Source of the shared valueOverrides list that every row reads and extends, and of
        /// Modules and resultMappings, which feed the blackboard key choices.
        /// </summary>
        private readonly DradeRa _brain;
        private readonly TrainingModule _module;
        /// <summary>
        /// Position of the module in the brain, used to match ValueOverride entries and to build
        /// PlayerPrefs keys, so two cards with the same index share both.
        /// </summary>
        private readonly int _moduleIndex;
        /// <summary>
        /// May be null; object-reference dropdowns then offer only the empty choice.
        /// </summary>
        private readonly RuntimeAssetCatalog _catalog;
        /// <summary>
        /// Body that BuildUI clears and refills; created in BuildBody and also toggled by the
        /// header's expand button.
        /// </summary>
        private VisualElement _contentContainer;
        /// <summary>
        /// Prefix shared by the card-level and section-level PlayerPrefs keys that store expanded
        /// (1) or collapsed (0).
        /// </summary>
        private const string PlayerPrefsExpandPrefix = "RTB_Card_";

        /// <summary>
        /// Raised after any edit to a ValueOverride; it is the card's only outward signal that
        /// brain data changed.
        /// </summary>
        public event Action OnChanged;

        /// <summary>
        /// Overwritten from PlayerPrefs in BuildHeader before BuildBody reads it to set the body's
        /// first display state.
        /// </summary>
        private bool _isExpanded = true;

        public RuntimeModuleCard(DradeRa brain, TrainingModule module, int moduleIndex, RuntimeAssetCatalog catalog)
        {
            _brain = brain;
            _module = module;
            _moduleIndex = moduleIndex;
            _catalog = catalog;

            // BuildHeader must run before BuildBody because it loads _isExpanded, which BuildBody
            // uses for the initial display of the content container.
            AddToClassList("module-card");
            BuildHeader();
            BuildBody();
        }

        private void BuildHeader()
        {
            var header = new VisualElement();
            header.AddToClassList("module-card-header");

            // 1. Index badge
            var indexBadge = new VisualElement();
            indexBadge.AddToClassList("module-index-badge");
            var indexLabel = new Label(_moduleIndex.ToString());
            indexBadge.Add(indexLabel);

            // 2. Name & asset container
            string displayName = _module?.GetType().GetCustomAttribute<UserNameAttribute>(false)?.Name ?? _module?.name ?? "Null Module";
            var nameAttr = _module?.GetType().GetCustomAttribute<UserNameAttribute>(false);

            var nameContainer = new VisualElement();
            nameContainer.AddToClassList("module-name-container");
            
            var nameLabel = new Label(displayName);
            nameLabel.AddToClassList("module-title");
            nameContainer.Add(nameLabel);

            // The asset name is added as a second label only when the title came from the
            // attribute; otherwise the title already shows it.
            if (nameAttr != null && _module != null)
            {
                var assetLabel = new Label(_module.name);
                assetLabel.AddToClassList("module-asset-name");
                nameContainer.Add(assetLabel);
            }

            // 3. Expand/Collapse button
            string prefKey = $"{PlayerPrefsExpandPrefix}{_moduleIndex}_{_module?.name ?? "null"}";
            _isExpanded = PlayerPrefs.GetInt(prefKey, 1) == 1;

            var expandBtn = new Button(() =>
            {
                _isExpanded = !_isExpanded;
                PlayerPrefs.SetInt(prefKey, _isExpanded ? 1 : 0);
                // The click handler only runs after construction, so _contentContainer exists by
                // then even though BuildBody comes after this method.
                _contentContainer.style.display = _isExpanded ? DisplayStyle.Flex : DisplayStyle.None;
            })
            {
                text = _isExpanded ? "▼" : "►"
            };
            expandBtn.AddToClassList("module-control-btn");

            header.Add(indexBadge);
            header.Add(nameContainer);
            header.Add(expandBtn);
            Add(header);
        }

        private void BuildBody()
        {
            _contentContainer = new VisualElement();
            _contentContainer.AddToClassList("module-content");
            // Initial visibility follows the preference loaded in BuildHeader.
            _contentContainer.style.display = _isExpanded ? DisplayStyle.Flex : DisplayStyle.None;
            Add(_contentContainer);

            // A null module still gets a header and an empty body.
            if (_module != null)
            {
                BuildUI();
            }
        }

        /// <summary>
        /// Dynamically builds the UI card fields using Reflection.
        /// Groups fields into collapsible sections.
        /// </summary>
        private void BuildUI()
        {
            // Every rebuild starts from empty; values survive because rows read them back from
            // _brain.valueOverrides, and section states survive through PlayerPrefs.
            _contentContainer.Clear();

            // Fields come most-derived type first, then each base type, which sets the order of
            // rows inside each section.
            var fields = GetAllFieldsIncludingBase(_module.GetType());

            // Shared through ref by every CreateSectionGroup call, so only the first section
            // actually created loses its top margin, whichever of the four it is.
            bool isFirstSection = true;

            // Section 1: Read Values
            VisualElement readSection = null;
            foreach (var field in fields)
            {
                // Unity's hidden script reference field is skipped, as are fields marked
                // HideInInspector.
                if (field.Name == "m_Script") continue;
                if (field.GetCustomAttribute<HideInInspector>() != null) continue;
                var readAttr = field.GetCustomAttribute<BrainValueAttribute>();
                if (readAttr != null)
                {
                    if (readSection == null)
                        readSection = CreateSectionGroup("Properties", ref isFirstSection);
                                
                    // Read rows use the attribute label, or the field name when that label is
                    // empty; basePath "" makes the field name the override key.
                    GenerateFieldUI(field.Name, field, readAttr.Label, "row-read", _module, "", readSection);
                }
            }

            // Section 2: Publish Results
            VisualElement writeSection = null;
            foreach (var field in fields)
            {
                if (field.Name == "m_Script") continue;
                if (field.GetCustomAttribute<HideInInspector>() != null) continue;
                var writeAttr = field.GetCustomAttribute<BlackboardPublishAttribute>();
                if (writeAttr != null)
                {
                    if (writeSection == null)
                        writeSection = CreateSectionGroup("Publish to Blackboard", ref isFirstSection);
                                
                    // Publish rows are labelled by their default blackboard key, which is also
                    // passed on as defaultKey.
                    GenerateFieldUI(field.Name, field, writeAttr.DefaultKey, "row-write", _module, "", writeSection, writeAttr.DefaultKey);
                }
            }

            // Section 3: Trigger Events (Invoke Action fields)
            VisualElement eventSection = null;
            foreach (var field in fields)
            {
                if (field.Name == "m_Script") continue;
                if (field.GetCustomAttribute<HideInInspector>() != null) continue;
                var eventAttr = field.GetCustomAttribute<BlackboardEventAttribute>();
                if (eventAttr != null)
                {
                    if (eventSection == null)
                        eventSection = CreateSectionGroup("Event Triggers", ref isFirstSection);
                    
                    // An empty label falls back to the default key; the same fallback is used for
                    // the listen rows below.
                    string displayLabel = string.IsNullOrEmpty(eventAttr.Label) ? eventAttr.DefaultKey : eventAttr.Label;
                    GenerateFieldUI(field.Name, field, displayLabel, "row-trigger", _module, "", eventSection, eventAttr.DefaultKey);
                }
            }

            // Section 4: Listen to Events (Action methods)
            VisualElement listenSection = null;
            // Listen rows come from methods, not fields; each method name becomes the override
            // key, and typeof(Action) marks the row as an event row.
            var allMethods = GetAllMethodsIncludingBase(_module.GetType());
            foreach (var method in allMethods)
            {
                var listenAttr = method.GetCustomAttribute<BlackboardEventAttribute>();
                if (listenAttr != null)
                {
                    if (listenSection == null)
                        listenSection = CreateSectionGroup("Listen to Events", ref isFirstSection);
                    
                    string displayLabel = string.IsNullOrEmpty(listenAttr.Label) ? listenAttr.DefaultKey : listenAttr.Label;
                    var rowContainer = CreateOverrideRow(method.Name, typeof(Action), displayLabel, "row-listen", listenAttr.DefaultKey);
                    listenSection.Add(rowContainer);
                }
            }
        }

        /// <summary>
        /// Creates a collapsible group for object fields.
        /// </summary>
        private VisualElement CreateSectionGroup(string title, ref bool isFirstSection)
        {
            var sectionWrapper = new VisualElement();
            _contentContainer.Add(sectionWrapper);

            var sectionHeader = new VisualElement();
            sectionHeader.style.flexDirection = FlexDirection.Row;
            sectionHeader.style.alignItems = Align.Center;
            sectionHeader.AddToClassList("section-header");

            // The first section created loses its top margin so it sits flush with the card body.
            if (isFirstSection)
            {
                sectionHeader.style.marginTop = 0;
                isFirstSection = false;
            }

            var arrowLabel = new Label("▼");
            arrowLabel.style.width = 15;
            arrowLabel.style.fontSize = 10;
            arrowLabel.style.color = new StyleColor(new Color(0.6f, 0.6f, 0.6f));

            var sectionLabel = new Label(title);

            sectionHeader.Add(arrowLabel);
            sectionHeader.Add(sectionLabel);

            var rowsContainer = new VisualElement();
            // Section states are keyed by index and title without the module name, e.g.
            // "RTB_Card_2_section_Properties".
            string prefKey = $"{PlayerPrefsExpandPrefix}{_moduleIndex}_section_{title}";
            bool expanded = PlayerPrefs.GetInt(prefKey, 1) == 1;

            rowsContainer.style.display = expanded ? DisplayStyle.Flex : DisplayStyle.None;
            arrowLabel.text = expanded ? "▼" : "►";

            // Only the primary button (0) toggles the section; the new state is saved so the next
            // BuildUI restores it.
            sectionHeader.RegisterCallback<PointerUpEvent>(evt =>
            {
                if (evt.button != 0) return;
                expanded = !expanded;
                PlayerPrefs.SetInt(prefKey, expanded ? 1 : 0);
                rowsContainer.style.display = expanded ? DisplayStyle.Flex : DisplayStyle.None;
                arrowLabel.text = expanded ? "▼" : "►";
            });

            sectionWrapper.Add(sectionHeader);
            sectionWrapper.Add(rowsContainer);

            return rowsContainer;
        }

        /// <summary>
        /// Generates row UI for a field, looking up implicit or hard-assigned overriding ValueOverride configurations.
        /// </summary>
        private void GenerateFieldUI(string fieldName, FieldInfo field, string customLabel, string dotClass, object targetObj, string basePath, VisualElement container, string defaultKey = null)
        {
            // Nested fields get dotted keys, e.g. basePath "config" and field "speed" give
            // "config.speed".
            string fullKey = string.IsNullOrEmpty(basePath) ? fieldName : basePath + "." + fieldName;

            object currentValue = null;
            // A failed read leaves currentValue null, which turns off drilling into a nested
            // object.
            try { currentValue = field.GetValue(targetObj); } catch { }

            // Retrieve overriding settings
            var setting = _brain.valueOverrides.Find(x =>
                x.moduleIndex == _moduleIndex && x.fieldName == fullKey);

            // Evaluated/Active target value for nested container navigation
            object evaluatedValue = currentValue;
            // An enabled Constant override that holds an object reference replaces the field's
            // real value, so the nested rows show the fields of the object picked in the dropdown.
            if (setting != null && setting.mode == ValueOverride.Mode.Constant && setting.unityObjectValue != null && setting.isEnabled)
            {
                evaluatedValue = setting.unityObjectValue;
            }

            bool isCollection = typeof(IList).IsAssignableFrom(field.FieldType);
            // A field typed as a base class also counts when its current or overridden value is a
            // ScriptableObject at runtime; collections never do.
            bool isScriptableObject = typeof(ScriptableObject).IsAssignableFrom(field.FieldType) ||
                                     (!isCollection && evaluatedValue is ScriptableObject);

            // For arrays and List<T> the row edits the element type, e.g. int[] is edited as int.
            System.Type overrideType = isCollection ? GetElementType(field.FieldType) : field.FieldType;

            // Build the visual override row (label, toggle, mode/key dropdown, value field)
            var rowContainer = CreateOverrideRow(
                fullKey,
                overrideType,
                string.IsNullOrEmpty(customLabel) ? field.Name : customLabel,
                dotClass,
                defaultKey,
                isCollection,
                field.GetCustomAttributes(true));

            container.Add(rowContainer);

            // Drill down into nested ScriptableObject asset fields
            if (!isCollection && isScriptableObject)
            {
                ScriptableObject nestedSo = evaluatedValue as ScriptableObject;
                if (nestedSo != null)
                {
                    var nestedContainer = new VisualElement();
                    nestedContainer.AddToClassList("nested-object-container");
                    container.Add(nestedContainer);

                    GenerateNestedSO_UI(fullKey, nestedSo, nestedContainer);
                }
            }
        }

        private void GenerateNestedSO_UI(string basePath, ScriptableObject so, VisualElement parent)
        {
            // Inside nested objects only BrainValue fields produce rows, and each of them recurses
            // through GenerateFieldUI, so paths can grow to "a.b.c".
            var fields = GetAllFieldsIncludingBase(so.GetType());
            foreach (var field in fields)
            {
                if (field.Name == "m_Script") continue;

                var readAttr = field.GetCustomAttribute<BrainValueAttribute>();
                if (readAttr != null)
                {
                    // The nested object is the reflection target and basePath carries the parent's
                    // path.
                    GenerateFieldUI(field.Name, field, readAttr.Label, "row-read", so, basePath, parent);
                    continue;
                }
            }
        }

        /// <summary>
        /// Creates a single visual Row for a field. 
        /// For read fields: Shows a Mode dropdown and editable Value / Key fields.
        /// For write/trigger/listen fields: Shows an Enable/Disable toggle and an editable Blackboard Key.
        /// </summary>
        private VisualElement CreateOverrideRow(string fieldPath, System.Type overrideType, string labelText, string rowClass, string defaultKey = null, bool isCollection = false, object[] fieldAttributes = null)
        {
            // Get or create override setting for this path
            var setting = _brain.valueOverrides.Find(x =>
                x.moduleIndex == _moduleIndex && x.fieldName == fieldPath);
            
            // Building a row with no stored entry adds a Constant-mode entry to the brain's list
            // without raising OnChanged, so the list grows just from displaying the card.
            if (setting == null)
            {
                setting = new ValueOverride
                {
                    moduleIndex = _moduleIndex,
                    fieldName = fieldPath,
                    mode = ValueOverride.Mode.Constant
                };
                _brain.valueOverrides.Add(setting);
            }

            var row = new VisualElement();
            row.AddToClassList("override-row");
            row.AddToClassList(rowClass);

            // Row kind is read from substrings of the CSS class passed in ("row-read",
            // "row-write", "row-trigger", "row-listen"); method rows are also recognized by their
            // Action type.
            bool isAction = (overrideType == typeof(Action));
            bool isWrite = rowClass.Contains("write");
            bool isListen = rowClass.Contains("listen");
            bool isTrigger = rowClass.Contains("trigger");
            bool isEventFields = isAction || isWrite || isTrigger || isListen;
            bool isRead = rowClass.Contains("read");

            // 1. Label Container
            var labelContainer = new VisualElement();
            labelContainer.AddToClassList("override-label-container");
            
            var label = new Label(labelText);
            label.AddToClassList("override-label");
            labelContainer.Add(label);

            row.Add(labelContainer);

            // 2. Field Editors
            if (!isEventFields) // Read values allow Modes & ValueFields
            {
                // Mode Dropdown
                var modeDropdown = new DropdownField(
                    Enum.GetNames(typeof(ValueOverride.Mode)).ToList(),
                    setting.mode.ToString());
                modeDropdown.AddToClassList("override-mode-dropdown");
                // Changing the mode rebuilds the body because each mode shows a different editor:
                // a constant widget, a Firestore key text field or a blackboard key dropdown.
                modeDropdown.RegisterValueChangedCallback(evt =>
                {
                    if (Enum.TryParse(evt.newValue, out ValueOverride.Mode newMode))
                    {
                        setting.mode = newMode;
                        RaiseDirty();
                        BuildUI(); // Re-render value fields based on new mode
                    }
                });
                row.Add(modeDropdown);
            }
            else // Write/Event fields have an "Enable/Disable" master toggle
            {
                var toggle = new Toggle();
                toggle.value = setting.isEnabled;
                toggle.style.alignSelf = Align.Center;
                toggle.style.marginRight = 5;
                toggle.tooltip = isWrite ? "Enable/Disable Publishing" : "Enable/Disable Event";
                
                // Rebuilding after the toggle changes is what re-applies the greyed-out state
                // below.
                toggle.RegisterValueChangedCallback(evt =>
                {
                    setting.isEnabled = evt.newValue;
                    RaiseDirty();
                    BuildUI(); // Re-render to disable/grey out value field
                });
                row.Add(toggle);
            }

            // 3. Value Field / Blackboard Key Field (Write/Trigger/Listen)
            var valueContainer = new VisualElement();
            valueContainer.style.flexGrow = 1;

            // Disabled event rows keep their key editors visible but not editable.
            if (isEventFields && !setting.isEnabled)
            {
                valueContainer.SetEnabled(false); // Visually grey out when disabled
            }

            if (isEventFields)
            {
                if (isListen || isAction)
                {
                    // Listener and method rows can listen to several comma-packed blackboard keys.
                    AppendListenerKeyFields(valueContainer, setting);
                }
                else
                {
                    // Write and trigger rows take one free-text key; while blackboardKey is null
                    // it shows empty, and GetExistingBlackboardKeys then uses the attribute's
                    // default key for it.
                    var keyField = new TextField { value = setting.blackboardKey ?? "", isDelayed = true };
                    keyField.AddToClassList("override-value-field");
                    keyField.RegisterValueChangedCallback(evt =>
                    {
                        setting.blackboardKey = evt.newValue;
                        RaiseDirty();
                    });
                    valueContainer.Add(keyField);
                }
            }
            else
            {
                // Only read rows reach this branch.
                AppendValueFields(valueContainer, setting, overrideType, defaultKey, isListen || isAction, fieldAttributes);
            }

            row.Add(valueContainer);

            // 4. Type Suffix Label
            var typeLabel = new Label(GetTypeSuffix(overrideType));
            typeLabel.AddToClassList("override-type-label");
            row.Add(typeLabel);

            return row;
        }

        private void AppendListenerKeyFields(VisualElement parent, ValueOverride setting)
        {
            var container = new VisualElement();
            container.AddToClassList("nested-object-container");
            container.style.flexGrow = 1;
            container.style.marginLeft = container.style.marginRight = container.style.marginTop = container.style.marginBottom = 0f;

            // The stored key is comma-packed, e.g. "Jump, Land" splits into ["Jump", "Land"];
            // fully empty entries are dropped, and whitespace-only ones trim to "".
            List<string> keys = (setting.blackboardKey ?? "")
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(k => k.Trim())
                .ToList();
            // An empty key still gets one blank dropdown, so there is always something to pick
            // from.
            if (keys.Count == 0) keys.Add("");

            // Header Row
            var headerRow = new VisualElement();
            headerRow.style.flexDirection = FlexDirection.Row;
            headerRow.style.justifyContent = Justify.FlexEnd;
            headerRow.style.marginBottom = 5;

            var plusBtn = new Button(() =>
            {
                // A blank slot survives the rebuild: ["Jump"] plus "" joins to "Jump, ", which
                // splits back into "Jump" and " ", and " " trims to a blank entry.
                keys.Add("");
                setting.blackboardKey = string.Join(", ", keys);
                RaiseDirty();
                BuildUI();
            }) { text = "+" };
            plusBtn.style.width = 25;
            plusBtn.style.height = 20;

            var minusBtn = new Button(() =>
            {
                if (keys.Count > 0)
                {
                    // Removing the last slot also drops any other blank slots from the stored
                    // string.
                    keys.RemoveAt(keys.Count - 1);
                    setting.blackboardKey = string.Join(", ", keys.Where(k => !string.IsNullOrWhiteSpace(k)));
                    RaiseDirty();
                    BuildUI();
                }
            }) { text = "-" };
            minusBtn.style.width = 25;
            minusBtn.style.height = 20;

            headerRow.Add(plusBtn);
            headerRow.Add(minusBtn);
            container.Add(headerRow);

            // Computed once for all slots, so every dropdown offers the same keys.
            var existingKeys = GetExistingBlackboardKeys();

            for (int i = 0; i < keys.Count; i++)
            {
                int idx = i;
                var choices = new List<string> { "" };
                choices.AddRange(existingKeys);
                
                // Ensure current selected key is in choices to preserve it
                string currentVal = keys[idx];
                // A stored key that no module publishes any more is put at index 1 so the dropdown
                // can still show it, not fall back to "".
                if (!string.IsNullOrWhiteSpace(currentVal) && !choices.Contains(currentVal))
                {
                    choices.Insert(1, currentVal);
                }

                var dropdown = new DropdownField(choices, string.IsNullOrWhiteSpace(currentVal) ? "" : currentVal);
                dropdown.AddToClassList("override-value-field");
                dropdown.style.marginBottom = 4;
                dropdown.RegisterValueChangedCallback(evt =>
                {
                    // The local list keeps blank slots, but the stored string drops them; no
                    // rebuild happens here.
                    keys[idx] = evt.newValue;
                    setting.blackboardKey = string.Join(", ", keys.Where(k => !string.IsNullOrWhiteSpace(k)));
                    RaiseDirty();
                });
                container.Add(dropdown);
            }

            parent.Add(container);
        }

        private void AppendValueFields(VisualElement container, ValueOverride setting, System.Type overrideType, string defaultKey, bool isEventFields, object[] fieldAttributes)
        {
            // Read rows show one editor chosen by the current mode; a mode with none of these
            // branches shows no editor.
            if (setting.mode == ValueOverride.Mode.Constant)
            {
                var fieldEditor = BuildConstantField(overrideType, setting, fieldAttributes);
                if (fieldEditor != null) container.Add(fieldEditor);
            }
            else if (setting.mode == ValueOverride.Mode.Firestore)
            {
                // Firestore mode only stores the text key; the value is not read here.
                var keyField = new TextField { value = setting.firestoreKey ?? "", isDelayed = true };
                keyField.AddToClassList("override-value-field");
                keyField.RegisterValueChangedCallback(evt =>
                {
                    setting.firestoreKey = evt.newValue;
                    RaiseDirty();
                });
                container.Add(keyField);
            }
            else if (setting.mode == ValueOverride.Mode.Blackboard)
            {
                // The first switch to Blackboard mode seeds the key from defaultKey, changing the
                // setting without raising OnChanged.
                if (setting.blackboardKey == null && defaultKey != null)
                {
                    setting.blackboardKey = defaultKey;
                }

                // Collect existing blackboard keys for dropdown
                var existingKeys = GetExistingBlackboardKeys();
                string currentVal = setting.blackboardKey ?? "";
                
                var choices = new List<string> { "" };
                choices.AddRange(existingKeys);

                // Ensure current key is in choices
                if (!string.IsNullOrWhiteSpace(currentVal) && !choices.Contains(currentVal))
                {
                    // Same rule as the listener dropdowns: an unknown stored key is added so it
                    // stays selected.
                    choices.Insert(1, currentVal);
                }

                var keyDropdown = new DropdownField(choices, string.IsNullOrWhiteSpace(currentVal) ? "" : currentVal);
                keyDropdown.AddToClassList("override-value-field");
                keyDropdown.RegisterValueChangedCallback(evt =>
                {
                    setting.blackboardKey = evt.newValue;
                    RaiseDirty();
                });
                container.Add(keyDropdown);
            }
        }

        /// <summary>
        /// Builds an editable field widget corresponding to the target Type.
        /// </summary>
        private VisualElement BuildConstantField(System.Type overrideType, ValueOverride setting, object[] fieldAttributes)
        {
            // Unity builtin object reference / subclass target
            if (typeof(UnityEngine.Object).IsAssignableFrom(overrideType))
            {
                // Dropdown values are catalog ids for assets of the row's type, with "" at index 0
                // meaning no object.
                var ids = _catalog != null ? _catalog.GetIds(overrideType) : new List<string>();
                ids.Insert(0, ""); // Empty unassigned option

                string selectedId = "";
                if (setting.unityObjectValue != null && _catalog != null)
                {
                    // The stored object is matched to a catalog id by reference; when none
                    // matches, the dropdown shows the empty choice.
                    foreach (var entry in _catalog.entries)
                    {
                        if (entry.asset == setting.unityObjectValue)
                        {
                            selectedId = entry.id;
                            break;
                        }
                    }
                }

                var dropdown = new DropdownField(ids, selectedId);
                dropdown.AddToClassList("override-value-field");
                dropdown.RegisterValueChangedCallback(evt =>
                {
                    // Both the resolved object and its id are stored; the rebuild lets
                    // GenerateFieldUI drill into the newly picked object's fields.
                    setting.unityObjectValue = string.IsNullOrEmpty(evt.newValue) ? null : _catalog?.Resolve(evt.newValue);
                    setting.constantValue = evt.newValue;
                    RaiseDirty();
                    BuildUI(); // Trigger fields re-drill to new selected object
                });
                return dropdown;
            }

            // Int
            if (overrideType == typeof(int))
            {
                // A missing or unparsable stored value shows as 0.
                int.TryParse(setting.constantValue, out int parsedInt);
                var field = new TextField { value = parsedInt.ToString(), isDelayed = true };
                field.AddToClassList("override-value-field");
                field.RegisterValueChangedCallback(evt =>
                {
                    if (int.TryParse(evt.newValue, out int val))
                    {
                        setting.constantValue = val.ToString();
                        RaiseDirty();
                    }
                    else
                    {
                        // Invalid input puts back the last stored text, or "0" when nothing was
                        // stored, without firing this callback again.
                        field.SetValueWithoutNotify(setting.constantValue ?? "0");
                    }
                });
                return field;
            }

            // Float
            if (overrideType == typeof(float))
            {
                // A stored value is read in the invariant culture first, as the brain reads it, so
                // "1.5" shows right under a comma locale; input and display use the current culture.
                if (!float.TryParse(setting.constantValue, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float parsedFloat))
                    float.TryParse(setting.constantValue, out parsedFloat);
                var field = new TextField { value = parsedFloat.ToString("G"), isDelayed = true };
                field.AddToClassList("override-value-field");
                field.RegisterValueChangedCallback(evt =>
                {
                    // Accepted input is stored in "G" format; rejected input is reverted as in the
                    // int case.
                    if (float.TryParse(evt.newValue, out float val))
                    {
                        setting.constantValue = val.ToString("G");
                        RaiseDirty();
                    }
                    else
                    {
                        field.SetValueWithoutNotify(setting.constantValue ?? "0");
                    }
                });
                return field;
            }

            // Bool
            if (overrideType == typeof(bool))
            {
                // Stored as "True"/"False"; anything unparsable shows as false.
                bool.TryParse(setting.constantValue, out bool parsedBool);
                var toggle = new Toggle { value = parsedBool };
                toggle.AddToClassList("override-value-field");
                toggle.RegisterValueChangedCallback(evt =>
                {
                    setting.constantValue = evt.newValue.ToString();
                    RaiseDirty();
                });
                return toggle;
            }

            // Enum
            if (overrideType.IsEnum)
            {
                var enumNames = Enum.GetNames(overrideType).ToList();
                // Enums are stored by member name; an empty or unknown name selects the first
                // member.
                string selectedEnum = string.IsNullOrEmpty(setting.constantValue) ? enumNames[0] : setting.constantValue;
                var dropdown = new DropdownField(enumNames, enumNames.Contains(selectedEnum) ? selectedEnum : enumNames[0]);
                dropdown.AddToClassList("override-value-field");
                dropdown.RegisterValueChangedCallback(evt =>
                {
                    setting.constantValue = evt.newValue;
                    RaiseDirty();
                });
                return dropdown;
            }

            // String or other
            var txtField = new TextField { value = setting.constantValue ?? "", isDelayed = true };
            // Strings and any type without a dedicated editor are stored as raw text, including
            // collections of object elements.
            txtField.AddToClassList("override-value-field");
            txtField.RegisterValueChangedCallback(evt =>
            {
                setting.constantValue = evt.newValue;
                RaiseDirty();
            });
            return txtField;
        }

        private void RaiseDirty()
        {
            // Called by every widget callback after it changes a setting.
            OnChanged?.Invoke();
        }

        private List<string> GetExistingBlackboardKeys()
        {
            var uniqueKeys = new HashSet<string>();
            
            // Splits a comma-packed key string, trims each part and adds only non-blank parts,
            // e.g. "A, B" adds "A" and "B".
            void AddPacked(string packed)
            {
                if (string.IsNullOrWhiteSpace(packed)) return;
                foreach (var k in packed.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string cleaned = k.Trim();
                    if (!string.IsNullOrWhiteSpace(cleaned)) uniqueKeys.Add(cleaned);
                }
            }

            // Without a module list there are no keys, not even result-mapping keys.
            if (_brain?.Modules == null) return new List<string>();

            for (int i = 0; i < _brain.Modules.Count; i++)
            {
                var mod = _brain.Modules[i];
                if (mod == null) continue;

                var fields = GetAllFieldsIncludingBase(mod.GetType());
                foreach (var field in fields)
                {
                    // Action fields (BlackboardEvent)
                    var evtAttr = field.GetCustomAttribute<BlackboardEventAttribute>();
                    // Only fields of exact type Action count as event sources here; listen methods
                    // are not included.
                    if (evtAttr != null && field.FieldType == typeof(Action))
                    {
                        string k = evtAttr.DefaultKey;
                        // Matches by index and plain field name, the path BuildUI gives top-level
                        // fields; a stored null key falls back to the attribute's default.
                        var setting = _brain.valueOverrides.Find(x => x.moduleIndex == i && x.fieldName == field.Name);
                        if (setting != null) k = setting.blackboardKey ?? k;
                        
                        // Keys are offered when no override exists or it is enabled, so a disabled
                        // publisher or trigger drops out of every dropdown.
                        if (setting == null || setting.isEnabled)
                        {
                            AddPacked(k);
                        }
                    }
                    
                    // Write fields (BlackboardPublish)
                    var writeAttr = field.GetCustomAttribute<BlackboardPublishAttribute>();
                    if (writeAttr != null)
                    {
                        string k = writeAttr.DefaultKey;
                        var setting = _brain.valueOverrides.Find(x => x.moduleIndex == i && x.fieldName == field.Name);
                        if (setting != null) k = setting.blackboardKey ?? k;
                        
                        if (setting == null || setting.isEnabled)
                        {
                            AddPacked(k);
                        }
                    }
                }
            }

            // Result mappings
            if (_brain.resultMappings != null)
            {
                // Source keys of result mappings are offered too and may also be comma-packed.
                foreach (var mapping in _brain.resultMappings)
                {
                    AddPacked(mapping.sourceKey);
                }
            }

            var sorted = uniqueKeys.ToList();
            // The HashSet removes duplicates; the list is then sorted with the default string
            // comparer for a stable dropdown order.
            sorted.Sort();
            return sorted;
        }

        private static string GetTypeSuffix(System.Type t)
        {
            // Short type hint shown at the end of a row; other types, Action included, show
            // nothing.
            if (t == typeof(float)) return "f";
            if (t == typeof(int)) return "int";
            if (t == typeof(string)) return "str";
            if (t == typeof(bool)) return "b";
            if (t.IsEnum) return "enum";
            return "";
        }

        private static FieldInfo[] GetAllFieldsIncludingBase(System.Type type)
        {
            var fields = new List<FieldInfo>();
            var currentType = type;

            // Walks the base chain up to but not including UnityEngine.Object, so Unity's own
            // internal fields never become rows.
            while (currentType != null && currentType != typeof(UnityEngine.Object))
            {
                // DeclaredOnly on each level avoids listing inherited members twice while still
                // reaching private fields of base classes, which GetFields on the derived type
                // alone would not return.
                fields.AddRange(currentType.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly));
                currentType = currentType.BaseType;
            }
            return fields.ToArray();
        }

        private static MethodInfo[] GetAllMethodsIncludingBase(System.Type type)
        {
            var methods = new List<MethodInfo>();
            var currentType = type;

            while (currentType != null && currentType != typeof(UnityEngine.Object))
            {
                // Same walk as for fields; listen attributes on private or base-class methods are
                // found this way.
                methods.AddRange(currentType.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly));
                currentType = currentType.BaseType;
            }
            return methods.ToArray();
        }

        private static System.Type GetElementType(System.Type listType)
        {
            // Arrays and List<T> give their element type.
            if (listType.IsArray) return listType.GetElementType();
            if (listType.IsGenericType && listType.GetGenericTypeDefinition() == typeof(List<>))
                return listType.GetGenericArguments()[0];
            // Other IList types give object, which the row then edits as plain text with no type
            // suffix.
            return typeof(object);
        }
    }
}
