/*
 * Small state-holding helpers that drive the TrainingDesignerConsole popups and editor rows: a
 * searchable dropdown, an import preview, a bulk editor, per-entry row actions and an entry
 * filter, plus match and apply objects used while importing. Each helper keeps its owner console
 * and the UI elements it updates, and its methods serve as event callbacks, LINQ predicates or
 * deferred actions. The import preview and bulk editor work the same way: a filter change calls
 * Rebuild, which redraws the visible rows and then refreshes the selection count. Their Apply
 * methods push undo, run the chosen edits, remove the backdrop, repopulate the module list and set
 * a status message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;

namespace DradeRa.Runtime
{
    // ============================================================
    //  TRAINING DESIGNER
    // ============================================================
    public partial class TrainingDesignerConsole : MonoBehaviour
    {
        // Searchable dropdown: a text field filters a suggestion list under it; Escape closes it.
        private sealed partial class SearchableDropdown
        {
            public Button anchor;
            public List<string> names;
            public List<string> filtered = new List<string>();
            public ScrollView list;
            public TextField search;
            public VisualElement backdrop;
            public Action<string> onPicked;
            /// <summary>
            /// Index into filtered, not into names; Relayout resets it and the arrow keys wrap it.
            /// </summary>
            public int highlighted;

            // Highlights the current row and scrolls it into view.
            internal void HighlightCurrent()
            {
                // Returns without doing anything when nothing matched or the index is past the
                // rendered rows, so the indexer and ScrollTo below never go out of range.
                if (filtered.Count == 0 || highlighted >= list.contentContainer.childCount) return;
                for (int i = 0; i < list.contentContainer.childCount; i++)
                    list.contentContainer[i].style.backgroundColor = new StyleColor(i == highlighted ? P.BgHover : P.BgSurface);
                list.ScrollTo(list.contentContainer[highlighted]);
            }

            // Picks a value and closes the dropdown.
            internal void Pick(string value)
            {
                // Runs the callback first, then removes the whole popup (the backdrop holds the
                // list), so the popup closes even when no callback is set.
                onPicked?.Invoke(value);
                backdrop.RemoveFromHierarchy();
            }

            /// <summary>
            /// Rebuilds the suggestion rows for a query: a case-insensitive substring filter, then
            /// a stable sort that puts prefix matches first. For names Bear, Arrow, Card and query
            /// "ar", all three match and the result is Arrow, Bear, Card. An empty query keeps
            /// every name in its original order, because StartsWith("") is true for all of them.
            /// </summary>
            internal void Relayout(string query)
            {
                query = (query ?? "").Trim();
                filtered = (query.Length == 0 ? names : names.Where(n => n.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0))
                    .OrderBy(n => n.StartsWith(query, StringComparison.OrdinalIgnoreCase) ? 0 : 1).ToList();
                list.Clear();
                for (int i = 0; i < filtered.Count; i++)
                {
                    var value = filtered[i];
                    int index = i;
                    var row = new Label(value);
                    row.style.fontSize = 11; row.style.paddingLeft = 6; row.style.paddingTop = 3; row.style.paddingBottom = 3;
                    // The entry whose text equals the anchor button's current text is drawn in the
                    // accent colour, which marks the current value.
                    row.style.color = new StyleColor(value == anchor.text ? P.Accent : P.TextPrimary);
                    Radius(row, 3f);
                    // Hovering moves the keyboard highlight too, so Enter picks whatever row the
                    // pointer last touched.
                    row.RegisterCallback<PointerEnterEvent>(_ => { highlighted = index; HighlightCurrent(); });
                    row.RegisterCallback<PointerDownEvent>(evt =>
                    {
                        evt.StopPropagation();                                       // beat the backdrop's close handler.
                        Pick(value);
                    });
                    list.Add(row);
                }
                // An empty result gets a "No matches" label, but filtered stays empty, so Enter
                // and the arrow keys do nothing.
                if (filtered.Count == 0) { var none = new Label("No matches"); none.style.fontSize = 11; none.style.paddingLeft = 6;
                    none.style.color = new StyleColor(P.TextDim); list.Add(none); }
                // Start on the current entry when there's no query (so the list opens where you are); else the top match.
                int ci = query.Length == 0 ? filtered.IndexOf(anchor.text) : 0;
                // IndexOf returns -1 when the anchor text is not in the list, and Max clamps that
                // to the first row.
                highlighted = Mathf.Max(0, ci);
                // The highlight is deferred to the element's scheduler instead of running inline,
                // so the scroll happens after the freshly added rows exist in the layout.
                if (filtered.Count > 0) list.schedule.Execute(HighlightCurrent);
            }

            internal void OnSearchChanged(ChangeEvent<string> evt)
            {
                // Each edit of the search text rebuilds the list, which also resets the highlight.
                Relayout(evt.newValue);
            }

            internal void OnSearchKeyDown(KeyDownEvent evt)
            {
                switch (evt.keyCode)
                {
                    // Escape closes the popup without calling onPicked, so the anchor keeps its
                    // value.
                    case KeyCode.Escape: backdrop.RemoveFromHierarchy(); evt.StopPropagation(); break;
                    case KeyCode.Return:
                    case KeyCode.KeypadEnter:
                        // The index is clamped as a guard, so Enter always picks an existing entry
                        // when there is at least one.
                        if (filtered.Count > 0) Pick(filtered[Mathf.Clamp(highlighted, 0, filtered.Count - 1)]);
                        evt.StopPropagation(); break;
                    case KeyCode.UpArrow:
                    case KeyCode.DownArrow:
                        if (filtered.Count > 0)
                        {
                            int dir = evt.keyCode == KeyCode.DownArrow ? 1 : -1;
                            // Wraps in both directions. With 5 rows, Up from 0 gives (0-1+5)%5 =
                            // 4, and Down from 4 gives (4+1+5)%5 = 0.
                            highlighted = (highlighted + dir + filtered.Count) % filtered.Count;
                            HighlightCurrent();                                      // re-highlight + scroll the row into view.
                        }
                        evt.StopPropagation(); evt.PreventDefault(); break;          // keep the caret from moving.
                }
            }

            internal void FocusSearch()
            {
                search.Focus();
            }
        }

        /// <summary>
        /// Three predicates of decreasing strictness for pairing a collection key with a source
        /// collection: exact path, equal LeafOf of both paths, and the NormalizeKey of the source's
        /// leaf against the precomputed norm.
        /// </summary>
        private sealed class CollectionMatch
        {
            public string key;
            /// <summary>
            /// Expected to hold the normalized leaf of key; NormalizedLeafMatches compares against
            /// it directly and does not recompute it.
            /// </summary>
            public string norm;

            internal bool PathMatches(SourceCollection c)
            {
                return c.path == key;
            }

            internal bool LeafMatches(SourceCollection c)
            {
                return LeafOf(c.path) == LeafOf(key);
            }

            internal bool NormalizedLeafMatches(SourceCollection c)
            {
                return NormalizeKey(LeafOf(c.path)) == norm;
            }
        }

        /// <summary>
        /// Holds imported start times and the owner console, and is shared by the other import
        /// helpers through their snapshot field so they can reach the owner.
        /// </summary>
        private sealed class SnapshotRestore
        {
            public float[] srcTimes;
            public TrainingDesignerConsole owner;

            // Copy the imported start times over the editor's; entries the file left without one keep theirs.
            internal void RestoreSourceTimes()
            {
                // Only indices present in both arrays are copied, so a file with more or fewer
                // times than the editor never goes out of bounds.
                for (int i = 0; i < Mathf.Min(srcTimes.Length, owner._snapshotTimes.Length); i++)
                {
                    // NaN marks a slot with no imported value, and that slot keeps the editor's
                    // current time.
                    if (float.IsNaN(srcTimes[i])) continue;
                    owner._snapshotTimes[i] = srcTimes[i];
                    // The text field is refreshed only when one exists for that slot; the stored
                    // time is updated either way.
                    if (owner._snapshotTimeFields[i] != null) owner._snapshotTimeFields[i].value = owner._snapshotTimes[i].ToString("G0");
                }
            }

            internal string DisplayKey(KeyValuePair<string, FieldChoice> k)
            {
                return owner.ScalarDisplay(k.Key);
            }
        }

        /// <summary>
        /// A deferred apply of one imported SourceValue to the config stored under configKey.
        /// </summary>
        private sealed class ConfigSourceApply
        {
            public string configKey;
            public SourceValue sv;
            public SnapshotRestore snapshot;

            internal void ApplySource()
            {
                // The config is looked up when ApplySource runs, not when the object is built, so
                // a key that has been removed by then is silently skipped.
                if (snapshot.owner._fieldConfigs.TryGetValue(configKey, out var config))
                    ApplySourceToConfig(config, sv, config.kind == ValueKind.Numeric);
            }
        }

        /// <summary>
        /// Links an existing collection (info, choice) to its chosen source collection; coll is the
        /// name used when queuing deletes.
        /// </summary>
        private sealed class CollectionImport
        {
            public CollectionInfo info;
            public CollectionChoice choice;
            public SourceCollection source;
            public string coll;
            public SnapshotRestore snapshot;

            internal bool IsSourceCollection(SourceCollection c)
            {
                return c.path == choice.sourcePath;
            }

            internal bool IsMissingFromSource(string k)
            {
                // Case-insensitive, so an editor entry "Wolf" counts as present when the source
                // lists "wolf".
                return !source.entries.Any(e => string.Equals(e, k, StringComparison.OrdinalIgnoreCase));
            }
        }

        private sealed class EntryMatch
        {
            public string srcEntry;
            public CollectionImport collection;

            internal bool IsSrcEntry(string k)
            {
                return k == srcEntry;
            }

            /// <summary>
            /// Fallback to IsSrcEntry for entries whose names differ only by case.
            /// </summary>
            internal bool IsSrcEntryIgnoreCase(string k)
            {
                return string.Equals(k, srcEntry, StringComparison.OrdinalIgnoreCase);
            }
        }

        private sealed class EntryApply
        {
            public string entryName;
            /// <summary>
            /// Each tuple carries a name, a Type and the SourceValue to apply; ApplyCollectionEntry
            /// receives the list unchanged.
            /// </summary>
            public List<(string, Type, SourceValue)> mapped;
            public EntryMatch entry;

            internal void Apply()
            {
                entry.collection.snapshot.owner.ApplyCollectionEntry(entry.collection.info, entryName, mapped);
            }
        }

        private sealed class EntryDelete
        {
            public string hereEntry;
            public CollectionImport collection;

            /// <summary>
            /// Only queues the (collection, entry) pair on the owner; this method removes nothing
            /// from the editor.
            /// </summary>
            internal void QueueDelete()
            {
                collection.snapshot.owner._pendingEntryDeletes.Add((collection.coll, hereEntry));
            }
        }

        private sealed class ImportPreview
        {
            public string groupFilter;
            public bool onlyMissing;
            public bool onlyChanged;
            public ImportSession session;
            public Label countLbl;
            public Button applyBtn;
            public ScrollView body;
            public TrainingDesignerConsole owner;
            public VisualElement backdrop;

            /// <summary>
            /// An item is shown only when it passes all three filters: group "All" or an exact
            /// group match, "only missing" limits it to New items, and "only changed" drops Same
            /// items. With both toggles on, only New items remain.
            /// </summary>
            internal bool Matches(ImportItem item)
            {
                if (groupFilter == "All" || item.group == groupFilter)
                {
                    if (!onlyMissing || item.kind == ImportItemKind.New)
                        return !onlyChanged || item.kind != ImportItemKind.Same;
                }
                return false;
            }

            internal void UpdateCount()
            {
                // Only items that have an apply action count, so non-applicable rows never inflate
                // the number even when flagged selected.
                int count = session.items.Count(i => i.selected && i.apply != null);
                countLbl.text = string.Format("{0} selected", count);
                applyBtn.text = string.Format("Apply {0} to editor", count);
            }

            internal void Rebuild()
            {
                body.Clear();
                int shown = 0;
                // Rows are numbered by visible position (shown), not by position in session.items,
                // so ImportRow receives consecutive indices after filtering.
                foreach (var it in session.items.Where(Matches))
                {
                    var row = ImportRow(shown++);
                    var include = new Toggle();
                    include.value = it.selected;
                    include.style.width = 22;
                    include.style.flexShrink = 0;
                    // Items without an apply action show a disabled checkbox and can't be
                    // included.
                    include.SetEnabled(it.apply != null);
                    include.RegisterValueChangedCallback(evt =>
                    {
                        // The toggle writes straight into the session item, so selections survive
                        // Rebuild, a filter change and Back.
                        it.selected = evt.newValue;
                        UpdateCount();
                    });
                    row.Add(include);
                    row.Add(ImportCell(it.group, 150, P.TextDim, 10));
                    row.Add(ImportCell(it.label, 210, P.TextPrimary, 11));
                    row.Add(ImportCell(it.current, 180, P.TextSecondary, 10));
                    row.Add(ImportCell("→", 22, P.TextDim, 11));
                    // The incoming value is dimmed for Same and OnlyHere items; other kinds use
                    // the primary text colour.
                    row.Add(ImportCell(it.incoming, -1, it.kind == ImportItemKind.Same || it.kind == ImportItemKind.OnlyHere ? P.TextDim : P.TextPrimary, 10));
                    string badgeText;
                    Color badgeColor;
                    switch (it.kind)
                    {
                        case ImportItemKind.Changed: badgeText = "changed"; badgeColor = P.Warning; break;
                        case ImportItemKind.New: badgeText = "new here"; badgeColor = P.Success; break;
                        case ImportItemKind.OnlyHere: badgeText = "only here"; badgeColor = P.TextDim; break;
                        // Any kind not listed above, including Same, falls into this default
                        // badge.
                        default: badgeText = "same"; badgeColor = P.TextDim; break;
                    }
                    var badge = ImportCell(badgeText, 70, badgeColor, 9);
                    badge.style.unityFontStyleAndWeight = FontStyle.Bold;
                    row.Add(badge);
                    body.Add(row);
                }
                if (shown == 0)
                {
                    var none = new Label("Nothing to show with these filters.");
                    none.style.fontSize = 11;
                    none.style.color = new StyleColor(P.TextDim);
                    none.style.paddingLeft = 16;
                    none.style.paddingTop = 12;
                    body.Add(none);
                }
                UpdateCount();
            }

            internal void SetSelected(bool selected)
            {
                // Select all and select none touch only items that are visible under the current
                // filters and applicable; hidden items keep their state.
                foreach (var item in session.items.Where(IsSelectable))
                    item.selected = selected;
                Rebuild();
            }

            internal bool IsSelectable(ImportItem i)
            {
                return i.apply != null && Matches(i);
            }

            internal void OnOnlyChanged(ChangeEvent<bool> evt)
            {
                onlyChanged = evt.newValue;
                Rebuild();
            }

            internal void OnOnlyMissing(ChangeEvent<bool> evt)
            {
                onlyMissing = evt.newValue;
                Rebuild();
            }

            internal void OnGroupChanged(ChangeEvent<string> evt)
            {
                groupFilter = evt.newValue;
                Rebuild();
            }

            internal void SelectAll()
            {
                SetSelected(true);
            }

            internal void SelectNone()
            {
                SetSelected(false);
            }

            internal void Back()
            {
                owner.ShowImportMappingView(session);
            }

            internal void Cancel()
            {
                backdrop.RemoveFromHierarchy();
                owner.SetStatus("Import cancelled", P.TextSecondary);
            }

            internal void Apply()
            {
                // Filter state is ignored here, so selected items hidden by the current filters
                // are still applied.
                var chosen = session.items.Where(i => i.selected && i.apply != null).ToList();
                if (chosen.Count == 0)
                {
                    owner.SetStatus("Nothing selected to import", P.Warning);
                    return;
                }
                // Undo is pushed once before any change, so the whole import reverts as one step.
                owner.PushUndo();
                // Timeline-group items run first; OrderBy is stable, so the others keep their
                // session order.
                foreach (var item in chosen.OrderBy(i => i.group == TIMELINE_GROUP ? 0 : 1))
                    item.apply();
                backdrop.RemoveFromHierarchy();
                owner.PopulateModuleList();
                owner.SetStatus(string.Format("✓  Imported {0} items from {1} — review, then Upload to save", chosen.Count, session.sourceTag), P.Success);
            }
        }

        /// <summary>
        /// State for the bulk-edit popup: op indexes BulkOps, raw is the typed operand, and
        /// selected maps each row target to its checkbox state.
        /// </summary>
        private sealed class BulkEdit
        {
            public string fieldFilter;
            public TrainingDesignerConsole owner;
            public int op;
            public string raw;
            public List<(RowTarget, Label)> previews;
            public List<RowTarget> targets;
            public Dictionary<RowTarget, bool> selected;
            public Label countLbl;
            public Button applyBtn;
            public ScrollView body;
            public VisualElement backdrop;

            internal bool Matches(RowTarget t)
            {
                return fieldFilter == "All fields" || t.field == fieldFilter;
            }

            /// <summary>
            /// Previews on a clone, so the real config is untouched until Apply. A missing config
            /// shows "—", and a failed operation shows its error text in the preview cell.
            /// </summary>
            internal string Preview(RowTarget t)
            {
                if (!owner._fieldConfigs.TryGetValue(t.configKey, out var config)) return "—";
                var trial = config.Clone();
                if (!ApplyBulkOp(trial, op, raw, t.fieldType, out var error)) return error;
                return owner.ConfigSummary(trial);
            }

            internal void Refresh()
            {
                // Previews are recomputed for rendered rows only, because Rebuild clears previews
                // and fills it with the visible targets.
                foreach (var (target, label) in previews)
                    label.text = Preview(target);
                // Counts only targets that are both selected and visible under the field filter,
                // which is the same rule IsApplicable uses apart from the config check.
                int count = targets.Count(t => selected[t] && Matches(t));
                countLbl.text = string.Format("{0} selected", count);
                applyBtn.text = string.Format("Apply to {0}", count);
            }

            internal void Rebuild()
            {
                body.Clear();
                // Previews must be cleared with the body, or Refresh would keep writing to labels
                // that are no longer shown.
                previews.Clear();
                int shown = 0;
                foreach (var t in targets.Where(Matches))
                {
                    var row = ImportRow(shown++);
                    var include = new Toggle();
                    include.value = selected[t];
                    include.style.width = 22;
                    include.style.flexShrink = 0;
                    include.RegisterValueChangedCallback(evt =>
                    {
                        selected[t] = evt.newValue;
                        // Toggling a row refreshes previews and counts without rebuilding, so the
                        // scroll position is kept.
                        Refresh();
                    });
                    row.Add(include);
                    row.Add(ImportCell(t.label, -1, P.TextPrimary, 11));
                    owner._fieldConfigs.TryGetValue(t.configKey, out var config);
                    row.Add(ImportCell(owner.ConfigSummary(config), 190, P.TextSecondary, 10));
                    row.Add(ImportCell("→", 22, P.TextDim, 11));
                    var preview = ImportCell("", 190, P.TextPrimary, 10);
                    row.Add(preview);
                    previews.Add((t, preview));
                    body.Add(row);
                }
                Refresh();
            }

            internal void SetSelected(bool value)
            {
                foreach (var t in targets.Where(Matches))
                    selected[t] = value;
                Rebuild();
            }

            internal void OnFieldFilterChanged(ChangeEvent<string> evt)
            {
                fieldFilter = evt.newValue;
                Rebuild();
            }

            internal void OnOpChanged(ChangeEvent<string> evt)
            {
                // A name that is not in BulkOps gives -1 from IndexOf.
                op = BulkOps.IndexOf(evt.newValue);
                // Op and operand changes only refresh the previews; the row set stays the same.
                Refresh();
            }

            internal void OnRawChanged(ChangeEvent<string> evt)
            {
                raw = evt.newValue;
                Refresh();
            }

            internal void SelectAll()
            {
                SetSelected(true);
            }

            internal void SelectNone()
            {
                SetSelected(false);
            }

            internal void Cancel()
            {
                backdrop.RemoveFromHierarchy();
            }

            internal void Apply()
            {
                var chosen = targets.Where(IsApplicable).ToList();
                if (chosen.Count == 0)
                {
                    owner.SetStatus("Nothing selected to bulk edit", P.Warning);
                    return;
                }
                // A single undo step covers all rows; rows whose operation fails still count
                // inside that step.
                owner.PushUndo();
                int applied = 0, skipped = 0;
                foreach (var t in chosen)
                {
                    // Rows where ApplyBulkOp returns false are counted as skipped. The status
                    // turns to a warning colour and says how many, e.g. "on 3 rows, 1 skipped".
                    if (ApplyBulkOp(owner._fieldConfigs[t.configKey], op, raw, t.fieldType, out _)) applied++;
                    else skipped++;
                }
                backdrop.RemoveFromHierarchy();
                owner.PopulateModuleList();
                owner.SetStatus(string.Format("✓  Bulk edit {0} {1} on {2} rows{3} — Upload to save",
                    BulkOps[op], raw?.Trim(), applied, skipped > 0 ? string.Format(", {0} skipped", skipped) : ""),
                    skipped > 0 ? P.Warning : P.Success);
            }

            internal bool IsApplicable(RowTarget t)
            {
                // A row is applied only when it is selected, passes the field filter and still has
                // a config.
                return selected[t] && Matches(t) && owner._fieldConfigs.ContainsKey(t.configKey);
            }
        }

        /// <summary>
        /// Per-entry callbacks that hand the bound collection and entry key to the owner console.
        /// </summary>
        private sealed class EntryRowActions
        {
            public TrainingDesignerConsole owner;
            public string coll;
            public string entryKey;
            public TextField renameField;
            public Label entryLbl;

            internal void Restore()
            {
                owner.RestoreEntry(coll, entryKey);
            }

            internal void Revert()
            {
                owner.RevertEntry(coll, entryKey);
            }

            internal void OnRenameCommitted(ChangeEvent<string> evt)
            {
                // A commit that only trims back to the old name just swaps the label back in and
                // makes no rename call.
                if (evt.newValue?.Trim() == entryKey)
                {
                    renameField.style.display = DisplayStyle.None;
                    entryLbl.style.display = DisplayStyle.Flex;
                    return;
                }
                // Other values, including empty ones, go to TryRenameEntry untrimmed; this method
                // does not hide the field on that path.
                owner.TryRenameEntry(coll, entryKey, evt.newValue);
            }

            internal void BeginRename()
            {
                entryLbl.style.display = DisplayStyle.None;
                renameField.style.display = DisplayStyle.Flex;
                // Focus and select-all are deferred to the scheduler so they run after the field's
                // display is switched to Flex.
                renameField.schedule.Execute(() =>
                {
                    renameField.Focus();
                    renameField.SelectAll();
                });
            }

            internal void CopyFrom()
            {
                owner.ShowCopyFromPicker(coll, entryKey);
            }

            internal void Duplicate()
            {
                owner.DuplicateEntry(coll, entryKey);
            }

            internal void Delete()
            {
                owner.ShowDeleteConfirm(coll, entryKey);
            }
        }

        private sealed partial class EntryFilter
        {
            public TrainingDesignerConsole owner;
            public string coll;
            public List<VisualElement> entryGroups;

            internal void ApplyFilter(string filter)
            {
                // The untrimmed filter is stored per collection on the owner, so the owner keeps
                // it after this call.
                owner._collectionEntryFilters[coll] = filter ?? "";
                // Case-insensitive substring match: " Wolf " becomes "wolf", and a group whose
                // userData is "Grey Wolf Pack" stays visible.
                string query = (filter ?? "").Trim().ToLowerInvariant();
                foreach (var group in entryGroups)
                {
                    // Groups without a string in userData match only the empty query.
                    string text = (group.userData as string ?? "").ToLowerInvariant();
                    group.style.display = query.Length == 0 || text.Contains(query) ? DisplayStyle.Flex : DisplayStyle.None;
                }
            }
        }
    }
}
