/*
 * Manages entries in the in-memory collection data: adding, renaming, duplicating, copying values
 * into, parking for deletion and restoring them. Each entry's designer field configs, keyed by an
 * entry prefix plus field name, are kept in step with those changes. Each mutating action
 * validates its input where needed and calls PushUndo before touching state. Most actions then
 * rebuild the list through PopulateModuleList and report through SetStatus. Deletes are only
 * parked in _pendingEntryDeletes for Upload. The UI half builds each entry's header row, a
 * remembered name filter, a list of parked deletes, and a modal card used by the confirm dialog;
 * DuplicateEntry hands the new copy to BuildEntryHeader through _renameOnBuild so the copy opens
 * in rename mode.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Firebase;
using Firebase.Auth;
using Firebase.Firestore;
using UnityEngine;
using UnityEngine.UIElements;

namespace DradeRa.Runtime
{
    #region Designer console

    public partial class TrainingDesignerConsole : MonoBehaviour
    {
        // Copy a config subtree (under an entry prefix) to a new prefix — used by rename
        // (removeSource) and duplicate (keeps source). Clears the target's existing subtree first.
        private void CopyEntryConfigs(string coll, string source, string target, bool removeSource)
        {
            // Clearing before copying means keys the source lacks can't linger from an earlier
            // entry that had the target name.
            RemoveEntryConfigs(coll, target);
            string srcPrefix = EntryConfigPrefix(coll, source);
            string dstPrefix = EntryConfigPrefix(coll, target);
            foreach (string key in EntryConfigKeys(coll, source))
            {
                // Each key is rebased by cutting off the source prefix and adding the target
                // prefix, so with prefixes "A" and "B" the key "A"+"hp" becomes "B"+"hp". A rename
                // moves the same config instance because the source key is dropped. Duplicate and
                // copy call Clone() instead of sharing the source's instance.
                _fieldConfigs[dstPrefix + key.Substring(srcPrefix.Length)] =
                    removeSource ? _fieldConfigs[key] : _fieldConfigs[key].Clone();
                if (removeSource) _fieldConfigs.Remove(key);
            }
        }

        /// <summary>
        /// Checks run in order (blank, forbidden character, already present) and the first failure
        /// sets the error. A name parked for deletion is still in _collectionData, so it is caught
        /// here with a hint to Restore it.
        /// </summary>
        private bool ValidateEntryName(string coll, string name, out string error)
        {
            error = null;
            // Also catches null, which callers pass on when a null name is trimmed with ?.Trim().
            if (string.IsNullOrWhiteSpace(name)) error = "Entry name is empty";
            else if (name.IndexOfAny(new[] { '.', '/' }) >= 0) error = "Entry names can't contain '.' or '/'";
            else if (_collectionData.TryGetValue(coll, out var entries) && entries.ContainsKey(name))
                error = IsPendingDelete(coll, name)
                    ? $"'{name}' is marked for deletion — use Restore on it instead"
                    : $"'{name}' already exists in {coll}";
            return error == null;
        }

        // "Add" / "+ New …" bar callback: create an entry named exactly what you typed.
        // Saved on Upload.
        private bool TryAddEntry(CollectionInfo info, string name, Dictionary<string, string> values)
        {
            string coll = info.collectionKey;
            // Trimming before validation stores " boss " as "boss"; a null name stays null and
            // fails the blank check.
            name = name?.Trim();
            if (!ValidateEntryName(coll, name, out string error))
            {
                SetStatus($"✕  {error}", P.Danger);
                return false;
            }
            // The undo snapshot is taken only after validation passes, so a rejected name leaves
            // no undo step.
            PushUndo();

            // The collection's dictionary is created on first use, for collections that have no
            // entries yet.
            if (!_collectionData.TryGetValue(coll, out var entries))
                _collectionData[coll] = entries = new Dictionary<string, Dictionary<string, string>>();
            // The caller's values dictionary is stored directly, not copied.
            entries[name] = values;
            // Drops any parked delete for the same (collection, name) pair so Upload won't remove
            // the new entry.
            _pendingEntryDeletes.Remove((coll, name));
            RemoveEntryConfigs(coll, name);

            // Designer configs for the new entry: constants at template/parsed values, levels overridden.
            foreach (var (fieldName, _, fieldType) in info.templateFields)
            {
                // A template field missing from values is seeded with an empty string.
                values.TryGetValue(fieldName, out var seed);
                seed = seed ?? "";
                // Enum fields are always Dropdown. Other fields are Numeric when their type's kind
                // is Numeric or the seed parses as an invariant-culture float, and a null type
                // counts as string. For example, a string field seeded "1.5" becomes Numeric,
                // while one seeded "abc" stays Dropdown.
                bool constIsNumeric = !(fieldType?.IsEnum ?? false)
                                      && (GetValueKind(fieldType ?? typeof(string)) == ValueKind.Numeric
                                          || float.TryParse(seed, NumberStyles.Float,
                                                            CultureInfo.InvariantCulture, out _));
                var cfg = new FieldDesignConfig
                {
                    isConstant    = true,
                    constantValue = seed,
                    kind          = constIsNumeric ? ValueKind.Numeric : ValueKind.Dropdown,
                    isIntField    = IsIntType(fieldType),
                };
                // Level slots 0 to 9 all start at the seed, matching the constant value.
                for (int i = 0; i < 10; i++)
                    cfg.levelValues[i] = seed;
                // Uses the prefix-plus-field key layout that CopyEntryConfigs rebases.
                _fieldConfigs[EntryConfigPrefix(coll, name) + fieldName] = cfg;
            }

            SetStatus($"✓  Added '{name}' — Upload to save it", P.Success);
            return true;
        }

        // Parked-delete actions (one undo step each).
        private void StageEntryDelete(string coll, string entry)
        {
            // Only the (collection, entry) pair is parked; the entry stays in _collectionData, so
            // the rebuilt list shows its row in the pending state with a Restore button.
            PushUndo();
            _pendingEntryDeletes.Add((coll, entry));
            PopulateModuleList();
            SetStatus($"'{entry}' will be removed from all levels + survival on Upload", P.Warning);
        }

        private void RestoreEntry(string coll, string entry)
        {
            PushUndo();
            // Un-parking and rebuilding the list returns the row to its normal form with all
            // action buttons.
            _pendingEntryDeletes.Remove((coll, entry));
            PopulateModuleList();
            SetStatus($"✓  Restored '{entry}'", P.Success);
        }

        // Actions menu › Rename: moves the entry's values in memory and stages the old name
        // for deletion, so the rename persists on Upload.
        private bool TryRenameEntry(string coll, string oldName, string newName)
        {
            newName = newName?.Trim();
            // An unchanged name is checked before validation, since validation would report the
            // old name as already existing; it succeeds with no undo step.
            if (newName == oldName) return true;
            if (!ValidateEntryName(coll, newName, out string error))
            {
                SetStatus($"✕  {error}", P.Danger);
                return false;
            }
            // A missing collection or old entry fails quietly, with no status message and no undo
            // step.
            if (!_collectionData.TryGetValue(coll, out var entries)
                || !entries.TryGetValue(oldName, out var values))
                return false;
            PushUndo();

            // The values dictionary is moved to the new key, not copied, and the configs move with
            // it.
            entries.Remove(oldName);
            entries[newName] = values;
            CopyEntryConfigs(coll, oldName, newName, removeSource: true);
            _pendingEntryDeletes.Remove((coll, newName));   // in case it was staged for delete
            // Parking the old name lets Upload remove the stored copy under that name, which
            // completes the rename.
            _pendingEntryDeletes.Add((coll, oldName));      // old name gets cleaned up on Upload

            PopulateModuleList();
            SetStatus($"✓  Renamed '{oldName}' → '{newName}' — Upload to save it", P.Success);
            return true;
        }

        // Actions menu › Duplicate: creates "<name>_copy" (numbered if taken) with the same
        // values and configs, and opens rename on it right away.
        private void DuplicateEntry(string coll, string source)
        {
            if (!_collectionData.TryGetValue(coll, out var entries)
                || !entries.TryGetValue(source, out var values)) return;
            string copy = source + "_copy";
            // For source "boss" this tries "boss_copy", then "boss_copy2", "boss_copy3" and so on.
            // Parked entries are still in entries, so their names count as taken.
            for (int i = 2; entries.ContainsKey(copy); i++) copy = $"{source}_copy{i}";
            PushUndo();

            // A new dictionary holds the same pairs, so later edits to the copy's values leave the
            // source's unchanged.
            entries[copy] = new Dictionary<string, string>(values);
            CopyEntryConfigs(coll, source, copy, removeSource: false);
            _pendingEntryDeletes.Remove((coll, copy));
            // BuildEntryHeader reads this while PopulateModuleList rebuilds the rows, then opens
            // rename on the copy's row.
            _renameOnBuild = (coll, copy);
            PopulateModuleList();
            SetStatus($"✓  Duplicated '{source}' → '{copy}'", P.Success);
        }

        // Actions menu › Copy from…: overwrites the target's values with every source value
        // and copies the source's configs onto the target.
        private void CopyEntryValues(string coll, string source, string target)
        {
            // If the source or the target is missing, nothing changes and no undo step is pushed.
            if (!_collectionData.TryGetValue(coll, out var entries)
                || !entries.TryGetValue(source, out var sourceValues)
                || !entries.TryGetValue(target, out var targetValues)) return;
            PushUndo();

            // Only keys present in the source are written, so target keys the source lacks keep
            // their values.
            foreach (var kv in sourceValues)
                targetValues[kv.Key] = kv.Value;
            CopyEntryConfigs(coll, source, target, removeSource: false);

            PopulateModuleList();
            SetStatus($"✓  Copied values from '{source}' into '{target}'", P.Success);
        }

        // Sticky warning chip in the top bar — mirrors _isDirty so a scrolled-away save bar
        // can't hide unsaved changes. Hidden by default.
        private Label BuildUnsavedBadge()
        {
            // The label is held in _unsavedLabel so its display can be switched after the top bar
            // is built.
            _unsavedLabel = new Label("UNSAVED");
            _unsavedLabel.style.fontSize = 9;
            _unsavedLabel.style.unityFontStyleAndWeight = FontStyle.Bold;
            _unsavedLabel.style.color = new StyleColor(P.Warning);
            _unsavedLabel.style.backgroundColor = new StyleColor(new Color(0.30f, 0.22f, 0.06f));
            _unsavedLabel.style.paddingLeft = 6; _unsavedLabel.style.paddingRight = 6;
            _unsavedLabel.style.paddingTop = 3; _unsavedLabel.style.paddingBottom = 3;
            _unsavedLabel.style.marginLeft = 6;
            Radius(_unsavedLabel, 3);
            _unsavedLabel.tooltip = "Changes not uploaded yet. They are kept as a local draft until you Upload.";
            _unsavedLabel.style.display = _isDirty ? DisplayStyle.Flex : DisplayStyle.None;
            return _unsavedLabel;
        }

        private Button BuildUndoButton()
        {
            // The button is held in _undoBtn, and RefreshUndoButton runs only after that
            // assignment so it has the new button to update.
            _undoBtn = ToolbarBtn("Undo", P.TextSecondary);
            _undoBtn.tooltip = "Undo the last add / delete / restore / rename / duplicate / copy (Ctrl+Z).\n" +
                               "Field edits made after that step are reverted too.";
            _undoBtn.clicked += Undo;
            RefreshUndoButton();
            return _undoBtn;
        }

        // Entry-row action buttons.
        private Button EntryBtn(string text, Color color, Color background)
        {
            // Shared look for the small row buttons; each caller wires its own click handler and
            // tooltip.
            var b = new Button { text = text };
            b.style.fontSize = 9;
            b.style.paddingLeft = 8; b.style.paddingRight = 8;
            b.style.paddingTop = 3; b.style.paddingBottom = 3;
            b.style.marginLeft = 4;
            b.style.color = new StyleColor(color);
            b.style.backgroundColor = new StyleColor(background);
            Radius(b, 4);
            NoBorder(b);
            return b;
        }

        private VisualElement BuildEntryHeader(CollectionInfo info, string entryKey, Color accent)
        {
            string coll = info.collectionKey;
            // The pending flag decides the whole row: a pending row gets only its label and a
            // Restore button and returns early.
            bool pending = IsPendingDelete(coll, entryKey);

            var row = new VisualElement();
            row.style.flexDirection = FlexDirection.Row;
            row.style.alignItems    = Align.Center;
            row.style.paddingLeft   = 14;
            row.style.paddingRight  = 12;
            row.style.paddingTop    = 5;
            row.style.paddingBottom = 5;
            // Pending rows get a dark red tint; others get the accent colour at 8% alpha.
            row.style.backgroundColor = new StyleColor(
                pending ? new Color(0.28f, 0.08f, 0.08f, 0.35f) : new Color(accent.r, accent.g, accent.b, 0.08f));
            row.style.borderBottomWidth = 1; row.style.borderBottomColor = new StyleColor(P.Border);

            var entryLbl = new Label(pending ? $"✕  {entryKey}   — removed on Upload" : $"↳  {entryKey}");
            entryLbl.style.flexGrow = 1;
            entryLbl.style.fontSize = 10;
            entryLbl.style.unityFontStyleAndWeight = FontStyle.Bold;
            entryLbl.style.color = new StyleColor(pending ? P.Danger : P.TextSecondary);
            row.Add(entryLbl);

            if (pending)
            {
                // Safety valve: stage a delete, change your mind, bring it back before Upload.
                var restore = EntryBtn("Restore", P.TextPrimary, P.AccentDim);
                restore.clicked += () => RestoreEntry(coll, entryKey);
                row.Add(restore);
                return row;
            }

            // Per-entry modified marker (collapsed entries signal "something below changed")
            // plus a revert for this entry only.
            var marker = new EntryMarker { coll = coll, entry = entryKey,
                                           dot = BuildChangeDot(), revert = EntryBtn("Revert", P.TextSecondary, P.BgRow) };
            marker.revert.tooltip = "Undo every change to this entry since Load (removes it if it was added).";
            marker.revert.style.display = DisplayStyle.None;
            marker.revert.clicked += () => RevertEntry(coll, entryKey);
            row.Insert(0, marker.dot);
            row.Add(marker.revert);
            _entryMarkers.Add(marker);

            // Inline rename — hidden field toggled by the Rename action. Enter or focus-loss
            // commits when the name changed; the event only fires on an actual change, so a
            // plain select-and-leave doesn't push an undo state.
            var renameField = new TextField { value = entryKey, isDelayed = true };
            renameField.style.flexGrow = 1;
            renameField.style.maxWidth = EnumPickerWidth;
            renameField.style.height = 20;
            renameField.style.display = DisplayStyle.None;
            StyleInput(renameField);
            renameField.RegisterValueChangedCallback(evt =>
            {
                // Ignores changes while the field isn't visible, or when the text still equals the
                // current name.
                if (!renameField.visible || evt.newValue == entryKey) return;
                // On success TryRenameEntry rebuilds the list, which replaces this row. On failure
                // the old name is put back without raising the event, and the field keeps focus
                // for another try while the status shows the error.
                if (TryRenameEntry(coll, entryKey, evt.newValue)) return;
                renameField.SetValueWithoutNotify(entryKey);   // rejected: keep the field open
                renameField.Focus();
            });
            row.Add(renameField);

            var copyBtn = EntryBtn("Copy from…", P.TextSecondary, P.BgRow);
            copyBtn.tooltip = "Overwrite this entry's values with another entry's.";
            copyBtn.clicked += () => ShowCopyFromPicker(coll, entryKey);
            row.Add(copyBtn);

            var duplicate = EntryBtn("Duplicate", P.TextSecondary, P.BgRow);
            duplicate.clicked += () => DuplicateEntry(coll, entryKey);
            row.Add(duplicate);

            var rename = EntryBtn("Rename", P.TextSecondary, P.BgRow);
            // Kept as a local action so the Rename button and the duplicate flow below share one
            // path into editing mode.
            Action startRename = () =>
            {
                // Editing mode — the rename field takes the label's place until the row is rebuilt.
                entryLbl.style.display = DisplayStyle.None;
                renameField.style.display = DisplayStyle.Flex;
                renameField.Focus();
                renameField.SelectAll();
            };
            rename.clicked += startRename;
            row.Add(rename);

            // Staged, not immediate: nothing hits Firestore until Upload, so a misclick is undoable.
            var del = EntryBtn("✕  Delete", P.Danger, new Color(0.28f, 0.08f, 0.08f));
            del.clicked += () => StageEntryDelete(coll, entryKey);
            row.Add(del);

            // Duplicate flow: go straight into editing mode on the freshly built copy.
            if (_renameOnBuild.HasValue && _renameOnBuild.Value.Item1 == coll && _renameOnBuild.Value.Item2 == entryKey)
            {
                _renameOnBuild = null;
                startRename();
            }
            return row;
        }

        // FILTER — per-collection entry name filter, remembered across rebuilds.
        private VisualElement BuildEntryFilterField(string coll, List<VisualElement> entryGroups)
        {
            var row = new VisualElement();
            row.style.flexDirection = FlexDirection.Row;
            row.style.alignItems = Align.Center;
            row.style.marginRight = 8;

            var label = new Label("Filter");
            label.style.fontSize = 9;
            label.style.color = new StyleColor(P.TextDim);
            label.style.marginRight = 4;
            row.Add(label);

            // A collection with no saved filter gives null, which is shown and applied as an empty
            // filter.
            _collectionEntryFilters.TryGetValue(coll, out var filter);
            var field = new TextField { value = filter ?? "", isDelayed = false };
            field.tooltip = "Filter entries by name";
            field.style.width = 120f;
            field.style.height = 20;
            StyleInput(field);
            row.Add(field);

            // Matching is a case-insensitive substring test on each group's userData string. A
            // filter of " Boss " becomes "boss" and keeps "MiniBoss_1" visible. An empty filter
            // shows every group, and a group whose userData isn't a string only shows then.
            void ApplyFilter(string value)
            {
                string f = (value ?? "").Trim().ToLowerInvariant();
                foreach (var group in entryGroups)
                    group.style.display = f.Length == 0
                        || (group.userData as string ?? "").ToLowerInvariant().Contains(f)
                            ? DisplayStyle.Flex : DisplayStyle.None;
            }

            // isDelayed is false, so the filter reapplies on every keystroke.
            field.RegisterValueChangedCallback(evt =>
            {
                // The value is saved before it is applied, so a later rebuild finds it in
                // _collectionEntryFilters.
                _collectionEntryFilters[coll] = evt.newValue;
                ApplyFilter(evt.newValue);
            });
            // Apply the remembered filter to entries rebuilt by Upload/Load.
            ApplyFilter(filter);
            return row;
        }

        // Entries staged for deletion: the batch is invisible otherwise, and Upload can wipe
        // dozens of survival_commands rows.
        private void AddPendingDeleteRows(VisualElement table)
        {
            // When nothing is parked, no header or rows are added.
            if (_pendingEntryDeletes.Count == 0) return;

            var header = new VisualElement();
            header.style.paddingLeft = 12; header.style.paddingTop = 5; header.style.paddingBottom = 5;
            header.style.backgroundColor = new StyleColor(new Color(0.22f, 0.08f, 0.08f));
            header.style.borderTopWidth = 1; header.style.borderTopColor = new StyleColor(P.Danger);
            header.style.borderBottomWidth = 1; header.style.borderBottomColor = new StyleColor(P.Border);
            // The count covers parked entries from every collection, not just one.
            var hl = new Label($"✕  {_pendingEntryDeletes.Count} entries removed from all 10 levels + survival");
            hl.style.fontSize = 10;
            hl.style.unityFontStyleAndWeight = FontStyle.Bold;
            hl.style.color = new StyleColor(P.Danger);
            header.Add(hl);
            table.Add(header);

            // Sorting ordinally by collection and then by entry gives a fixed order whatever order
            // the deletes were parked in.
            foreach (var (c, e) in _pendingEntryDeletes
                         .OrderBy(p => p.Item1, StringComparer.Ordinal)
                         .ThenBy(p => p.Item2, StringComparer.Ordinal))
            {
                var l = new Label($"{c}.{e}");
                l.style.fontSize = 11;
                l.style.color = new StyleColor(P.Danger);
                l.style.paddingLeft = 12; l.style.paddingTop = 5; l.style.paddingBottom = 5;
                l.style.backgroundColor = new StyleColor(P.BgRow);
                l.style.borderBottomWidth = 1; l.style.borderBottomColor = new StyleColor(P.Border);
                table.Add(l);
            }
        }

        // One modal card over a click-blocking backdrop. Click-outside dismisses it when
        // dismissable is true, then calls onDismiss if one is given.
        private VisualElement BuildModalCard(Color accent, bool dismissable, Action onDismiss, out VisualElement backdrop)
        {
            // The backdrop fills the root, dims what lies under it and centres the card.
            var bd = new VisualElement();
            bd.style.position = Position.Absolute;
            bd.style.top = 0; bd.style.left = 0; bd.style.right = 0; bd.style.bottom = 0;
            bd.style.backgroundColor = new StyleColor(new Color(0f, 0f, 0f, 0.55f));
            bd.style.alignItems = Align.Center;
            bd.style.justifyContent = Justify.Center;
            // Position picking makes the backdrop take pointer events, so clicks can't reach the
            // console beneath it.
            bd.pickingMode = PickingMode.Position;
            if (dismissable)
            {
                // Guard against the click that opened the modal (its PointerDown also lands
                // on the backdrop): only clicks after the first 200 ms count.
                bool dismissEnabled = false;
                // Only clicks on the backdrop itself (outside the card) dismiss.
                bd.RegisterCallback<PointerDownEvent>(evt =>
                {
                    // Clicks on the card or its children target those elements rather than bd, so
                    // they never dismiss the modal.
                    if (!dismissEnabled || evt.target != bd) return;
                    bd.RemoveFromHierarchy();
                    onDismiss?.Invoke();
                }, TrickleDown.NoTrickleDown);
                // The flag flips after a 200 ms delay, so the first 200 ms of clicks are ignored.
                bd.schedule.Execute(() => dismissEnabled = true).StartingIn(200);
            }
            // The card is a child of the backdrop, so removing the backdrop removes the whole
            // modal.
            _root.Add(bd);

            var card = new VisualElement();
            card.style.backgroundColor = new StyleColor(P.BgSurface);
            ApplyBorder(card, P.Border);
            // Only the top border takes the accent colour; the other sides keep P.Border.
            card.style.borderTopColor = new StyleColor(accent);
            Radius(card, 8);
            card.style.paddingLeft = 24; card.style.paddingRight = 24;
            card.style.paddingTop = 18; card.style.paddingBottom = 18;
            card.style.minWidth = 320; card.style.maxWidth = 440;
            bd.Add(card);
            // The backdrop goes back to the caller, who removes it to close the modal.
            backdrop = bd;
            return card;
        }

        private Button ModalBtn(string text, Color color, Color background, Action onClick)
        {
            // The Button(Action) constructor wires onClick as the click handler.
            var b = new Button(onClick) { text = text };
            b.style.fontSize = 11;
            b.style.paddingLeft = 16; b.style.paddingRight = 16;
            b.style.paddingTop = 5; b.style.paddingBottom = 5;
            b.style.marginLeft = 8;
            b.style.color = new StyleColor(color);
            b.style.backgroundColor = new StyleColor(background);
            Radius(b, 4);
            NoBorder(b);
            return b;
        }

        // Branded yes/no modal.
        private void ShowConfirm(string title, string body, string confirmLabel,
                                 Color accent, Action onConfirm,
                                 string cancelLabel = "Cancel", Action onCancel = null,
                                 bool dismissable = true)
        {
            // onCancel also serves as the dismiss callback, so a click outside the card acts like
            // Cancel.
            var card = BuildModalCard(accent, dismissable, onCancel, out var backdrop);

            var t = new Label(title);
            t.style.fontSize = 13;
            t.style.unityFontStyleAndWeight = FontStyle.Bold;
            t.style.color = new StyleColor(accent);
            t.style.marginBottom = 8;
            card.Add(t);

            var b = new Label(body);
            b.style.fontSize = 11;
            b.style.color = new StyleColor(P.TextSecondary);
            b.style.whiteSpace = WhiteSpace.Normal;
            b.style.marginBottom = 18;
            card.Add(b);

            var row = new VisualElement();
            row.style.flexDirection = FlexDirection.Row;
            row.style.justifyContent = Justify.FlexEnd;
            card.Add(row);

            row.Add(ModalBtn(cancelLabel, P.TextSecondary, P.BgRow, () =>
            {
                // The modal is removed before the callback runs, so the callback runs with it
                // already gone.
                backdrop.RemoveFromHierarchy();
                onCancel?.Invoke();
            }));
            // The confirm fill is the accent scaled to 45% per channel with full alpha. For
            // example, (1, 0.4, 0.2) becomes (0.45, 0.18, 0.09).
            row.Add(ModalBtn(confirmLabel, P.TextPrimary,
                             new Color(accent.r * 0.45f, accent.g * 0.45f, accent.b * 0.45f), () =>
            {
                backdrop.RemoveFromHierarchy();
                onConfirm?.Invoke();
            }));
        }
    }

    #endregion
}
