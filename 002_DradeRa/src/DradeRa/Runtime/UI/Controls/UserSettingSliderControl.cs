using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

namespace DradeRa.Runtime.UI.Controls
{
    /// <summary>
    /// A UI control for user-editable numeric fields (int or float).
    /// Respects the [UserEditable] Min and Max values.
    /// 
    /// Prefab setup:
    ///   SettingSliderControl (UserSettingSliderControl)
    ///   ├── Label      → labelText
    ///   ├── Slider     → slider  (UnityEngine.UI.Slider)
    ///   └── ValueInput → valueInput (TMP_Text, displays current value)
    /// </summary>
    public class UserSettingSliderControl : UserSettingControlBase
    {
        [SerializeField] private Slider       slider;
        [SerializeField] private TMP_Text     valueInput;

        private ValueOverride _override;
        private bool          _isInt;
        /// <summary>
        /// The value the reset button goes back to, and the value the reset button's visibility is
        /// measured against.
        /// </summary>
        private float         _snapshotValue; // value at spawn time — used for reset threshold

        public override void Initialize(UserEditableFieldScanner.UserEditableFieldInfo fieldInfo,
                                        ValueOverride valueOverride)
        {
            _override = valueOverride;
            SetupLabel(fieldInfo);

            if (slider == null) return;

            var attr = fieldInfo.userAttr;
            _isInt   = IsIntegerType(fieldInfo.fieldType);
            // Use the explicit defaultValue if supplied (e.g. from a module template's original
            // base value), otherwise fall back to the current runtime field value.
            if (!string.IsNullOrEmpty(valueOverride.defaultValue) &&
                (float.TryParse(valueOverride.defaultValue, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float parsedDefault)
                 || float.TryParse(valueOverride.defaultValue, out parsedDefault)))
            {
                // The template default wins over the live value, so a reset returns to the
                // template's base value and not to whatever a session left behind.
                _snapshotValue = parsedDefault;
            }
            else
            {
                _snapshotValue = ReadCurrentValue(fieldInfo);
            }

            // Resolve min/max — fall back to generous defaults when not specified.
            float min = attr.Min != float.MinValue ? attr.Min : (_isInt ? 0f    : 0f);
            float max = attr.Max != float.MaxValue ? attr.Max : (_isInt ? 100f  : 1f);

            // Clamp max to at least current value to avoid a Slider range assertion.
            float currentRaw = ReadCurrentValue(fieldInfo);
            // The range is widened to hold the current value, so SetValueWithoutNotify does not
            // clamp it. For example, a value of 150 with Max 100 gives a slider from 0 to 150.
            if (currentRaw > max) max = currentRaw;
            if (currentRaw < min) min = currentRaw;

            slider.minValue = min;
            slider.maxValue = max;
            slider.wholeNumbers = _isInt;
            // Setting the value without notify keeps setup from writing an override or firing
            // NotifyChanged.
            slider.SetValueWithoutNotify(currentRaw);

            UpdateValueInput(slider.value);
            // Show the reset button from the start if the current value differs from default.
            SetResetButtonVisible(!Mathf.Approximately(currentRaw, _snapshotValue));

            UserEditableFieldScanner.UserEditableFieldInfo capturedInfo = fieldInfo;
            slider.onValueChanged.AddListener(val =>
            {
                // Rounding guards int fields against float noise before the int cast; the int cast
                // alone would truncate a value like 2.9999 down to 2.
                if (_isInt) val = Mathf.Round(val);
                // Any change turns the override into an enabled Constant, whatever mode it held
                // before.
                _override.constantValue = _isInt ? ((int)val).ToString() : val.ToString("G");
                _override.mode          = ValueOverride.Mode.Constant;
                _override.isEnabled     = true;
                ApplyToRuntimeField(capturedInfo, val);
                UpdateValueInput(val);
                SetResetButtonVisible(!Mathf.Approximately(val, _snapshotValue));
                NotifyChanged();
            });

            // Wire the reset button: restore the snapshotted spawn-time value.
            if (resetButton != null)
            {
                resetButton.onClick.AddListener(() =>
                {
                    float restored = _isInt ? Mathf.Round(_snapshotValue) : _snapshotValue;
                    _override.constantValue = _isInt ? ((int)restored).ToString() : restored.ToString("G");
                    _override.mode          = ValueOverride.Mode.Constant;
                    _override.isEnabled     = true;
                    // The slider value is set without notify so that onValueChanged does not run a
                    // second write pass; this handler does the same work itself.
                    slider.SetValueWithoutNotify(restored);
                    ApplyToRuntimeField(capturedInfo, restored);
                    UpdateValueInput(restored);
                    SetResetButtonVisible(false);
                    NotifyChanged();
                });
            }
        }

        private float ReadCurrentValue(UserEditableFieldScanner.UserEditableFieldInfo fieldInfo)
        {
            // Prefer the existing override constant; fall back to live field value.
            if (_override.mode == ValueOverride.Mode.Constant
                && !string.IsNullOrEmpty(_override.constantValue)
                && float.TryParse(_override.constantValue, out float parsed))
                return parsed;

            try
            {
                var raw = fieldInfo.field.GetValue(fieldInfo.targetObject);
                if (raw == null) return 0f;
                Type t = fieldInfo.fieldType;
                if (t == typeof(int))   return (int)raw;
                if (t == typeof(float)) return (float)raw;
                if (t == typeof(OptionalInt))    return ((OptionalInt)raw).value;
                if (t == typeof(OptionalFloat))  return ((OptionalFloat)raw).value;
                // The logarithmic types are checked by instance and report initialValue, not an
                // evaluated value.
                if (raw is IntLogaritmic  ci)    return ci.initialValue;
                if (raw is FloatLogaritmic cf)   return cf.initialValue;
            }
            catch { /* ignore */ }
            // A null value, a failed read or an unknown type all give 0.
            return 0f;
        }

        private void UpdateValueInput(float val)
        {
            if (valueInput == null) return;
            // Floats are shown with 3 significant digits, so 12.345 is shown as "12.3".
            valueInput.text = _isInt ? ((int)val).ToString() : val.ToString("G3");
        }

        private static bool IsIntegerType(Type t) =>
            t == typeof(int) ||
            t == typeof(IntLogaritmic) || t == typeof(OptionalInt);
    }
}
