using UnityEngine;

namespace DradeRa.Runtime.UI.Controls
{
    /// <summary>
    /// A <see cref="UserSettingControlBase"/> for boolean fields.
    /// Sets the label directly and owns the SliderToggle wiring.
    /// </summary>
    public class UserSettingToggleControl : UserSettingControlBase
    {
        [SerializeField] private SliderToggle toggle;

        private ValueOverride _override;
        private bool          _snapshotValue; // value at spawn time — used for reset threshold

        /// <summary>
        /// Override-only mode: bool field not found on the runtime instance.
        /// Label is set directly; changes are written to the override only.
        /// </summary>
        public void InitializeAsOverride(string label, ValueOverride valueOverride)
        {
            _override = valueOverride;

            if (labelText != null)
                labelText.text = label;

            if (toggle == null) return;

            // Determine current value and spawn-time snapshot identically to the normal path.
            bool current = true;
            if (!string.IsNullOrEmpty(_override.constantValue))
                bool.TryParse(_override.constantValue, out current);

            // The snapshot is the override's default when that parses, and otherwise the value at
            // spawn time.
            _snapshotValue = !string.IsNullOrEmpty(valueOverride.defaultValue) &&
                             bool.TryParse(valueOverride.defaultValue, out bool snap)
                             ? snap : current;

            // Setting the toggle without notify keeps setup from counting as a user change.
            toggle.SetIsOnWithoutNotify(current);
            SetResetButtonVisible(current != _snapshotValue);
            toggle.OnToggleStateChanged.AddListener(val =>
            {
                _override.constantValue = val.ToString();
                _override.mode          = ValueOverride.Mode.Constant;
                _override.isEnabled     = true;
                SetResetButtonVisible(val != _snapshotValue);
                NotifyChanged();
            });

            // Wire reset button with captured _snapshotValue.
            if (resetButton != null)
            {
                resetButton.onClick.AddListener(() =>
                {
                    _override.constantValue = _snapshotValue.ToString();
                    _override.mode          = ValueOverride.Mode.Constant;
                    _override.isEnabled     = true;
                    toggle.SetIsOnWithoutNotify(_snapshotValue);
                    SetResetButtonVisible(false);
                    NotifyChanged();
                });
            }
        }

        public override void Initialize(UserEditableFieldScanner.UserEditableFieldInfo fieldInfo,
                                        ValueOverride valueOverride)
        {
            _override = valueOverride;

            // Bind label directly — no SetupLabel() to scan SerializeField components.
            if (labelText != null)
                labelText.text = fieldInfo.label;

            if (toggle == null) return;

            // The stored constant is read only in Constant mode. Otherwise the live field is read,
            // and a failed cast leaves the value false.
            bool current = false;
            if (_override.mode == ValueOverride.Mode.Constant &&
                !string.IsNullOrEmpty(_override.constantValue))
            {
                bool.TryParse(_override.constantValue, out current);
            }
            else
            {
                try { current = (bool)fieldInfo.field.GetValue(fieldInfo.targetObject); }
                catch { /* ignore */ }
            }

            // Snapshot the spawn-time value — prefer the original default over the current value
            // so a module template doesn't anchor on wherever a previous session left it.
            _snapshotValue = !string.IsNullOrEmpty(valueOverride.defaultValue) &&
                             bool.TryParse(valueOverride.defaultValue, out bool snapshot)
                             ? snapshot : current;

            toggle.SetIsOnWithoutNotify(current);
            // Show the reset button immediately if value already differs from default.
            SetResetButtonVisible(current != _snapshotValue);

            UserEditableFieldScanner.UserEditableFieldInfo capturedInfo = fieldInfo;
            toggle.OnToggleStateChanged.AddListener(val =>
            {
                _override.constantValue = val.ToString();
                _override.mode          = ValueOverride.Mode.Constant;
                _override.isEnabled     = true;
                ApplyBoolToRuntimeField(capturedInfo, val);
                SetResetButtonVisible(val != _snapshotValue);
                NotifyChanged();
            });

            // Wire the reset button: restore the captured _snapshotValue.
            if (resetButton != null)
            {
                Debug.Log($">>>ResetBtn: Wiring reset button on '{fieldInfo.fieldPath}', interactable={resetButton.interactable}, active={resetButton.gameObject.activeSelf}");
                resetButton.onClick.AddListener(() =>
                {
                    Debug.Log($">>>ResetBtn: Clicked on '{fieldInfo.fieldPath}'");
                    _override.constantValue = _snapshotValue.ToString();
                    _override.mode          = ValueOverride.Mode.Constant;
                    _override.isEnabled     = true;
                    toggle.SetIsOnWithoutNotify(_snapshotValue);
                    // The runtime field is written as well as the override, so the live module
                    // matches the restored value straight away.
                    ApplyBoolToRuntimeField(capturedInfo, _snapshotValue);
                    SetResetButtonVisible(false);
                    NotifyChanged();
                });
            }
            else
            {
                Debug.LogWarning($">>>ResetBtn: resetButton is NULL on '{fieldInfo.fieldPath}'");
            }
        }
    }
}
