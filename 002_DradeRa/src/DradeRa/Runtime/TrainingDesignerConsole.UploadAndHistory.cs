/*
 * Turns designer field entries and loaded collection data into one Firestore batch: ten training
 * level documents, one survival document, a version-tag marker and the snapshot times of the
 * training root. UploadToFirestoreAsync builds nested dictionaries in memory through
 * WriteToBucketDict, WriteExplicitParamsToBucketDict and ResolveWrapTarget. It records a local
 * history snapshot before the commit and another after it, and it clears pending deletes and the
 * draft only once the commit succeeds. The history helpers keep at most twenty JSON files per
 * version tag and training key, and they skip a write when its content hash matches the newest
 * file. BuildEnumPicker and ShowEnumPicker provide a searchable dropdown that can be driven by the
 * keyboard.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Firebase.Firestore;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;

namespace DradeRa.Runtime
{
    public partial class TrainingDesignerConsole : MonoBehaviour
    {
        /// <summary>
        /// Shares the _isLoading flag with other loaders, so a second call while one is running
        /// returns at once, with no status message. Non-scaling values are written the same to all
        /// ten level documents. Scaling values come from precomputed per-level numbers, or from the
        /// config's logarithmic curve.
        /// </summary>
        async System.Threading.Tasks.Task UploadToFirestoreAsync(List<UploadEntry> entries, string note = null)
        {
            if (_isLoading)
                return;
            // Uploads happen only while the active collection path is under TrainingsUG_Dev. Any
            // other path returns silently, before _isLoading is set.
            if (!ActiveSoCollectionPath.StartsWith("TrainingsUG_Dev"))
                return;
            
            _isLoading = true;
            SetStatus("Uploading…", P.TextSecondary);

            try
            {
                // Level documents are named "1" to "10" under trainingCollPath. Survival uses a
                // sibling key with a "_SURVIVAL" suffix and only ever writes document "1".
                string trainingCollPath = $"{ActiveSoCollectionPath}/{BaseTrainingKey}/Training";
                string trainingRootPath = $"{ActiveSoCollectionPath}/{BaseTrainingKey}";
                string survivalCollPath = $"{ActiveSoCollectionPath}/{BaseTrainingKey}_SURVIVAL/Training";

                // Index i of this array becomes document i + 1, so every per-level loop below must
                // run exactly 0..9.
                var trainingDicts = Enumerable.Range(0, 10)
                    .Select(_ => new Dictionary<string, object>()).ToArray();
                var survivalDict = new Dictionary<string, object>();

                foreach (var e in entries)
                {
                    // Only non-constant numeric fields scale per level. Booleans, strings and
                    // constants get one flat value everywhere.
                    bool isScaling = !e.config.isConstant && e.config.kind == ValueKind.Numeric;
                    object flatVal;
                    // Parsing uses the invariant culture, so "1.5" becomes a number while text
                    // such as "fast" stays a string. flatVal is computed even for scaling fields,
                    // because the default scope below falls back to it for survival.
                    if (float.TryParse(e.config.constantValue, NumberStyles.Float,
                            CultureInfo.InvariantCulture, out float fv))
                        flatVal = FirestoreNum(fv, e.isIntField);
                    else
                        flatVal = e.config.constantValue;

                    // TrainingOnly entries are nested under a "Training" key inside each level
                    // document. Survival gets their curve parameters, under the same "Training"
                    // wrapper, only when the field scales and _survivalBrain is set.
                    if (e.scope == KeyScope.TrainingOnly)
                    {
                        for (int i = 0; i < 10; i++)
                        {
                            // For a scaling field, e.computed must hold at least ten values, one
                            // per snapshot index.
                            object val = isScaling ? FirestoreNum(e.computed[i], e.isIntField) : flatVal;
                            WriteToBucketDict(trainingDicts[i], e.firestoreKey, e.firestoreBucket, val, "Training");
                        }
                        if (isScaling && _survivalBrain != null)
                            WriteExplicitParamsToBucketDict(survivalDict, e.firestoreKey, e.firestoreBucket, e.config, "Training");
                    }
                    else if (e.scope == KeyScope.SurvivalOnly)
                    {
                        // SurvivalOnly entries never touch the level documents. They go under a
                        // "Survival" wrapper, as three curve parameters when scaling, otherwise as
                        // the flat value.
                        if (isScaling)
                            WriteExplicitParamsToBucketDict(survivalDict, e.firestoreKey, e.firestoreBucket, e.config, "Survival");
                        else
                            WriteToBucketDict(survivalDict, e.firestoreKey, e.firestoreBucket, flatVal, "Survival");
                    }
                    else
                    {
                        // Entries of any other scope sit unwrapped at the top of each level
                        // document, or inside their bucket.
                        for (int i = 0; i < 10; i++)
                        {
                            object val = isScaling ? FirestoreNum(e.computed[i], e.isIntField) : flatVal;
                            WriteToBucketDict(trainingDicts[i], e.firestoreKey, e.firestoreBucket, val);
                        }
                        // When _survivalBrain is null, a scaling field still reaches survival, but
                        // as the flat constantValue and not as curve parameters.
                        if (isScaling && _survivalBrain != null)
                            WriteExplicitParamsToBucketDict(survivalDict, e.firestoreKey, e.firestoreBucket, e.config);
                        else
                            WriteToBucketDict(survivalDict, e.firestoreKey, e.firestoreBucket, flatVal);
                    }
                }

                // Each collection becomes a map of document name to key/value map inside every
                // level dictionary and the survival dictionary. Assigning by collection name
                // replaces anything the entry loop above put under that same top-level key.
                foreach (var collPair in _collectionData)
                {
                    string collection = collPair.Key;
                    var trainingDictPerSnapshot = Enumerable.Range(0, 10)
                        .Select(_ => new Dictionary<string, object>())
                        .ToArray();
                    var survivalCollDict = new Dictionary<string, object>();

                    foreach (var docPair in collPair.Value)
                    {
                        string docName = docPair.Key;
                        // Documents flagged for deletion are left out of the payload entirely.
                        if (IsPendingDelete(collection, docName))
                        {
                            continue;
                        }

                        var trainingKeyDicts = Enumerable.Range(0, 10)
                            .Select(_ => new Dictionary<string, object>())
                            .ToArray();
                        var survivalKeyDict = new Dictionary<string, object>();

                        foreach (var kPair in docPair.Value)
                        {
                            // Field configs are keyed by "collection.document.key". A key with no
                            // config is treated as non-scaling.
                            string fullPath = $"{collection}.{docName}.{kPair.Key}";
                            FieldDesignConfig config;
                            bool hasConfig = _fieldConfigs.TryGetValue(fullPath, out config);
                            bool isScaling = hasConfig && !config.isConstant && config.kind == ValueKind.Numeric;

                            if (isScaling)
                            {
                                for (int si = 0; si < 10; si++)
                                {
                                    // Time is clamped to at least 1 before the log. Example:
                                    // initial 5, scaling 2, logConstant 1. At t = 1, log10(10) =
                                    // 1, so the value is 5 + 2·(1−1) = 5. At t = 91, log10(100) =
                                    // 2, so the value is 5 + 2·(2−1) = 7.
                                    float t = Mathf.Max(1f, _snapshotTimes[si]);
                                    double computed = config.initial
                                        + config.scaling * (Mathf.Log10(t + 9f) - config.logConstant);
                                    trainingKeyDicts[si][kPair.Key] = FirestoreNum(computed, config.isIntField);
                                }
                                // Survival stores the curve parameters, not an evaluated value.
                                // They sit beside the key with fixed suffixes, and scaling and
                                // logConstant are stored as doubles.
                                survivalKeyDict[kPair.Key + "InitialValue"]  = FirestoreNum(config.initial, config.isIntField);
                                survivalKeyDict[kPair.Key + "ScalingFactor"] = (double)config.scaling;
                                survivalKeyDict[kPair.Key + "ConstantValue"] = (double)config.logConstant;
                            }
                            else
                            {
                                // config may be null here, so the integer flag defaults to false
                                // for keys without a config.
                                object val;
                                if (float.TryParse(kPair.Value, NumberStyles.Float,
                                        CultureInfo.InvariantCulture, out float fv))
                                    val = FirestoreNum(fv, config?.isIntField ?? false);
                                else
                                    val = kPair.Value;

                                for (int si = 0; si < 10; si++)
                                    trainingKeyDicts[si][kPair.Key] = val;
                                survivalKeyDict[kPair.Key] = val;

                                // Boolean fields send FieldValue.Delete for the three parameter
                                // siblings. Under a merge write, this removes curve parameters
                                // left in survival by earlier uploads.
                                if (config != null && config.kind == ValueKind.Boolean)
                                {
                                    survivalKeyDict[kPair.Key + "InitialValue"]  = FieldValue.Delete;
                                    survivalKeyDict[kPair.Key + "ScalingFactor"] = FieldValue.Delete;
                                    survivalKeyDict[kPair.Key + "ConstantValue"] = FieldValue.Delete;
                                }
                            }
                        }

                        // Every level gets its own per-document map, because the scaling values
                        // differ per index.
                        for (int si = 0; si < 10; si++)
                            trainingDictPerSnapshot[si][docName] = trainingKeyDicts[si];
                        survivalCollDict[docName] = survivalKeyDict;
                    }

                    for (int si = 0; si < 10; si++)
                        trainingDicts[si][collection] = trainingDictPerSnapshot[si];
                    survivalDict[collection] = survivalCollDict;
                }

                // Each pending (collection, key) pair becomes a FieldValue.Delete at that key
                // inside the collection map, in all ten level documents and in survival.
                // ResolveWrapTarget creates the collection map if it is missing.
                foreach (var (collection, key) in _pendingEntryDeletes)
                {
                    for (int i = 0; i < 10; i++)
                        ResolveWrapTarget(trainingDicts[i], collection)[key] = FieldValue.Delete;
                    ResolveWrapTarget(survivalDict, collection)[key] = FieldValue.Delete;
                }

                // Pre-upload snapshot — the current Firestore state for this flavour, before the
                // batch below rewrites it.
                var snapshot = await LoadSnapshotAsync(_activeVersionTag);
                // If loading this snapshot throws, the outer catch reports an upload failure and
                // nothing is committed.
                RecordHistory(snapshot, HISTORY_PRE_UPLOAD, note);

                var db = FirebaseFirestore.DefaultInstance;
                var batch = db.StartBatch();

                // Marks the version document with its own tag. MergeAll leaves its other fields
                // alone.
                batch.Set(
                    db.Collection("TrainingsUG_Dev").Document(_activeVersionTag),
                    new Dictionary<string, object> { { "tag", _activeVersionTag } },
                    SetOptions.MergeAll);

                // Snapshot times go to the training root as a list of doubles, in the same order
                // as the level documents.
                batch.Set(
                    db.Document(trainingRootPath),
                    new Dictionary<string, object>
                    {
                        { "snapshotTimes", new List<object>(_snapshotTimes.Select(t => (object)(double)t)) }
                    },
                    SetOptions.MergeAll);

                // All writes use MergeAll, so fields absent from these dictionaries stay in
                // Firestore. Only explicit FieldValue.Delete markers remove anything.
                for (int si = 0; si < 10; si++)
                {
                    batch.Set(
                        db.Collection(trainingCollPath).Document((si + 1).ToString()),
                        trainingDicts[si],
                        SetOptions.MergeAll);
                }

                // Survival (single document "1")
                batch.Set(
                    db.Collection(survivalCollPath).Document("1"),
                    survivalDict,
                    SetOptions.MergeAll);
                
                // Captured before the pending list is cleared below, so the status message can
                // still report how many were removed.
                int deletedCount = _pendingEntryDeletes.Count;
                // If the commit throws, control jumps to the outer catch. Pending deletes and the
                // draft then survive, so a retry sends the same changes.
                await batch.CommitAsync();

                // Post-upload snapshot — committed Firestore state. Wrapped in its own try/catch:
                // the batch already committed above, so a snapshot failure here must NOT be
                // reported as an upload failure.
                try
                {
                    snapshot = await LoadSnapshotAsync(_activeVersionTag);
                    RecordHistory(snapshot, HISTORY_POST_UPLOAD, note);
                }
                catch (Exception snapEx)
                {
                    Debug.LogWarning($">>> TrainingDesignerConsole: Post-upload snapshot failed — {snapEx.Message}");
                }
                // Cleared only after a successful commit. The post-upload snapshot failure above
                // does not block this.
                _pendingEntryDeletes.Clear();
                DeleteDraft();
                SetStatus($"✓  Uploaded {entries.Count} fields" +
                    (deletedCount > 0 ? $", removed {deletedCount} entries" : "") +
                    " → training (×10) + survival (×1)", P.Success);
                // Called only on the success path, after the status has been updated.
                TrainingLoader.ReloadTraining();
            }
            catch (Exception ex)
            {
                SetStatus($"✕  Upload failed: {ex.Message}", P.Danger);
                Debug.LogWarning($">>> TrainingDesignerConsole: Upload failed — {ex.Message}");
            }
            finally
            {
                // Runs on success, failure and early exceptions alike, so the console never stays
                // locked in the loading state.
                _isLoading = false;
            }
        }

        /// <summary>
        /// Writes one value at dict[wrapKey][bucket][key], dropping the levels that are empty.
        /// Example: wrapKey "Training", bucket "Enemy", key "Hp" gives
        /// dict["Training"]["Enemy"]["Hp"]. With no bucket, it gives dict["Training"]["Hp"]. A
        /// non-dictionary value already under the bucket name is replaced by a new dictionary.
        /// </summary>
        static void WriteToBucketDict(Dictionary<string, object> dict, string key, string bucket, object value, string wrapKey = null)
        {
            var target = ResolveWrapTarget(dict, wrapKey);
            if (string.IsNullOrEmpty(bucket))
            {
                target[key] = value;
                return;
            }
            if (!target.TryGetValue(bucket, out object bObj) || !(bObj is Dictionary<string, object> bDict))
                target[bucket] = bDict = new Dictionary<string, object>();
            bDict[key] = value;
        }

        /// <summary>
        /// Follows the same wrap and bucket path as WriteToBucketDict, but writes three sibling
        /// keys. Key "Hp" yields HpInitialValue, HpScalingFactor and HpConstantValue, matching the
        /// suffixes used for collection data above.
        /// </summary>
        static void WriteExplicitParamsToBucketDict(Dictionary<string, object> dict, string key, string bucket,
            FieldDesignConfig config, string wrapKey = null)
        {
            object initVal = FirestoreNum(config.initial, config.isIntField);
            var target = ResolveWrapTarget(dict, wrapKey);
            if (string.IsNullOrEmpty(bucket))
            {
                target[key + "InitialValue"]  = initVal;
                target[key + "ScalingFactor"] = (double)config.scaling;
                target[key + "ConstantValue"] = (double)config.logConstant;
                return;
            }
            if (!target.TryGetValue(bucket, out object bObj) || !(bObj is Dictionary<string, object> bDict))
                target[bucket] = bDict = new Dictionary<string, object>();
            bDict[key + "InitialValue"]  = initVal;
            bDict[key + "ScalingFactor"] = (double)config.scaling;
            bDict[key + "ConstantValue"] = (double)config.logConstant;
        }

        /// <summary>
        /// An empty or null wrapKey returns dict itself. Otherwise it returns the nested dictionary
        /// under wrapKey, creating it, or replacing a non-dictionary value, when needed.
        /// </summary>
        static Dictionary<string, object> ResolveWrapTarget(Dictionary<string, object> dict, string wrapKey)
        {
            if (string.IsNullOrEmpty(wrapKey))
                return dict;
            if (!dict.TryGetValue(wrapKey, out object wObj) || !(wObj is Dictionary<string, object> wDict))
                dict[wrapKey] = wDict = new Dictionary<string, object>();
            return wDict;
        }
        
        /// <summary>
        /// Returns a button showing the current value. Clicking it opens the shared picker. The
        /// button text is updated before onPicked runs, and picking the value already shown does
        /// nothing.
        /// </summary>
        Button BuildEnumPicker(List<string> names, string current, Action<string> onPicked)
        {
            var btn = new Button { text = current };
            btn.style.unityTextAlign = TextAnchor.MiddleLeft;
            btn.style.height = 22;
            btn.style.marginLeft = btn.style.marginRight = 0;
            btn.style.paddingLeft = btn.style.paddingRight = 6;
            btn.style.overflow = Overflow.Hidden;
            btn.style.backgroundColor = new StyleColor(P.BgInput);
            btn.style.color = new StyleColor(P.TextPrimary);
            ApplyBorder(btn, P.Border);
            Radius(btn, 3);

            btn.clicked += () => ShowEnumPicker(btn, names, picked =>
            {
                if (picked == btn.text) return;
                btn.text = picked;
                onPicked?.Invoke(picked);
            });

            return btn;
        }
        
        void ShowEnumPicker(Button anchor, List<string> names, Action<string> onPicked)
        {
            // Only one picker exists at a time. Any open one, found by name, is removed before a
            // new one is built.
            _root.Q("enum-picker")?.RemoveFromHierarchy();

            var backdrop = new VisualElement { name = "enum-picker" };
            backdrop.style.position = Position.Absolute;
            backdrop.style.top = backdrop.style.left = backdrop.style.right = backdrop.style.bottom = 0;
            backdrop.pickingMode = PickingMode.Position;
            // The full-screen backdrop closes the picker on any pointer press outside the list.
            // Presses inside the flyout bubble up to it but are ignored.
            backdrop.RegisterCallback<PointerDownEvent>(evt =>
            {
                // Only presses that land on the backdrop itself close it. Presses on the flyout
                // have a different target.
                if (evt.target == backdrop)
                    backdrop.RemoveFromHierarchy();
            });
            _root.Add(backdrop);

            // The flyout opens 2 px below the anchor, or flips above it when it would overflow.
            // Example: root height 600, anchor top 400 and height 22 give 424. Because 424 + 300
            // exceeds 600, it moves to 400 − 300 − 2 = 98, never above 4.
            var rect = anchor.worldBound;
            var topLeft = _root.WorldToLocal(rect.position);
            float flyoutH = 300f;
            float rootH = _root.resolvedStyle.height;
            float flyoutTop = topLeft.y + rect.height + 2f;
            if (flyoutTop + flyoutH > rootH)
                flyoutTop = Mathf.Max(4f, topLeft.y - flyoutH - 2f);

            var flyout = new VisualElement();
            flyout.style.position = Position.Absolute;
            flyout.style.top = flyoutTop;
            // The flyout is kept 4 px inside the root's width. The inner Max keeps the range valid
            // when the root is narrower than the picker.
            flyout.style.left = Mathf.Clamp(topLeft.x, 4f, Mathf.Max(4f, _root.resolvedStyle.width - EnumPickerWidth - 4f));
            flyout.style.width = EnumPickerWidth;
            flyout.style.flexDirection = FlexDirection.Column;
            flyout.style.backgroundColor = new StyleColor(P.BgSurface);
            ApplyBorder(flyout, P.BorderStrong);
            Radius(flyout, 6);
            flyout.style.paddingLeft = flyout.style.paddingRight = 6;
            flyout.style.paddingTop = flyout.style.paddingBottom = 6;
            backdrop.Add(flyout);

            var search = new TextField();
            search.style.height = 22;
            search.style.marginLeft = search.style.marginRight = 0;
            search.style.marginBottom = 4;
            StyleInput(search);
            flyout.Add(search);

            var list = new ScrollView(ScrollViewMode.Vertical);
            list.style.maxHeight = EnumPickerListHeight;
            flyout.Add(list);

            var filtered = new List<string>();
            int highlighted = 0;

            // Filtering is a case-insensitive substring match, and a blank filter shows all names.
            // Each refresh resets the highlight to the first row and rebuilds every row.
            void Refresh(string filter)
            {
                filtered.Clear();
                list.Clear();
                filtered.AddRange(names.Where(n =>
                    string.IsNullOrWhiteSpace(filter) || n.ToLower().Contains(filter.ToLower())));
                highlighted = 0;

                for (int i = 0; i < filtered.Count; i++)
                {
                    // Copied per iteration so each row's handlers capture their own index.
                    int idx = i;
                    string item = filtered[i];
                    bool isCurrent = item == anchor.text;

                    var row = new Label(item);
                    row.style.height = 22;
                    row.style.unityTextAlign = TextAnchor.MiddleLeft;
                    row.style.paddingLeft = row.style.paddingRight = 8;
                    row.style.fontSize = 12;
                    row.style.color = new StyleColor(P.TextPrimary);
                    row.style.backgroundColor = new StyleColor(isCurrent ? P.BgHover : P.BgSurface);
                    row.pickingMode = PickingMode.Position;

                    row.RegisterCallback<PointerEnterEvent>(_ =>
                    {
                        highlighted = idx;
                        row.style.backgroundColor = new StyleColor(P.BgHover);
                    });
                    // A row keeps its hover colour on leave if it is still the
                    // keyboard-highlighted one.
                    row.RegisterCallback<PointerLeaveEvent>(_ =>
                    {
                        if (idx != highlighted)
                            row.style.backgroundColor = new StyleColor(P.BgSurface);
                    });
                    row.RegisterCallback<PointerDownEvent>(evt =>
                    {
                        // Only the primary button picks an item.
                        if (evt.button != 0)
                            return;
                        onPicked?.Invoke(item);
                        backdrop.RemoveFromHierarchy();
                    });

                    list.Add(row);
                }

                // The placeholder row is added only when nothing matches. Move returns early in
                // that case, so its row indices always map onto filtered.
                if (filtered.Count == 0)
                {
                    var none = new Label("no match");
                    none.style.height = 22;
                    none.style.unityTextAlign = TextAnchor.MiddleLeft;
                    none.style.paddingLeft = none.style.paddingRight = 8;
                    none.style.fontSize = 12;
                    none.style.color = new StyleColor(P.TextMuted);
                    list.Add(none);
                }
            }

            // Clamps instead of wrapping, repaints every row and scrolls the chosen one into view.
            // Example: with 5 matches and the highlight on index 3, PageDown gives min(13, 4) = 4.
            void Move(int delta)
            {
                if (filtered.Count == 0) return;
                highlighted = Mathf.Clamp(highlighted + delta, 0, filtered.Count - 1);
                for (int i = 0; i < filtered.Count; i++)
                    list.contentContainer[i].style.backgroundColor = new StyleColor(
                        i == highlighted ? P.BgHover : P.BgSurface);
                list.ScrollTo(list.contentContainer[highlighted]);
            }

            search.RegisterValueChangedCallback(evt => Refresh(evt.newValue));
            // Registered in the trickle-down phase so navigation keys are handled before the text
            // field itself. StopPropagation keeps Escape, Return and arrows from reaching it.
            search.RegisterCallback<KeyDownEvent>(evt =>
            {
                switch (evt.keyCode)
                {
                    case KeyCode.Escape: backdrop.RemoveFromHierarchy(); evt.StopPropagation(); break;
                    case KeyCode.Return:
                        // Return picks the highlighted match and closes the picker. With no
                        // matches it only swallows the key.
                        if (filtered.Count > 0) { onPicked?.Invoke(filtered[highlighted]); backdrop.RemoveFromHierarchy(); }
                        evt.StopPropagation();
                        break;
                    case KeyCode.DownArrow: Move(1); evt.StopPropagation(); break;
                    case KeyCode.UpArrow: Move(-1); evt.StopPropagation(); break;
                    case KeyCode.PageDown: Move(10); evt.StopPropagation(); break;
                    case KeyCode.PageUp: Move(-10); evt.StopPropagation(); break;
                }
            }, TrickleDown.TrickleDown);

            // Fills the list with every name. Focus is deferred to the element's scheduler, so
            // typing goes straight into the search box.
            Refresh("");
            search.schedule.Execute(() => search.Focus());
        }

        #region History

        /// <summary>Folder holding the version-scoped snapshots for this training flavour.</summary>
        string HistoryDir => Path.Combine(Application.persistentDataPath, "TrainingDesigner",
            "History", _activeVersionTag, BaseTrainingKey);

        /// <summary>
        /// Stores a snapshot for this flavour in local history. Writes are skipped when the
        /// snapshot is empty or identical to the most recent entry.
        /// </summary>
        void RecordHistory(TrainingSnapshot snapshot, string kind, string note = null)
        {
            // Nothing is written for a missing or empty snapshot.
            if (snapshot == null || snapshot.IsEmpty)
                return;

            try
            {
                // Levels and survival are canonicalised, so the hash below does not depend on
                // dictionary insertion order.
                var levels = snapshot.levels.Select(l => l != null ? Canonical(l) as Dictionary<string, object> : null).ToList();
                Dictionary<string, object> survival = snapshot.survival != null ? Canonical(snapshot.survival) as Dictionary<string, object> : null;
                // Only the committed payload is hashed — `note` describes the entry, and two
                // otherwise-identical commits with different notes must both be kept.
                string hash = Hash(JsonConvert.SerializeObject(new object[] { levels, survival, snapshot.snapshotTimes }));

                // Duplicates are checked only against the newest file. An unreadable newest file
                // returns null, so the new entry is still written.
                string newest = ListHistoryFiles().FirstOrDefault();
                if (newest != null && ReadHistoryEntry(newest)?.hash == hash)
                    return;

                // The author falls back to the device name when no user is loaded. A blank note is
                // stored as null, and the timestamp is UTC.
                var entry = new HistoryEntry
                {
                    kind          = kind,
                    tag           = _activeVersionTag,
                    trainingKey   = BaseTrainingKey,
                    author        = PlayerDB.userData?.username ?? SystemInfo.deviceName,
                    note          = string.IsNullOrWhiteSpace(note) ? null : note.Trim(),
                    timestampUtc  = DateTime.UtcNow,
                    hash          = hash,
                    levels        = levels,
                    survival      = survival,
                    snapshotTimes = snapshot.snapshotTimes
                };

                // No-op when the folder already exists. It is created per version tag and training
                // key.
                Directory.CreateDirectory(HistoryDir);

                // The timestamp prefix keeps the names ordinal-sorted chronologically.
                string file = $"{DateTime.Now:yyyyMMdd-HHmmss-fff}_{kind}.json";

                // The file name uses local time to the millisecond, while the entry body keeps the
                // UTC timestamp.
                File.WriteAllText(Path.Combine(HistoryDir, file),
                    JsonConvert.SerializeObject(entry, Formatting.Indented));

                // Prune after writing: keep the 20 most recent entries for this flavour.
                foreach (string stale in ListHistoryFiles().Skip(20))
                    File.Delete(stale);
            }
            catch (Exception ex)
            {
                // Every history failure is only logged, so a disk or serialisation error never
                // aborts the upload that called this.
                Debug.LogWarning($">>> TrainingDesignerConsole: History snapshot ({kind}) failed — {ex.Message}");
            }
        }

        /// <summary>History files for this flavour, newest first.</summary>
        List<string> ListHistoryFiles()
        {
            // A missing folder means no history yet, not an error.
            if (!Directory.Exists(HistoryDir))
                return new List<string>();

            // Descending ordinal order on the timestamp-prefixed names puts the newest file first.
            // Both the duplicate check and pruning rely on this.
            return Directory.GetFiles(HistoryDir, "*.json")
                .OrderByDescending(Path.GetFileName, StringComparer.Ordinal)
                .ToList();
        }

        /// <summary>Reads one history file, tolerating corruption. Containers come back as plain .NET.</summary>
        static HistoryEntry ReadHistoryEntry(string path)
        {
            try
            {
                // A file holding JSON null yields null, the same as a corrupt one.
                var entry = JsonConvert.DeserializeObject<HistoryEntry>(File.ReadAllText(path));
                if (entry == null)
                    return null;

                // The path is taken from where the file was read, not from its stored content.
                entry.filePath  = path;
                // Object-typed values inside the deserialised maps arrive as JSON tokens. ToPlain
                // turns them back into Dictionary, List and raw values, the same shapes a live
                // snapshot uses.
                entry.levels    = entry.levels?.Select(l => l != null ? ToPlain(l) as Dictionary<string, object> : null).ToList();
                entry.survival  = entry.survival != null ? ToPlain(entry.survival) as Dictionary<string, object> : null;
                return entry;
            }
            catch (Exception ex)
            {
                Debug.LogWarning($">>> TrainingDesignerConsole: History read failed ({Path.GetFileName(path)}) — {ex.Message}");
                return null;
            }
        }

        /// <summary>Rebuilds a working TrainingSnapshot from a history entry.</summary>
        static TrainingSnapshot ToSnapshot(HistoryEntry entry)
        {
            // At most ten levels are copied. Extra stored levels are ignored, and indices beyond a
            // short list keep whatever the new snapshot starts with.
            var snap = new TrainingSnapshot { tag = entry.tag, survival = entry.survival, snapshotTimes = entry.snapshotTimes };
            for (int i = 0; i < 10 && entry.levels != null && i < entry.levels.Count; i++)
                snap.levels[i] = entry.levels[i];
            return snap;
        }

        /// <summary>
        /// Normalise a value into order-independent .NET containers: Dictionary keys are
        /// sorted by ordinal, lists stay ordered, and everything else is returned as is.
        /// Applied before hashing so the same content serialises identically regardless of
        /// Dictionary insertion order.
        /// </summary>
        static object Canonical(object value)
        {
            // Only Dictionary<string, object> values are reordered. Example: {b:1, a:{d:2, c:3}}
            // becomes {a:{c:3, d:2}, b:1}, and any other dictionary type passes through unchanged.
            switch (value)
            {
                case Dictionary<string, object> map:
                    return map.OrderBy(kvp => kvp.Key, StringComparer.Ordinal)
                        .ToDictionary(kvp => kvp.Key, kvp => Canonical(kvp.Value));
                case string _:
                    return value;
                case IList list:
                    // Lists keep their element order, but each element is canonicalised in turn
                    // and the result is always a List<object>.
                    return list.Cast<object>().Select(Canonical).ToList();
                default:
                    return value;
            }
        }

        /// <summary>
        /// Recursively converts Newtonsoft.Json DOM tokens (JObject / JArray / JValue)
        /// into plain .NET containers (Dictionary / List / raw values).
        /// Leaves already-native .NET values untouched.
        /// </summary>
        static object ToPlain(object value)
        {
            // A JValue yields its underlying value, so an integer read from JSON comes back as a
            // 64-bit integer. Native dictionaries are copied with their values converted
            // recursively.
            switch (value)
            {
                case JObject obj:
                    return obj.Properties().ToDictionary(p => p.Name, p => ToPlain(p.Value));
                case JArray arr:
                    return arr.Select(t => ToPlain(t)).ToList();
                case JValue val:
                    return val.Value;
                case Dictionary<string, object> map:
                    return map.ToDictionary(kvp => kvp.Key, kvp => ToPlain(kvp.Value));
                default:
                    return value;
            }
        }

        /// <summary>Hex-encoded SHA1 of the given text — used purely as a content fingerprint.</summary>
        static string Hash(string text)
        {
            // Lowercase hex of the SHA1 digest over UTF-8 bytes, always 40 characters. It is
            // compared only for equality against stored hashes.
            using (var sha = SHA1.Create())
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
        }

        #endregion
        
    }
}
