/*
 * Checks two level documents and computes any level past the authored ones from them, with a
 * report of when each value first reaches zero or a configured limit. Validate and Calculate both
 * go through Collect, which walks the 'infinite' document against level 10, pairs numeric leaves
 * into GrowingValue records keyed by dotted path and attaches optional limits. Errors gather in
 * one list instead of stopping at the first. Calculate then rebuilds the level 10 map with Build,
 * putting Evaluate's result in place of each growing leaf and copying the rest, and finds the
 * report levels with FirstLevel.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The levels past <see cref="LAST_AUTHORED_LEVEL"/> are not authored: they are computed from the
/// documents `level10` (last authored level) and `infinite`.
///
/// Every numeric leaf value the two documents share grows on a straight line through its value in
/// `level10` at level 10 and its value in `infinite` at `infinite.targetLevel`:
///   value(level) = start + (target - start) * (level - 10) / (targetLevel - 10)
/// The line continues past `targetLevel`; without a configured limit a value stops at 0 instead of
/// changing sign. Every value in `infinite` must also be in `level10`.
/// It has no Unity or Firebase dependency.
/// </summary>
public static class GeneratedLevelCalculator
{
    public const int LAST_AUTHORED_LEVEL = 10;
    public const string INFINITE_DOCUMENT_ID = "infinite";
    public const string TARGET_LEVEL_KEY = "targetLevel";
    public const string LIMITS_KEY = "limits";
    public const string LIMIT_MIN_KEY = "min";
    public const string LIMIT_MAX_KEY = "max";
    /// <summary>
    /// Root key skipped by CollectGrowing and overwritten with the requested level in the built
    /// map.
    /// </summary>
    const string LEVEL_KEY = "level";
    /// <summary>Highest level the report search looks at.</summary>
    const int REPORT_SEARCH_MAX_LEVEL = 1000000;

    /// <summary>A leaf value both documents agree on, growing linearly between the two.</summary>
    sealed class GrowingValue
    {
        /// <summary>
        /// Dotted path from the root, such as 'enemy.speed'; it is also the key in the growing
        /// dictionary and in the limits map.
        /// </summary>
        public string path;
        public double start;
        public double target;
        /// <summary>
        /// True only when both documents hold an integer type; 1 in one and 1.0 in the other make a
        /// decimal value.
        /// </summary>
        public bool isWholeNumber;
        /// <summary>
        /// Set only from the 'limits' map; null means no configured bound on that side.
        /// </summary>
        public double? min;
        public double? max;
    }

    /// <summary>
    /// One level's computed value plus the two flags FirstLevel searches on.
    /// </summary>
    struct Evaluation
    {
        public double value;
        /// <summary>
        /// True when the value ended at 0 with no configured limit on that side of zero.
        /// </summary>
        public bool zeroFloored;
        public bool heldByLimit;
    }

    public static bool IsGeneratedLevel(int level) => level > LAST_AUTHORED_LEVEL;

    /// <summary>The configuration problems of the two documents, in no particular order.</summary>
    public static List<string> Validate(Dictionary<string, object> level10, Dictionary<string, object> infinite)
    {
        var errors = new List<string>();
        // Only the error list is kept; the growing values and limits are dropped.
        Collect(level10, infinite, errors, out _, out _);
        return errors;
    }

    /// <summary>
    /// Computes one generated level. <paramref name="level"/> must be above <see cref="LAST_AUTHORED_LEVEL"/>.
    /// Throws <see cref="GeneratedLevelConfigException"/> when any value cannot be computed.
    /// </summary>
    public static GeneratedLevelResult Calculate(
        Dictionary<string, object> level10,
        Dictionary<string, object> infinite,
        int level
    )
    {
        var errors = new List<string>();
        // Added before Collect so a wrong level and configuration errors are reported together in
        // one exception.
        if (!IsGeneratedLevel(level))
            errors.Add($"Level {level} is authored, not generated (generated levels start at {LAST_AUTHORED_LEVEL + 1}).");

        // The limits map is not needed here because ApplyLimit has already copied the bounds into
        // each GrowingValue.
        var growing = Collect(level10, infinite, errors, out int targetLevel, out _);
        if (errors.Count > 0)
            throw new GeneratedLevelConfigException(errors);

        var values = Build(level10, "", growing, targetLevel, level);
        // Build copies level 10's own 'level' entry because CollectGrowing skips it, so it is
        // replaced here, as a long like the other integers.
        values[LEVEL_KEY] = (long)level;
        // Each report runs two level searches besides the evaluation at the requested level.
        var reports = growing.Values.Select(g =>
        {
            var atRequestedLevel = Evaluate(g, targetLevel, level);
            return new GeneratedValueReport
            {
                path = g.path,
                isWholeNumber = g.isWholeNumber,
                zeroFloorLevel = FirstLevel(g, targetLevel, e => e.zeroFloored),
                limitHoldLevel = FirstLevel(g, targetLevel, e => e.heldByLimit),
                zeroFlooredAtRequestedLevel = atRequestedLevel.zeroFloored,
                heldByLimitAtRequestedLevel = atRequestedLevel.heldByLimit,
            };
        }).ToList();

        return new GeneratedLevelResult { level = level, values = values, reports = reports };
    }

    /// <summary>
    /// Collects the growing values of the two documents: nested maps, integers as <see cref="long"/>,
    /// decimals as <see cref="double"/>.
    /// </summary>
    static Dictionary<string, GrowingValue> Collect(
        Dictionary<string, object> level10,
        Dictionary<string, object> infinite,
        List<string> errors,
        out int targetLevel,
        out Dictionary<string, object> limits
    )
    {
        var growing = new Dictionary<string, GrowingValue>();
        // Stays 0 when the target level is missing or invalid; Calculate throws before using it.
        targetLevel = 0;
        limits = null;

        if (level10 == null)
            errors.Add($"Level {LAST_AUTHORED_LEVEL} document is missing.");
        if (infinite == null)
            errors.Add($"'{INFINITE_DOCUMENT_ID}' document is missing.");
        // Returns early so neither document is read when either is missing.
        if (level10 == null || infinite == null)
            return growing;

        // Only integer types pass, so a target level stored as the double 25.0 is rejected.
        if (!infinite.TryGetValue(TARGET_LEVEL_KEY, out object rawTargetLevel) || !IsWholeNumber(rawTargetLevel))
            errors.Add($"'{TARGET_LEVEL_KEY}' is missing or not a whole number.");
        else if ((targetLevel = (int)Convert.ToInt64(rawTargetLevel)) <= LAST_AUTHORED_LEVEL)
            errors.Add($"'{TARGET_LEVEL_KEY}' must be above {LAST_AUTHORED_LEVEL} (is {targetLevel}).");

        if (infinite.TryGetValue(LIMITS_KEY, out object rawLimits))
        {
            limits = rawLimits as Dictionary<string, object>;
            // A non-map limits entry leaves limits null, so no bounds are applied.
            if (limits == null)
                errors.Add($"'{LIMITS_KEY}' must be a map.");
        }

        // isRoot is true only here, so a nested key named 'limits' or 'targetLevel' is treated as
        // ordinary data.
        CollectGrowing(level10, infinite, "", growing, errors, isRoot: true);

        // Limits run after every growing value is collected because ApplyLimit looks their paths
        // up in growing.
        if (limits != null)
        {
            foreach (var limit in limits)
                ApplyLimit(limit.Key, limit.Value, growing, errors);
        }

        return growing;
    }

    static void CollectGrowing(
        Dictionary<string, object> start,
        Dictionary<string, object> target,
        string prefix,
        Dictionary<string, GrowingValue> growing,
        List<string> errors,
        bool isRoot
    )
    {
        foreach (var entry in target)
        {
            if (isRoot && (entry.Key == TARGET_LEVEL_KEY || entry.Key == LIMITS_KEY || entry.Key == LEVEL_KEY))
                continue;

            string path = prefix + entry.Key;
            // Keys present only in level 10 are not errors; Build copies them unchanged.
            if (!start.TryGetValue(entry.Key, out object startValue))
            {
                errors.Add($"'{path}' is in '{INFINITE_DOCUMENT_ID}' but not in level {LAST_AUTHORED_LEVEL}.");
                continue;
            }

            // Two maps recurse with a dotted prefix; a map facing a non-map falls through to the
            // type error below.
            if (startValue is Dictionary<string, object> startMap && entry.Value is Dictionary<string, object> targetMap)
            {
                CollectGrowing(startMap, targetMap, path + ".", growing, errors, isRoot: false);
                continue;
            }

            bool startIsNumber = IsNumber(startValue);
            bool targetIsNumber = IsNumber(entry.Value);

            if (startIsNumber && targetIsNumber)
            {
                // Two paths can collide only through keys containing dots, such as a root key
                // 'a.b' and a key 'b' inside map 'a'.
                if (growing.ContainsKey(path))
                {
                    errors.Add($"'{path}' resolves to more than one value.");
                    continue;
                }
                growing[path] = new GrowingValue
                {
                    path = path,
                    start = Convert.ToDouble(startValue),
                    target = Convert.ToDouble(entry.Value),
                    isWholeNumber = IsWholeNumber(startValue) && IsWholeNumber(entry.Value),
                };
                continue;
            }

            // Pairs of strings, lists, booleans or nulls are not errors and are not grown; Build
            // copies the level 10 value. Only a number or map facing a different type is reported.
            if (startIsNumber || targetIsNumber ||
                startValue is Dictionary<string, object> || entry.Value is Dictionary<string, object>)
            {
                errors.Add(
                    $"'{path}' has a different type in level {LAST_AUTHORED_LEVEL} ({TypeName(startValue)}) and '{INFINITE_DOCUMENT_ID}' ({TypeName(entry.Value)})."
                );
            }
        }
    }

    static void ApplyLimit(string path, object limitObj, Dictionary<string, GrowingValue> growing, List<string> errors)
    {
        // A limit must name the exact dotted path of a numeric leaf; a path to a map or missing
        // key is an error.
        if (!growing.TryGetValue(path, out GrowingValue limited))
        {
            errors.Add($"Limit '{path}' does not match a growing value.");
            return;
        }
        if (!(limitObj is Dictionary<string, object> limit))
        {
            errors.Add($"Limit '{path}' must be a map with '{LIMIT_MIN_KEY}' and/or '{LIMIT_MAX_KEY}'.");
            return;
        }

        // Both bounds are read even when the first fails, so both problems are reported.
        limited.min = ReadBound(path, limit, LIMIT_MIN_KEY, limited.isWholeNumber, errors);
        limited.max = ReadBound(path, limit, LIMIT_MAX_KEY, limited.isWholeNumber, errors);
        if (limited.min == null && limited.max == null)
            errors.Add($"Limit '{path}' has neither '{LIMIT_MIN_KEY}' nor '{LIMIT_MAX_KEY}'.");
        // Comparing the two nullable values is only reached when both are set.
        if (limited.min != null && limited.max != null && limited.min > limited.max)
            errors.Add($"Limit '{path}' has {LIMIT_MIN_KEY} {limited.min} above {LIMIT_MAX_KEY} {limited.max}.");
    }

    static double? ReadBound(string path, Dictionary<string, object> limit, string key, bool wholeNumber, List<string> errors)
    {
        if (!limit.TryGetValue(key, out object raw))
            return null;
        if (!IsNumber(raw))
        {
            errors.Add($"Limit '{path}.{key}' is not a number.");
            return null;
        }
        double value = Convert.ToDouble(raw);
        // A whole-number limit may be stored as a double without a fraction, so 3.0 passes and 3.5
        // does not.
        if (wholeNumber && Math.Floor(value) != value)
        {
            errors.Add($"Limit '{path}.{key}' must be a whole number because '{path}' is a whole number.");
            return null;
        }
        return value;
    }

    static Evaluation Evaluate(GrowingValue g, int targetLevel, int level)
    {
        // Rounded to 9 decimals first so whole-number values are not thrown off by floating-point
        // error; whole numbers then round halves away from zero.
        double value = g.start + (g.target - g.start) * (level - LAST_AUTHORED_LEVEL) / (targetLevel - LAST_AUTHORED_LEVEL);
        value = Math.Round(value, 9);
        if (g.isWholeNumber)
            value = Math.Round(value, MidpointRounding.AwayFromZero);

        // Without a configured limit, growth stops at 0 so the value never changes sign.
        double? min = g.min ?? (g.start > 0 ? 0 : (double?)null);
        double? max = g.max ?? (g.start < 0 ? 0 : (double?)null);

        // With a configured limit on the side of zero, reaching 0 is not reported as flooring.
        bool zeroFloored = g.start > 0 ? g.min != null : g.max != null;
        var evaluation = new Evaluation();
        // Example: start 100, target 40, targetLevel 20 gives 70 at level 15 and -20 at level 30.
        // With no min the -20 is held at 0 and flagged zero-floored; with min 10 it is held at 10
        // and flagged held by limit. Reaching a configured bound exactly also counts as held.
        if (min != null && value <= min)
        {
            if (g.min != null) evaluation.heldByLimit = true;
            value = min.Value;
        }
        else if (max != null && value >= max)
        {
            if (g.max != null) evaluation.heldByLimit = true;
            value = max.Value;
        }

        // Reaching 0 exactly counts as floored too: start 100, target 0, targetLevel 20 flags
        // level 20.
        evaluation.zeroFloored = g.start != 0 && !zeroFloored && value == 0;
        evaluation.value = value;
        return evaluation;
    }

    /// <summary>First level (<see cref="LAST_AUTHORED_LEVEL"/> + 1 or later) where <paramref name="predicate"/> holds.</summary>
    static int? FirstLevel(GrowingValue g, int targetLevel, Func<Evaluation, bool> predicate)
    {
        // The search relies on the predicate staying true once it turns true, as it does for a
        // straight line clamped at a bound.
        int previous = LAST_AUTHORED_LEVEL + 1;
        if (predicate(Evaluate(g, targetLevel, previous)))
            return previous;

        // Doubles the level (11, 22, 44, ...) until the predicate holds; then previous is the last
        // false level and upper a true one. Example: first true at 30 gives the range 22 to 44.
        int upper = previous;
        while (!predicate(Evaluate(g, targetLevel, upper)))
        {
            if (upper >= REPORT_SEARCH_MAX_LEVEL)
                return null;

            previous = upper;
            // Multiplying as long avoids int overflow; the cap keeps the last probe at the search
            // limit, after which null is returned.
            upper = (int)Math.Min((long)upper * 2, REPORT_SEARCH_MAX_LEVEL);
        }

        // Binary search keeps previous false and upper true, so upper ends on the first true
        // level.
        while (upper - previous > 1)
        {
            int middle = previous + (upper - previous) / 2;
            if (predicate(Evaluate(g, targetLevel, middle)))
                upper = middle;
            else
                previous = middle;
        }

        return upper;
    }

    static Dictionary<string, object> Build(
        Dictionary<string, object> source,
        string prefix,
        Dictionary<string, GrowingValue> growing,
        int targetLevel,
        int level
    )
    {
        // Walks level 10 rather than 'infinite', so the output has level 10's keys and nesting.
        var result = new Dictionary<string, object>(source.Count);
        foreach (var entry in source)
        {
            string path = prefix + entry.Key;
            if (growing.TryGetValue(path, out GrowingValue g))
            {
                double value = Evaluate(g, targetLevel, level).value;
                // Whole numbers are stored as long and others as double; ClampToLong keeps huge
                // values at the long limits instead of relying on an out-of-range cast.
                result[entry.Key] = g.isWholeNumber ? (object)ClampToLong(value) : value;
            }
            else if (entry.Value is Dictionary<string, object> map)
            {
                result[entry.Key] = Build(map, path + ".", growing, targetLevel, level);
            }
            else
            {
                // Copied so the result shares no nested map or list with the level 10 document.
                result[entry.Key] = DeepCopy(entry.Value);
            }
        }
        return result;
    }

    static object DeepCopy(object value)
    {
        // Only Dictionary<string, object> and List<object> are copied; any other value is returned
        // as the same object.
        if (value is Dictionary<string, object> map)
            return map.ToDictionary(p => p.Key, p => DeepCopy(p.Value));
        if (value is List<object> list)
            return list.Select(DeepCopy).ToList();
        return value;
    }

    static long ClampToLong(double value)
    {
        // long.MaxValue as a double rounds up to 2^63, so >= also catches that exact value.
        if (value >= long.MaxValue)
            return long.MaxValue;
        if (value <= long.MinValue)
            return long.MinValue;
        return (long)value;
    }

    static bool IsNumber(object value)
    {
        // Other numeric types such as uint or ulong count as non-numbers, so they are copied
        // rather than grown.
        return value is long || value is int || value is short || value is byte ||
               value is double || value is float || value is decimal;
    }

    /// <summary>True for integer values.</summary>
    static bool IsWholeNumber(object value)
    {
        // Decided by runtime type, not by value, so 2.0 as a double is not a whole number.
        return value is long || value is int || value is short || value is byte;
    }

    static string TypeName(object value)
    {
        return value == null ? "null" : value.GetType().Name;
    }
}
