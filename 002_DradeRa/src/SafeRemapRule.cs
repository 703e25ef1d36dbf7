using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// The new highest level whose values are not harder anywhere than the ones
/// of the old highest level.
///
/// Each level is checked against the old highest from the old highest down:
/// a generated level against the generated value computed from level 10 and
/// the infinite curve, an authored level against its stored values. The first
/// level that is not harder anywhere is the new maximum; L1 is the floor.
///
/// Ties pass: a difference within the tolerance does not count as harder.
/// </summary>
public class SafeRemapRule : IRelevelRemapRule
{
    public string Name => "Safe (round down)";

    /// <summary>Floats are not reproducible to the last bit.</summary>
    private const double TOLERANCE = 1e-9;

    /// <summary>Not a difficulty knob: stays at every level.</summary>
    private const string LEVEL_FIELD = "level";

    /// <summary>
    /// Cached per config and level for the rule's lifetime; a config changed after first use keeps
    /// its old values here.
    /// </summary>
    private readonly Dictionary<(RelevelTrainingConfig, int), Dictionary<string, double>> _values
        = new Dictionary<(RelevelTrainingConfig, int), Dictionary<string, double>>();

    private readonly Dictionary<RelevelTrainingConfig, Dictionary<string, int>> _directions
        = new Dictionary<RelevelTrainingConfig, Dictionary<string, int>>();

    public int Remap(RelevelDeployContext context, RelevelTraining training, RelevelTrainingConfig oldConfig,
        RelevelTrainingConfig newConfig, int oldHighest, List<RelevelNote> explanation)
    {
        if (oldConfig == null || newConfig == null)
        {
            explanation.Add(new RelevelNote { text = "The training is missing on one side: kept." });
            return oldHighest;
        }

        // Everything is measured against the old highest level, not against each level's old
        // counterpart.
        Dictionary<string, double> beaten = Values(oldConfig, oldHighest);
        Dictionary<string, int> directions = Directions(newConfig);
        // With nothing beaten, FirstHarder finds nothing, so the loop keeps oldHighest unchanged.
        if (beaten.Count == 0)
        {
            explanation.Add(new RelevelNote
            {
                text = $"Old L{oldHighest} has no numeric values (missing level doc, or level 10 / infinite for generated levels): nothing to compare against.",
            });
        }

        // New fields at the old highest that the old one lacks are skipped by FirstHarder, so they
        // are listed here as unchecked.
        List<string> unchecked_ = Values(newConfig, oldHighest).Keys.Where(path =>
            !beaten.ContainsKey(path) && !context.IsSkippedInRemap(path)).ToList();
        if (unchecked_.Count > 0)
        {
            explanation.Add(new RelevelNote
            {
                text = "Not compared, new entries: " + string.Join(", ", unchecked_.Take(5))
                    + (unchecked_.Count > 5 ? $" and {unchecked_.Count - 5} more" : ""),
            });
        }

        // Walks down from the old highest; level 1 is never checked and is the fallback.
        for (int level = oldHighest; level > 1; level--)
        {
            Dictionary<string, double> candidate = Values(newConfig, level);
            RelevelNote harder = FirstHarder(context, candidate, beaten, directions);
            // A candidate with no values also passes, since every field is skipped.
            if (harder == null)
            {
                explanation.Add(candidate.Count == 0
                    ? new RelevelNote { text = $"New L{level} has no numeric values: nothing to compare, kept." }
                    : new RelevelNote { text = $"New L{level}: nothing harder than old L{oldHighest} → new highest." });
                return level;
            }

            harder.text = $"New L{level} rejected: {harder.text}";
            explanation.Add(harder);
        }

        explanation.Add(new RelevelNote { text = "L1 is the floor." });
        return 1;
    }

