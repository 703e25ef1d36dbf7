/*
 * Dropdown row for either an enum field or an int template index picked from a spawner's options.
 * Initialize keeps the override, sets the label and chooses a path by the
 * TemplateSelectorAttribute on the field. Both paths fill the options, select the current value
 * without firing events, and attach a listener that stores the choice as an enabled Constant
 * override and writes it to the runtime field. Only the enum path tracks a default for the reset
 * button and raises OnValueChanged; the template path raises OnNavigationChanged.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using DradeRa.Modules;
using UnityEngine;

namespace DradeRa.Runtime.UI.Controls
{
    /// <summary>
    /// Renders either:
    /// <list type="bullet">
    /// <item><term>Enum</term><description>plain enum field</description></item>
    /// <item><term><see cref="TemplateSelectorAttribute"/></term><description><see cref="SpawnerTModule"/> spawn-template index picker at row level</description></item>
    /// </list>
    /// </summary>
    public class UserSettingDropdownControl : UserSettingControlBase
    {
        [SerializeField] private TMP_Dropdown dropdown;

        /// <summary>
        /// Shared with the panel's override list; every listener here mutates this object.
        /// </summary>
        private ValueOverride _override;
        /// <summary>
        /// Option texts in dropdown order, so a dropdown index is also an index into this array.
        /// </summary>
        private string[] _names;
        private bool _isTemplateSelector;
        /// <summary>
        /// Dropdown index of the snapshotted default; the reset button shows while the selection
        /// differs from it.
        /// </summary>
        private int _snapshotDropdownIndex;

        public override void Initialize(UserEditableFieldScanner.UserEditableFieldInfo fieldInfo, ValueOverride valueOverride)
        {
            _override = valueOverride;

            SetupLabel(fieldInfo);
            // Without a dropdown the row shows only its label and gets no listeners.
            if (dropdown == null) return;

            _isTemplateSelector = fieldInfo.field.GetCustomAttribute<TemplateSelectorAttribute>() != null;

            if (_isTemplateSelector)
            {
                InitTemplateSelector(fieldInfo);
                return;
            }

            InitEnumDropdown(fieldInfo);
        }

        private void InitEnumDropdown(UserEditableFieldScanner.UserEditableFieldInfo fieldInfo)
        {
            _names = Enum.GetNames(fieldInfo.fieldType);
            dropdown.ClearOptions();
            dropdown.AddOptions(new List<string>(_names));

            // Current value: the brain's Constant if set, otherwise what the runtime field holds.
            // The reset target is the snapshotted default, falling back to the current value.
            string str = null;
            // A Constant override with text wins; otherwise the live field is read, and a
            // reflection failure leaves str null.
            if (_override.mode == ValueOverride.Mode.Constant && !string.IsNullOrEmpty(_override.constantValue))
                str = _override.constantValue;
            else
            {
                try
                {
                    var value = fieldInfo.field.GetValue(fieldInfo.targetObject);
                    if (value != null) str = value.ToString();
                }
                catch { }
            }

            // An unknown or null name gives -1, which is clamped to the first option. Example:
            // with names A, B, C and constantValue C, idx is 2. With an empty defaultValue the
            // default is C too, so the snapshot is 2 and the reset button starts hidden.
            int idx = Mathf.Max(0, Array.IndexOf(_names, str));
            string defaultStr = !string.IsNullOrEmpty(_override.defaultValue) ? _override.defaultValue : str;

            _snapshotDropdownIndex = Mathf.Max(0, Array.IndexOf(_names, defaultStr));

            // Set silently, so the initial selection does not run the listener below.
            dropdown.SetValueWithoutNotify(idx);
            SetResetButtonVisible(idx != _snapshotDropdownIndex);

            UserEditableFieldScanner.UserEditableFieldInfo capturedInfo = fieldInfo;
            dropdown.onValueChanged.AddListener(idx =>
            {
                if (idx < 0 || idx >= _names.Length) return;

                _override.constantValue = _names[idx];
                _override.mode = ValueOverride.Mode.Constant;
                _override.isEnabled = true;
                ApplyEnumToRuntimeField(capturedInfo, _names[idx]);
                SetResetButtonVisible(idx != _snapshotDropdownIndex);
                NotifyChanged();
            });

            if (resetButton != null)
            {
                resetButton.onClick.AddListener(() =>
                {
                    // The snapshot is clamped to at least 0, so this only returns when there are
                    // no options.
                    if (_snapshotDropdownIndex < 0 || _snapshotDropdownIndex >= _names.Length) return;
                    string snapName = _names[_snapshotDropdownIndex];

                    _override.constantValue = snapName;
                    _override.mode = ValueOverride.Mode.Constant;
                    _override.isEnabled = true;
                    // Set silently and applied here directly, so the change listener does not run
                    // a second time.
                    dropdown.SetValueWithoutNotify(_snapshotDropdownIndex);
                    ApplyEnumToRuntimeField(capturedInfo, snapName);
                    SetResetButtonVisible(false);
                    NotifyChanged();
                });
            }
        }

        private void InitTemplateSelector(UserEditableFieldScanner.UserEditableFieldInfo fieldInfo)
        {
            var optionNames = new List<string>();
            var indexMap    = new List<int>();   // ui position → spawner spawnTemplateIndex

            // Options come only from a SpawnerTModule target; any other target gets the None
            // fallback.
            var spawner = fieldInfo.targetObject as SpawnerTModule;
            if (spawner != null)
            {
                // Uses expanded options.
                var expanded = spawner.GetExpandedOptions();
                for (int i = 0; i < expanded.Count; i++)
                {
                    if (expanded[i].displayName != "(Empty)")
                    {
                        optionNames.Add(expanded[i].displayName);
                        // Indices are 1-based positions in the expanded list, skipping entries
                        // shown as (Empty). Example: names (Empty), X, (Empty), Y give options X,
                        // Y and indexMap 2, 4.
                        indexMap.Add(i + 1);
                    }
                }
            }

            if (optionNames.Count == 0)
            {
                // At least one option always exists after this, so indexMap[0] below is valid.
                optionNames.Add("None");
                indexMap.Add(1);
            }

            _names = optionNames.ToArray();
            dropdown.ClearOptions();
            dropdown.AddOptions(optionNames);

            int curIndex = 1;
            if (_override.mode == ValueOverride.Mode.Constant && !string.IsNullOrEmpty(_override.constantValue))
            {
                // Text that does not parse sets curIndex to 0, which no entry matches because
                // every mapped index is at least 1.
                int.TryParse(_override.constantValue, out curIndex);
            }
            else
            {
                try
                {
                    var val = fieldInfo.field.GetValue(fieldInfo.targetObject);
                    if (val is int v) curIndex = v;
                }
                catch { }
            }

            int uiIdx = 0;
            bool found = false;
            for (int i = 0; i < indexMap.Count; i++)
            {
                if (indexMap[i] == curIndex) { uiIdx = i; found = true; break; }
            }

            dropdown.SetValueWithoutNotify(uiIdx);

            // An index not on offer is replaced by the first option's index, which is written to
            // the override and the field so stored data matches the display. With indexMap 2, 4
            // and a current index of 3, the field becomes 2.
            if (!found && indexMap.Count > 0)
            {
                int defaultIndex = indexMap[uiIdx];
                _override.constantValue = defaultIndex.ToString();
                _override.mode = ValueOverride.Mode.Constant;
                _override.isEnabled = true;
                try { fieldInfo.field.SetValue(fieldInfo.targetObject, defaultIndex); } catch { }
            }

            UserEditableFieldScanner.UserEditableFieldInfo capturedInfo = fieldInfo;
            dropdown.onValueChanged.AddListener(uiIdx =>
            {
                int newIndex = indexMap[uiIdx];
                _override.constantValue = newIndex.ToString();
                _override.mode = ValueOverride.Mode.Constant;
                _override.isEnabled = true;

                // Writes only targetObject, not allTargets, and swallows reflection errors.
                try { capturedInfo.field.SetValue(capturedInfo.targetObject, newIndex); } catch { }

                NotifyNavigationChanged();
            });
        }
    }
}
