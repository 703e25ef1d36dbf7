/*
 * Base for setting rows that show one reflected field and push UI edits back into it. A concrete
 * control gets the scanned field info and its ValueOverride record in Initialize, labels itself
 * through SetupLabel, and on input calls one of the static Apply helpers followed by
 * NotifyChanged. The Apply helpers write through reflection into every object GetTargets returns.
 * When a write fails they log a warning instead of throwing, so the remaining targets still get
 * the value.
 */
using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DradeRa.Runtime.UI.Controls
{
    public abstract class UserSettingControlBase : MonoBehaviour
    {
        /// <summary>
        /// Optional in the prefab; SetupLabel searches the children when it is unassigned.
        /// </summary>
        [SerializeField] protected TMP_Text labelText;
        [SerializeField] protected Button resetButton;

        /// <summary>
        /// Receives the row's field and the override record that the row reads from and writes to.
        /// </summary>
        public abstract void Initialize(UserEditableFieldScanner.UserEditableFieldInfo fieldInfo, ValueOverride valueOverride);

        /// <summary>Fires whenever the rendered value changes (user input).</summary>
        public event Action OnValueChanged;

        /// <summary>Fires when the control's navigation state changes.</summary>
        public event Action OnNavigationChanged;

        /// <summary>
        /// Fallback label resolution for prefabs that don't assign TMP_Text directly.
        /// Prefabs may assign the "labelText" SerializedField directly instead off of this fallback.
        /// </summary>
        protected void SetupLabel(UserEditableFieldScanner.UserEditableFieldInfo fieldInfo)
        {
            if (labelText == null)
            {
                // Passing true includes inactive children; the first match ends the search.
                var texts = GetComponentsInChildren<TMP_Text>(true);
                foreach (var t in texts)
                {
                    // Matches a child whose name contains Label in any case, such as ValueLabel,
                    // or whose text is exactly SliderLabel.
                    if (t.name.Contains("Label", StringComparison.OrdinalIgnoreCase) ||
                        t.text == "SliderLabel")
                    {
                        labelText = t;
                        break;
                    }
                }
            }

            // If nothing was found, the prefab's own text stays.
            if (labelText != null)
                labelText.text = fieldInfo.label;
        }

        protected void NotifyChanged()
        {
            OnValueChanged?.Invoke();
        }

        protected void NotifyNavigationChanged()
        {
            OnNavigationChanged?.Invoke();
        }

        /// <summary>Show or hide the per-control reset button. Hidden when value equals the snapshotted default.</summary>
        protected void SetResetButtonVisible(bool visible)
        {
            if (resetButton != null)
                resetButton.gameObject.SetActive(visible);
        }

        #region Shared Helpers — evaluate DradeRa edit
        /// Also re-evaluates targets from <see cref="UserEditableFieldScanner.UserEditableFieldInfo.allTargets"/>
        /// (when present) so stacked duplicate fields mirror the same UI value.
        protected static void ApplyToRuntimeField(UserEditableFieldScanner.UserEditableFieldInfo fieldInfo, float value)
        {
            // Returns before touching any target when the field info has no FieldInfo.
            if (fieldInfo.field == null) return;
            foreach (var target in GetTargets(fieldInfo))
            {
                try
                {
                    // The float is converted per declared type. An int truncates toward zero, so
                    // 3.7 becomes 3 and -3.7 becomes -3, and the Optional wrappers are replaced by
                    // new values with enabled set to true.
                    var ft = fieldInfo.fieldType;
                    if (ft == typeof(int))
                        fieldInfo.field.SetValue(target, (int)value);
                    else if (ft == typeof(float))
                        fieldInfo.field.SetValue(target, value);
                    else if (ft == typeof(OptionalInt))
                        fieldInfo.field.SetValue(target, new OptionalInt { enabled = true, value = (int)value });
                    else if (ft == typeof(OptionalFloat))
                        fieldInfo.field.SetValue(target, new OptionalFloat { enabled = true, value = value });
                    else
                    {
                        // Fallback: nested [UserEditable::Class] — write value into inner initialValue.
                        var current = fieldInfo.field.GetValue(target);
                        // Other types are treated as wrappers with a public instance initialValue;
                        // a null current value or no such field means nothing is written.
                        if (current != null)
                        {
                            var iv = ft.GetField("initialValue", BindingFlags.Instance | BindingFlags.Public);
                            if (iv != null)
                            {
                                if (iv.FieldType == typeof(int))
                                    iv.SetValue(current, (int)value);
                                else
                                    iv.SetValue(current, value);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // The try sits inside the loop, so a failure on one target is logged and the
                    // next target is still written.
                    Debug.LogWarning($"[UserSettingControl] ApplyToRuntimeField failed on '{fieldInfo.fieldPath}': {e.Message}");
                }
            }
        }

        protected static void ApplyBoolToRuntimeField(UserEditableFieldScanner.UserEditableFieldInfo fieldInfo, bool value)
        {
            if (fieldInfo.field == null) return;
            foreach (var target in GetTargets(fieldInfo))
            {
                try
                {
                    // No conversion is done: a field that cannot hold a bool throws and is logged.
                    fieldInfo.field.SetValue(target, value);
                }
                catch (Exception e)
                {
                    Debug.LogWarning($"[UserSettingControl] ApplyBoolToRuntimeField failed on '{fieldInfo.fieldPath}': {e.Message}");
                }
            }
        }

        protected static void ApplyEnumToRuntimeField(UserEditableFieldScanner.UserEditableFieldInfo fieldInfo, string enumName)
        {
            if (fieldInfo.field == null) return;
            try
            {
                // Parsed once for all targets. The match is case-sensitive, and an unknown name
                // throws into the outer catch, so no target is written.
                var val = Enum.Parse(fieldInfo.fieldType, enumName);
                foreach (var target in GetTargets(fieldInfo))
                {
                    try
                    {
                        fieldInfo.field.SetValue(target, val);
                    }
                    catch (Exception e)
                    {
                        Debug.LogWarning($"[UserSettingControl] ApplyEnumToRuntimeField failed on '{fieldInfo.fieldPath}': {e.Message}");
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning($"[UserSettingControl] ApplyEnumToRuntimeField parse failed '{enumName}': {e.Message}");
            }
        }

        private static object[] GetTargets(UserEditableFieldScanner.UserEditableFieldInfo fieldInfo)
        {
            // Order of preference: a non-empty allTargets, then the single targetObject, then an
            // empty array that makes the Apply loops do nothing.
            if (fieldInfo.allTargets != null && fieldInfo.allTargets.Length > 0)
                return fieldInfo.allTargets;
            if (fieldInfo.targetObject != null)
                return new object[] { fieldInfo.targetObject };
            return System.Array.Empty<object>();
        }
        #endregion
    }
}
