/*
 * Builds a two-step import modal and tracks edits against the state captured at load. In the
 * mapping step, each scalar field and each collection field picks a source key. Those picks are
 * written straight into the session's choice objects, and changing a collection's source redraws
 * the whole mapping view. Moving on saves the mapping (except for history sessions), builds the
 * session's import items and opens the review step, which filters those items and hands them to
 * ImportPreview to draw or apply. The rest compares serialized field configs and collection
 * entries with the load baseline to drive the change dots, Revert buttons and the revert routines,
 * each of which pushes undo first.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UIElements;
using System.Linq;

namespace DradeRa.Runtime
{
    public partial class TrainingDesignerConsole : MonoBehaviour
    {
        void ShowImportMappingView(ImportSession session)
        {
            var backdrop = BuildImportModal("IMPORT  ·  MAP KEYS", $"{BaseTrainingKey}   {session.sourceTag}  →  {_activeVersionTag}", out _, out var body, out var foot);

            var legend = new Label("Left: fields of this brain.  Right: the key each one reads from in the source tag. Yellow guesses need a look; pick (skip) to leave a field untouched. Your choices are remembered for this training.");
            legend.style.fontSize = 10;
            legend.style.color = new StyleColor(P.TextSecondary);
            legend.style.whiteSpace = WhiteSpace.Normal;
            legend.style.paddingLeft = legend.style.paddingRight = 12;
            legend.style.paddingTop = 8;
            legend.style.paddingBottom = 4;
            body.Add(legend);

            // SKIP_CHOICE always sits at index 0, so an index of 0 means the field is left
            // untouched.
            var choices = new List<string> { SKIP_CHOICE };
            choices.AddRange(ScalarPool(session));

            // Rows are sorted ordinally by their display text, so the order stays the same on
            // every redraw. The header counts a row as mapped when its sourcePath is non-null, for
            // example "3 / 5 mapped".
            var scalarRows = session.scalarChoices.ToList().OrderBy(k => ScalarDisplay(k.Key), StringComparer.Ordinal).ToList();
            body.Add(ImportSectionHeader($"FIELDS   {scalarRows.Count(s => s.Value.sourcePath != null)} / {scalarRows.Count} mapped", P.TextSecondary));
            int r = 0;
            // The callback shows a summary of the chosen source value, or nothing when the field
            // is skipped or the path has no source entry.
            foreach (var kvp in scalarRows)
                body.Add(BuildMappingRow(ScalarDisplay(kvp.Key), kvp.Value, choices,
                    path => path != null && session.sources.TryGetValue(path, out var src) ? SourceSummary(src) : "", r++));

            foreach (var info in GetCollectionInfos())
            {
                // A collection gets no section unless the session already holds a choice for it.
                if (!session.collectionChoices.TryGetValue(info.collectionKey, out var choice)) continue;

                var h = ImportSectionHeader($"COLLECTION   {info.collectionKey}   ←", P.Accent);
                var colChoices = new List<string> { SKIP_CHOICE };
                colChoices.AddRange(session.collections.Select(c => c.path));
                // A null path selects skip. A path that is no longer in the list makes IndexOf
                // return -1, which Math.Max turns into 0, so it displays as skip while
                // choice.sourcePath keeps the old path.
                int ci = choice.sourcePath == null ? 0 : Math.Max(0, colChoices.IndexOf(choice.sourcePath));
                var colDd = new DropdownField(colChoices, ci);
                colDd.style.width = 240;
                StyleDropdown(colDd);
                // Skip is stored as null and the choice becomes Manual. The field mapping is then
                // re-derived for the new source, and the whole view is rebuilt so the field rows
                // list the new source's fields.
                colDd.RegisterValueChangedCallback(evt =>
                {
                    choice.sourcePath = evt.newValue == SKIP_CHOICE ? null : evt.newValue;
                    choice.confidence = MatchConfidence.Manual;
                    AutoMapCollectionFields(session, info, choice, null);
                    ShowImportMappingView(session);
                });
                h.Add(colDd);
                var confLbl = ImportCell("", 96, P.TextDim, 9);
                confLbl.style.unityFontStyleAndWeight = FontStyle.Bold;
                confLbl.style.paddingLeft = 8;
                SetConfidenceBadge(confLbl, choice.confidence);
                h.Add(confLbl);
                // src is null when the collection is skipped or its stored path matches no source
                // collection.
                var src = session.collections.FirstOrDefault(c => c.path == choice.sourcePath);
                // The label has three cases: the source has no collections at all, the collection
                // is skipped, or it shows the entry count and up to eight entry names. With 10
                // entries, eight names are listed and then "…".
                string what = session.collections.Count == 0 ? "no collection-shaped maps found in the source"
                    : src == null ? "skipped"
                    : $"{src.entries.Count} entries: {string.Join(", ", src.entries.Take(8))}{(src.entries.Count > 8 ? "…" : "")}";
                h.Add(ImportCell(what, -1, P.TextDim, 10));
                body.Add(h);

                // Field rows are only drawn once a source collection has been picked.
                if (src == null) continue;
                var fieldChoices = new List<string> { SKIP_CHOICE };
                fieldChoices.AddRange(src.fields);
                int fr = 0;
                foreach (var (fieldKey, _, _) in info.templateFields)
                {
                    // A missing FieldChoice is created and stored, so drawing this view adds an
                    // entry to choice.fields for every template field.
                    if (!choice.fields.TryGetValue(fieldKey, out var fc)) choice.fields[fieldKey] = fc = new FieldChoice();
                    body.Add(BuildMappingRow("   " + fieldKey, fc, fieldChoices, path =>
                    {
                        if (path == null) return "";
                        // The sample value tries each entry in order and builds the key from the
                        // source path, the entry and the field, for example "units.a.hp". The
                        // first hit is shown with its entry name.
                        foreach (var entryKey in src.entries) if (session.sources.TryGetValue(src.path + "." + entryKey + "." + path, out var v)) return "e.g. " + entryKey + ": " + SourceSummary(v);
                        return "";
                    }, fr++));
                }
            }

            // The leftover list holds scalar pool keys that no scalar row uses, each collection
            // that no choice picks (listed whole, with its entry count), and the unused fields of
            // picked collections in the form "path.*.field".
            var used = new HashSet<string>(session.scalarChoices.Values.Where(c => c.sourcePath != null).Select(c => c.sourcePath));
            var leftover = ScalarPool(session).Where(p => !used.Contains(p)).ToList();
            foreach (var coll in session.collections)
            {
                // Only the first collection choice that points at this source is consulted for its
                // used fields.
                var byChoice = session.collectionChoices.Values.FirstOrDefault(c => c.sourcePath == coll.path);
                if (byChoice == null) { leftover.Add($"{coll.path}   (collection, {coll.entries.Count} entries)"); continue; }
                var usedFields = new HashSet<string>(byChoice.fields.Values.Where(f => f.sourcePath != null).Select(f => f.sourcePath));
                leftover.AddRange(coll.fields.Where(f => !usedFields.Contains(f)).Select(f => coll.path + ".*." + f));
            }

            var foldout = new Foldout { text = $"Unmapped source keys ({leftover.Count})", value = false };
            foldout.style.marginTop = 8;
            foldout.style.marginLeft = 8;
            foldout.style.color = new StyleColor(P.TextSecondary);
            foreach (var p in leftover)
            {
                string lex;
                // Any leftover text that is not an exact key in session.sources is shown without a
                // summary.
                lex = session.sources.TryGetValue(p, out var v) ? SourceSummary(v) : "";
                var lbl = new Label(string.IsNullOrEmpty(lex) ? p : p + "    " + lex);
                lbl.style.fontSize = 10;
                lbl.style.color = new StyleColor(P.TextDim);
                lbl.style.paddingLeft = 10;
                foldout.Add(lbl);
            }
            body.Add(foldout);

            var note = new Label("Nothing changes until you apply on the next step.");
            note.style.fontSize = 10;
            note.style.color = new StyleColor(P.TextDim);
            note.style.flexGrow = 1;
            foot.Add(note);
            foot.Add(ModalBtn("Cancel", P.TextSecondary, P.BgRow, () => { backdrop.RemoveFromHierarchy(); SetStatus("Import cancelled", P.TextSecondary); }));
            // History sessions skip SaveMapping. BuildImportItems has to run before the review
            // view, because that view reads session.items to build its group list and rows.
            foot.Add(ModalBtn("Next: review changes  →", P.TextPrimary, P.AccentDim, () => { if (!session.isHistory) SaveMapping(session); BuildImportItems(session); ShowImportReviewView(session); }));
        }

        void ShowImportReviewView(ImportSession session)
        {
            var backdrop = BuildImportModal("IMPORT  ·  REVIEW CHANGES", $"{BaseTrainingKey}   {session.sourceTag}  →  {_activeVersionTag}", out var panel, out var body, out var foot);

            // The filter state lives in these locals. The closures below change them, and rebuild
            // passes their current values on each call.
            bool onlyChanged = true, onlyMissing = false;
            string groupFilter = "All";
            var shown = new List<ImportItem>();

            var bar = new VisualElement();
            bar.style.flexDirection = FlexDirection.Row;
            bar.style.alignItems = Align.Center;
            bar.style.paddingLeft = bar.style.paddingRight = 16;
            bar.style.paddingTop = bar.style.paddingBottom = 6;
            bar.style.borderBottomWidth = 1;
            bar.style.borderBottomColor = new StyleColor(P.Border);
            // Inserting at index 1 places the filter bar directly after the panel's first child,
            // above the scrolling body.
            panel.Insert(1, bar);

            var onlyChangedTgl = new Toggle("Only changed") { value = onlyChanged };
            onlyChangedTgl.style.color = new StyleColor(P.TextSecondary);
            onlyChangedTgl.style.marginRight = 16;
            bar.Add(onlyChangedTgl);
            var onlyMissingTgl = new Toggle("Only missing here") { value = onlyMissing };
            onlyMissingTgl.style.color = new StyleColor(P.TextSecondary);
            onlyMissingTgl.style.marginRight = 16;
            bar.Add(onlyMissingTgl);
            // The group options are "All" followed by each distinct item group, in the order they
            // first appear.
            var groupDd = new DropdownField(new List<string> { "All" }.Concat(session.items.Select(i => i.group).Distinct()).ToList(), 0);
            groupDd.style.width = 200;
            StyleDropdown(groupDd);
            bar.Add(groupDd);
            var grow = new VisualElement();
            grow.style.flexGrow = 1;
            bar.Add(grow);
            var countLbl = new Label();
            countLbl.style.fontSize = 10;
            countLbl.style.color = new StyleColor(P.TextSecondary);
            countLbl.style.marginRight = 8;
            // The button starts with no text and no action. It is passed to every rebuild together
            // with countLbl, and its click handler is attached further down.
            var applyBtn = ModalBtn("", P.TextPrimary, P.AccentDim, null);

            void rebuild() => RebuildImportReview(session, body, countLbl, applyBtn, shown, onlyChanged, onlyMissing, groupFilter);

            // The toggles and the bulk buttons call RebuildApplyList before redrawing; a change of
            // group does not.
            onlyChangedTgl.RegisterValueChangedCallback(e => { onlyChanged = e.newValue; RebuildApplyList(session); rebuild(); });
            onlyMissingTgl.RegisterValueChangedCallback(e => { onlyMissing = e.newValue; RebuildApplyList(session); rebuild(); });
            groupDd.RegisterValueChangedCallback(e => { groupFilter = e.newValue; rebuild(); });
            // This selects every item currently shown, after which RebuildApplyList deselects
            // again any item with nothing to apply.
            bar.Add(ModalBtn("Select shown", P.TextSecondary, P.BgRow, () => { foreach (var it in shown) it.selected = true; RebuildApplyList(session); rebuild(); }));
            bar.Add(ModalBtn("Clear shown", P.TextSecondary, P.BgRow, () => { foreach (var it in shown) it.selected = false; RebuildApplyList(session); rebuild(); }));

            foot.Add(ModalBtn("←  Back to mapping", P.TextSecondary, P.BgRow, () => ShowImportMappingView(session)));
            var gap = new VisualElement();
            gap.style.flexGrow = 1;
            foot.Add(gap);
            foot.Add(countLbl);
            foot.Add(ModalBtn("Cancel", P.TextSecondary, P.BgRow, () => { backdrop.RemoveFromHierarchy(); SetStatus("Import cancelled", P.TextSecondary); }));
            applyBtn.clicked += () => ApplyImport(session);
            foot.Add(applyBtn);

            // Draws the first view, with the defaults of changed items only and all groups.
            rebuild();
        }

        /// <summary>Redraws the review rows under the current filters and hands back the items shown.</summary>
        void RebuildImportReview(ImportSession session, ScrollView body, Label countLbl, Button applyBtn, List<ImportItem> shown,
            bool onlyChanged, bool onlyMissing, string groupFilter)
        {
            // A new ImportPreview is built on every redraw, carrying the current filter values.
            var preview = new ImportPreview
            {
                owner = this, session = session, body = body, countLbl = countLbl, applyBtn = applyBtn,
                onlyChanged = onlyChanged, onlyMissing = onlyMissing, groupFilter = groupFilter
            };
            // The list is refilled in place because the review view's bulk-select closures hold
            // this same instance. It then contains exactly the items that pass preview.Matches.
            shown.Clear();
            shown.AddRange(session.items.Where(preview.Matches));
            preview.Rebuild();
        }

        /// <summary>Items with nothing to apply never count as selected, whatever a bulk selection did.</summary>
        void RebuildApplyList(ImportSession session)
        {
            foreach (var item in session.items)
                if (item.apply == null) item.selected = false;
        }

        /// <summary>
        /// The modal is found by its "import-modal" name under _root, so the preview can remove it.
        /// </summary>
        void ApplyImport(ImportSession session) =>
            new ImportPreview { owner = this, session = session, backdrop = _root.Q("import-modal") }.Apply();

        /// <summary>
        /// Takes fresh copies of the baseline: the editor state from its JSON, and each field
        /// config serialized to a string keyed by config key. Later edits to _fieldConfigs
        /// therefore leave the baseline unchanged.
        /// </summary>
        void CaptureRowBaseline()
        {
            _baselineEditorState = JsonConvert.DeserializeObject<EditorState>(_baselineState);
            _baselineConfigJson = _fieldConfigs.ToDictionary(kvp => kvp.Key, kvp => JsonConvert.SerializeObject(kvp.Value));
        }

        VisualElement BuildChangeDot()
        {
            // A 6×6 box with a radius of 3 draws a circle.
            var dot = new VisualElement
            {
                style =
                {
                    width = 6, height = 6, marginRight = 6, flexShrink = 0,
                    backgroundColor = new StyleColor(P.Warning)
                }
            };
            Radius(dot, 3);
            // The dot is hidden rather than set to display None, so it keeps its width and the
            // rows stay aligned.
            dot.style.visibility = Visibility.Hidden;
            dot.tooltip = "Changed since Load";
            return dot;
        }

        /// <summary>
        /// The dot goes first in the row and the Revert button last. Registering the target in
        /// _rowTargets lets RefreshChangeMarkers update both later.
        /// </summary>
        void AttachRowTools(VisualElement row, string configKey, string label, string field, Type fieldType, string coll = null, string entry = null, Label valueLabel = null)
        {
            var target = new RowTarget
            {
                configKey = configKey, label = label, field = field, coll = coll, entry = entry,
                fieldType = fieldType, row = row, valueLabel = valueLabel,
                dot = BuildChangeDot(),
                revert = EntryBtn("Revert", P.TextSecondary, P.BgRow)
            };
            target.revert.tooltip = "Back to the value loaded from Firestore";
            target.revert.style.flexShrink = 0;
            target.revert.style.display = DisplayStyle.None;
            target.revert.clicked += () => RevertField(target);
            row.Insert(0, target.dot);
            row.Add(target.revert);
            _rowTargets.Add(target);
        }

        /// <summary>
        /// A key with no current config counts as unchanged. A config with no baseline counts as
        /// changed, because it was added after load. Otherwise the serialized JSON strings are
        /// compared.
        /// </summary>
        bool IsConfigChanged(string configKey)
        {
            if (!_fieldConfigs.TryGetValue(configKey, out var config)) return false;
            if (!_baselineConfigJson.TryGetValue(configKey, out var baseline)) return true;
            return JsonConvert.SerializeObject(config) != baseline;
        }

        /// <summary>
        /// Returns false, with values set to null, when there is no baseline state, no baseline
        /// collection data, or no such collection or entry.
        /// </summary>
        bool IsInBaseline(string coll, string entry, out Dictionary<string, string> values)
        {
            values = null;
            return _baselineEditorState?.collectionData != null
                && _baselineEditorState.collectionData.TryGetValue(coll, out var entries)
                && entries.TryGetValue(entry, out values);
        }

        /// <summary>
        /// An entry pending deletion shows no marker. An entry missing from the baseline is new and
        /// counts as changed. Otherwise it is changed when any of its config keys is.
        /// </summary>
        bool IsEntryChanged(string coll, string entry)
        {
            if (IsPendingDelete(coll, entry)) return false;
            if (!IsInBaseline(coll, entry, out _)) return true;
            return EntryConfigKeys(coll, entry).Any(IsConfigChanged);
        }

        void RefreshChangeMarkers(bool full)
        {
            // All markers stay hidden until a baseline exists, and also when neither a full
            // refresh is asked for nor the editor is dirty.
            bool loaded = _baselineState != null && (full || _isDirty);
            foreach (var target in _rowTargets)
            {
                bool changed = loaded && IsConfigChanged(target.configKey);
                target.dot.style.visibility = changed ? Visibility.Visible : Visibility.Hidden;
                // Revert appears only when there is a baseline config to go back to. A key added
                // after load shows the dot but no Revert button.
                target.revert.style.display = changed && _baselineConfigJson.ContainsKey(target.configKey) ? DisplayStyle.Flex : DisplayStyle.None;
            }
            foreach (var marker in _entryMarkers)
            {
                bool changed = loaded && IsEntryChanged(marker.coll, marker.entry);
                marker.dot.style.visibility = changed ? Visibility.Visible : Visibility.Hidden;
                marker.revert.style.display = changed ? DisplayStyle.Flex : DisplayStyle.None;
            }
        }

        void RevertField(RowTarget target)
        {
            // When the key has no baseline, nothing happens and no undo step is pushed.
            if (!_baselineConfigJson.TryGetValue(target.configKey, out var json)) return;
            PushUndo();
            _fieldConfigs[target.configKey] = JsonConvert.DeserializeObject<FieldDesignConfig>(json);
            // For collection rows, the raw stored value of this one field is restored as well, but
            // only if the baseline has it and the entry still exists in the current data.
            if (target.coll != null && IsInBaseline(target.coll, target.entry, out var values))
                if (values.TryGetValue(target.field, out var stored) && _collectionData.TryGetValue(target.coll, out var colData)
                    && colData.TryGetValue(target.entry, out var entryData))
                    entryData[target.field] = stored;
            PopulateModuleList();
            SetStatus("Reverted " + target.label, P.TextSecondary);
        }

        void RevertEntry(string coll, string entry)
        {
            PushUndo();
            // The prefix is taken before the entry's configs are removed, and is then used to pick
            // out the baseline configs that belong to this entry.
            var prefix = EntryConfigPrefix(coll, entry);
            RemoveEntryConfigs(coll, entry);
            _pendingEntryDeletes.Remove((coll, entry));
            // Creates the collection's dictionary if it is missing, so a deleted collection can
            // receive the restored entry.
            if (!_collectionData.TryGetValue(coll, out var entries)) _collectionData[coll] = entries = new Dictionary<string, Dictionary<string, string>>();
            if (IsInBaseline(coll, entry, out var values))
            {
                // The baseline values are copied into a new dictionary, so later edits do not
                // change the baseline.
                entries[entry] = new Dictionary<string, string>(values);
                foreach (var kvp in _baselineConfigJson.Where(k => k.Key.StartsWith(prefix, StringComparison.Ordinal)))
                    _fieldConfigs[kvp.Key] = JsonConvert.DeserializeObject<FieldDesignConfig>(kvp.Value);
                SetStatus("Reverted '" + entry + "' to its loaded values", P.TextSecondary);
            }
            else
            {
                // An entry that is not in the baseline is dropped entirely, since reverting it
                // means undoing its creation.
                entries.Remove(entry);
                SetStatus("Removed '" + entry + "' (it was added after Load)", P.TextSecondary);
            }
            PopulateModuleList();
        }

        bool IsShown(VisualElement element)
        {
            // Walks up from the element, stopping before _moduleScroll, and checks each element's
            // inline display style. Reaching the root without finding None counts as shown.
            for (var p = element; p != null && p != _moduleScroll; p = p.parent)
                if (p.style.display == DisplayStyle.None) return false;
            return true;
        }
    }
}
