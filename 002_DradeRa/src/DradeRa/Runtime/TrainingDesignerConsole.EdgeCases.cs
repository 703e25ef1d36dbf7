/*
 * Adds bulk editing of field designs, local drafts, dirty tracking and undo to the training
 * designer console. Bulk edit buttons pass the currently shown row targets to ShowBulkEdit. It
 * previews each row through Describe on a cloned design, then on Apply runs ApplyBulkOp and
 * SaveFieldConfig for each selected row. Editor state is captured into an EditorState with sorted
 * keys and serialized to JSON. That one string is the load baseline, the dirty check, the draft
 * file contents and each undo point, and ApplyState swaps any of them back in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UIElements;

namespace DradeRa.Runtime
{
    public partial class TrainingDesignerConsole
    {
        // ── Edge case: bulk editing a set of fields (shown rows / a collection) ─────────────────
        // Multiply (the common case - "make all cooldowns 10% slower" is × 1.1), Add, or
        // Set (a fixed value), fanned out over the selected fields.

        /// <summary>Bulk edit button scoped to the rows that pass the search filter.</summary>
        private Button BuildBulkEditButton()
        {
            // The set of targets is taken when the button is clicked, not when it is built, so it
            // follows whatever the search filter shows at that moment.
            var b = EntryBtn("Bulk edit…", P.TextSecondary, P.BgSurface);
            b.style.marginLeft = 8;
            b.style.flexShrink = 0;
            b.tooltip = "Multiply, add to or set every row currently shown (use the search box to narrow it down, e.g. 'cooldown').";
            b.clicked += () => ShowBulkEdit(
                _rowTargets.Where(t => IsShown(t.row)).ToList(),
                string.IsNullOrWhiteSpace(_filterText) ? "all shown rows" : $"rows matching '{_filterText.Trim()}'");
            return b;
        }

        /// <summary>Bulk control for one collection, scoped to its (filtered) entries.</summary>
        private Button BuildCollectionBulkButton(string coll)
        {
            var b = EntryBtn("Bulk edit…", P.TextSecondary, P.BgRow);
            b.style.marginRight = 8;
            b.tooltip = "Multiply, add to or set a field across the entries shown in this collection.";
            // Narrows the targets to this collection's rows that also pass the search filter; the
            // collection key doubles as the scope text.
            b.clicked += () => ShowBulkEdit(
                _rowTargets.Where(t => t.coll == coll && IsShown(t.row)).ToList(), coll);
            return b;
        }

        /// <summary>
        /// Tries the invariant culture first, so "1.5" always parses, then falls back to the
        /// current culture. For example, "1,5" fails the invariant parse because NumberStyles.Float
        /// has no thousands separator, and under a culture with a comma decimal separator the
        /// second parse gives 1.5.
        /// </summary>
        private static bool TryParseNumber(string value, out float result) =>
            float.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out result) ||
            float.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out result);

        /// <summary>
        /// Integer fields round half away from zero, so 2.5 becomes "3" and -2.5 becomes "-3".
        /// Other values use six significant digits, which hides float noise: 3 × 1.1 gives
        /// 3.3000002 as a float and is written "3.3".
        /// </summary>
        private static string FormatNumber(float value, bool isInt) =>
            isInt
                ? Math.Round(value, MidpointRounding.AwayFromZero).ToString(System.Globalization.CultureInfo.InvariantCulture)
                : value.ToString("G6", System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>Apply one bulk op to one field's design. Returns false (with a reason) if it can't be applied.</summary>
        private static bool ApplyBulkOp(FieldDesignConfig cfg, int op, string raw, Type fieldType, out string error)
        {
            // The error is cleared up front, so a caller reusing one variable across calls sees
            // null after any success.
            error = null;
            raw = raw?.Trim() ?? "";
            bool numericFlat = cfg.kind == ValueKind.Numeric;

            // op is 0 for Multiply, 1 for Add and 2 for Set. Set is the only operation allowed on
            // non-numeric fields, as long as an enum value names one of the enum's members.
            if (op == 2) // Set = a fixed value: makes the field a constant across all 10 levels
            {
                string value = raw;
                if (fieldType != null && fieldType.IsEnum && !Enum.GetNames(fieldType).Contains(raw))
                {
                    error = "not a valid option";
                    return false;
                }
                // Numeric input is reparsed and reformatted, so "1,5" typed under a comma culture
                // is stored as "1.5", and 7.6 on an integer field is stored as "8".
                if (numericFlat)
                {
                    if (!TryParseNumber(raw, out float setTo)) { error = "enter a number"; return false; }
                    value = FormatNumber(setTo, cfg.isIntField);
                }
                cfg.isConstant = true;
                cfg.constantValue = value;
                // All ten level slots get the same string, so the per-level view agrees with the
                // constant.
                for (int l = 0; l < 10; l++) cfg.levelValues[l] = value;
                return true;
            }

            // Multiply / Add both need a number, on a numeric field.
            if (!numericFlat) { error = "not numeric"; return false; }
            // The non-numeric check runs before the parse, so a text field reports "not numeric"
            // even when the amount is a valid number.
            if (!TryParseNumber(raw, out float delta)) { error = "enter a number"; return false; }

            // A constant design is changed through its stored string. For example, a constant "10"
            // multiplied by 1.1 gives 11.000001, which is written "11". An unparseable stored
            // value fails instead of being treated as zero.
            if (cfg.isConstant)
            {
                if (!TryParseNumber(cfg.constantValue, out float current)) { error = "no current value"; return false; }
                float result = op == 0 ? current * delta : current + delta;
                string value = FormatNumber(result, cfg.isIntField);
                cfg.constantValue = value;
                for (int l = 0; l < 10; l++) cfg.levelValues[l] = value;
            }
            else if (op == 0)                 // Multiply: scale the whole curve
            {
                // Multiplying both the starting value and the scaling scales the curve. With
                // initial 2, scaling 0.5 and × 1.1, the result is initial 2.2 and scaling 0.55.
                cfg.initial *= delta;
                cfg.scaling *= delta;
            }
            else                              // Add: shift the whole curve
            {
                // Add changes only the starting value, leaving scaling as it was.
                cfg.initial += delta;
            }
            return true;
        }

        /// <summary>
        /// Builds the bulk edit modal. All dialog state (per-row selection, field filter,
        /// operation, amount) lives in locals captured by the callbacks below, so nothing survives
        /// once the modal is removed.
        /// </summary>
        private void ShowBulkEdit(List<RowTarget> targets, string scope)
        {
            // With no targets no modal is opened, only a warning status.
            if (targets.Count == 0) { SetStatus("Nothing to bulk edit — no rows are shown", P.Warning); return; }

            VisualElement backdrop = BuildImportModal("BULK EDIT", $"{targets.Count} rows  ·  {scope}", out VisualElement header, out ScrollView body, out VisualElement foot);

            // Every target starts selected; the toggles and the Select/Clear buttons flip entries
            // in this map, and Recount and Apply read it.
            var selected = targets.ToDictionary(t => t, _ => true);   // per-row include/exclude
            string fieldFilter = "All fields";
            int op = 0;
            string raw = "1.1";        // "increase by 10%" is the default starting point on a Multiply

            // Criteria bar: which field to change, how, and by how much.
            var bar = new VisualElement();
            bar.style.flexDirection = FlexDirection.Row;
            bar.style.alignItems = Align.Center;
            bar.style.paddingLeft = 16; bar.style.paddingRight = 16;
            bar.style.paddingTop = 6; bar.style.paddingBottom = 6;
            bar.style.borderBottomWidth = 1;
            bar.style.borderBottomColor = new StyleColor(P.Border);
            // Inserting at index 1 places the criteria bar directly after the header's first child
            // rather than at its end.
            header.Insert(1, bar);

            var fieldLbl = new Label("Field");
            fieldLbl.style.fontSize = 10; fieldLbl.style.color = new StyleColor(P.TextDim);
            fieldLbl.style.marginRight = 4;
            bar.Add(fieldLbl);

            var fieldChoices = new List<string> { "All fields" };
            // Field names are de-duplicated and sorted ordinally after the fixed "All fields"
            // entry.
            fieldChoices.AddRange(targets.Select(t => t.field).Distinct().OrderBy(f => f, StringComparer.Ordinal));
            // When every target shares one field, the list has exactly two entries and that field
            // is preselected instead of "All fields".
            var fieldDrop = new DropdownField(fieldChoices, fieldChoices.Count == 2 ? 1 : 0);
            fieldDrop.style.width = 200; fieldDrop.style.marginRight = 12;
            StyleDropdown(fieldDrop);
            bar.Add(fieldDrop);
            // The filter is synced to the dropdown's initial value, since the change callback only
            // fires on later changes.
            fieldFilter = fieldDrop.value;

            var opDrop = new DropdownField(BulkOps, op);
            opDrop.style.width = 110; opDrop.style.marginRight = 6;
            StyleDropdown(opDrop);
            bar.Add(opDrop);

            var amountField = new TextField { value = raw, isDelayed = false };
            amountField.style.width = 90; amountField.style.height = 22;
            StyleInput(amountField);
            bar.Add(amountField);

            var spacer = new VisualElement(); spacer.style.flexGrow = 1; bar.Add(spacer);

            var countLbl = new Label();
            countLbl.style.fontSize = 10; countLbl.style.color = new StyleColor(P.TextSecondary);
            countLbl.style.marginRight = 8;
            // The Apply button is created before Recount is defined because Recount sets its text
            // and enabled state; it is added to the footer only at the end.
            Button applyBtn = ModalBtn("", P.TextPrimary, P.AccentDim, null);

            var previews = new List<(RowTarget t, Label lbl)>();

            // Recomputes the footer count, Apply button label and per-row previews from the
            // current selection, field filter, operation and amount. It runs after every input
            // change and after each Render.
            void Recount()
            {
                int sel = 0, bad = 0;
                foreach (var t in targets)
                {
                    if (!selected[t]) continue;
                    if (fieldFilter != "All fields" && t.field != fieldFilter) continue;
                    sel++;
                    // A row counts as skipped when its entry is pending delete or the amount is
                    // blank. For Multiply/Add it is also skipped when the amount is not a number,
                    // or when an existing design for it is non-numeric. Rows with no design yet
                    // are left for ApplyBulkOp to judge at apply time.
                    if (IsPendingDelete(t.coll, t.entry) || string.IsNullOrWhiteSpace(raw) ||
                        (op != 2 && _fieldConfigs.TryGetValue(FieldConfigKey(t.coll, t.entry, t.field), out var c0) && c0.kind != ValueKind.Numeric) ||
                        (op != 2 && !TryParseNumber(raw, out _)))
                        bad++;
                }
                int willChange = sel - bad;
                // For example, 12 targets with 8 selected rows and 3 skipped give "5 of 12 will
                // change · 3 will be skipped" and "Apply to 5 (skip 3)". With no selected rows,
                // the text becomes "nothing to change" and Apply is disabled.
                countLbl.text = willChange == 0 ? "nothing to change" :
                                bad == 0 ? $"{willChange} of {targets.Count} will change" :
                                           $"{willChange} of {targets.Count} will change · {bad} will be skipped";
                applyBtn.SetEnabled(willChange > 0);
                applyBtn.text = willChange == 0 ? "Apply" : $"Apply to {willChange}" + (bad == 0 ? "" : $" (skip {bad})");

                foreach (var (t, lbl) in previews)
                {
                    // Rows excluded by the toggle or the field filter get an empty preview rather
                    // than a reason.
                    bool included = selected[t] && (fieldFilter == "All fields" || t.field == fieldFilter);
                    if (!included) { lbl.text = ""; continue; }
                    // Describe returns the would-be summary, or null with a reason, which is shown
                    // after a dash.
                    lbl.text = Describe(t, op, raw, out string why) is { } summary
                        ? summary
                        : $"— {why}";
                    lbl.style.color = new StyleColor(why == null ? P.Danger : P.TextDim);
                }
            }

            // Rebuilds every row from scratch and re-registers the preview labels. Select shown
            // and Clear shown call it so the toggles reflect the new selection, while single
            // toggles call only Recount.
            void Render()
            {
                body.Clear();
                previews.Clear();

                var scroll = new ScrollView(ScrollViewMode.Vertical);
                foreach (var t in targets)
                {
                    var row = new VisualElement();
                    row.style.flexDirection = FlexDirection.Row;
                    row.style.alignItems = Align.Center;
                    row.style.height = 28;
                    row.style.borderBottomWidth = 1;
                    row.style.borderBottomColor = new StyleColor(P.BorderSub);
                    row.style.paddingLeft = 6; row.style.paddingRight = 6;

                    var tg = new Toggle { value = selected[t] };
                    tg.style.width = 26; tg.style.marginLeft = 0; tg.style.marginRight = 4;
                    // Copies the loop variable so each toggle's callback updates its own row's
                    // selection.
                    var capturedT = t;
                    tg.RegisterValueChangedCallback(ev => { selected[capturedT] = ev.newValue; Recount(); });
                    row.Add(tg);

                    var name = new Label($"{t.entry}  ·  {t.coll}");
                    name.style.flexGrow = 1; name.style.flexShrink = 1; name.style.minWidth = 100;
                    name.style.fontSize = 10; name.style.color = new StyleColor(P.TextSecondary);
                    name.style.overflow = Overflow.Hidden; name.style.textOverflow = TextOverflow.Ellipsis; name.style.whiteSpace = WhiteSpace.NoWrap;
                    name.style.marginLeft = 4; name.style.marginRight = 4;
                    row.Add(name);

                    var fld = new Label(t.field);
                    fld.style.width = 180; fld.style.flexShrink = 0;
                    fld.style.unityFontStyleAndWeight = FontStyle.Bold;
                    fld.style.fontSize = 10; fld.style.color = new StyleColor(P.TextPrimary);
                    fld.style.overflow = Overflow.Hidden; fld.style.textOverflow = TextOverflow.Ellipsis; fld.style.whiteSpace = WhiteSpace.NoWrap;
                    fld.style.marginRight = 6;
                    row.Add(fld);

                    // The current value column copies the text of the row's existing value label,
                    // with a dash when there is none.
                    var cur = new Label(t.valueLabel?.text?.Trim() ?? "—");
                    cur.style.width = 150; cur.style.flexShrink = 0;
                    cur.style.fontSize = 10; cur.style.color = new StyleColor(P.TextSecondary);
                    cur.style.unityTextAlign = TextAnchor.MiddleRight;
                    cur.style.overflow = Overflow.Hidden; cur.style.textOverflow = TextOverflow.Ellipsis; cur.style.whiteSpace = WhiteSpace.NoWrap;
                    cur.style.marginRight = 6;
                    row.Add(cur);

                    var after = new Label();
                    after.style.flexGrow = 1; after.style.flexShrink = 1; after.style.minWidth = 120;
                    after.style.fontSize = 10;
                    after.style.overflow = Overflow.Hidden; after.style.textOverflow = TextOverflow.Ellipsis; after.style.whiteSpace = WhiteSpace.NoWrap;
                    row.Add(after);
                    previews.Add((t, after));

                    scroll.Add(row);
                }
                body.Add(scroll);
                Recount();
            }

            fieldDrop.RegisterValueChangedCallback(ev => { fieldFilter = ev.newValue; Recount(); });
            // The operation index is looked up by the selected text, so it matches ApplyBulkOp
            // only while BulkOps lists Multiply, Add and Set in that order.
            opDrop.RegisterValueChangedCallback(ev => { op = BulkOps.IndexOf(ev.newValue); Recount(); });
            amountField.RegisterValueChangedCallback(ev => { raw = ev.newValue; Recount(); });

            // These change the selection of every target in the modal, not only rows matching the
            // field filter.
            bar.Add(ModalBtn("Select shown", P.TextSecondary, P.BgRow, () => { foreach (var t in targets) selected[t] = true; Render(); }));
            bar.Add(ModalBtn("Clear shown", P.TextSecondary, P.BgRow, () => { foreach (var t in targets) selected[t] = false; Render(); }));

            var footHint = new Label("× and + on a Log field scale or shift the whole curve. = sets a fixed value.");
            footHint.style.fontSize = 10; footHint.style.color = new StyleColor(P.TextDim);
            footHint.style.flexGrow = 1;
            foot.Add(footHint);

            foot.Add(countLbl);
            foot.Add(ModalBtn("Cancel", P.TextSecondary, P.BgRow, () => backdrop.RemoveFromHierarchy()));

            applyBtn.clicked += () =>
            {
                // One undo point is pushed before the loop, so a single Ctrl+Z reverts the whole
                // bulk edit.
                PushUndo();
                int changed = 0, skipped = 0;
                // ApplyBulkOp resets this on each call, so it ends as the reason from the last row
                // it processed, or null if that row succeeded.
                string lastError = null;
                foreach (var t in targets)
                {
                    if (!selected[t]) continue;
                    if (fieldFilter != "All fields" && t.field != fieldFilter) continue;

                    // Pending-delete and blank-amount rows are skipped before their field type and
                    // design are looked up.
                    if (IsPendingDelete(t.coll, t.entry) || string.IsNullOrWhiteSpace(raw))
                    { skipped++; continue; }
                    if (op != 2 && !TryParseNumber(raw, out _))
                    { skipped++; continue; }

                    Type fieldType = FindFieldType(t.coll, t.field);
                    // A row without a stored design gets one built from its stored value, and
                    // SaveFieldConfig then keeps it, so bulk editing can create designs.
                    FieldDesignConfig cfg = GetFieldConfig(t.coll, t.entry, t.field, fieldType);
                    if (!ApplyBulkOp(cfg, op, raw, fieldType, out lastError)) { skipped++; continue; }
                    SaveFieldConfig(t.coll, t.entry, t.field, cfg);
                    changed++;
                }
                // The modal is removed before the status is set, whatever the outcome.
                backdrop.RemoveFromHierarchy();

                if (changed == 0)
                    SetStatus($"Nothing changed ({skipped} skipped" + (lastError == null ? "" : $" — {lastError}") + ")", P.Warning);
                else
                    SetStatus($"✓  Updated {changed} fields" + (skipped == 0 ? "" : $"  ·  {skipped} skipped") + "  ·  Ctrl+Z to undo", P.Success);
            };
            foot.Add(applyBtn);

            // The first Render builds the rows and calls Recount, which sets the Apply button's
            // initial text.
            Render();
        }

        /// <summary>
        /// Drafts are kept per version tag and training key under the persistent data folder, so
        /// switching tag or type points at a different draft file.
        /// </summary>
        private string DraftPath => Path.Combine(Application.persistentDataPath, "TrainingDesigner", "Drafts", _activeVersionTag, BaseTrainingKey + ".json");
        private bool IsPendingDelete(string coll, string entry) => _pendingEntryDeletes.Contains((coll, entry));

        /// <summary>
        /// Captures the field designs, the collection data down to each field, the pending deletes
        /// and the snapshot times, with every dictionary level sorted by ordinal key. Pending
        /// deletes become two-string arrays, which ApplyState expects back.
        /// </summary>
        private EditorState CaptureState() => new EditorState
        {
            tag               = _activeVersionTag,
            trainingKey       = BaseTrainingKey,
            fieldConfigs      = _fieldConfigs.OrderBy(kvp => kvp.Key, StringComparer.Ordinal).ToDictionary(kvp => kvp.Key, kvp => kvp.Value),
            collectionData    = _collectionData
                                   .OrderBy(c => c.Key, StringComparer.Ordinal)
                                   .ToDictionary(c => c.Key, c => c.Value
                                       .OrderBy(e => e.Key, StringComparer.Ordinal)
                                       .ToDictionary(e => e.Key, e => e.Value
                                           .OrderBy(f => f.Key, StringComparer.Ordinal)
                                           .ToDictionary(f => f.Key, f => f.Value))),
            pendingDeletes    = _pendingEntryDeletes
                                    .OrderBy(p => p.Item1, StringComparer.Ordinal)
                                    .ThenBy(p => p.Item2, StringComparer.Ordinal)
                                    .Select(p => new[] { p.Item1, p.Item2 })
                                    .ToList(),
            snapshotTimes     = _snapshotTimes.ToArray(),
        };

        /// <summary>Deterministic JSON used to compare states cheaply. Key order is sorted above, so
        /// equal state => equal string.</summary>
        private string SerializeState() => JsonConvert.SerializeObject(CaptureState());

        /// <summary>Swap in a whole editor state: restore and undo points.</summary>
        private void ApplyState(EditorState state)
        {
            // Each collection is cleared before it is refilled, so keys absent from the restored
            // state do not linger. A null section leaves that collection empty.
            _fieldConfigs.Clear();
            if (state.fieldConfigs != null)
                foreach (var kvp in state.fieldConfigs)
                    _fieldConfigs[kvp.Key] = kvp.Value;

            _collectionData.Clear();
            if (state.collectionData != null)
                foreach (var coll in state.collectionData)
                    _collectionData[coll.Key] = coll.Value;

            _pendingEntryDeletes.Clear();
            if (state.pendingDeletes != null)
                foreach (var pair in state.pendingDeletes)
                    if (pair != null && pair.Length == 2)
                        _pendingEntryDeletes.Add((pair[0], pair[1]));

            // Only as many snapshot times as both arrays hold are copied; slots beyond the shorter
            // length keep their current values. Each copied time is also pushed into its text
            // field when that field exists.
            if (state.snapshotTimes != null)
                for (int i = 0; i < Mathf.Min(state.snapshotTimes.Length, _snapshotTimes.Length); i++)
                {
                    _snapshotTimes[i] = state.snapshotTimes[i];
                    if (_snapshotTimeFields[i] != null) _snapshotTimeFields[i].value = _snapshotTimes[i].ToString("G0");
                }

            // The module list is rebuilt so the UI shows the swapped-in data.
            PopulateModuleList();
        }

        private void CaptureBaseline()
        {
            // The baseline is the serialized state right after a load; dirty checks compare
            // against this exact string.
            _baselineState = SerializeState();
            // Clearing the last draft string ensures the next dirty poll writes a draft even if
            // its JSON matches an earlier one.
            _lastDraftState = null;
            SetDirty(false);
            CaptureRowBaseline();
            RefreshChangeMarkers(true);
        }

        private void OnLoadCompleted()
        {
            // Undo points from before the load are discarded, since they describe data that was
            // replaced.
            _undoStack.Clear();
            RefreshUndoButton();
            CaptureBaseline();
            // The draft check runs after the baseline is set because it compares the draft against
            // the baseline.
            CheckForDraft();
        }

        /// <summary>Once a second: compare to the baseline, show/hide the unsaved marker, and silently
        /// autosave a draft whenever there are changes that aren't saved anywhere yet.</summary>
        private void PollDirtyState()
        {
            // Runs only while the console is open, not mid-load, after a baseline exists, and at
            // most once per unscaled second, so pausing game time does not stop it.
            if (!_isOpen || _isLoading || _baselineState == null || Time.unscaledTime < _nextDirtyPoll) return;
            _nextDirtyPoll = Time.unscaledTime + 1f;

            string json = SerializeState();
            SetDirty(json != _baselineState);
            RefreshChangeMarkers(false);

            // No draft is written while the restore prompt is open, so the file on disk stays the
            // one being offered. Identical JSON is not rewritten on each poll.
            if (_isDirty && !_draftPromptPending && json != _lastDraftState)
                WriteDraft(json);
        }

        private void SetDirty(bool dirty)
        {
            _isDirty = dirty;
            if (_unsavedLabel != null)
                _unsavedLabel.style.display = dirty ? DisplayStyle.Flex : DisplayStyle.None;
        }

        /// <summary>
        /// A failed write only logs a warning, and _lastDraftState stays unchanged, so the next
        /// poll tries again.
        /// </summary>
        private void WriteDraft(string json)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(DraftPath));
                File.WriteAllText(DraftPath, json);
                _lastDraftState = json;
            }
            catch (Exception e)
            {
                Debug.LogWarning($">>> TrainingDesignerConsole: Draft save failed — {e.Message}");
            }
        }

        /// <summary>Force a draft write now instead of waiting for the next poll.</summary>
        private void SaveDraftNow()
        {
            // Skips the write before any load or while a restore prompt is open. It writes only
            // when the state differs from the baseline, ignoring the dirty flag and the last-draft
            // check.
            if (_baselineState == null || _draftPromptPending) return;
            string json = SerializeState();
            if (json != _baselineState) WriteDraft(json);
        }

        private void DeleteDraft()
        {
            // A failed delete is logged, and the remembered draft string is still cleared.
            try { if (File.Exists(DraftPath)) File.Delete(DraftPath); }
            catch (Exception e) { Debug.LogWarning($">>> TrainingDesignerConsole: Draft delete failed — {e.Message}"); }
            _lastDraftState = null;
        }

        /// <summary>Before any Load has landed: if a draft exists for the selected type, load now so
        /// the draft can be offered for restore.</summary>
        private void LoadIfDraftWaiting()
        {
            // Only relevant before the first baseline exists; after that, loads go through
            // RequestLoad.
            if (_baselineState != null || _isLoading || string.IsNullOrEmpty(_selectedTrainingKey)) return;
            if (File.Exists(DraftPath)) LoadFromFirestoreAsync();
        }

        /// <summary>After a Load: offer to pick up where the local draft left off.</summary>
        private void CheckForDraft()
        {
            if (!File.Exists(DraftPath)) return;
            string json;
            DateTime saved;
            // The file's local write time is read for the prompt text; any read failure skips the
            // prompt.
            try { json = File.ReadAllText(DraftPath); saved = File.GetLastWriteTime(DraftPath); }
            catch (Exception e)
            {
                Debug.LogWarning($">>> TrainingDesignerConsole: Draft read failed — {e.Message}");
                return;
            }

            // A draft identical to the freshly loaded baseline holds nothing new, so it is removed
            // without asking.
            if (json == _baselineState) { DeleteDraft(); return; }   // identical to the database - stale

            // Setting this flag stops PollDirtyState and SaveDraftNow from writing drafts until
            // the user picks Restore or Discard.
            _draftPromptPending = true;
            ShowConfirm(
                "Restore unsaved draft?",
                $"Found local edits for {BaseTrainingKey} @ {_activeVersionTag} from {saved:dd MMM HH:mm} that were never uploaded " +
                $"(for example from before a Test run).\n\n" +
                $"Restoring puts them back in the editor. Nothing is written to Firestore until you Upload.",
                "Restore draft", P.Warning,
                () =>
                {
                    _draftPromptPending = false;
                    // The draft file stays on disk after a restore; the next dirty poll overwrites
                    // it with the restored state.
                    RestoreDraft(json);
                },
                "Discard draft", () =>
                {
                    _draftPromptPending = false;
                    DeleteDraft();
                    SetStatus("Draft discarded", P.TextSecondary);
                },
                false);
        }

        private void RestoreDraft(string json)
        {
            EditorState state;
            // A draft that fails to deserialize leaves the editor untouched and pushes no undo
            // point.
            try { state = JsonConvert.DeserializeObject<EditorState>(json); }
            catch (Exception e)
            {
                SetStatus("✕  Draft is unreadable: " + e.Message, P.Danger);
                return;
            }
            // The pre-restore state is pushed first, so Ctrl+Z returns to what was just loaded.
            PushUndo();
            ApplyState(state);
            SetStatus("✓  Draft restored — review and Upload to save it", P.Success);
        }

        /// <summary>Reload / type / tag switch guarded by dirty state.</summary>
        private void RequestLoad()
        {
            if (!_isDirty)
            {
                LoadFromFirestoreAsync();
                return;
            }
            // Unsaved changes are written to the draft file before the confirmation. If the user
            // then loads, CheckForDraft, run from OnLoadCompleted, finds this draft and offers it
            // back.
            SaveDraftNow();
            ShowConfirm("Reload from Firestore?",
                "You have changes that aren't uploaded. They are kept as a local draft, and you'll be offered to restore them after loading.",
                "Load anyway", P.Warning, LoadFromFirestoreAsync, "Cancel", null, true);
        }

        private void RequestSwitchTag(string tag)
        {
            // The draft is saved under the old tag's path because SwitchTag changes
            // _activeVersionTag only after confirmation.
            if (!_isDirty) { SwitchTag(tag); return; }
            SaveDraftNow();
            ShowConfirm($"Switch to {tag}?",
                $"You have changes for {_activeVersionTag} that aren't uploaded. They are kept as a local draft for {_activeVersionTag} and can be restored when you switch back and load.",
                "Switch anyway", P.Warning, () => SwitchTag(tag), "Cancel", null, true);
        }

        private void SwitchTag(string tag)
        {
            // Setting the tag first makes DraftPath and the load that follows use the new tag.
            _activeVersionTag = tag;
            TrainingTags.SwitchTo(tag);
            if (_versionBadgeLabel != null) _versionBadgeLabel.text = tag;
            LoadFromFirestoreAsync();
        }

        // ── Push-and-pop undo (Ctrl+Z) ──────────────────────────────────────────────────────────

        private void PushUndo()
        {
            _undoStack.Add(SerializeState());
            // Keeps at most 20 undo points, dropping the oldest, so a 21st push removes the first.
            if (_undoStack.Count > 20) _undoStack.RemoveAt(0);
            RefreshUndoButton();
        }

        private void Undo()
        {
            if (_undoStack.Count == 0) { SetStatus("Nothing to undo", P.TextDim); return; }
            // Pops the latest snapshot. No redo entry is kept, so an undone change cannot be
            // reapplied.
            string json = _undoStack[_undoStack.Count - 1];
            _undoStack.RemoveAt(_undoStack.Count - 1);
            ApplyState(JsonConvert.DeserializeObject<EditorState>(json));
            RefreshUndoButton();
            SetStatus("Undone", P.TextSecondary);
        }

        private void RefreshUndoButton() =>
            _undoBtn?.SetEnabled(_undoStack.Count > 0);

        private void HandleUndoShortcut()
        {
            if (!_isOpen || !Input.GetKeyDown(KeyCode.Z) ||
                (!Input.GetKey(KeyCode.LeftControl) && !Input.GetKey(KeyCode.RightControl)))
                return;

            // When a text field or anything inside one has focus, Ctrl+Z is left to the text field
            // instead of reverting the whole editor.
            var focused = _root?.panel?.focusController?.focusedElement as VisualElement;
            if (focused is TextField || focused?.GetFirstAncestorOfType<TextField>() != null)
                return;

            Undo();
        }

        // ── Entry lifecycle ─────────────────────────────────────────────────────────────────────

        /// <summary>Every per-entry design key lives under "{collection}.{entry}.".</summary>
        private static string EntryConfigPrefix(string coll, string entry) => coll + "." + entry + ".";

        /// <summary>
        /// The trailing dot in the prefix keeps entries apart: the keys for entry "Fire" start with
        /// "coll.Fire.", which does not match "coll.Fireball.damage".
        /// </summary>
        private static string FieldConfigKey(string coll, string entry, string field) => EntryConfigPrefix(coll, entry) + field;

        /// <summary>The type of a collection's template field; null when it is not known.</summary>
        private Type FindFieldType(string coll, string field) =>
            GetCollectionInfos().FirstOrDefault(i => i.collectionKey == coll)?.templateFields
                .FirstOrDefault(f => f.key == field).fieldType;

        /// <summary>The entry field's design; one made from the entry's stored value when it has none yet.</summary>
        private FieldDesignConfig GetFieldConfig(string coll, string entry, string field, Type fieldType)
        {
            // A stored design is returned as is, so callers that change it change the live design.
            // A new one is built from the row's stored value, or from an empty string when the row
            // or field is absent, and is not stored here.
            if (_fieldConfigs.TryGetValue(FieldConfigKey(coll, entry, field), out var cfg)) return cfg;
            string value = _collectionData.TryGetValue(coll, out var entries) && entries.TryGetValue(entry, out var row)
                && row.TryGetValue(field, out var stored) ? stored : "";
            // A null field type is classified as string when choosing the value kind.
            return NewConfigFor(fieldType, GetValueKind(fieldType ?? typeof(string)) == ValueKind.Numeric, value);
        }

        /// <summary>Keeps the design and writes its value into the entry's row, as an import does.</summary>
        private void SaveFieldConfig(string coll, string entry, string field, FieldDesignConfig cfg)
        {
            _fieldConfigs[FieldConfigKey(coll, entry, field)] = cfg;
            // The row value is written only when the entry exists in the collection data.
            // Constants write their string, and other designs write logConstant in invariant form.
            if (_collectionData.TryGetValue(coll, out var entries) && entries.TryGetValue(entry, out var row))
                row[field] = cfg.isConstant ? cfg.constantValue : cfg.logConstant.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>What the bulk op would make of the row's field, or null with the reason it is skipped.</summary>
        private string Describe(RowTarget t, int op, string raw, out string why)
        {
            why = null;
            if (IsPendingDelete(t.coll, t.entry)) { why = "entry is being deleted"; return null; }
            if (string.IsNullOrWhiteSpace(raw)) { why = "enter a value"; return null; }
            Type fieldType = FindFieldType(t.coll, t.field);
            // A copy, so the preview never changes the live design.
            FieldDesignConfig trial = GetFieldConfig(t.coll, t.entry, t.field, fieldType).Clone();
            return ApplyBulkOp(trial, op, raw, fieldType, out why) ? ConfigSummary(trial) : null;
        }

        private List<string> EntryConfigKeys(string coll, string entry)
        {
            string prefix = EntryConfigPrefix(coll, entry);
            // Matching is ordinal and includes the trailing dot, so only this entry's keys are
            // returned. The list is copied so callers can remove keys while walking it.
            return _fieldConfigs.Keys.Where(k => k.StartsWith(prefix, StringComparison.Ordinal)).ToList();
        }

        private void RemoveEntryConfigs(string coll, string entry)
        {
            // Iterates the copied key list, so removing from the dictionary during the loop is
            // allowed.
            foreach (string key in EntryConfigKeys(coll, entry)) _fieldConfigs.Remove(key);
        }
    }
}
