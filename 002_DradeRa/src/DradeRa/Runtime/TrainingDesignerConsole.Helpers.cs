/*
 * Builds and styles the UI Toolkit parts of the training designer console, resolves reflected
 * fields of brain modules by dotted path, and computes preview and upload values for designed
 * fields. The _snapshotTimes array is the shared state that ties these together: snapshot rows
 * edit it, GetSnapshotIndexForTime searches it, and ComputePreview and BuildUploadEntry evaluate
 * values at its times. Clicking a snapshot row sets _currentPreviewTime and runs every preview
 * refresh callback, so previews recompute against the new time. For upload, ComputeUploadEntries
 * picks the Firestore-mode overrides, keeps the first override for each key, looks up its
 * FieldDesignConfig and hands it to BuildUploadEntry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UIElements;

namespace DradeRa.Runtime
{
    public partial class TrainingDesignerConsole : MonoBehaviour
    {
        /// <summary>
        /// Builds one row of the snapshot list: a numbered badge, an editable time in seconds, and
        /// a bottom divider on every row except the last. The row both edits _snapshotTimes[index]
        /// and acts as a button that previews that time.
        /// </summary>
        VisualElement BuildSnapshotRow(int index, bool isLast = false)
        {
            var wrapper = new VisualElement();
            wrapper.style.flexDirection = FlexDirection.Row;
            wrapper.style.alignItems = Align.Center;
            wrapper.style.paddingLeft = wrapper.style.paddingRight = 10;
            wrapper.style.paddingTop = wrapper.style.paddingBottom = 7;
            if (!isLast) { wrapper.style.borderBottomWidth = 1; wrapper.style.borderBottomColor = new StyleColor(P.Border); }

            // Clicking the row previews this snapshot
            wrapper.RegisterCallback<ClickEvent>(_ =>
            {
                // The preview time is read when the click happens, so it reflects any edit
                // committed in this row's text field.
                _currentPreviewTime = _snapshotTimes[index];
                if (_previewTimeField != null)
                    _previewTimeField.value = _snapshotTimes[index].ToString("G0");
                foreach (var cb in _previewRefreshCallbacks) cb?.Invoke();
            });
            var badge = new Label((index + 1).ToString());
            badge.style.fontSize = 10; badge.style.unityFontStyleAndWeight = FontStyle.Bold;
            badge.style.color = new StyleColor(P.TextDim);
            badge.style.backgroundColor = new StyleColor(P.BgRow);
            badge.style.width = 20; badge.style.height = 20;
            badge.style.unityTextAlign = TextAnchor.MiddleCenter;
            badge.style.marginRight = 8; badge.style.flexShrink = 0;
            Radius(badge, 10);
            wrapper.Add(badge);

            var atLabel = new Label("at"); atLabel.style.fontSize = 9; atLabel.style.color = new StyleColor(P.TextDim); atLabel.style.marginRight = 5;
            wrapper.Add(atLabel);

            // isDelayed means the change callback fires only when the edit is committed, not on
            // every keystroke.
            var timeField = new TextField { value = _snapshotTimes[index].ToString("G0"), isDelayed = true };
            timeField.style.flexGrow = 1; timeField.style.minWidth = 34; timeField.style.height = 26;
            StyleInput(timeField);
            int captured = index;
            // The field is registered by index so other code can reach this row's text field
            // later.
            _snapshotTimeFields[captured] = timeField;
            timeField.RegisterValueChangedCallback(evt =>
            {
                // Input is parsed with the invariant culture, so "2.5" is accepted whatever the
                // system locale is; text that does not parse is ignored and the stored time is
                // left unchanged.
                if (float.TryParse(evt.newValue, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float t))
                    _snapshotTimes[captured] = t;
            });
            wrapper.Add(timeField);

            var sLabel = new Label("s"); sLabel.style.fontSize = 10; sLabel.style.color = new StyleColor(P.TextDim); sLabel.style.marginLeft = 4;
            wrapper.Add(sLabel);
            return wrapper;
        }
        /// <summary>
        /// Walks a dotted path such as "stats.items.2.speed" from root and returns the FieldInfo of
        /// the last named segment, or null if any named segment is not found. Numeric segments
        /// index into an IList; when the path ends in an index, the FieldInfo returned is the list
        /// field's. Live values are followed where they exist, so a field declared on a runtime
        /// subtype is found; once a value is null or an index is out of range, the walk goes on
        /// through declared types only.
        /// </summary>
        FieldInfo GetNestedFieldInfo(object root, string dotPath)
        {
            if (root == null || string.IsNullOrEmpty(dotPath)) return null;
            var parts = dotPath.Split('.');
            object current = root;
            Type type = root.GetType();
            FieldInfo fi = null;
            foreach (string part in parts)
            {
                // The type becomes null after indexing into something that is neither an array nor
                // generic, and then no further segment can be resolved.
                if (type == null) return null;
                if (int.TryParse(part, out int idx))
                {
                    if (current is System.Collections.IList list && idx >= 0 && idx < list.Count)
                    {
                        current = list[idx];
                        // The runtime type of the element is preferred, and the array element type
                        // or first generic argument is used when the element is null.
                        type = current?.GetType() ?? (type.IsArray ? type.GetElementType() : (type.IsGenericType ? type.GetGenericArguments()[0] : null));
                    }
                    else
                    {
                        type = type.IsArray ? type.GetElementType() : (type.IsGenericType ? type.GetGenericArguments()[0] : null);
                        current = null;
                    }
                    continue;
                }

                fi = null;
                // Each class in the hierarchy is searched with DeclaredOnly, so private fields on
                // base classes are found too; the search stops before UnityEngine.Object and does
                // not look at its fields.
                for (var t = type; t != null && t != typeof(UnityEngine.Object); t = t.BaseType)
                {
                    fi = t.GetField(part, BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                    if (fi != null) break;
                }
                if (fi == null) return null;
                if (current != null)
                {
                    current = fi.GetValue(current);
                    type = current?.GetType() ?? fi.FieldType;
                }
                else type = fi.FieldType;
            }
            return fi;
        }
        // Returns the System.Type of the field a ValueOverride points at, or string when it cannot be resolved.
        Type GetFieldType(ValueOverride ov, DradeRa brain = null)
        {
            // With no brain argument the console's own _brain is used; an out-of-range module
            // index, a null module or an unresolved path each fall back to string.
            if (brain == null) brain = _brain;
            if (brain?.Modules == null || ov.moduleIndex < 0 || ov.moduleIndex >= brain.Modules.Count)
                return typeof(string);
            var module = brain.Modules[ov.moduleIndex];
            if (module == null) return typeof(string);
            var fi = GetNestedFieldInfo(module, ov.fieldName);
            if (fi == null) return typeof(string);
            return fi.FieldType;
        }

        // Returns the [BrainValue] description for the field a ValueOverride targets, or null if none attached.
        // Handles nested paths through GetNestedFieldInfo.
        string GetBrainValueDescription(ValueOverride ov, DradeRa brain = null)
        {
            // The same module bounds checks as GetFieldType apply; any failure yields null rather
            // than throwing.
            if (brain == null) brain = _brain;
            if (brain?.Modules == null || ov.moduleIndex < 0 || ov.moduleIndex >= brain.Modules.Count) return null;
            var module = brain.Modules[ov.moduleIndex];
            if (module == null) return null;
            var fi = GetNestedFieldInfo(module, ov.fieldName);
            if (fi == null) return null;
            var bv = fi.GetCustomAttribute<BrainValueAttribute>();
            return bv?.Description;
        }

        // Shows the tooltip label positioned below the hovered element on mouse-enter,
        // hides it again on mouse-leave. No-op when text is empty or the tooltip element is missing.
        void AttachTooltip(VisualElement el, string text)
        {
            if (string.IsNullOrEmpty(text) || _tooltipEl == null) return;
            el.RegisterCallback<MouseEnterEvent>(_ =>
            {
                // One shared tooltip element serves every attached element: the text is replaced
                // on each enter, and the position is taken from the hovered element's world
                // bounds, 4 pixels below its bottom edge.
                _tooltipEl.Q<Label>("tooltip-text").text = text;
                _tooltipEl.style.display = DisplayStyle.Flex;
                var wb = el.worldBound;
                _tooltipEl.style.left = wb.x;
                _tooltipEl.style.top = wb.yMax + 4;
            });
            el.RegisterCallback<MouseLeaveEvent>(_ =>
            {
                _tooltipEl.style.display = DisplayStyle.None;
            });
        }
        /// <summary>
        /// Maps a field type to the editor kind used for its input. Order matters: bool and the
        /// four primitive numeric types are checked first, then names. A type starting with
        /// "Optional" is Numeric only if its name also contains "Int" or "Float"; otherwise it
        /// falls through, so "OptionalBool" ends up as Text unless it is an enum or contains
        /// "Logaritmic".
        /// </summary>
        static ValueKind GetValueKind(Type t)
        {
            if (t == null) return ValueKind.Text;
            if (t == typeof(bool)) return ValueKind.Boolean;
            if (t == typeof(int) || t == typeof(float) || t == typeof(double) || t == typeof(long)) return ValueKind.Numeric;
            // Designer-API wrappers, recognised by naming convention
            if (t.Name.StartsWith("Optional")) { if (t.Name.Contains("Int") || t.Name.Contains("Float")) return ValueKind.Numeric; }
            if (t.Name.Contains("Logaritmic")) return ValueKind.Numeric;
            if (t.IsEnum) return ValueKind.Dropdown;
            return ValueKind.Text;
        }
        static Label ScalingLabel(string text) => new Label(text)
        {
            style = { fontSize = 10, color = new StyleColor(P.TextDim), marginLeft = 4, marginRight = 3 }
        };
        static void Radius(VisualElement el, float r)
        {
            el.style.borderTopLeftRadius = el.style.borderTopRightRadius = el.style.borderBottomLeftRadius = el.style.borderBottomRightRadius = r;
        }
        static void NoBorder(VisualElement el)
        {
            el.style.borderTopWidth = el.style.borderBottomWidth = el.style.borderLeftWidth = el.style.borderRightWidth = 0f;
        }
        static void ApplyBorder(VisualElement el, Color color)
        {
            var sc = new StyleColor(color);
            el.style.borderTopColor = el.style.borderBottomColor = el.style.borderLeftColor = el.style.borderRightColor = sc;
            el.style.borderTopWidth = el.style.borderBottomWidth = el.style.borderLeftWidth = el.style.borderRightWidth = 1f;
        }
        /// <summary>
        /// The styling is applied when the view attaches to a panel, and each inner part is found
        /// by USS class name and skipped if absent. The step buttons are hidden, the track and
        /// thumb are recoloured and rounded, and the thumb changes colour on hover, press and
        /// release.
        /// </summary>
        static void StyleScrollView(ScrollView sv)
        {
            sv.RegisterCallback<AttachToPanelEvent>(_ =>
            {
                foreach (var name in new[] { "unity-scroller__high-button", "unity-scroller__low-button" })
                {
                    var btn = sv.Q(className: name);
                    if (btn != null) btn.style.display = DisplayStyle.None;
                }
                var vScroller = sv.Q(className: "unity-scroller--vertical");
                if (vScroller != null)
                {
                    vScroller.style.backgroundColor = new StyleColor(P.BgSurface);
                    vScroller.style.width = 14;
                    NoBorder(vScroller);
                }
                var tracker = sv.Q(className: "unity-base-slider__tracker");
                if (tracker != null)
                {
                    tracker.style.backgroundColor = new StyleColor(new Color(0.14f, 0.15f, 0.18f));
                    tracker.style.width = 14;
                    Radius(tracker, 7);
                    NoBorder(tracker);
                }
                var thumb = sv.Q(className: "unity-base-slider__dragger");
                if (thumb != null)
                {
                    thumb.style.backgroundColor = new StyleColor(P.TextDim);
                    NoBorder(thumb);
                    Radius(thumb, 5);
                    thumb.style.width = 10; thumb.style.left = 2;
                    thumb.RegisterCallback<PointerEnterEvent>(_ => thumb.style.backgroundColor = new StyleColor(P.TextSecondary));
                    thumb.RegisterCallback<PointerLeaveEvent>(_ => thumb.style.backgroundColor = new StyleColor(P.TextDim));
                    thumb.RegisterCallback<PointerDownEvent>(_ => thumb.style.backgroundColor = new StyleColor(P.Accent));
                    thumb.RegisterCallback<PointerUpEvent>(_ => thumb.style.backgroundColor = new StyleColor(P.TextSecondary));
                }
                var viewport = sv.Q(className: "unity-scroll-view__content-viewport");
                if (viewport != null) NoBorder(viewport);
            });
        }
        /// <summary>
        /// The outer field gets the border and background, while the inner input element gets its
        /// background image removed and its tint made transparent so the field's own colour shows
        /// through. The two input class names are tried in turn, and styling stops if neither is
        /// found.
        /// </summary>
        static void StyleInput(TextField tf)
        {
            tf.style.backgroundColor = new StyleColor(P.BgInput);
            Radius(tf, 3);
            tf.style.borderTopColor = tf.style.borderBottomColor = tf.style.borderLeftColor = tf.style.borderRightColor = new StyleColor(P.Border);
            tf.style.borderTopWidth = tf.style.borderBottomWidth = tf.style.borderLeftWidth = tf.style.borderRightWidth = 1;
            tf.RegisterCallback<AttachToPanelEvent>(_ =>
            {
                var inputEl = tf.Q(className: "unity-base-text-field__input") ?? tf.Q(className: "unity-text-field__input");
                if (inputEl == null) return;
                inputEl.style.backgroundColor = new StyleColor(P.BgInput);
                inputEl.style.unityBackgroundImageTintColor = new StyleColor(Color.clear);
                inputEl.style.backgroundImage = new StyleBackground(StyleKeyword.None);
                inputEl.style.color = new StyleColor(P.TextPrimary);
                inputEl.style.borderTopWidth = inputEl.style.borderBottomWidth = inputEl.style.borderLeftWidth = inputEl.style.borderRightWidth = 0;
                inputEl.style.paddingTop = inputEl.style.paddingBottom = 0;
                inputEl.style.paddingLeft = inputEl.style.paddingRight = 4;
                inputEl.style.unitySliceLeft = inputEl.style.unitySliceRight = inputEl.style.unitySliceTop = inputEl.style.unitySliceBottom = 0;
                inputEl.style.overflow = Overflow.Hidden;
                Radius(inputEl, 3);
            });
        }
        /// <summary>
        /// The inner popup input is made transparent so the outer element's background and border
        /// are what show; up to three class names are tried, and the arrow is tinted only if one of
        /// its two class names matches.
        /// </summary>
        static void StyleDropdown(VisualElement dd)
        {
            dd.style.backgroundColor = new StyleColor(P.BgInput);
            Radius(dd, 3);
            dd.style.borderTopColor = dd.style.borderBottomColor = dd.style.borderLeftColor = dd.style.borderRightColor = new StyleColor(P.Border);
            dd.style.borderTopWidth = dd.style.borderBottomWidth = dd.style.borderLeftWidth = dd.style.borderRightWidth = 1;
            dd.RegisterCallback<AttachToPanelEvent>(_ =>
            {
                var inp = dd.Q(className: "unity-base-popup-field__input") ?? dd.Q(className: "unity-popup-field__input") ?? dd.Q(className: "unity-base-field__input");
                if (inp != null)
                {
                    inp.style.backgroundColor = new StyleColor(Color.clear);
                    inp.style.unityBackgroundImageTintColor = new StyleColor(Color.clear);
                    inp.style.backgroundImage = new StyleBackground(StyleKeyword.None);
                    inp.style.color = new StyleColor(P.TextPrimary);
                    inp.style.borderTopWidth = inp.style.borderBottomWidth = inp.style.borderLeftWidth = inp.style.borderRightWidth = 0;
                    inp.style.paddingTop = inp.style.paddingBottom = 0;
                    inp.style.paddingLeft = inp.style.paddingRight = 4;
                }
                var ar = dd.Q(className: "unity-base-popup-field__arrow") ?? dd.Q(className: "unity-popup-field__arrow");
                if (ar != null) ar.style.unityBackgroundImageTintColor = new StyleColor(P.TextSecondary);
            });
        }
        /// <summary>
        /// Linear search for the snapshot whose time is closest to the given time. The strict
        /// comparison makes ties go to the lower index: with times [0, 10, 20] and time 15, indices
        /// 1 and 2 are both 5 away and 1 is returned. An empty array returns 0.
        /// </summary>
        int GetSnapshotIndexForTime(float time)
        {
            int nearest = 0;
            float dist = float.MaxValue;
            for (int i = 0; i < _snapshotTimes.Length; i++)
            {
                float d = System.Math.Abs(_snapshotTimes[i] - time);
                if (d < dist) { dist = d; nearest = i; }
            }
            return nearest;
        }

        // Returns what this field will be at the current preview time — either the constant value or the nearest level
        string ComputePreview(FieldDesignConfig config, ValueKind kind)
        {
            // An empty constant shows the placeholder dash instead of a blank.
            if (config.isConstant)
                return !string.IsNullOrEmpty(config.constantValue) ? config.constantValue : "—";

            // Linear fields are computed from the log-time formula instead of a snapshot level.
            if (kind == ValueKind.Numeric)
            {
                // The time is clamped to at least 1 before the log, and the result is shown with
                // up to four significant digits. For example, initial 5, scaling 2, logConstant 1
                // at time 91 gives 5 + 2 * (log10(100) - 1) = 7.
                float t = Mathf.Max(1f, _currentPreviewTime);
                float val = config.initial + config.scaling * (Mathf.Log10(t + 9f) - config.logConstant);
                return val.ToString("G4");
            }

            // Other kinds show the level stored for the nearest snapshot, so levelValues must have
            // an entry for each snapshot index.
            int idx = GetSnapshotIndexForTime(_currentPreviewTime);
            string value = config.levelValues[idx] ?? "";
            return !string.IsNullOrEmpty(value) ? value : "—";
        }
        /// <summary>
        /// Collects the upload list from the main brain's Firestore-mode overrides, then from the
        /// survival brain's overrides, or from the synthetic survival fields when there is no
        /// survival brain. A shared set of keys drops later duplicates, so a key present on both
        /// brains is uploaded once with the main brain's settings. Overrides with an empty key or
        /// with no entry in _fieldConfigs are skipped.
        /// </summary>
        List<UploadEntry> ComputeUploadEntries()
        {
            var entries = new List<UploadEntry>();
            if (_brain?.valueOverrides == null) return entries;

            var seen = new HashSet<string>();
            foreach (var ov in _brain.valueOverrides.Where(o => o.mode == ValueOverride.Mode.Firestore))
            {
                string key = ov.firestoreKey;
                if (string.IsNullOrEmpty(key) || !seen.Add(key)) continue;
                if (!_fieldConfigs.TryGetValue(ov.UniqueKey, out var config)) continue;
                // A key missing from _scopeMap leaves keyScope at its default value; survival
                // entries below always get SurvivalOnly.
                _scopeMap.TryGetValue(key, out var keyScope);
                entries.Add(BuildUploadEntry(ov, key, config, keyScope));
            }
            if (_survivalBrain?.valueOverrides != null)
            {
                foreach (var ov in _survivalBrain.valueOverrides.Where(o => o.mode == ValueOverride.Mode.Firestore))
                {
                    string key = ov.firestoreKey;
                    if (string.IsNullOrEmpty(key) || !seen.Add(key)) continue;
                    if (!_fieldConfigs.TryGetValue(ov.UniqueKey, out var config)) continue;
                    entries.Add(BuildUploadEntry(ov, key, config, KeyScope.SurvivalOnly));
                }
            }
            else
            {
                foreach (var (_, ov) in _syntheticSurvivalFields)
                {
                    string key = ov.firestoreKey;
                    if (string.IsNullOrEmpty(key) || !seen.Add(key)) continue;
                    if (!_fieldConfigs.TryGetValue(ov.UniqueKey, out var config)) continue;
                    entries.Add(BuildUploadEntry(ov, key, config, KeyScope.SurvivalOnly));
                }
            }
            return entries;
        }
        /// <summary>
        /// Evaluates the field at the first ten snapshot times, so _snapshotTimes needs at least
        /// ten entries. For constant or non-numeric fields every slot holds the parsed constant,
        /// and a constant that does not parse yields 0. Numeric fields use the same log formula as
        /// ComputePreview: at time 0 the clamp to 1 gives log10(10) = 1, so the value is initial +
        /// scaling * (1 - logConstant).
        /// </summary>
        UploadEntry BuildUploadEntry(ValueOverride ov, string key, FieldDesignConfig config, KeyScope scope)
        {
            float[] cv = new float[10];
            for (int i = 0; i < 10; i++)
            {
                if (config.isConstant || config.kind != ValueKind.Numeric)
                {
                    float.TryParse(config.constantValue, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out cv[i]);
                }
                else
                {
                    float t = Mathf.Max(1f, _snapshotTimes[i]);
                    cv[i] = config.initial + config.scaling * (Mathf.Log10(t + 9f) - config.logConstant);
                }
            }
            return new UploadEntry
            {
                displayName = !string.IsNullOrEmpty(key) ? key : ov.fieldName,
                firestoreKey = key,
                firestoreBucket = config.firestoreBucket,
                config = config,
                computed = cv,
                scope = scope,
                isIntField = config.isIntField
            };
        }
    }
}