    private static RelevelNote FirstHarder(RelevelDeployContext context, Dictionary<string, double> candidate,
        Dictionary<string, double> beaten, Dictionary<string, int> directions)
    {
        // Only fields with a direction are compared; fields flat across the levels can never
        // reject a level.
        foreach (KeyValuePair<string, int> direction in directions)
        {
            if (context.IsSkippedInRemap(direction.Key)) continue;
            if (!candidate.TryGetValue(direction.Key, out double harder)) continue;
            if (!beaten.TryGetValue(direction.Key, out double easier)) continue;

            // Direction +1: a larger candidate is harder; -1: a smaller one is. Example, +1,
            // beaten 3.0, candidate 3.5: 0.5 > tolerance, rejected.
            if (direction.Value * (harder - easier) > TOLERANCE)
            {
                string beats = direction.Value > 0 ? ">" : "<";
                string way = direction.Value > 0 ? "higher" : "lower";
                return new RelevelNote
                {
                    text = direction.Key + " = " + RelevelConfigComparer.Format(harder)
                        + " " + beats + " beaten " + RelevelConfigComparer.Format(easier) + " (" + way + " is harder)",
                    path = direction.Key,
                };
            }
        }
        return null;
    }

    /// <summary>
    /// Which way each field gets harder, keyed by path: the sign of the
    /// difference between its value at L10 and at the lowest level that
    /// carries it. Fields that do not change over the levels have no direction.
    /// </summary>
    private Dictionary<string, int> Directions(RelevelTrainingConfig config)
    {
        // Cached per config, so the L1..L10 scan runs once.
        if (_directions.TryGetValue(config, out Dictionary<string, int> cached)) return cached;

        Dictionary<string, int> result = new Dictionary<string, int>();
        foreach (KeyValuePair<string, double> field in Values(config, 10))
        {
            // The lowest level that carries the field.
            double? below = null;
            // Searches upward from L1 for the first level holding the field; a field only at L10
            // gets no direction.
            for (int level = 1; level < 10; level++)
            {
                if (Values(config, level).TryGetValue(field.Key, out double value))
                {
                    below = value;
                    break;
                }
            }

            // Example: L1 = 2, L10 = 8 gives +1; L1 = 0.5, L10 = 0.2 gives -1.
            if (below.HasValue && Math.Abs(field.Value - below.Value) > TOLERANCE)
            {
                result[field.Key] = Math.Sign(field.Value - below.Value);
            }
        }

        _directions[config] = result;
        return result;
    }

    /// <summary>
    /// The numeric values of one level of the config, flattened by path.
    /// A generated level exists only in formula form, so it is computed from
    /// level 10 and the infinite curve; anything that cannot be computed counts
    /// as absent.
    /// </summary>
    private Dictionary<string, double> Values(RelevelTrainingConfig config, int level)
    {
        if (_values.TryGetValue((config, level), out Dictionary<string, double> cached)) return cached;

        // Generated levels are computed; a missing authored document yields null and so no values.
        Dictionary<string, object> document = GeneratedLevelCalculator.IsGeneratedLevel(level)
            ? GeneratedLevel(config, level)
            : config.GetLevel(level);

        Dictionary<string, double> values = new Dictionary<string, double>();
        foreach (KeyValuePair<string, object> field in RelevelConfigComparer.Flatten(document))
        {
            // The level number itself rises with the level and would otherwise look harder
            // everywhere.
            if (field.Key == LEVEL_FIELD) continue;
            if (!RelevelConfigComparer.IsNumber(field.Value)) continue;
            values[field.Key] = Convert.ToDouble(field.Value, CultureInfo.InvariantCulture);
        }

        _values[(config, level)] = values;
        return values;
    }

    private static Dictionary<string, object> GeneratedLevel(RelevelTrainingConfig config, int level)
    {
        Dictionary<string, object> topAuthored = config.GetLevel(10);
        // Without L10 or the curve the generated level has no values and counts as absent.
        if (topAuthored == null || config.Infinite == null) return null;
        return GeneratedLevelCalculator.Calculate(topAuthored, config.Infinite, level).values;
    }
}
