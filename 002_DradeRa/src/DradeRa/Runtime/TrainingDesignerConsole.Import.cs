/*
 * Handles two ways of reading training data back into the designer. The first lists local history
 * snapshots and restores one, and the second reads a different Firestore version tag. Both build
 * an ImportSession from a TrainingSnapshot: every level and survival doc is flattened into
 * path-keyed SourceValues, and collections of per-entry property bags are detected. The session
 * then goes through AutoMap before a view is shown. Tag import opens the mapping view; history
 * restore builds items and opens the review view directly. Both require a Loaded baseline
 * (_baselineState), and tag import is serialised by the shared _isLoading flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DG.Tweening;
using Firebase.Auth;
using Firebase.Firestore;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UIElements;

namespace DradeRa.Runtime
{
    public partial class TrainingDesignerConsole : MonoBehaviour
    {
        private void ShowHistoryPanel()
        {
            // History is kept per training, so without a selected key there is nothing to list; it
            // returns before any modal is built.
            if (string.IsNullOrEmpty(_selectedTrainingKey))
            {
                SetStatus("✕  No training key selected", P.Danger);
                return;
            }

            var backdrop = BuildImportModal("HISTORY",
                BaseTrainingKey + "  @  " + _activeVersionTag,
                out var card, out var body, out var footer);

            var note = new Label("What was in Firestore, saved on this machine when you Load and right before / after each Upload " +
                                 "(newest 20 kept per training and tag). Restoring opens the review list and only " +
                                 "changes the editor; Upload to write it back.");
            note.style.fontSize = 10;
            note.style.color = new StyleColor(P.TextSecondary);
            note.style.whiteSpace = WhiteSpace.Normal;
            note.style.paddingLeft = 12;
            note.style.paddingRight = 12;
            note.style.paddingTop = 8;
            note.style.paddingBottom = 8;
            body.Add(note);

            // Files for which ReadHistoryEntry returns null are dropped, so one unreadable
            // snapshot does not stop the rest from listing. Order follows ListHistoryFiles.
            var entries = ListHistoryFiles().Select(ReadHistoryEntry).Where(e => e != null).ToList();
            if (entries.Count == 0)
            {
                var empty = new Label("No snapshots yet. They are taken when you Load or Upload.");
                empty.style.fontSize = 11;
                empty.style.color = new StyleColor(P.TextDim);
                empty.style.paddingLeft = 16;
                empty.style.paddingTop = 8;
                body.Add(empty);
            }

            int i = 0;
            foreach (var e in entries)
            {
                // The restore button's lambda below captures this local.
                var entry = e;
                // The running index is passed to ImportRow for each row in turn.
                var row = ImportRow(i++);
                row.style.paddingTop = 6;
                row.style.paddingBottom = 6;
                row.Add(ImportCell(entry.timestampUtc.ToLocalTime().ToString("dd MMM  HH:mm:ss"), 130, P.TextPrimary, 11));
                // Post-upload snapshots show in the success colour and pre-upload in the warning
                // colour. Any other kind, including null, uses the secondary text colour.
                var kindColor = entry.kind == HISTORY_POST_UPLOAD ? P.Success
                    : entry.kind == HISTORY_PRE_UPLOAD ? P.Warning : P.TextSecondary;
                var kindLbl = ImportCell(entry.kind ?? "", 90, kindColor, 9);
                kindLbl.style.unityFontStyleAndWeight = FontStyle.Bold;
                row.Add(kindLbl);
                row.Add(ImportCell(entry.author ?? "", 140, P.TextSecondary, 10));
                row.Add(ImportCell(entry.note ?? "", -1, P.TextSecondary, 10));
                // Counts only non-null level slots. With 7 levels and a survival doc this reads
                // "7/10 levels + survival"; a null levels array reads "0/10 levels".
                row.Add(ImportCell($"{entry.levels?.Count(l => l != null) ?? 0}/10 levels{(entry.survival != null ? " + survival" : "")}", 140, P.TextDim, 10));
                row.Add(ModalBtn("Review & restore…", P.TextPrimary, P.AccentDim, () => StartHistoryRestore(entry)));
                body.Add(row);
            }

            var pathLabel = new Label(HistoryDir);
            pathLabel.style.fontSize = 9;
            pathLabel.style.color = new StyleColor(P.TextDim);
            pathLabel.style.flexGrow = 1; pathLabel.style.flexShrink = 1; pathLabel.style.overflow = Overflow.Hidden;
            footer.Add(pathLabel);
            footer.Add(ModalBtn("Open folder", P.TextSecondary, P.BgRow, () =>
            {
                // The folder is created first so that Open folder works even before any snapshot
                // was written. Backslashes are turned into forward slashes to form a file URL.
                Directory.CreateDirectory(HistoryDir!);
                Application.OpenURL("file:///" + HistoryDir!.Replace('\\', '/'));
            }));
            footer.Add(ModalBtn("Close", P.TextSecondary, P.BgRow, () => backdrop.RemoveFromHierarchy()));
        }

        // Restore = a read back into the editor, shown with the normal review list. Uploading after
        // staging is what writes it to Firestore, and is what creates the "post-upload" snapshot.
        private void StartHistoryRestore(HistoryEntry entry)
        {
            // Same precondition as the tag import: a training must already be Loaded into the
            // editor.
            if (_baselineState == null) { SetStatus("✕  Load the training first", P.Warning); return; }
            // Unlike StartImportAsync, this skips the mapping view. It runs AutoMap, then
            // BuildImportItems, then goes straight to the review list, and the session label uses
            // the snapshot's local time.
            var session = BuildImportSession($"history {entry.timestampUtc.ToLocalTime():dd MMM HH:mm}", ToSnapshot(entry));
            session.isHistory = true;
            AutoMap(session); BuildImportItems(session); ShowImportReviewView(session);
        }

        // ====================================================================
        // Import writer — pull one tag's data from Firestore and merge it into the
        // designer's working data, using the same actions as manual editing. The
        // training being edited keeps its version tag; only the name keys are mapped.
        // ====================================================================
        // The mapping file survives between runs (managed like reusable data, not profiles)
        private string MappingPath =>
            Path.Combine(Application.persistentDataPath, "TrainingDesigner", "Mappings",
                BaseTrainingKey + ".json");

        // Whatever was already Loaded in the editor is the baseline being replaced; a picker
        // then chooses the tag to read it from. The two tags stay unrelated — only the name
        // keys get mapped, so the import lands under _activeVersionTag.
        private void ShowImportTagPicker()
        {
            if (_baselineState == null || string.IsNullOrEmpty(_selectedTrainingKey))
            {
                SetStatus("✕  Load a training first", P.Warning);
                return;
            }

            var card = BuildModalCard(P.Accent, true, null, out var backdrop);

            var title = new Label("Import from tag");
            title.style.fontSize = 13; title.style.unityFontStyleAndWeight = FontStyle.Bold;
            title.style.color = new StyleColor(P.Accent); title.style.marginBottom = 6;
            card.Add(title);

            var sub = new Label("Pick the tag to read " + BaseTrainingKey + " from. You map and review " +
                                "everything before it touches the editor, and nothing is written to " +
                                "Firestore until you Upload.");
            sub.style.fontSize = 11; sub.style.color = new StyleColor(P.TextSecondary);
            sub.style.whiteSpace = WhiteSpace.Normal; sub.style.marginBottom = 10;
            card.Add(sub);

            var loadingLbl = new Label("Fetching versions…");
            loadingLbl.style.fontSize = 11; loadingLbl.style.color = new StyleColor(P.TextDim);
            card.Add(loadingLbl);

            // The card appears at once with a loading label, and the tag list is filled in when
            // the fetch completes.
            _ = PopulateImportTagList(card, loadingLbl, backdrop);
        }

        private async Task PopulateImportTagList(VisualElement card, Label loadingLbl, VisualElement backdrop)
        {
            var tags = await FetchLevellingTagsAsync();
            // If the user closed the modal while the fetch was pending, the backdrop is detached
            // and nothing more is added.
            if (backdrop.parent == null) return;
            loadingLbl.RemoveFromHierarchy();

            // Newest first, current tag excluded — you don't import into it from itself
            var pool = tags?.Reverse().Where(t => t != _activeVersionTag).ToList() ?? new List<string>();
            if (pool.Count == 0)
            {
                var empty = new Label("Could not load versions.");
                empty.style.fontSize = 11; empty.style.color = new StyleColor(P.Danger);
                card.Add(empty);
                return;
            }

            var scroll = new ScrollView(ScrollViewMode.Vertical);
            scroll.style.maxHeight = EnumPickerListHeight;
            card.Add(scroll);

            foreach (var tag in pool)
            {
                var t = tag;
                var btn = new Button(() =>
                {
                    // The picker is closed before the import starts; the async void call is not
                    // awaited.
                    backdrop.RemoveFromHierarchy();
                    StartImportAsync(t);
                }) { text = t };
                btn.style.marginBottom = 2; btn.style.paddingTop = 5; btn.style.paddingBottom = 5;
                btn.style.paddingLeft = 8; btn.style.fontSize = 12;
                btn.style.unityTextAlign = TextAnchor.MiddleLeft;
                btn.style.color = new StyleColor(P.TextPrimary);
                btn.style.backgroundColor = new StyleColor(P.BgRow);
                Radius(btn, 4); NoBorder(btn);
                scroll.Add(btn);
            }

            var actions = new VisualElement();
            actions.style.flexDirection = FlexDirection.Row;
            actions.style.justifyContent = Justify.FlexEnd;
            actions.style.marginTop = 10;
            actions.Add(ModalBtn("Cancel", P.TextSecondary, P.BgRow, () => backdrop.RemoveFromHierarchy()));
            card.Add(actions);
        }

        private async void StartImportAsync(string tag)
        {
            // A second request while a read is in flight is ignored. The finally block clears the
            // flag on every exit, including the early return for empty data and any exception.
            if (_isLoading) return;
            _isLoading = true;
            SetStatus("Reading " + BaseTrainingKey + " @ " + tag + "…", P.TextSecondary);
            try
            {
                var snapshot = await LoadSnapshotAsync(tag);

                if (snapshot.IsEmpty)
                { SetStatus("✕  " + BaseTrainingKey + " has no data in " + tag, P.Warning); return; }

                var session = BuildImportSession(tag, snapshot);
                AutoMap(session);
                ShowImportMappingView(session);
                SetStatus("Mapping " + tag + " → " + _activeVersionTag, P.TextSecondary);
            }
            catch (Exception e)
            {
                SetStatus("✕  Import failed: " + e.Message, P.Danger);
                Debug.LogWarning($">>> TrainingDesignerConsole: Import failed — {e}");
            }
            finally { _isLoading = false; }
        }

        // A training is 10 level docs plus an optional survival doc — the same
        // "{base}/Training/{n}" chunk the worker uploads, read from a version we
        // never otherwise load. The root doc only carries snapshotTimes.
        private async Task<TrainingSnapshot> LoadSnapshotAsync(string tag)
        {
            // Example with tag "v3" and base key "K": levels are read from
            // TrainingsUG_Dev/v3/Trainings/K/Training/1 through /10, survival from
            // .../K_SURVIVAL/Training/1, and the root from .../Trainings/K.
            var root = "TrainingsUG_Dev/" + tag + "/Trainings";
            var levelPath = root + "/" + BaseTrainingKey + "/Training";
            var survivalPath = root + "/" + BaseTrainingKey + "_SURVIVAL/Training";
            var db = FirebaseFirestore.DefaultInstance;

            // All twelve reads are started before the first await, so they run concurrently rather
            // than one after another.
            var levelTasks = Enumerable.Range(1, 10)
                .Select(level => db.Collection(levelPath).Document(level.ToString()).GetSnapshotAsync()).ToArray();
            var survivalTask = db.Collection(survivalPath).Document("1").GetSnapshotAsync();
            var rootTask = db.Document(root + "/" + BaseTrainingKey).GetSnapshotAsync();

            var levelSnaps = await Task.WhenAll(levelTasks);
            var survivalSnap = await survivalTask;
            var rootSnap = await rootTask;

            var snapshot = new TrainingSnapshot { tag = tag };
            // Slot i holds document i+1. A missing document leaves its slot untouched, which later
            // code treats as null.
            for (int i = 0; i < 10; i++)
                if (levelSnaps[i].Exists)
                    snapshot.levels[i] = levelSnaps[i].ToDictionary();
            if (survivalSnap.Exists)
                snapshot.survival = survivalSnap.ToDictionary();
            // Each time goes through its invariant string form. A value that will not parse
            // becomes NaN rather than being dropped, so positions stay aligned with the stored
            // list.
            if (rootSnap.Exists && rootSnap.TryGetValue<List<object>>("snapshotTimes", out var times))
                snapshot.snapshotTimes = times
                    .Select(t => float.TryParse(ToInvariantString(t), NumberStyles.Float,
                        CultureInfo.InvariantCulture, out var f) ? f : float.NaN).ToArray();

            return snapshot;
        }

        // Flattens every level doc and the survival doc into one path->value space, then
        // finds the collections and the fields their entries carry.
        private ImportSession BuildImportSession(string tag, TrainingSnapshot snapshot)
        {
            var session = new ImportSession { sourceTag = tag, snapshot = snapshot };

            for (int i = 0; i < 10; i++)
            {
                // The for variable is one shared variable, so it is copied per iteration;
                // otherwise every Flatten callback would capture its final value.
                int level = i;
                if (snapshot.levels[level] != null)
                    Flatten(snapshot.levels[level], "", (path, value) => AddSourceValue(session, path, value, level));
            }
            if (snapshot.survival != null)
                Flatten(snapshot.survival, "", (path, value) => AddSourceValue(session, path, value, -1));

            var found = new Dictionary<string, SourceCollection>();
            // Collection shapes are detected from the first non-null level and the survival doc
            // only. Their fields, however, are gathered below from the sources of every level.
            var firstLevel = snapshot.levels.FirstOrDefault(l => l != null);
            if (firstLevel != null)
                FindCollections(firstLevel, "", 0, found);
            if (snapshot.survival != null)
                FindCollections(snapshot.survival, "", 0, found);

            // Collections are processed in ordinal path order, giving a stable list for the views.
            foreach (var collection in found.Values.OrderBy(c => c.path, StringComparer.Ordinal))
            {
                var fields = new HashSet<string>();
                foreach (var entry in collection.entries)
                {
                    // Example: for collection "Tiles" and entry "Grass", the source key
                    // "Tiles.Grass.weight" adds "weight". The field list is the union over all
                    // entries, sorted ordinally.
                    var entryPrefix = collection.path + "." + entry + ".";
                    foreach (var key in session.sources.Keys)
                        if (key.StartsWith(entryPrefix, StringComparison.Ordinal))
                            fields.Add(key.Substring(entryPrefix.Length));
                }
                collection.fields.AddRange(fields.OrderBy(f => f, StringComparer.Ordinal));
                session.collections.Add(collection);
            }

            return session;
        }

        private static void Flatten(Dictionary<string, object> dict, string prefix, Action<string, object> visit)
        {
            foreach (var kv in dict)
            {
                // Keys join with dots, so {"Training":{"speed":3}} visits "Training.speed" with 3.
                // Nested dictionaries recurse and list values are skipped.
                var key = prefix.Length == 0 ? kv.Key : prefix + "." + kv.Key;
                if (kv.Value is Dictionary<string, object> sub) Flatten(sub, key, visit);
                else if (kv.Value is IList) continue; // lists — ignored
                else visit(key, kv.Value);
            }
        }

        private static void AddSourceValue(ImportSession session, string rawPath, object value, int level)
        {
            // Stripping the scope merges a stat's level value and survival value into one
            // SourceValue.
            var path = StripScope(rawPath);

            string suffix = null;
            // A suffix counts only when glued onto a name. "speedInitialValue" becomes stat
            // "speed", but "x.InitialValue" is kept whole because the character before the suffix
            // is a dot.
            foreach (var s in LogSuffixes)
                if (path.Length > s.Length + 1 && path.EndsWith(s, StringComparison.Ordinal)
                    && path[path.Length - s.Length - 1] != '.') { suffix = s; break; }

            var statPath = suffix != null ? path.Substring(0, path.Length - suffix.Length) : path;
            if (!session.sources.TryGetValue(statPath, out var source))
                session.sources[statPath] = source = new SourceValue { path = statPath, leaf = LeafOf(statPath) };

            // Invariant formatting keeps numbers culture-independent, so 1.5 is stored as "1.5".
            var invariant = ToInvariantString(value);

            if (suffix == null)
            {
                // Plain values are kept per level slot, or in survivalFlat for survival.
                if (level < 0) source.survivalFlat = invariant;
                else source.levels[level] = invariant;
                return;
            }

            // When parsing fails, f is 0.
            float.TryParse(invariant, NumberStyles.Float, CultureInfo.InvariantCulture, out var f);
            bool isSurvival = level < 0;
            switch (suffix)
            {
                // For levels the first value seen wins because of the HasValue check, while
                // survival always overwrites. Survival is flattened after all levels, so its value
                // is the one that remains.
                case "InitialValue":     if (isSurvival || !source.initial.HasValue)    source.initial = f; break;
                case "ScalingFactor":    if (isSurvival || !source.scaling.HasValue)    source.scaling = f; break;
                // Any other recognised suffix is stored as the log constant.
                default:                 if (isSurvival || !source.logConstant.HasValue) source.logConstant = f; break;
            }
        }

        // Mirrors ParameterTreeInspector.IsCollection / LoadAndDisplayEverything: a container
        // under "Training" is a Collection when its children hold property bags (the typed,
        // per-entry GES/CTT/CSP data) rather than plain scalars. Many collections feed off the
        // same pool (Tiles' tile types, GES/CSP/Side-Quest-Turret's typeOfBlock), so this
        // detects them independently of the scalar mapping and maps each entry against the
        // whole pool.
        private static void FindCollections(Dictionary<string, object> dict, string prefix, int depth,
            Dictionary<string, SourceCollection> found)
        {
            foreach (var kv in dict)
            {
                // Only non-empty dictionary children can be collections or hold them.
                if (!(kv.Value is Dictionary<string, object> child) || child.Count == 0) continue;
                var childPath = prefix.Length == 0 ? kv.Key : prefix + "." + kv.Key;

                // The top-level Training and Survival containers are scope groups and are never
                // collections themselves; they are always recursed into.
                bool atGroupLevel = depth == 0 && (kv.Key == "Training" || kv.Key == "Survival");
                // A child counts as structured when it is a dictionary with at least one
                // non-dictionary value, that is, a property bag.
                int structuredCount = child.Values.Count(v =>
                    v is Dictionary<string, object> d && d.Values.Any(x => !(x is Dictionary<string, object>)));

                // At least half the children must be structured. With 3 structured of 4 children,
                // 6 >= 4 and it is a collection; with 1 of 4, 2 < 4 and the search descends
                // instead.
                if (!atGroupLevel && structuredCount > 0 && structuredCount * 2 >= child.Count)
                {
                    var stat = StripScope(childPath);
                    // The same stripped path found in a level doc and in the survival doc shares
                    // one SourceCollection. Entries are merged without duplicates, in first-seen
                    // order.
                    if (!found.TryGetValue(stat, out var collection))
                        found[stat] = collection = new SourceCollection { path = stat };
                    foreach (var entry in child)
                        if (entry.Value is Dictionary<string, object> && !collection.entries.Contains(entry.Key))
                            collection.entries.Add(entry.Key);
                }
                else if (depth < 2)
                {
                    FindCollections(child, childPath, depth + 1, found);
                }
            }
        }

        private static string StripScope(string path)
        {
            // At most one scope prefix is removed, and "Training." is checked first.
            if (path.StartsWith("Training.", StringComparison.Ordinal)) return path.Substring("Training.".Length);
            if (path.StartsWith("Survival.", StringComparison.Ordinal)) return path.Substring("Survival.".Length);
            return path;
        }

        private static string LeafOf(string path)
        {
            int i = path.LastIndexOf('.');
            // "Tiles.Grass.weight" gives "weight"; a path with no dot is returned whole.
            return i < 0 ? path : path.Substring(i + 1);
        }

        private static string ToInvariantString(object value)
        {
            if (value == null) return null;
            // Null stays null rather than becoming an empty string; non-formattable values use
            // their own ToString.
            return value is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
        }

        private static bool IsUnderAny(string path, IEnumerable<string> roots) =>
            roots.Any(r => path.StartsWith(r + ".", StringComparison.Ordinal));

        // The pool every collection entry may bind to — mirrors
        // ParameterTreeInspector.BuildScalarDropdownPool's scalarTokens: no Collection
        // entries, and no keys inside any collection (their own bindable fields are the
        // full path + ".entry" instead).
        private List<string> ScalarPool(ImportSession session)
        {
            // Any source key inside a detected collection is excluded, and the remaining keys are
            // returned in ordinal order.
            var collPaths = session.collections.Select(c => c.path).ToList();
            return session.sources.Keys.Where(p => !IsUnderAny(p, collPaths))
                .OrderBy(p => p, StringComparer.Ordinal).ToList();
        }
    }
}
