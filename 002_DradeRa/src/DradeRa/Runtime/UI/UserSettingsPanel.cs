/*
 * Settings panel that builds one row per user-editable field of a training module and animates
 * itself in and out. ShowModule gets the module's fields from the scanner and snapshots each
 * field's untouched value into its ValueOverride. It then lets the brain overlay stored constants
 * onto the runtime fields and instantiates a toggle, slider or dropdown per field, with group
 * headers between groups. Every spawned object gets a UserSettingSpawned marker, which is how the
 * next ShowModule finds and removes it. Row events are forwarded through the panel's own events,
 * and modules implementing ICustomSettingsProvider can append rows, headers and nested sections
 * through a SettingsControlContext.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using DradeRa.Runtime.UI.Controls;
using TMPro;
using UnityEngine;

namespace DradeRa.Runtime.UI
{
    /// <summary>
    /// Generic panel that builds and manages UserSettingControl instances
    /// based on [UserEditable] fields discovered by UserEditableFieldScanner.
    /// </summary>
    public class UserSettingsPanel : MonoBehaviour
    {
        [Header("References")]
        [SerializeField] private RectTransform panelRect;
        [SerializeField] private TMP_Text panelTitle;
        /// <summary>
        /// Parent for all generated rows; prefab-placed children under it survive repopulation.
        /// </summary>
        [SerializeField] private Transform contentParent;

        [Header("Control Prefabs")]
        [SerializeField] private UserSettingToggleControl togglePrefab;
        [SerializeField] private UserSettingSliderControl sliderPrefab;
        [SerializeField] private UserSettingDropdownControl dropdownPrefab;

        [Header("Group Header Prefab")]
        [SerializeField] private TMP_Text groupHeaderPrefab;

        [Header("Section Registry")]
        [SerializeField] private SectionEntry[] sectionPrefabs;

        [Header("Show Animation")]
        [SerializeField] private float animDuration = 0.2f;
        /// <summary>
        /// Uniform scale of the hidden panel; the show animation grows from it to 1.
        /// </summary>
        [SerializeField] private float scaleFrom = 0.85f;

        [Serializable]
        public struct SectionEntry
        {
            public string key;
            public GameObject prefab;
        }

        private DradeRa _brain;
        /// <summary>
        /// Running show or hide coroutine, stopped before a new one starts so two never animate at
        /// once.
        /// </summary>
        private Coroutine _slideCoroutine;
        /// <summary>
        /// Tracks the target state rather than a finished animation: it flips at the start of
        /// SlideIn or SlideOut.
        /// </summary>
        private bool _isVisible;
        private CanvasGroup _canvasGroup;

        /// <summary>
        /// Fires when any field value is changed by the user in this panel.
        /// </summary>
        public event Action OnValueChanged;

        /// <summary>Fires when any control's navigation state changes.</summary>
        public event Action OnNavigationChanged;

        private void Awake()
        {
            // Reuses an existing CanvasGroup or adds one, then starts fully transparent,
            // non-interactive and shrunk, which is the state AnimateIn starts from.
            _canvasGroup = GetComponent<CanvasGroup>();
            if (_canvasGroup == null)
                _canvasGroup = gameObject.AddComponent<CanvasGroup>();

            _canvasGroup.alpha = 0f;
            _canvasGroup.interactable = false;
            _canvasGroup.blocksRaycasts = false;
            transform.localScale = Vector3.one * scaleFrom;
        }

        /// <summary>
        /// Show the panel populated with the given module's [UserEditable] fields.
        /// </summary>
        public void ShowModule(DradeRa brain, TrainingModule module, int moduleIndex, string displayName)
        {
            _brain = brain;

            if (panelTitle != null)
                panelTitle.text = displayName;

            // Rebuilds rows on every call, including when the panel is already open; only the
            // slide-in is skipped then.
            PopulateControls(brain, module, moduleIndex);

            if (!_isVisible)
                SlideIn();
        }

        public void HidePanel()
        {
            if (_isVisible)
                SlideOut();
        }

        public void ForceHide()
        {
            // Unlike HidePanel, this snaps straight to the hidden state with no animation and
            // stops any running one, even if the panel already counts as hidden.
            _isVisible = false;
            if (_slideCoroutine != null)
            {
                StopCoroutine(_slideCoroutine);
                _slideCoroutine = null;
            }

            var cg = GetCanvasGroup();
            cg.alpha = 0f;
            transform.localScale = Vector3.one * scaleFrom;
            gameObject.SetActive(false);
        }

        #region Control Building

        private void PopulateControls(DradeRa brain, TrainingModule module, int moduleIndex)
        {
            // Destroy only previously spawned controls; keep any prefab-assembled children (labels, headers).
            for (int i = contentParent.childCount - 1; i >= 0; i--)
            {
                var child = contentParent.GetChild(i);
                if (child.GetComponent<UserSettingSpawned>() != null)
                    Destroy(child.gameObject);
            }

            var fields = UserEditableFieldScanner.GetUserEditableFields(brain, module, moduleIndex);

            // Step 1: Snapshot true defaults BEFORE brain overlays constants.
            // Only set defaultValue if it hasn't been captured yet (first panel open).
            // Once captured, this is the true unmodified default — never overwritten.
            foreach (var fieldInfo in fields)
            {
                // Creates the override on first use, in Constant mode and enabled, so every field
                // has a record before the brain injects values.
                var ov = EnsureOverride(brain, moduleIndex, fieldInfo.fieldPath);
                // This whole loop must finish before InjectValues below; in the other order the
                // defaults would record overlaid constants. A snapshot of an empty string leaves
                // defaultValue empty, so it is retried on the next open.
                if (string.IsNullOrEmpty(ov.defaultValue))
                {
                    ov.defaultValue = SnapshotFieldValueAsString(fieldInfo);
                }
            }

            // Step 2: Overlay brain constants onto runtime fields so the UI reads them.
            brain.InjectValues(module, moduleIndex, null, null);

            // Step 3: Instantiate a control for each field, with group headers between groups.
            string lastGroupHeader = null;
            foreach (var fieldInfo in fields)
            {
                // A header is emitted each time the group text changes to a non-empty value, so
                // groups A, A, none, A produce two A headers. A change to null or empty only
                // resets the tracking.
                if (fieldInfo.groupHeader != lastGroupHeader)
                {
                    lastGroupHeader = fieldInfo.groupHeader;
                    if (!string.IsNullOrEmpty(lastGroupHeader) && groupHeaderPrefab != null)
                    {
                        var header = Instantiate(groupHeaderPrefab, contentParent);
                        header.gameObject.AddComponent<UserSettingSpawned>();
                        header.text = lastGroupHeader;
                    }
                }

                var ov = EnsureOverride(brain, moduleIndex, fieldInfo.fieldPath);
                var control = CreateControl(fieldInfo, contentParent);
                // A field with no matching control type or prefab is skipped, but its override
                // record stays in the brain.
                if (control == null) continue;

                // The marker is what the cleanup loop at the top of this method looks for.
                control.gameObject.AddComponent<UserSettingSpawned>();
                control.Initialize(fieldInfo, ov);
                // The lambdas read the panel's events at invoke time, so subscribers added to the
                // panel later still hear row changes.
                control.OnValueChanged += () => OnValueChanged?.Invoke();
                control.OnNavigationChanged += () => OnNavigationChanged?.Invoke();
            }

            // Custom controls appended after the scanner-driven ones. Modules opt in
            // by implementing ICustomSettingsProvider.
            if (module is ICustomSettingsProvider provider)
            {
                // Custom rows are parented after all scanner rows, so they appear below them.
                provider.PopulateExtraControls(BuildContext(brain, moduleIndex, contentParent));
            }
        }

        /// <summary>
        /// Build the context handed to a module's ICustomSettingsProvider. Each call
        /// produces a fresh context whose Create* methods all parent into 'target' —
        /// CreateSection() returns a brand-new context parented under the new section,
        /// so chained section opens nest correctly.
        /// </summary>
        private SettingsControlContext BuildContext(DradeRa brain, int moduleIndex, Transform target)
        {
            Action<string> createHeader = headerText =>
            {
                // Silently skipped when no header prefab is assigned.
                if (groupHeaderPrefab == null) return;
                var header = Instantiate(groupHeaderPrefab, target);
                header.gameObject.AddComponent<UserSettingSpawned>();
                header.text = headerText;
            };

            // Overrides are found or created in the same brain list as the scanner rows, keyed by
            // module index and field path.
            Func<string, ValueOverride> ensureOverride = fieldPath => EnsureOverride(brain, moduleIndex, fieldPath);

            Action<UserEditableFieldScanner.UserEditableFieldInfo, ValueOverride> createControl =
                (fieldInfo, ov) =>
                {
                    var control = CreateControl(fieldInfo, target);
                    if (control == null) return;
                    control.gameObject.AddComponent<UserSettingSpawned>();
                    control.Initialize(fieldInfo, ov);
                    control.OnValueChanged += () => OnValueChanged?.Invoke();
                    control.OnNavigationChanged += () => OnNavigationChanged?.Invoke();
                };

            // Uses InitializeAsOverride with a label instead of scanned field info, and forwards
            // only OnValueChanged.
            Action<string, ValueOverride> createToggle = (label, ov) =>
            {
                if (togglePrefab == null) return;
                var toggle = Instantiate(togglePrefab, target);
                toggle.gameObject.AddComponent<UserSettingSpawned>();
                toggle.InitializeAsOverride(label, ov);
                toggle.OnValueChanged += () => OnValueChanged?.Invoke();
            };

            Func<string, string, string[], SettingsControlContext> createSection =
                (type, title, args) =>
                {
                    // Array.Find on this struct array returns a default SectionEntry when no key
                    // matches, and its null prefab triggers the flat fallback. Keys are compared
                    // with ==, so case matters.
                    var entry = Array.Find(sectionPrefabs, e => e.key == type);
                    if (entry.prefab == null)
                    {
                        Debug.LogWarning($">>> UserSettingsPanel: No section prefab registered for type '{type}' — controls will render flat.");
                        // A fresh context on the same target, so the provider keeps working but
                        // its controls land directly in the current parent.
                        return BuildContext(brain, moduleIndex, target);
                    }

                    var go = Instantiate(entry.prefab, target);
                    go.AddComponent<UserSettingSpawned>();
                    var section = go.GetComponent<IUserSettingSection>();
                    if (section == null)
                    {
                        Debug.LogWarning($">>> UserSettingsPanel: Prefab for '{type}' has no IUserSettingSection component.");
                        return BuildContext(brain, moduleIndex, target);
                    }

                    section.Init(title, args);
                    return BuildContext(brain, moduleIndex, section.GetContentParent());
                };

            Func<string, string, ValueOverride, SettingsControlContext> createToggleFoldout =
                (title, persistKey, ov) =>
                {
                    var entry = Array.Find(sectionPrefabs, e => e.key == "togglefoldout");
                    if (entry.prefab == null)
                    {
                        // Fallback: prefab not wired up in the Inspector — render a plain foldout.
                        Debug.LogWarning(">>> UserSettingsPanel: No 'togglefoldout' prefab registered — falling back to plain foldout.");
                        // Falls back through CreateSection with the foldout key and persistKey as
                        // its only argument, so a registered foldout prefab still groups the
                        // controls, just without a toggle.
                        return BuildContext(brain, moduleIndex, target)
                            .CreateSection("foldout", title, new[] { persistKey });
                    }

                    var go = Instantiate(entry.prefab, target);
                    go.AddComponent<UserSettingSpawned>();
                    var section = go.GetComponent<IUserSettingToggleSection>();
                    if (section == null)
                    {
                        Debug.LogWarning(">>> UserSettingsPanel: 'togglefoldout' prefab has no IUserSettingToggleSection component — falling back.");
                        return BuildContext(brain, moduleIndex, target)
                            .CreateSection("foldout", title, new[] { persistKey });
                    }

                    section.Init(title, new[] { persistKey });
                    // Binds the override to the header toggle and raises the panel's
                    // OnValueChanged when it changes.
                    section.BindToggle(ov, () => OnValueChanged?.Invoke());

                    return BuildContext(brain, moduleIndex, section.GetContentParent());
                };

            return new SettingsControlContext(brain, moduleIndex,
                createHeader, ensureOverride, createControl, createToggle, createSection, createToggleFoldout);
        }

        private UserSettingControlBase CreateControl(UserEditableFieldScanner.UserEditableFieldInfo fieldInfo, Transform parent)
        {
            var fieldType = fieldInfo.fieldType;

            // Checked first, so an int field carrying TemplateSelectorAttribute gets a dropdown
            // instead of a slider.
            if (fieldInfo.field.GetCustomAttribute<TemplateSelectorAttribute>() != null)
            {
                // A missing prefab yields null, which callers skip without logging.
                if (dropdownPrefab == null) return null;
                return Instantiate(dropdownPrefab, parent);
            }

            if (fieldType == typeof(bool))
            {
                if (togglePrefab == null) return null;
                return Instantiate(togglePrefab, parent);
            }

            if (fieldType.IsEnum)
            {
                if (dropdownPrefab == null) return null;
                return Instantiate(dropdownPrefab, parent);
            }

            // Covers int, float and wrapper types exposing a public int or float initialValue; for
            // wrappers, ApplyToRuntimeField writes into that inner field.
            if (IsNumericType(fieldType))
            {
                if (sliderPrefab == null) return null;
                return Instantiate(sliderPrefab, parent);
            }

            if (fieldType == typeof(OptionalInt) || fieldType == typeof(OptionalFloat))
            {
                if (sliderPrefab == null) return null;
                return Instantiate(sliderPrefab, parent);
            }

            Debug.LogWarning($"[UserSettingsPanel] No control for field type {fieldType.Name} on '{fieldInfo.fieldPath}'");
            return null;
        }

        #endregion

        #region Helpers

        private static bool IsNumericType(Type t)
        {
            // A class with a public float initialValue counts as numeric; a private or static
            // initialValue does not.
            if (t == typeof(int) || t == typeof(float)) return true;
            var iv = t.GetField("initialValue", BindingFlags.Instance | BindingFlags.Public);
            return iv != null && (iv.FieldType == typeof(int) || iv.FieldType == typeof(float));
        }

        /// <summary>
        /// Read the current value of a field/property and return it as an invariant-culture string.
        /// Called before brain constants are overlaid, so reads true defaults.
        /// </summary>
        private static string SnapshotFieldValueAsString(UserEditableFieldScanner.UserEditableFieldInfo fi)
        {
            try
            {
                // Reads from targetObject only; any reflection or cast failure falls through to
                // the empty result.
                var val = fi.field.GetValue(fi.targetObject);
                if (val == null) return "";
                var ft = fi.fieldType;
                if (ft == typeof(int)) return ((int)val).ToString();
                if (ft == typeof(float)) return ((float)val).ToString("G");
                if (ft == typeof(bool)) return val.ToString();
                if (ft.IsEnum) return val.ToString();
                // Only the inner value is kept; the enabled flag is not part of the snapshot.
                if (ft == typeof(OptionalInt)) { var oi = (OptionalInt)val; return oi.value.ToString(); }
                if (ft == typeof(OptionalFloat)) { var of = (OptionalFloat)val; return of.value.ToString("G"); }
                var iv = ft.GetField("initialValue", BindingFlags.Instance | BindingFlags.Public);
                if (iv != null) { var ivVal = iv.GetValue(val); return ivVal?.ToString() ?? ""; }
            }
            catch { }
            return "";
        }

        private static ValueOverride EnsureOverride(DradeRa brain, int moduleIndex, string fieldPath)
        {
            // Linear search by module index and field path. The first match wins, so a duplicate
            // entry later in the list is never returned.
            var existing = brain.valueOverrides.Find(o => o.moduleIndex == moduleIndex && o.fieldName == fieldPath);
            if (existing != null) return existing;

            var ov = new ValueOverride
            {
                moduleIndex = moduleIndex,
                fieldName = fieldPath,
                mode = ValueOverride.Mode.Constant,
                isEnabled = true
            };
            brain.valueOverrides.Add(ov);
            return ov;
        }

        private CanvasGroup GetCanvasGroup()
        {
            // The lazy lookup lets ForceHide and the animations work even when Awake has not run
            // yet, for example on an object that was never active.
            if (_canvasGroup == null)
            {
                _canvasGroup = GetComponent<CanvasGroup>();
                if (_canvasGroup == null)
                    _canvasGroup = gameObject.AddComponent<CanvasGroup>();
            }
            return _canvasGroup;
        }

        #endregion

        #region Animation

        private void SlideIn()
        {
            _isVisible = true;
            // Activated before StartCoroutine, because Unity cannot start a coroutine on an
            // inactive GameObject.
            gameObject.SetActive(true);
            // Stopping the previous coroutine keeps a half-finished hide from deactivating the
            // panel after it was shown again.
            if (_slideCoroutine != null) StopCoroutine(_slideCoroutine);
            _slideCoroutine = StartCoroutine(AnimateIn());
        }

        private void SlideOut()
        {
            _isVisible = false;
            // A half-finished show would otherwise re-enable input when it ends.
            if (_slideCoroutine != null) StopCoroutine(_slideCoroutine);
            _slideCoroutine = StartCoroutine(AnimateOut());
        }

        private IEnumerator AnimateIn()
        {
            var cg = GetCanvasGroup();
            float elapsed = 0f;
            // Unscaled time keeps the animation running while Time.timeScale is 0. A zero or
            // negative duration skips the loop and jumps straight to the final state.
            while (elapsed < animDuration)
            {
                elapsed += Time.unscaledDeltaTime;
                float t = Mathf.Clamp01(elapsed / animDuration);
                // Example with t = 0.5: 1 − 0.5³ = 0.875, so alpha is 0.875 and scale is 0.85 +
                // 0.15 × 0.875 ≈ 0.981 with the default scaleFrom.
                t = 1f - (1f - t) * (1f - t) * (1f - t); // ease out cubic

                cg.alpha = t;
                transform.localScale = Vector3.one * Mathf.LerpUnclamped(scaleFrom, 1f, t);
                yield return null;
            }

            cg.alpha = 1f;
            // Input is enabled only after the fade finishes.
            cg.interactable = true;
            cg.blocksRaycasts = true;
            transform.localScale = Vector3.one;
        }

        private IEnumerator AnimateOut()
        {
            var cg = GetCanvasGroup();
            // Input is blocked first, so the fading panel takes no clicks.
            cg.interactable = false;
            cg.blocksRaycasts = false;

            float elapsed = 0f;
            while (elapsed < animDuration)
            {
                elapsed += Time.unscaledDeltaTime;
                float t = Mathf.Clamp01(elapsed / animDuration);
                t = 1f - (1f - t) * (1f - t) * (1f - t);

                cg.alpha = 1f - t;
                transform.localScale = Vector3.one * Mathf.LerpUnclamped(1f, scaleFrom, t);
                yield return null;
            }

            cg.alpha = 0f;
            transform.localScale = Vector3.one * scaleFrom;
            // The panel ends inactive, so the next SlideIn must reactivate it.
            gameObject.SetActive(false);
        }

        #endregion
    }
}
