/*
 * Matches the fields of an opened import source to this console's target fields, stores those
 * pairings per source tag in a JSON file, and turns them into a list of diff rows that each carry
 * an apply callback. AutoMap fills session.scalarChoices and session.collectionChoices. It uses
 * the remembered mapping where it still fits the source, and otherwise MatchCollection and
 * MatchKey, which try exact path, then leaf, then normalised name, then edit-distance similarity.
 * SaveMapping writes the matched choices back under the session's tag and records it as lastTag.
 * BuildImportItems reads the choices to preview changes on cloned configs. Nothing in
 * _fieldConfigs, _snapshotTimes or _collectionData changes until an item's apply runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;

namespace DradeRa.Runtime
{
    public partial class TrainingDesignerConsole : MonoBehaviour
    {
        /// <summary>
        /// Pairs every target field to its best candidate in the opened file.
        /// Reads the per-tag memory (so a source you have seen before lines up
        /// before anything is looked at), then falls back to matching names:
        /// exact path → same name → ignoring case, spaces and underscores →
        /// edit distance. A guess made by edit distance is marked as one.
        /// </summary>
        private void AutoMap(ImportSession session)
        {
            // History sessions skip the memory, so every choice comes from name matching; a null
            // here makes both remembered branches below fail.
            var remembered = session.isHistory ? null : LoadRememberedMapping(session.sourceTag);

            foreach (var info in GetCollectionInfos())
            {
                var choice = new CollectionChoice();
                SavedCollectionMapping savedColl = null;
                // A saved null source is reused as it is; a saved path is reused only while the
                // opened file still has a collection at that path.
                if (remembered != null
                    && remembered.collections.TryGetValue(info.collectionKey, out savedColl)
                    && (savedColl.source == null || session.collections.Any(c => c.path == savedColl.source)))
                {
                    choice.sourcePath = savedColl.source;
                    choice.confidence = MatchConfidence.Remembered;
                }
                else
                {
                    (string path, MatchConfidence conf) best = MatchCollection(info, session.collections);
                    choice.sourcePath = best.path;
                    choice.confidence = best.conf;
                    // TryGetValue may already have set savedColl even when the source check
                    // failed; clearing it keeps that collection's saved field picks off a
                    // different source.
                    savedColl = null;
                }

                session.collectionChoices[info.collectionKey] = choice;
                // Runs after the collection choice is set, because the candidate pool is the
                // chosen collection's own fields.
                AutoMapCollectionFields(session, info, choice, savedColl);
            }

            // Built once and shared by every scalar target: each candidate path paired with its
            // leaf name from session.sources.
            var allSources = ScalarPool(session).Select(p => (path: p, leaf: session.sources[p].leaf)).ToList();
            foreach (var kv in _scalarImportTargets)
            {
                var choice = new FieldChoice();
                // Same rule as for collections: a saved null is kept, and a saved path only if the
                // source still contains it.
                if (remembered != null
                    && remembered.scalars.TryGetValue(kv.Key, out var savedPath)
                    && (savedPath == null || session.sources.ContainsKey(savedPath)))
                {
                    choice.sourcePath = savedPath;
                    choice.confidence = MatchConfidence.Remembered;
                }
                else
                {
                    (string path, MatchConfidence conf) best = MatchKey(ScalarDisplay(kv.Key), kv.Value, allSources);
                    choice.sourcePath = best.path;
                    choice.confidence = best.conf;
                }

                session.scalarChoices[kv.Key] = choice;
            }
        }

        /// <summary>
        /// Pairs each template field of one collection with a field of the chosen source
        /// collection, from memory first and then by MatchKey.
        /// </summary>
        private void AutoMapCollectionFields(ImportSession session, CollectionInfo info, CollectionChoice choice, SavedCollectionMapping savedColl)
        {
            // Cleared so a rerun after the collection choice changes keeps no fields from the
            // previous source.
            choice.fields.Clear();
            var src = session.collections.FirstOrDefault(c => c.path == choice.sourcePath);
            // An unknown or null source path gives an empty pool, so no remembered path can pass
            // the check below.
            var pool = src?.fields.Select(f => (path: f, leaf: LeafOf(f))).ToList() ?? new List<(string path, string leaf)>();

            foreach (var f in info.templateFields)
            {
                var fc = new FieldChoice();
                if (savedColl != null
                    && savedColl.fields.TryGetValue(f.key, out var savedField)
                    && (savedField == null || pool.Any(p => p.path == savedField)))
                {
                    fc.sourcePath = savedField;
                    fc.confidence = MatchConfidence.Remembered;
                }
                else if (src != null)
                {
                    (string path, MatchConfidence conf) best = MatchKey(f.key, f.key, pool);
                    fc.sourcePath = best.path;
                    fc.confidence = best.conf;
                }

                choice.fields[f.key] = fc;
            }
        }

        /// <summary>
        /// Exact path → leaf (shortest path first) → normalised name (ignoring
        /// case, '_' and spaces) → edit distance.
        /// A path match always beats a leaf match, so with several buckets loaded
        /// the other bucket never wins on a shared name.
        /// </summary>
        private static (string path, MatchConfidence conf) MatchKey(string targetPath, string targetLeaf, List<(string path, string leaf)> pool)
        {
            // An exact path wins outright, before any leaf comparison.
            foreach (var c in pool)
                if (c.path == targetPath)
                    return (c.path, MatchConfidence.Exact);

            // Among same-leaf candidates the shortest path wins, e.g. "speed" over "stats.speed";
            // with no match FirstOrDefault yields a tuple with a null path, hence the check.
            var leafMatch = pool.Where(c => c.leaf == targetLeaf).OrderBy(c => c.path.Length).FirstOrDefault();
            if (leafMatch.path != null)
                return (leafMatch.path, MatchConfidence.Leaf);

            // The target is normalised once and reused for both the normalised pass and the
            // similarity pass.
            string norm = NormalizeKey(targetLeaf);
            var normMatch = pool.Where(c => NormalizeKey(c.leaf) == norm).OrderBy(c => c.path.Length).FirstOrDefault();
            if (normMatch.path != null)
                return (normMatch.path, MatchConfidence.Normalized);

            string best = null;
            double bestScore = 0;
            // Strict > keeps the earliest candidate on a tie, and a score of 0 never picks
            // anything.
            foreach (var c in pool)
            {
                double score = Similarity(norm, NormalizeKey(c.leaf));
                if (score > bestScore) { bestScore = score; best = c.path; }
            }
            // Threshold 0.8: "speed" vs "sped" scores 1 − 1/5 = 0.8 and is accepted; "speed" vs
            // "spd" scores 0.6 and gives no match.
            return bestScore >= 0.8 ? (best, MatchConfidence.Fuzzy) : (null, MatchConfidence.None);
        }

        /// <summary>
        /// Picks the collection a target key belongs to. Exact path, then leaf,
        /// then the same thing ignoring case and punctuation, then the one that
        /// shares the most of its field names or has the closest name.
        /// </summary>
        private static (string path, MatchConfidence conf) MatchCollection(CollectionInfo info, List<SourceCollection> collections)
        {
            string key = info.collectionKey;

            // Exact path first.
            var exact = collections.FirstOrDefault(c => c.path == key);
            if (exact != null) return (exact.path, MatchConfidence.Exact);

            // Unlike MatchKey, a leaf tie here goes to the first collection in list order, not the
            // shortest path.
            var byLeaf = collections.FirstOrDefault(c => LeafOf(c.path) == LeafOf(key));
            if (byLeaf != null) return (byLeaf.path, MatchConfidence.Leaf);

            string want = NormalizeKey(LeafOf(key));
            var byNorm = collections.FirstOrDefault(c => NormalizeKey(LeafOf(c.path)) == want);
            if (byNorm != null) return (byNorm.path, MatchConfidence.Normalized);

            // Template keys and source field leaves are both normalised, so "Max_Speed" and
            // "maxSpeed" count as shared.
            var ours = new HashSet<string>(info.templateFields.Select(f => NormalizeKey(f.key)));
            SourceCollection best = null;
            double bestScore = 0.0;
            foreach (var c in collections)
            {
                var theirs = new HashSet<string>(c.fields.Select(f => NormalizeKey(LeafOf(f))));
                // Share of our fields found in theirs; an empty template scores 0 here instead of
                // dividing by zero. With 2 of 4 fields present the score is 0.5.
                double shared = ours.Count == 0 ? 0.0 : (double)ours.Count(theirs.Contains) / ours.Count;
                // A collection qualifies either by field overlap or by name similarity, whichever
                // is higher.
                double score = Math.Max(shared, Similarity(want, NormalizeKey(LeafOf(c.path))));
                if (score > bestScore) { bestScore = score; best = c; }
            }

            // Threshold 0.5, so sharing half the template's fields is enough; best is non-null
            // whenever the score reaches it.
            return bestScore >= 0.5
                ? (best.path, MatchConfidence.Fuzzy)
                : (null, MatchConfidence.None);
        }

        /// <summary>
        /// Lower-cases and drops everything but letters and digits, so
        /// "initial_value", "InitialValue" and "Initial Value" all compare equal.
        /// A trailing value/values/initialvalue is dropped too, so a list and the
        /// single field inside each item line up (Acceleration_values vs
        /// Acceleration).
        /// </summary>
        private static string NormalizeKey(string key)
        {
            // Null and empty both normalise to "", which Similarity scores as 0.
            if (string.IsNullOrEmpty(key)) return "";
            string n = new string(key.Where(char.IsLetterOrDigit).ToArray()).ToLowerInvariant();
            // Only the first matching tail is cut, and "initialvalue" is tried before "value" so
            // "speedinitialvalue" becomes "speed", not "speedinitial". At least three characters
            // must remain, so "value" on its own stays as it is.
            foreach (var tail in new[] { "initialvalue", "values", "value" })
                if (n.Length > tail.Length + 2 && n.EndsWith(tail, StringComparison.Ordinal))
                {
                    n = n.Substring(0, n.Length - tail.Length);
                    break;
                }
            // Plural s is dropped only after the tail step and only above three characters:
            // "speeds" → "speed", "bus" stays.
            if (n.Length > 3 && n.EndsWith("s", StringComparison.Ordinal)) n = n.Substring(0, n.Length - 1);
            return n;
        }

        /// <summary>Edit-distance similarity in 0..1 — 1 means identical.</summary>
        private static double Similarity(string a, string b)
        {
            // An empty side scores 0, so empty normalised names never fuzzy-match.
            if (a.Length == 0 || b.Length == 0) return 0.0;
            // d[i, j] holds the edit distance between the first i characters of a and the first j
            // of b; the edges are pure inserts or deletes.
            var d = new int[a.Length + 1, b.Length + 1];
            for (int i = 0; i <= a.Length; i++) d[i, 0] = i;
            for (int j = 0; j <= b.Length; j++) d[0, j] = j;
            for (int i = 1; i <= a.Length; i++)
                for (int j = 1; j <= b.Length; j++)
                    d[i, j] = Math.Min(Math.Min(d[i - 1, j] + 1, d[i, j - 1] + 1),
                        d[i - 1, j - 1] + (a[i - 1] == b[j - 1] ? 0 : 1));
            // The distance is scaled by the longer string: "accel" vs "axel" has distance 2 over
            // length 5, giving 0.6.
            return 1.0 - (double)d[a.Length, b.Length] / Math.Max(a.Length, b.Length);
        }

        /// <summary>
        /// Name of a scalar for display, prefixed with the bucket it lives in.
        /// </summary>
        private string ScalarDisplay(string configKey)
        {
            // A key that is not a scalar target falls back to the key itself.
            string path = _scalarImportTargets.TryGetValue(configKey, out var p) ? p : configKey;
            string bucket = _fieldConfigs.TryGetValue(configKey, out var c) ? c.firestoreBucket : null;
            return string.IsNullOrEmpty(bucket) ? path : bucket + "." + path;
        }

        /// <summary>
        /// A missing file gives null, and so does a read or parse failure after logging a warning;
        /// callers treat null as having no memory.
        /// </summary>
        private ImportMappingFile LoadMappingFile()
        {
            try
            {
                return File.Exists(MappingPath)
                    ? JsonConvert.DeserializeObject<ImportMappingFile>(File.ReadAllText(MappingPath))
                    : null;
            }
            catch (Exception ex)
            {
                Debug.LogWarning($">>> TrainingDesignerConsole: Mapping read failed — {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Returns the mapping stored under this tag, or else the one saved most recently
        /// (lastTag). An unknown source therefore starts from the last picks, which AutoMap still
        /// checks against the opened file.
        /// </summary>
        private ImportMapping LoadRememberedMapping(string sourceTag)
        {
            var file = LoadMappingFile();
            if (file?.byTag == null) return null;
            if (file.byTag.TryGetValue(sourceTag, out var mapping)) return mapping;
            return file.lastTag != null && file.byTag.TryGetValue(file.lastTag, out mapping) ? mapping : null;
        }

        /// <summary>
        /// Only choices with a confidence other than None are stored, so unmatched targets go back
        /// through name matching next time.
        /// </summary>
        private void SaveMapping(ImportSession session)
        {
            var mapping = new ImportMapping();
            foreach (var kv in session.scalarChoices)
                if (kv.Value.confidence != MatchConfidence.None)
                    mapping.scalars[kv.Key] = kv.Value.sourcePath;

            foreach (var kv in session.collectionChoices)
            {
                if (kv.Value.confidence == MatchConfidence.None) continue;
                var saved = new SavedCollectionMapping { source = kv.Value.sourcePath };
                foreach (var fkv in kv.Value.fields)
                    if (fkv.Value.confidence != MatchConfidence.None)
                        saved.fields[fkv.Key] = fkv.Value.sourcePath;
                mapping.collections[kv.Key] = saved;
            }

            // Re-reading the file keeps mappings stored under other tags; this tag's entry is
            // replaced as a whole.
            var file = LoadMappingFile() ?? new ImportMappingFile();
            file.byTag ??= new Dictionary<string, ImportMapping>();
            file.byTag[session.sourceTag] = mapping;
            file.lastTag = session.sourceTag;
            try
            {
                // Write failures are logged instead of thrown, so a save that fails leaves the
                // import usable.
                Directory.CreateDirectory(Path.GetDirectoryName(MappingPath));
                File.WriteAllText(MappingPath, JsonConvert.SerializeObject(file, Newtonsoft.Json.Formatting.Indented));
            }
            catch (Exception ex)
            {
                Debug.LogWarning($">>> TrainingDesignerConsole: Mapping save failed — {ex.Message}");
            }
        }

        /// <summary>
        /// Rebuilds the preview list from scratch: one timeline row, one row per mapped scalar, one
        /// per incoming collection entry, and one per entry found only here.
        /// </summary>
        private void BuildImportItems(ImportSession session)
        {
            session.items.Clear();

            // Times are compared as G4 invariant strings over as many incoming values as there are
            // current slots, so 1.23456 and 1.2349 both show "1.235" and count as the same.
            var srcTimes = session.snapshot.snapshotTimes;
            if (srcTimes != null && srcTimes.Length > 0)
            {
                string curT = string.Join(", ", _snapshotTimes.Select(t => t.ToString("G4", CultureInfo.InvariantCulture)));
                string inT = string.Join(", ", srcTimes.Take(_snapshotTimes.Length).Select(t => t.ToString("G4", CultureInfo.InvariantCulture)));
                session.items.Add(new ImportItem
                {
                    group = TIMELINE_GROUP,
                    label = "snapshotTimes",
                    current = curT,
                    incoming = inT,
                    kind = curT == inT ? ImportItemKind.Same : ImportItemKind.Changed,
                    selected = curT != inT,
                    apply = () =>
                    {
                        // Copies up to the shorter length; a NaN incoming time keeps the current
                        // value, and each copied time also refreshes its text field if one exists.
                        for (int i = 0; i < Mathf.Min(srcTimes.Length, _snapshotTimes.Length); i++)
                        {
                            if (float.IsNaN(srcTimes[i])) continue;
                            _snapshotTimes[i] = srcTimes[i];
                            if (_snapshotTimeFields[i] != null)
                                _snapshotTimeFields[i].value = _snapshotTimes[i].ToString("G0");
                        }
                    }
                });
            }

            // Sorted by display name with ordinal comparison, so the row order does not depend on
            // dictionary order or culture.
            foreach (var kv in session.scalarChoices.OrderBy(k => ScalarDisplay(k.Key), StringComparer.Ordinal))
            {
                // A scalar is skipped when it is unmapped, when its source value is missing, or
                // when it has no config to write into.
                if (kv.Value.sourcePath == null) continue;
                if (!session.sources.TryGetValue(kv.Value.sourcePath, out var sv))
                    continue;
                if (!_fieldConfigs.TryGetValue(kv.Key, out var cfg))
                    continue;

                // The preview is built on a clone, so the live config is untouched until apply.
                var incoming = cfg.Clone();
                ApplySourceToConfig(incoming, sv, cfg.kind == ValueKind.Numeric);
                string curS = ConfigSummary(cfg);
                string inS = ConfigSummary(incoming);
                // The closure captures this key and sv, and looks up the config again at apply
                // time; if the key is gone by then, apply does nothing.
                string configKey = kv.Key;

                session.items.Add(new ImportItem
                {
                    group = FIELDS_GROUP,
                    label = ScalarDisplay(configKey),
                    current = curS,
                    incoming = inS,
                    kind = curS == inS ? ImportItemKind.Same : ImportItemKind.Changed,
                    selected = curS != inS,
                    apply = () => { if (_fieldConfigs.TryGetValue(configKey, out var target)) ApplySourceToConfig(target, sv, target.kind == ValueKind.Numeric); }
                });
            }

            foreach (var info in GetCollectionInfos())
            {
                if (!session.collectionChoices.TryGetValue(info.collectionKey, out var choice) || choice.sourcePath == null)
                    continue;
                var source = session.collections.FirstOrDefault(c => c.path == choice.sourcePath);
                if (source == null) continue;

                string coll = info.collectionKey;
                // existing stays null when this collection has no data yet, so every incoming
                // entry becomes New.
                _collectionData.TryGetValue(coll, out var existing);

                foreach (string srcEntry in source.entries)
                {
                    // Entry names are matched exactly, then ignoring case, and otherwise the
                    // incoming name is used: source "Runner" lands on existing "runner" and the
                    // row reads "Runner → runner".
                    string entryName = existing?.Keys.FirstOrDefault(k => k == srcEntry);
                    if (entryName == null) entryName = existing?.Keys.FirstOrDefault(k => string.Equals(k, srcEntry, StringComparison.OrdinalIgnoreCase));
                    if (entryName == null) entryName = srcEntry;
                    bool existed = existing != null && existing.ContainsKey(entryName);

                    var mapped = new List<(string field, Type type, SourceValue sv)>();
                    var differ = new List<string>();
                    foreach (var f in info.templateFields)
                    {
                        if (!choice.fields.TryGetValue(f.key, out var fc) || fc.sourcePath == null) continue;
                        // Incoming values are keyed as collection path + "." + entry + "." + field
                        // path.
                        if (!session.sources.TryGetValue(source.path + "." + srcEntry + "." + fc.sourcePath, out var sv)) continue;

                        // The current config lives under the entry's prefix and may be null for a
                        // new entry or a new field.
                        _fieldConfigs.TryGetValue(EntryConfigPrefix(coll, entryName) + f.key, out var cur);
                        bool numeric = IsNumericTarget(cur, f.fieldType, sv);
                        var incoming = cur?.Clone() ?? NewConfigFor(f.fieldType, numeric, "");
                        ApplySourceToConfig(incoming, sv, numeric);

                        // A new entry shows "—" as its current value, so every mapped field counts
                        // as differing.
                        string curSum = existed && cur != null ? ConfigSummary(cur) : "—";
                        string inSum = ConfigSummary(incoming);
                        if (curSum != inSum) differ.Add(f.key + " " + curSum + " → " + inSum);
                        mapped.Add((f.key, f.fieldType, sv));
                    }

                    // An entry with no mapped values yields no row at all.
                    if (mapped.Count == 0) continue;

                    var kind = !existed ? ImportItemKind.New
                        : differ.Count > 0 ? ImportItemKind.Changed : ImportItemKind.Same;

                    // A copy for the apply closure; the row's apply goes through
                    // ApplyCollectionEntry with this entry's mapped values.
                    string entryNameCopy = entryName;
                    session.items.Add(new ImportItem
                    {
                        group = coll,
                        label = srcEntry == entryName ? entryName : srcEntry + " → " + entryName,
                        current = existed ? $"{differ.Count} of {mapped.Count} fields differ" : "not here",
                        incoming = differ.Count > 0 ? string.Join(";  ", differ) : "identical",
                        kind = kind,
                        selected = kind != ImportItemKind.Same,
                        apply = () => ApplyCollectionEntry(info, entryNameCopy, mapped)
                    });
                }

                if (existing != null)
                {
                    // Entries here with no incoming entry of the same name, ignoring case. ToList
                    // fixes the set before rows are added.
                    foreach (string key in existing.Keys.Where(k => !source.entries.Any(e => string.Equals(e, k, StringComparison.OrdinalIgnoreCase))).ToList())
                    {
                        string hereEntry = key;
                        // These rows leave selected at its default. Only in a history session does
                        // apply exist, and it queues the entry for deletion.
                        session.items.Add(new ImportItem
                        {
                            group = coll,
                            label = key,
                            current = "",
                            incoming = session.isHistory ? "not in snapshot — tick to mark for deletion" : "not in " + session.sourceTag + " — left as is",
                            kind = ImportItemKind.OnlyHere,
                            apply = session.isHistory ? () => _pendingEntryDeletes.Add((coll, hereEntry)) : null
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Writes one incoming entry into _collectionData and _fieldConfigs, creating the
        /// collection and the row when they are missing.
        /// </summary>
        private void ApplyCollectionEntry(CollectionInfo info, string entry, List<(string field, Type type, SourceValue sv)> mapped)
        {
            string coll = info.collectionKey;
            string prefix = EntryConfigPrefix(coll, entry);

            if (!_collectionData.TryGetValue(coll, out var dict))
                _collectionData[coll] = dict = new Dictionary<string, Dictionary<string, string>>();

            // A new row is seeded with every template field's default, so fields absent from the
            // source still get a value and a config.
            if (!dict.TryGetValue(entry, out var row))
            {
                row = new Dictionary<string, string>();
                dict[entry] = row;
                // Clears any configs left under this entry's prefix before fresh ones are seeded.
                RemoveEntryConfigs(coll, entry);
                foreach (var f in info.templateFields)
                {
                    row[f.key] = f.defaultValue ?? "";
                    _fieldConfigs[prefix + f.key] = NewConfigFor(f.fieldType, GetValueKind(f.fieldType ?? typeof(string)) == ValueKind.Numeric, f.defaultValue);
                }
            }

            // Applying an entry cancels a deletion queued for it earlier.
            _pendingEntryDeletes.Remove((coll, entry));

            foreach (var (field, type, sv) in mapped)
            {
                _fieldConfigs.TryGetValue(prefix + field, out var cfg);
                // An existing config keeps its kind; a missing one is created with the kind
                // IsNumericTarget picks.
                bool numeric = IsNumericTarget(cfg, type, sv);
                if (cfg == null) _fieldConfigs[prefix + field] = cfg = NewConfigFor(type, numeric, "");
                ApplySourceToConfig(cfg, sv, numeric);
                // The row stores the constant as a string, or otherwise logConstant formatted with
                // the invariant culture.
                row[field] = cfg.isConstant ? cfg.constantValue : cfg.logConstant.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Whether a value from the snapshot should be written as a number.
        /// A dropdown target is never numeric, so enum fields are not
        /// turned into numbers. An existing config keeps its kind; otherwise the
        /// field type decides, then whether the value has a log curve or parses as a number.
        /// </summary>
        private static bool IsNumericTarget(FieldDesignConfig cfg, Type fieldType, SourceValue sv)
        {
            if (fieldType != null && fieldType.IsEnum) return false;
            if (cfg != null) return cfg.kind == ValueKind.Numeric;
            if (GetValueKind(fieldType ?? typeof(string)) == ValueKind.Numeric) return true;
            // Probes the first non-null level, else survivalFlat; a log curve or a value such as
            // "3.5" makes it numeric, while "Fast" stays text.
            string probe = sv.levels.FirstOrDefault(v => v != null) ?? sv.survivalFlat;
            return sv.HasLog || float.TryParse(probe, NumberStyles.Float, CultureInfo.InvariantCulture, out _);
        }

        /// <summary>
        /// Creates a constant config whose kind follows numeric and whose int flag follows the
        /// field type.
        /// </summary>
        private static FieldDesignConfig NewConfigFor(Type fieldType, bool numeric, string value)
        {
            var cfg = new FieldDesignConfig
            {
                isConstant = true,
                constantValue = value ?? "",
                kind = numeric ? ValueKind.Numeric : ValueKind.Text,
                isIntField = IsIntType(fieldType)
            };
            // All ten level slots start as the constant value.
            for (int i = 0; i < 10; i++) cfg.levelValues[i] = cfg.constantValue;
            return cfg;
        }
    }
}
