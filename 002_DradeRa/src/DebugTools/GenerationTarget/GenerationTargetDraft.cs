/*
 * Holds an editable set of target values for every numeric entry of a level 10 table, each keyed
 * by its dotted path, alongside the values and limits loaded from a stored document. The
 * constructor walks the level 10 table into rows and then fills each row's stored target, min and
 * max, which become its starting values. Editing methods overwrite those working values, and
 * Capture and Restore snapshot them for undo. Survival lookups derive per-cycle values from a
 * logarithmic rule. The codec and save methods move the working values to and from CSV text and a
 * nested document, which is then handed to GeneratedLevelCalculator for validation and
 * calculation.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace DebugTools.GenerationTarget
{
    public sealed class GenerationTargetDraft
    {
        /// <summary>
        /// Top-level key of the level 10 table that CollectRows skips, so it never becomes a row.
        /// </summary>
        private const string LEVEL_KEY = "level";
        
        //A value's rule is stored under these name tails:
        //  value = initial + scaling * (log10(cycle + 9) - constant)
        //A scaling of 0 keeps the value at its initial number.
        public const string INITIAL_SUFFIX = "InitialValue";
        public const string SCALING_SUFFIX = "ScalingFactor";
        public const string CONSTANT_SUFFIX = "ConstantValue";

        /// <summary>
        /// Second line of the text ToCsv writes; ApplyCsv skips any line whose first cell is
        /// "path".
        /// </summary>
        public const string CSV_HEADER = "path,level10,target,min,max";

        /// <summary>
        /// One row per numeric leaf of level10, in dictionary walk order; Capture and Restore
        /// depend on this order staying fixed.
        /// </summary>
        public readonly List<GenerationTargetRow> rows = new List<GenerationTargetRow>();

        public readonly Dictionary<string, object> level10;
        public readonly Dictionary<string, object> stored;

        /// <summary>
        /// Optional rule table read by GetSurvivalSource; while it is null, only the level 10
        /// fallback can supply a rule.
        /// </summary>
        public Dictionary<string, object> survival;
        public int storedTargetLevel;
        public int targetLevel;

        public GenerationTargetDraft(
            Dictionary<string, object> level10,
            Dictionary<string, object> stored)
        {
            this.level10 = level10;
            this.stored = stored;
            // Rows must exist before the loop below, which fills their stored values.
            CollectRows(level10, "", true);

            storedTargetLevel = 0;
            if (stored != null && stored.TryGetValue("targetLevel", out var stl) && IsNumber(stl))
            {
                // Convert.ToInt64 rounds a fractional level rather than rejecting it.
                storedTargetLevel = (int)Convert.ToInt64(stl);
            }

            // A stored level of 15 is kept, while a missing level or a stored level of 5 gives 20.
            targetLevel = storedTargetLevel > 10 ? storedTargetLevel : 20;

            // Limits are a flat map keyed by full dotted row path, not nested like the values.
            var limits = stored != null
                && stored.TryGetValue("limits", out var lim)
                ? lim as Dictionary<string, object> : null;

            foreach (var row in rows)
            {
                // A stored value that is missing or not numeric leaves the row without a stored
                // target.
                row.storedTarget = stored != null
                    && TryGetLeaf(stored, row.path, out var sv) && IsNumber(sv)
                        ? Convert.ToDouble(sv) : (double?)null;

                if (limits != null && limits.TryGetValue(row.path, out var le)
                    && le is Dictionary<string, object> lm)
                {
                    row.storedMin = lm.TryGetValue("min", out var mi) && IsNumber(mi)
                        ? Convert.ToDouble(mi) : (double?)null;
                    row.storedMax = lm.TryGetValue("max", out var ma) && IsNumber(ma)
                        ? Convert.ToDouble(ma) : (double?)null;
                }

                // Working values start equal to the stored ones, so a fresh draft reports no
                // changed rows and only counts as changed if the level rule above moved
                // targetLevel.
                row.target = row.storedTarget;
                row.min = row.storedMin;
                row.max = row.storedMax;
            }
        }

        public bool HasStored => stored != null;

        /// <summary>
        /// The target level counts as one extra change when it differs from the stored one.
        /// </summary>
        public int ChangedCount =>
            rows.Count(r => r.IsChanged)
                + (storedTargetLevel != targetLevel ? 1 : 0);

        public bool IsChanged => ChangedCount > 0;

        #region Editing

        public void ScaleAll(double multiplier)
        {
            foreach (var row in rows)
            {
                // Each target is derived from the row's level 10 value, not its current target, so
                // repeated calls do not compound; min and max stay as they are.
                var v = row.level10 * multiplier;
                // A whole-number row with level 10 value 3 and multiplier 1.5 gives 4.5, which
                // rounds to 5.
                row.target = row.isWholeNumber ? Math.Round(v, MidpointRounding.AwayFromZero) : v;
            }
        }
        
        //Fills each proposed value in as the row's base target.  min/max are
        //untouched.
        public List<GenerationProposal> ApplyBaseTargets(
            IReadOnlyList<Dictionary<string, object>> levels, double multiplier)
        {
            // Each returned proposal carries its own row, so only the rows it covers are
            // overwritten.
            var proposals = GenerationTargetGenerator.Propose(rows, levels, multiplier);
            foreach (var p in proposals)
            {
                p.row.target = p.baseTarget;
            }

            return proposals;
        }

        public void ResetToStored()
        {
            // When the stored level was not above 10, the current target level is kept rather than
            // reset.
            targetLevel = storedTargetLevel > 10 ? storedTargetLevel : targetLevel;
            Revert(rows);
        }
        
        public void Revert(IEnumerable<GenerationTargetRow> revertRows)
        {
            foreach (var row in revertRows)
            {
                row.target = row.storedTarget;
                row.min = row.storedMin;
                row.max = row.storedMax;
            }
        }
        
        public State Capture()
        {
            // Three slots per row, in target, min, max order; row 2 uses slots 6, 7 and 8.
            var values = new double?[rows.Count * 3];
            for (var i = 0; i < rows.Count; i++)
            {
                values[i * 3] = rows[i].target;
                values[i * 3 + 1] = rows[i].min;
                values[i * 3 + 2] = rows[i].max;
            }

            return new State { targetLevel = targetLevel, values = values };
        }

        /// <summary>
        /// Assumes the state was captured from this draft, since it is read by row index with no
        /// length check.
        /// </summary>
        public void Restore(State state)
        {
            targetLevel = state.targetLevel;
            for (var i = 0; i < rows.Count; i++)
            {
                rows[i].target = state.values[i * 3];
                rows[i].min = state.values[i * 3 + 1];
                rows[i].max = state.values[i * 3 + 2];
            }
        }

        public bool IsLogarithmic(GenerationTargetRow row)
        {
            var src = GetSurvivalSource(row);
            // A rule with scaling 0, or a plain value found in survival, is constant across
            // cycles.
            return src != null && src.scaling != 0;
        }

        public double? SurvivalValueAt(GenerationTargetRow row, double cycle)
        {
            var src = GetSurvivalSource(row);
            if (src == null)
            {
                return null;
            }

            var v = src.scaling == 0
                ? src.initial
                : src.initial + src.scaling * (Math.Log10((int)cycle + 9) - src.constant);
            // Whole-number rows round half away from zero, matching ScaleAll.
            return row.isWholeNumber ? Math.Round(v, MidpointRounding.AwayFromZero) : v;
        }

        //Sets every row that has a generation rule to its value at the given
        //cycle.  Rows without one are untouched, and min/max are left where
        //they are.
        public int ApplySurvivalCycle(double cycle)
        {
            var count = 0;
            foreach (var row in rows)
            {
                var v = SurvivalValueAt(row, cycle);
                if (v != null)
                {
                    row.target = v;
                    count++;
                }
            }

            // The count lets the caller report how many rows the cycle touched.
            return count;
        }

        #endregion

        #region Survival chain

        /// <summary>
        /// Returns null when no rule applies, which callers treat as "not generated".
        /// </summary>
        public SurvivalSource GetSurvivalSource(GenerationTargetRow row)
        {
            var parts = row.path.Split('.');
            var leaf = parts[parts.Length - 1];
            // Scaling and constant rows are parts of another row's rule, so they get no rule of
            // their own.
            if (leaf.EndsWith(SCALING_SUFFIX) || leaf.EndsWith(CONSTANT_SUFFIX))
            {
                return null;
            }

            var parentPath = parts.Length > 1
                ? string.Join(".", parts, 0, parts.Length - 1) : null;
            // The length check keeps a leaf named exactly "InitialValue" from yielding an empty
            // base name.
            var isInitial = leaf.Length > INITIAL_SUFFIX.Length && leaf.EndsWith(INITIAL_SUFFIX);
            // For the path "enemy.hpInitialValue", this gives parent path "enemy", base name "hp"
            // and bucket "enemy".
            var baseName = isInitial
                ? leaf.Substring(0, leaf.Length - INITIAL_SUFFIX.Length) : leaf;
            var bucket = parts.Length > 1 ? parts[parts.Length - 2] : null;

            if (survival != null)
            {
                //survival may be a flat map and/or hold one container per
                //value name; each candidate is tried in turn.
                foreach (var (map, path) in SurvivalCandidates(parentPath, bucket))
                {
                    // A full rule under the base name wins over a plain value in the same
                    // candidate map.
                    if (ReadTriad(map, baseName, out var i, out var sc, out var c))
                    {
                        return new SurvivalSource
                        {
                            path = JoinPath(path, baseName),
                            isTriad = true,
                            initial = i, scaling = sc, constant = c
                        };
                    }

                    // A plain number is accepted only for non-initial rows, and it becomes a
                    // constant rule with scaling 0.
                    if (!isInitial && map.TryGetValue(leaf, out var v) && IsNumber(v))
                    {
                        return new SurvivalSource { path = JoinPath(path, leaf), initial = Convert.ToDouble(v) };
                    }
                }
            }

            //Otherwise an initial-value row falls back to the rule stored
            //beside it in the level 10 table.
            if (!isInitial)
            {
                return null;
            }

            // A root-level row looks at the level 10 root itself; otherwise the parent path must
            // resolve to a dictionary.
            var containing = parentPath == null
                ? level10 : TryGetLeaf(level10, parentPath, out var pv) ? pv as Dictionary<string, object> : null;
            if (containing == null || !ReadTriad(containing, baseName, out var i10, out var sc10, out var c10))
            {
                return null;
            }

            return new SurvivalSource
            {
                path = JoinPath(parentPath, baseName),
                isTriad = true,
                fromLevel10 = true,
                initial = i10, scaling = sc10, constant = c10
            };
        }

        private static string JoinPath(string prefix, string name) =>
            string.IsNullOrEmpty(prefix) ? name : prefix + "." + name;
        
        //Where a path's rule may live, most specific first:
        //  - at the row's parent path inside survival
        //  - inside the group the row sits under
        //  - at the root of survival
        //  - in each container directly under the root
        private IEnumerable<(Dictionary<string, object> map, string path)> SurvivalCandidates(string parentPath, string bucket)
        {
            // Candidates are produced lazily, so the search stops at the first map that holds a
            // match; survival must be non-null when this is iterated.
            if (parentPath != null && TryGetLeaf(survival, parentPath, out var at)
                && at is Dictionary<string, object> atRule)
            {
                yield return (atRule, parentPath);
            }

            if (bucket != null && survival.TryGetValue(bucket, out var b)
                && b is Dictionary<string, object> inBucket)
            {
                yield return (inBucket, bucket);
            }

            // The root is tried before its nested containers, so a root entry shadows a same-named
            // entry inside any container.
            yield return (survival, null);
            foreach (var kv in survival)
            {
                if (kv.Value is Dictionary<string, object> nested)
                {
                    yield return (nested, kv.Key);
                }
            }
        }

        private static bool ReadTriad(
            Dictionary<string, object> map,
            string baseName,
            out double initial,
            out double scaling,
            out double constant)
        {
            // A missing scaling or constant stays 0, so a rule holding only an initial value stays
            // constant.
            initial = scaling = constant = 0;
            // The initial value is the only required part of a rule.
            if (!map.TryGetValue(baseName + INITIAL_SUFFIX, out var i) || !IsNumber(i))
            {
                return false;
            }

            initial = Convert.ToDouble(i);
            if (map.TryGetValue(baseName + SCALING_SUFFIX, out var s) && IsNumber(s))
            {
                scaling = Convert.ToDouble(s);
            }

            if (map.TryGetValue(baseName + CONSTANT_SUFFIX, out var c) && IsNumber(c))
            {
                constant = Convert.ToDouble(c);
            }

            return true;
        }

        #endregion

        #region Codec

        //Loads a saved document's values into the rows.  Returns the paths
        //the document has that the rows don't.
        public List<string> ApplySnapshot(Dictionary<string, object> snapshot)
        {
            // The temporary draft is built from the same level 10 table, so its rows carry the
            // same paths and the lookup below finds each one.
            var fresh = new GenerationTargetDraft(level10, snapshot);
            targetLevel = fresh.targetLevel;

            var byPath = rows.ToDictionary(r => r.path);
            foreach (var f in fresh.rows)
            {
                var row = byPath[f.path];
                // Every row is overwritten, so a path absent from the snapshot ends up with no
                // target and no limits.
                row.target = f.storedTarget;
                row.min = f.storedMin;
                row.max = f.storedMax;
            }

            // The bookkeeping keys targetLevel, limits and level are excluded from this check by
            // CollectLeafPaths.
            return CollectLeafPaths(snapshot, "", true)
                .Where(p => !byPath.ContainsKey(p)).ToList();
        }

        public string ToCsv()
        {
            var lines = new List<string>
            {
                "targetLevel," + targetLevel,
                CSV_HEADER
            };

            foreach (var row in rows)
            {
                // Values pass through Format, so 1.23456 is written as 1.235 and a null value as
                // an empty cell.
                lines.Add(Quote(row.path) + "," + Format(row.level10)
                    + "," + Format(row.target) + "," + Format(row.min) + "," + Format(row.max));
            }

            return string.Join("\n", lines);
        }

        public List<string> ApplyCsv(string csv)
        {
            var issues = new List<string>();
            var byPath = rows.ToDictionary(r => r.path);
            // Line numbers count every line, blank and comment lines included, and start at 1.
            var lineNumber = 0;
            foreach (var raw in csv.Split('\n'))
            {
                lineNumber++;
                // Trailing carriage returns are dropped, so Windows line endings parse the same
                // way.
                var line = raw.TrimEnd('\r').Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }

                var cells = SplitCsv(line);
                if (cells[0].Equals("targetLevel", StringComparison.OrdinalIgnoreCase))
                {
                    if (cells.Count > 1 && TryParse(cells[1], out var n) && n != null)
                    {
                        // The cast truncates, so a cell of 12.7 sets level 12.
                        targetLevel = (int)n.Value;
                    }
                    else
                    {
                        issues.Add($"line {lineNumber}: bad target level");
                    }

                    continue;
                }

                if (cells[0].Equals("path", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // Paths are matched exactly and case-sensitively against the row paths.
                if (!byPath.TryGetValue(cells[0], out var row))
                {
                    issues.Add($"line {lineNumber}: '{cells[0]}' is not in level 10");
                    continue;
                }

                if (cells.Count < 3)
                {
                    issues.Add($"line {lineNumber}: missing target column");
                    continue;
                }

                // An empty or missing min or max cell parses as null and clears that limit; a
                // non-number in any of the three columns rejects the whole line.
                if (!TryParse(cells[2], out var t) || !TryParse(Cell(cells, 3), out var lo) || !TryParse(Cell(cells, 4), out var hi))
                {
                    issues.Add($"line {lineNumber}: '{cells[0]}' has a value that is not a number");
                    continue;
                }

                // Values are written only after all three cells parse, so a rejected line leaves
                // its row unchanged.
                row.target = t;
                row.min = lo;
                row.max = hi;
            }

            return issues;
        }

        private static string Cell(List<string> cells, int index) =>
            index < cells.Count ? cells[index] : "";

        /// <summary>
        /// Only commas and double quotes trigger quoting; an inner quote is doubled, so a"b becomes
        /// "a""b".
        /// </summary>
        private static string Quote(string s) =>
            s.IndexOfAny(new[] { ',', '"' }) < 0 ? s : "\"" + s.Replace("\"", "\"\"") + "\"";

        //Splits on commas, semicolons or tabs; double quotes group a cell and
        //a doubled quote inside them is a literal quote.
        private static List<string> SplitCsv(string line)
        {
            var cells = new List<string>();
            var cell = new StringBuilder();
            var inQuotes = false;
            for (var i = 0; i < line.Length; i++)
            {
                var ch = line[i];
                if (inQuotes)
                {
                    if (ch == '"' && i + 1 < line.Length && line[i + 1] == '"')
                    {
                        cell.Append('"');
                        i++;
                    }
                    else if (ch == '"')
                    {
                        inQuotes = false;
                    }
                    else
                    {
                        cell.Append(ch);
                    }
                }
                else if (ch == '"')
                {
                    inQuotes = true;
                }
                else if (ch == ',' || ch == ';' || ch == '\t')
                {
                    // Each cell is trimmed, so spaces around separators are not kept.
                    cells.Add(cell.ToString().Trim());
                    cell.Clear();
                }
                else
                {
                    cell.Append(ch);
                }
            }

            cells.Add(cell.ToString().Trim());
            return cells;
        }

        #endregion

        #region Save document

        public Dictionary<string, object> BuildDocument()
        {
            // The level is stored as a long so it reads back as a whole number.
            var doc = new Dictionary<string, object>
            {
                ["targetLevel"] = (long)targetLevel
            };

            var limits = new Dictionary<string, object>();
            foreach (var row in rows)
            {
                // A row with no target is left out entirely, including any limits it holds.
                if (row.target == null)
                {
                    continue;
                }

                // SetLeaf rebuilds the nested layout from the dotted path.
                SetLeaf(doc, row.path, Number(row.target.Value, row.isWholeNumber));
                if (row.min != null || row.max != null)
                {
                    var l = new Dictionary<string, object>();
                    if (row.min != null)
                    {
                        l["min"] = Number(row.min.Value, row.isWholeNumber);
                    }

                    if (row.max != null)
                    {
                        l["max"] = Number(row.max.Value, row.isWholeNumber);
                    }

                    // Limits are keyed by full path in one flat map, matching how the constructor
                    // reads them.
                    limits[row.path] = l;
                }
            }

            // The limits key is written only when at least one row has a limit.
            if (limits.Count > 0)
            {
                doc["limits"] = limits;
            }

            return doc;
        }

        public List<string> Validate()
        {
            var issues = new List<string>();
            foreach (var row in rows)
            {
                // BuildDocument drops such limits, so they are reported here instead of being lost
                // silently.
                if (row.target == null && (row.min != null || row.max != null))
                {
                    issues.Add($"'{row.path}' has a limit but no target value.");
                }
            }

            // The calculator checks the document exactly as it would be saved.
            issues.AddRange(GeneratedLevelCalculator.Validate(level10, BuildDocument()));
            return issues;
        }

        public GeneratedLevelResult Calculate(int level)
        {
            return GeneratedLevelCalculator.Calculate(level10, BuildDocument(), level);
        }

        public GeneratedLevelResult CalculateStored(int level)
        {
            // Returns null when there is no stored document to compare against.
            return stored == null ? null : GeneratedLevelCalculator.Calculate(level10, stored, level);
        }

        public static double? ValueAt(GeneratedLevelResult result, string path)
        {
            return result != null && TryGetLeaf(result.values, path, out var v) && IsNumber(v)
                ? Convert.ToDouble(v)
                : (double?)null;
        }

        #endregion

        #region Formatting

        public static string Format(double? value)
        {
            // At most three decimals with invariant culture, so 2.0 prints as 2 and 0.1235 as
            // 0.124.
            return value == null ? "" : value.Value.ToString("0.###", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Blank text succeeds with a null value, which callers treat as clearing a value; only
        /// non-blank text that is not a number fails.
        /// </summary>
        public static bool TryParse(string text, out double? value)
        {
            value = null;
            if (string.IsNullOrWhiteSpace(text))
            {
                return true;
            }

            if (!double.TryParse(
                text.Trim(),
                NumberStyles.Float,
                CultureInfo.InvariantCulture,
                out var v))
            {
                return false;
            }

            value = v;
            return true;
        }

        #endregion
        
        /// <summary>
        /// Snapshot taken by Capture; values holds three entries per row in row order.
        /// </summary>
        public sealed class State
        {
            public int targetLevel;
            public double?[] values;
        }
        #region Internals

        private void CollectRows(Dictionary<string, object> map, string prefix, bool isRoot)
        {
            foreach (var kv in map)
            {
                // The root level key is skipped; a nested key with the same name is still
                // collected.
                if (isRoot && kv.Key == LEVEL_KEY)
                {
                    continue;
                }

                var path = prefix + kv.Key;
                // Nested dictionaries are walked with a dotted prefix, so {"a": {"b": 1}} yields
                // the row "a.b".
                if (kv.Value is Dictionary<string, object> child)
                {
                    CollectRows(child, path + ".", false);
                }
                else if (IsNumber(kv.Value))
                {
                    rows.Add(new GenerationTargetRow
                    {
                        path = path,
                        level10 = Convert.ToDouble(kv.Value),
                        isWholeNumber = IsWholeNumber(kv.Value)
                    });
                }
            }
        }

        private static IEnumerable<string> CollectLeafPaths(
            Dictionary<string, object> map,
            string prefix,
            bool isRoot)
        {
            foreach (var kv in map)
            {
                // These root keys hold a document's bookkeeping rather than values.
                if (isRoot && (kv.Key == "targetLevel" || kv.Key == "limits" || kv.Key == "level"))
                {
                    continue;
                }

                var path = prefix + kv.Key;
                if (kv.Value is Dictionary<string, object> child)
                {
                    foreach (var p in CollectLeafPaths(child, path + ".", false))
                    {
                        yield return p;
                    }
                }
                else if (IsNumber(kv.Value))
                {
                    yield return path;
                }
            }
        }

        internal static bool TryGetLeaf(Dictionary<string, object> map, string path, out object value)
        {
            value = null;
            object node = map;
            foreach (var part in path.Split('.'))
            {
                // Fails when any segment is missing or an intermediate node is not a dictionary.
                if (!(node is Dictionary<string, object> d) || !d.TryGetValue(part, out node))
                {
                    return false;
                }
            }

            value = node;
            return true;
        }

        private static void SetLeaf(Dictionary<string, object> map, string path, object value)
        {
            var parts = path.Split('.');
            var node = map;
            for (var i = 0; i < parts.Length - 1; i++)
            {
                // A missing or non-dictionary intermediate node is replaced with a new dictionary.
                if (!node.TryGetValue(parts[i], out var child) || !(child is Dictionary<string, object> d))
                {
                    d = new Dictionary<string, object>();
                    node[parts[i]] = d;
                }

                node = d;
            }

            node[parts[parts.Length - 1]] = value;
        }

        private static object Number(double value, bool wholeNumber)
        {
            // Math.Round uses its default midpoint mode here, so 2.5 becomes 2 and 3.5 becomes 4.
            return wholeNumber ? (object)(long)Math.Round(value) : value;
        }

        internal static bool IsNumber(object value)
        {
            // Unsigned types such as uint and ulong, and sbyte, are not counted as numbers.
            return value is long || value is int || value is short || value is byte
                || value is double || value is float || value is decimal;
        }

        private static bool IsWholeNumber(object value)
        {
            // Integral values mark a row as whole-number, which turns on rounding when values are
            // derived and saving values as longs.
            return value is long || value is int || value is short || value is byte;
        }
        
        #endregion
    }
}
