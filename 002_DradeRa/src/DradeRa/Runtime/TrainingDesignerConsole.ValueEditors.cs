/*
 * Loads a field's design values from the per-level Firestore maps (_firestoreData, keyed by level
 * 1 to 10) and the survival map (_survivalData) into a FieldDesignConfig. It picks explicit log
 * parameters, a single constant, or a log curve fitted to the per-level values. It then builds UI
 * Toolkit editors that write user edits straight back into that same config and call onChanged
 * after each change. _scopeMap decides which sub-map a key is read from. The right panel lays out
 * ten snapshot rows, one per level.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;

namespace DradeRa.Runtime
{
    public partial class TrainingDesignerConsole : MonoBehaviour
    {
        // ── Firestore prefill ────────────────────────────────────────────────────
        private void PreFillConfigFromFirestore(string firestoreKey, FieldDesignConfig config, ValueKind kind)
        {
            // && binds tighter than ||, so this returns when both sources are empty, or when the
            // key is empty regardless of the data.
            if (_firestoreData.Count == 0 && _survivalData.Count == 0 || string.IsNullOrEmpty(firestoreKey))
                return;

            // A key absent from _scopeMap leaves keyScope at the enum's default value and is then
            // handled by whichever branch that value matches.
            _scopeMap.TryGetValue(firestoreKey, out var keyScope);

            if (kind == ValueKind.Numeric)
            {
                // Chooses the map searched for explicit parameters: the Survival sub-map for
                // survival-only keys, the Training sub-map for training-only keys, otherwise the
                // whole survival map when it has entries.
                Dictionary<string, object> survivalMap = null;
                if (keyScope == KeyScope.SurvivalOnly)
                    survivalMap = GetSurvivalSubMap("Survival");
                else if (keyScope == KeyScope.TrainingOnly)
                    survivalMap = GetSurvivalSubMap("Training") ?? GetTrainingSubMap(1, "Training");
                else
                {
                    if (_survivalData.Count > 0) survivalMap = _survivalData;
                }

                // If no survival-side map was found, the full level-1 map is searched instead.
                if (survivalMap == null && _firestoreData.TryGetValue(1, out var lv1Full))
                    survivalMap = lv1Full;

                if (survivalMap != null)
                {
                    // explicit params: {Base}InitialValue / {Base}ScalingFactor / {Base}ConstantValue
                    var initStr = FindValueInData(firestoreKey + "InitialValue", survivalMap, out var initBucket);
                    // Only the presence of {key}InitialValue selects the explicit format.
                    // ScalingFactor and ConstantValue are optional, and a missing or unparsable
                    // one leaves that config field unchanged.
                    if (!string.IsNullOrEmpty(initStr))
                    {
                        config.isConstant = false;
                        config.firestoreFormat = FirestoreFormat.ExplicitParams;
                        // The bucket comes from the InitialValue lookup only: null when the value
                        // sat at the top level, otherwise the name of the nested map that held it.
                        config.firestoreBucket = initBucket;
                        if (float.TryParse(initStr, NumberStyles.Float, CultureInfo.InvariantCulture, out var iv)) config.initial = iv;
                        if (float.TryParse(FindValueInData(firestoreKey + "ScalingFactor", survivalMap), NumberStyles.Float, CultureInfo.InvariantCulture, out var sv)) config.scaling = sv;
                        if (float.TryParse(FindValueInData(firestoreKey + "ConstantValue", survivalMap), NumberStyles.Float, CultureInfo.InvariantCulture, out var cv)) config.logConstant = cv;
                        // Returning here skips the survival-only and per-level logic entirely.
                        return;
                    }
                }

                // Survival 専用キーは定数値のみを読み込む
                if (keyScope == KeyScope.SurvivalOnly)
                {
                    // If nothing is found, the config keeps its previous values, but the method
                    // still returns, so survival-only keys never reach the per-level fit.
                    var survivalData = GetSurvivalSubMap("Survival") ?? _survivalData;
                    var sConst = FindValueInData(firestoreKey, survivalData, out var sBucket);
                    if (!string.IsNullOrEmpty(sConst))
                    {
                        config.isConstant = true;
                        config.constantValue = sConst;
                        config.firestoreBucket = sBucket;
                    }
                    return;
                }

                // フォールバック：各レベルの恒久値から対数パラメータをフィット
                if (_survivalBrain == null)
                {
                    // Without _survivalBrain, the per-level fit is skipped: the config becomes
                    // constant with the level-1 value, or "" when level 1 is missing or lacks the
                    // key.
                    if (_firestoreData.TryGetValue(1, out var lv1))
                    {
                        var trainingMapLv1 = (keyScope == KeyScope.TrainingOnly) ? (GetTrainingSubMap(1, "Training") ?? lv1) : lv1;
                        config.constantValue = FindValueInData(firestoreKey, trainingMapLv1, out var lv1Bucket) ?? "";
                        config.firestoreBucket = lv1Bucket;
                    }
                    config.isConstant = true;
                    return;
                }

                // レベル 1〜10 の値を収集
                var snaps = new string[10];
                // snaps[i] holds level i+1. A level absent from _firestoreData stays null, while a
                // present level without the key gets "".
                for (int i = 0; i < 10; i++)
                {
                    if (_firestoreData.TryGetValue(i + 1, out var levelData))
                    {
                        var trainingLevelMap = (keyScope == KeyScope.TrainingOnly) ? (GetTrainingSubMap(i + 1, "Training") ?? levelData) : levelData;
                        snaps[i] = FindValueInData(firestoreKey, trainingLevelMap, out var bucket) ?? "";
                        // The bucket is recorded only from level 1 and only if no earlier step set
                        // one.
                        if (i == 0 && config.firestoreBucket == null) config.firestoreBucket = bucket;
                        // Shared keys that are empty in a level's main map are retried in that
                        // level's Training sub-map.
                        if (string.IsNullOrEmpty(snaps[i]) && keyScope == KeyScope.Shared)
                        {
                            var tMap = GetTrainingSubMap(i + 1, "Training");
                            if (tMap != null)
                            {
                                snaps[i] = FindValueInData(firestoreKey, tMap, out var tBucket) ?? "";
                                if (i == 0 && config.firestoreBucket == null && !string.IsNullOrEmpty(snaps[i])) config.firestoreBucket = tBucket;
                            }
                        }
                    }
                }
                // levelValues must have room for ten entries, or this throws.
                for (int i = 0; i < 10; i++)
                    config.levelValues[i] = snaps[i];
                // constantValue mirrors level 1, so it is null when level 1 is missing.
                config.constantValue = snaps[0];

                // 全レベルが同一値なら定数として扱う
                if (!string.IsNullOrEmpty(snaps[0]) && snaps.All(s => s == snaps[0]))
                {
                    config.isConstant = true;
                    return;
                }

                // 対数フィット
                FitLogParamsFromLevelValues(config, snaps);

                // スケーリングがほぼ 0 なら定数モードで表示する
                if (Mathf.Abs(config.scaling) < 0.01f)
                    config.isConstant = true;
            }
            else
            {
                // bool / enum は常に定数モード
                config.isConstant = true;
                if (keyScope == KeyScope.SurvivalOnly)
                {
                    var survivalData = GetSurvivalSubMap("Survival") ?? _survivalData;
                    config.constantValue = FindValueInData(firestoreKey, survivalData, out var sBucket) ?? "";
                    config.firestoreBucket = sBucket;
                    return;
                }
                if (_firestoreData.TryGetValue(1, out var lv1Data))
                {
                    var trainingLv1 = (keyScope == KeyScope.TrainingOnly) ? (GetTrainingSubMap(1, "Training") ?? lv1Data) : lv1Data;
                    config.constantValue = FindValueInData(firestoreKey, trainingLv1, out var lv1Bucket) ?? "";
                    config.firestoreBucket = lv1Bucket;
                    if (string.IsNullOrEmpty(config.constantValue) && keyScope == KeyScope.Shared)
                    {
                        var tMap = GetTrainingSubMap(1, "Training");
                        if (tMap != null) { config.constantValue = FindValueInData(firestoreKey, tMap, out var tBucket) ?? ""; if (!string.IsNullOrEmpty(config.constantValue)) config.firestoreBucket = tBucket; }
                    }
                }
            }
        }

        /// <summary>レベル別の値 snaps に対数の最小二乗法を適合させる。</summary>
        private static void FitLogParamsFromLevelValues(FieldDesignConfig config, string[] snaps)
        {
            // x is shifted so that level 1 maps to x = log10(10) - 1 = 0, and level 10 to
            // log10(19) - 1 ≈ 0.2788.
            float logBase   = Mathf.Log10(10f); // log10(10) = 1 固定
            float logConst  = 9f;

            float sumX = 0f, sumY = 0f, sumXX = 0f, sumXY = 0f;
            int count = 0;

            for (int i = 0; i < snaps.Length; i++)
            {
                // Empty, null or non-numeric level values are skipped, so the fit uses only the
                // levels that parse.
                if (!float.TryParse(snaps[i], NumberStyles.Float, CultureInfo.InvariantCulture, out var y))
                    continue;
                // Each point is (x, value) for an ordinary least-squares line value = initial +
                // scaling * x.
                float x = Mathf.Log10(i + 1 + logConst) - logBase;
                sumX  += x;
                sumY  += y;
                sumXX += x * x;
                sumXY += x * y;
                count++;
            }

            // With fewer than two points, the slope is undefined, so the config is left as it was.
            if (count < 2) return;
            float denom = count * sumXX - sumX * sumX;
            // Guards the division when all x values are (nearly) equal.
            if (Mathf.Abs(denom) < 1e-9f) return;
            // Worked example: level 1 = 10 and level 10 = 20 only; count 2, sumX ≈ 0.2788, sumY
            // 30, sumXX ≈ 0.0777, sumXY ≈ 5.576. Then denom ≈ 0.0777, giving scaling ≈ 35.87 and
            // initial = 10.
            float scaling = (count * sumXY - sumX * sumY) / denom;
            float initial = (sumY - scaling * sumX) / count;

            config.initial = initial;
            config.scaling = scaling;
            // logConstant is set to logBase (1), not to the 9 used as the offset inside the fit.
            config.logConstant = logBase;
        }

        /// <summary>
        /// Convenience overload for callers that do not need the bucket name.
        /// </summary>
        private string FindValueInData(string key, Dictionary<string, object> data)
            => FindValueInData(key, data, out _);

        private string FindValueInData(string key, Dictionary<string, object> data, out string bucket)
        {
            // A top-level hit wins and reports a null bucket. The result is never null, so missing
            // keys and null values both come back as "".
            if (data.TryGetValue(key, out var val)) { bucket = null; return ToInvariantString(val) ?? ""; }
            // Otherwise, only one level of nesting is searched. The first nested dictionary
            // holding the key, in enumeration order, supplies both the value and its bucket name.
            foreach (var outer in data)
                if (outer.Value is Dictionary<string, object> nested && nested.TryGetValue(key, out var nestedVal))
                { bucket = outer.Key; return ToInvariantString(nestedVal) ?? ""; }
            bucket = null;
            return "";
        }

        // ── editors ──────────────────────────────────────────────────────────────
        private VisualElement BuildValueEditor(FieldDesignConfig config, Type fieldType, ValueKind kind, Action onChanged)
        {
            // Only non-constant numeric fields get the three-field log editor; every other case
            // gets a single-value editor.
            if (!config.isConstant && kind == ValueKind.Numeric)
                return BuildLogEditor(config, onChanged);
            return BuildConstantEditor(config, fieldType, kind, onChanged);
        }

        private VisualElement BuildConstantEditor(FieldDesignConfig config, Type fieldType, ValueKind kind, Action onChanged)
        {
            var row = new VisualElement();
            row.style.flexDirection = FlexDirection.Row;
            row.style.alignItems    = Align.Center;
            row.style.flexGrow      = 1;

            switch (kind)
            {
                case ValueKind.Boolean:
                    // An unparsable or empty string yields false. The toggle writes back "True" or
                    // "False" via bool.ToString.
                    bool.TryParse(config.constantValue, out var bv);
                    var toggle = new Toggle { value = bv };
                    toggle.RegisterValueChangedCallback(evt =>
                    {
                        config.constantValue = evt.newValue.ToString();
                        onChanged?.Invoke();
                    });
                    row.Add(toggle);
                    break;

                // Dropdowns need an enum type; a Dropdown kind with a non-enum or null type falls
                // through to the text field below.
                case ValueKind.Dropdown when fieldType != null && fieldType.IsEnum:
                    var names = Enum.GetNames(fieldType).ToList();
                    var cur = config.constantValue;
                    // A stored value that is not one of the enum names shows the first name.
                    // constantValue itself is not changed until the user picks something.
                    var idx = Math.Max(0, names.IndexOf(cur));
                    var dropdown = BuildEnumPicker(names, names[idx], picked =>
                    {
                        config.constantValue = picked;
                        onChanged?.Invoke();
                    });
                    dropdown.style.maxWidth = 160;
                    dropdown.style.flexGrow = 1;
                    row.Add(dropdown);
                    break;

                default:
                    // isDelayed makes the change callback fire on commit (Enter or focus loss)
                    // rather than on every keystroke.
                    var field = new TextField { value = config.constantValue, isDelayed = true };
                    field.style.maxWidth = 160;
                    field.style.flexGrow = 1;
                    StyleInput(field);
                    field.RegisterValueChangedCallback(evt => { config.constantValue = evt.newValue; onChanged?.Invoke(); });
                    row.Add(field);
                    break;
            }

            return row;
        }

        private VisualElement BuildLogEditor(FieldDesignConfig config, Action onChanged)
        {
            var row = new VisualElement { style = { flexDirection = FlexDirection.Row, alignItems = Align.Center, flexGrow = 1 } };
            row.Add(ScalingLabel("Initial"));
            // Each field edits one of initial, scaling or logConstant in place and notifies
            // onChanged.
            row.Add(LogField(config.initial.ToString(),      v => { config.initial      = v; onChanged?.Invoke(); }));
            row.Add(ScalingLabel("Scale"));
            row.Add(LogField(config.scaling.ToString(),      v => { config.scaling      = v; onChanged?.Invoke(); }));
            row.Add(ScalingLabel("Const"));
            row.Add(LogField(config.logConstant.ToString(),  v => { config.logConstant  = v; onChanged?.Invoke(); }));
            return row;
        }

        private TextField LogField(string value, Action<float> onChanged)
        {
            var t = new TextField { value = value, isDelayed = true };
            t.style.width = 72;
            t.style.marginRight = 5;
            StyleInput(t);
            // Text that fails to parse with the invariant culture is ignored, so the config keeps
            // its last valid number while the field shows the typed text.
            t.RegisterValueChangedCallback(evt =>
            {
                if (float.TryParse(evt.newValue, NumberStyles.Float, CultureInfo.InvariantCulture, out var v))
                    onChanged(v);
            });
            return t;
        }

        private VisualElement BuildLevelEditor(FieldDesignConfig config, Type fieldType, ValueKind kind, Action onChanged)
        {
            var wrap = new VisualElement();
            wrap.style.flexDirection = FlexDirection.Column;
            wrap.style.flexGrow = 1;

            // タブ行：1 · 2 · ... · 10
            var levelTabs = new VisualElement();
            levelTabs.style.flexDirection = FlexDirection.Row;
            levelTabs.style.marginBottom = 4;

            VisualElement valueContainer = new VisualElement();
            valueContainer.style.flexGrow = 1;

            // selectLevel is declared before the tab buttons exist and is assigned before any of
            // them can be clicked.
            Action<int> selectLevel = null;
            selectLevel = levelIdx =>
            {
                // selectedLevel is zero-based, while the tab captions show 1 to 10.
                config.selectedLevel = levelIdx;
                for (int i = 0; i < levelTabs.childCount; i++)
                {
                    // Tabs are restyled by child position, which relies on levelTabs holding
                    // exactly the ten buttons in level order.
                    if (levelTabs[i] is Button tab)
                    {
                        bool on = i == levelIdx;
                        tab.style.backgroundColor = new StyleColor(on ? P.AccentDim : P.BgSurface);
                        tab.style.color = new StyleColor(on ? P.TextPrimary : P.TextSecondary);
                    }
                }
                // The value editor is rebuilt for the new level, and onChanged fires even when the
                // same tab is clicked again.
                valueContainer.Clear();
                valueContainer.Add(BuildLevelValueEditor(config, fieldType, kind, levelIdx, onChanged));
                onChanged?.Invoke();
            };

            for (int i = 0; i < 10; i++)
            {
                // A copy is needed because a for-loop variable is shared across iterations;
                // capturing i directly would make every tab select level 10.
                int idx = i;
                bool on = i == config.selectedLevel;
                var tab = new Button(() => selectLevel(idx)) { text = (idx + 1).ToString() };
                tab.style.width = 22;
                tab.style.height = 20;
                tab.style.fontSize = 10;
                tab.style.paddingLeft = 0; tab.style.paddingRight = 0;
                tab.style.marginRight = 2;
                tab.style.backgroundColor = new StyleColor(on ? P.AccentDim : P.BgSurface);
                tab.style.color = new StyleColor(on ? P.TextPrimary : P.TextSecondary);
                Radius(tab, 3);
                NoBorder(tab);
                levelTabs.Add(tab);
            }

            wrap.Add(levelTabs);

            // 選択したレベルの値エディタ
            valueContainer.Add(BuildLevelValueEditor(config, fieldType, kind, config.selectedLevel, onChanged));
            wrap.Add(valueContainer);

            return wrap;
        }

        private VisualElement BuildLevelValueEditor(FieldDesignConfig config, Type fieldType, ValueKind kind, int levelIdx, Action onChanged)
        {
            var row = new VisualElement();
            row.style.flexDirection = FlexDirection.Row;
            row.style.alignItems = Align.Center;
            row.style.flexGrow = 1;
            // A null level value, such as a level with no source data, is shown as empty text or
            // an unchecked toggle.
            var currentVal = config.levelValues[levelIdx] ?? "";

            switch (kind)
            {
                case ValueKind.Boolean:
                    bool.TryParse(currentVal, out var bv);
                    var toggle = new Toggle { value = bv };
                    // Edits touch only this level's slot in levelValues; other levels and
                    // constantValue are left alone.
                    toggle.RegisterValueChangedCallback(evt => { config.levelValues[levelIdx] = evt.newValue.ToString(); onChanged?.Invoke(); });
                    row.Add(toggle);
                    break;
                case ValueKind.Dropdown when fieldType != null && fieldType.IsEnum:
                    var names = Enum.GetNames(fieldType).ToList();
                    int idx = Math.Max(0, names.IndexOf(currentVal));
                    // An unmatched stored value shows the first enum name without being written
                    // back.
                    var dropdown = BuildEnumPicker(names, names[idx], picked => { config.levelValues[levelIdx] = picked; onChanged?.Invoke(); });
                    dropdown.style.flexGrow = 1;
                    row.Add(dropdown);
                    break;
                default:
                    var field = new TextField { value = currentVal, isDelayed = true };
                    field.style.maxWidth = 160;
                    field.style.flexGrow = 1;
                    StyleInput(field);
                    field.RegisterValueChangedCallback(evt => { config.levelValues[levelIdx] = evt.newValue; onChanged?.Invoke(); });
                    row.Add(field);
                    break;
            }
            return row;
        }

        // ── right panel ──────────────────────────────────────────────────────────
        private VisualElement BuildRightPanel()
        {
            var panel = new VisualElement();
            panel.style.flexDirection     = FlexDirection.Column;
            panel.style.backgroundColor   = new StyleColor(P.BgSurface);
            panel.style.minWidth          = 120;

            var header = new VisualElement();
            header.style.paddingLeft    = 14;
            header.style.paddingRight   = 14;
            header.style.paddingTop     = 10;
            header.style.paddingBottom  = 10;
            header.style.borderBottomWidth = 1;
            header.style.borderBottomColor = new StyleColor(P.Border);

            var hdrLabel = new Label("SURVIVAL TIMELINE");
            hdrLabel.style.fontSize = 10;
            hdrLabel.style.unityFontStyleAndWeight = FontStyle.Bold;
            hdrLabel.style.color = new StyleColor(P.TextDim);
            header.Add(hdrLabel);

            var sub = new Label("Snapshot time per level");
            sub.style.fontSize = 9;
            sub.style.color = new StyleColor(P.TextDim);
            sub.style.marginTop = 2;
            header.Add(sub);

            panel.Add(header);

            var scroll = new ScrollView(ScrollViewMode.Vertical);
            scroll.style.flexGrow = 1;
            scroll.style.paddingBottom = 0;
            scroll.mouseWheelScrollSize = 120f;
            StyleScrollView(scroll);

            // One row per level, indices 0 to 9; the second argument is true only for the tenth
            // row.
            for (int i = 0; i < 10; i++)
                scroll.Add(BuildSnapshotRow(i, i == 9));

            panel.Add(scroll);

            return panel;
        }
    }
}
