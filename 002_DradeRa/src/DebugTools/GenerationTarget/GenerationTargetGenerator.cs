using System;
using System.Collections.Generic;
using System.Linq;

namespace DebugTools.GenerationTarget
{
    public sealed class GenerationProposal
    {
        public GenerationTargetRow row;
        public GenerationTrend trend;
        public GenerationFlags flags;
        // Null whenever no base can be derived.
        public double? baseTarget;
        public double?[] levels;
        public List<int> invalidLevels = new List<int>();
    }

    public sealed class GenerationDonor
    {
        public string trainingKey;
        public string path;
        public double level10;
        public double target;
        public double? min;
        public double? max;
        public bool fromBatch;
    }

    public sealed class GenerationChoice
    {
        public double? target;
        public double? min;
        public double? max;
    }

    // Pure derivation for the Generation Target batch generator: no Unity, Firestore or
    // UI below.
    public static class GenerationTargetGenerator
    {
        public const double DEFAULT_MULTIPLIER = 2.0;
        public const int DEFAULT_TARGET_LEVEL = 20;

        public const int SURVIVAL_ANCHOR_LEVEL = 30;
        public const int SURVIVAL_ANCHOR_SCORES = 10;

        // 30's single score is too noisy to base the whole proposal on, so the first ten
        // survival scores are ranked and the median taken, a middle value a single
        // outlier cannot move.
        public static double? SurvivalAnchor(IEnumerable<int> rankedScores)
        {
            // Only the first ten scores in the given order are kept, then sorted. For example 4,
            // 9, 7 gives 7, and 2, 4, 6, 8 gives (4 + 6) / 2 = 5. An empty input gives null.
            var scores = rankedScores.Take(SURVIVAL_ANCHOR_SCORES).OrderBy(s => s).ToList();
            if (scores.Count == 0) return null;
            int mid = scores.Count / 2;
            return scores.Count % 2 == 1 ? scores[mid] : (scores[mid - 1] + scores[mid]) / 2.0;
        }

        // 30 scores more than 10 = rising; 30 scores less than 10 = falling.
        public static bool SurvivalAgrees(GenerationTrend trend, double level10, double survivalValue)
        {
            // A flat trend never agrees, whatever the survival value.
            return trend == GenerationTrend.Up ? survivalValue > level10
                 : trend == GenerationTrend.Down && survivalValue < level10;
        }

        // The 10 -> target ratio as a multiplier of at least 1. Null where the method keeps
        // its doubling convention (flat, zero, a sign flip) or the ratio disagrees with the
        // run's direction.
        public static double? ImpliedMultiplier(GenerationTrend trend, double level10, double target)
        {
            if (trend == GenerationTrend.Same || level10 == 0.0 || target == level10
                || Math.Sign(target) != Math.Sign(level10))
                return null;
            // Drops a target that moves against the trend, such as a rising run with a lower
            // target.
            if ((target > level10) != (trend == GenerationTrend.Up)) return null;
            double ratio = target / level10;
            // The ratio is folded to at least 1, so a falling run from 10 to 4 gives 0.4, reported
            // as 2.5, the same as a rising run from 4 to 10.
            return ratio > 1.0 ? ratio : 1.0 / ratio;
        }

        // Average difference per level from the first surviving level to the last.
        public static double? AverageStep(double?[] levels, out int firstLevel)
        {
            // The last slot holds level 10. When it is the only surviving value, first equals end
            // and the result is null.
            int first = Array.FindIndex(levels, v => v.HasValue);
            int end = levels.Length - 1;
            // firstLevel is 1-based and is 0 when no level survives.
            firstLevel = first + 1;
            if (first < 0 || first >= end || !levels[end].HasValue) return null;
            // For example, 2 at level 2 and 10 at level 10 give (10 - 2) / 8 = 1 per level.
            return (levels[end].Value - levels[first].Value) / (end - first);
        }

        // Same average, as a multiplier: feeds the compound alternative, which holds the
        // ratio between consecutive levels constant instead.
        public static double? AverageRatio(double?[] levels, out int firstLevel)
        {
            int first = Array.FindIndex(levels, v => v.HasValue);
            int end = levels.Length - 1;
            firstLevel = first + 1;
            // A zero or sign-changing pair has no real per-level root, so it gives null.
            if (first < 0 || first >= end || !levels[end].HasValue || levels[first].Value == 0.0
                || Math.Sign(levels[first].Value) != Math.Sign(levels[end].Value))
                return null;
            // For example, 2 at level 2 and 512 at level 10 give 256^(1/8) = 2 per level.
            return Math.Pow(levels[end].Value / levels[first].Value, 1.0 / (end - first));
        }

        // Extends the last level by the average step per level up to toLevel.
        public static double? LinearTrend(double?[] levels, int toLevel, bool wholeNumber)
        {
            double? step = AverageStep(levels, out _);
            if (step == null) return null;
            // The last slot is level 10, so the step count is toLevel - 10. For example, 10 with a
            // step of 1 up to level 20 gives 20.
            return Round(levels[levels.Length - 1].Value + step.Value * (toLevel - SURVIVAL_ANCHOR_SCORES), wholeNumber);
        }

        // Compounds the last level by the average ratio per level up to toLevel.
        public static double? CompoundTrend(double?[] levels, int toLevel, bool wholeNumber)
        {
            double? ratio = AverageRatio(levels, out _);
            if (ratio == null) return null;
            // For example, 512 with a ratio of 2 up to level 20 gives 512 * 2^10.
            return Round(levels[levels.Length - 1].Value *
                Math.Pow(ratio.Value, toLevel - SURVIVAL_ANCHOR_SCORES), wholeNumber);
        }

        // Projects one coordinate straight up the line through the known 10 value.
        public static double Project(double level10, double value, int fromLevel,
                                     int toLevel, bool wholeNumber)
        {
            // This is linear interpolation through (10, level10) and (fromLevel, value), evaluated
            // at toLevel. For example, level10 4, value 6 at level 12, toLevel 20 gives 4 + 2 * 10
            // / 2 = 14.
            return Round(level10 + (value - level10) * (toLevel - GenerationTargetGenerator.SURVIVAL_ANCHOR_SCORES)
                                 / (fromLevel - GenerationTargetGenerator.SURVIVAL_ANCHOR_SCORES), wholeNumber);
        }

        // Reads each row's levels 1-9 from the recorded levels, takes 10 from the row itself,
        // and proposes a base target, flagging invalid values and mixed-direction runs.
        public static List<GenerationProposal> Propose(IEnumerable<GenerationTargetRow> rows,
            IReadOnlyList<Dictionary<string, object>> levels, double multiplier)
        {
            var proposals = new List<GenerationProposal>();
            // Only levels 1-9 are read from the recorded data, since slot 9 is reserved for level
            // 10 from the row.
            int count = Math.Min(levels.Count, 9);
            foreach (var row in rows)
            {
                var values = new double?[SURVIVAL_ANCHOR_SCORES];
                var invalid = new List<int>();
                for (int i = 0; i < count; i++)
                {
                    // A missing level, a missing leaf or a non-number leaves the slot null. Such a
                    // slot is skipped, not flagged.
                    if (levels[i] == null || !GenerationTargetDraft.TryGetLeaf(levels[i], row.path, out object raw)
                        || !GenerationTargetDraft.IsNumber(raw)) continue;
                    double d = Convert.ToDouble(raw);
                    if (IsFinite(d)) values[i] = d;
                    else invalid.Add(i + 1);
                }
                if (!IsFinite(row.level10))
                {
                    // A non-finite level 10 ends the row with no trend or base target.
                    invalid.Add(SURVIVAL_ANCHOR_SCORES);
                    proposals.Add(new GenerationProposal { row = row, trend = GenerationTrend.Same,
                        flags = GenerationFlags.NotANumber, levels = values, invalidLevels = invalid });
                    continue;
                }
                values[values.Length - 1] = row.level10;
                // This never throws because slot 9 was just filled. If levels 1-9 are all empty,
                // floor is level 10 itself and the trend is Same.
                double floor = values.First(v => v.HasValue).Value;
                var trend = row.level10 > floor ? GenerationTrend.Up
                          : row.level10 < floor ? GenerationTrend.Down : GenerationTrend.Same;
                var baseTarget = BaseTarget(trend, row.level10, row.isWholeNumber, multiplier, out var flags);
                // The Mixed flag is added on top of any flag that BaseTarget set.
                if (DirectionChanges(values).Count > 0) flags |= GenerationFlags.Mixed;
                if (invalid.Count > 0) flags |= GenerationFlags.NotANumber;
                proposals.Add(new GenerationProposal { row = row, trend = trend, flags = flags,
                                                       baseTarget = baseTarget, levels = values,
                                                       invalidLevels = invalid });
            }
            return proposals;
        }

        // A flat run, a zero at 10 or rounding that cancels the change gives no base target.
        public static double? BaseTarget(GenerationTrend trend, double level10, bool wholeNumber,
                                         double multiplier, out GenerationFlags flags)
        {
            flags = GenerationFlags.None;
            if (trend == GenerationTrend.Same) return null;
            if (level10 == 0.0)
            {
                flags = GenerationFlags.ZeroAtLevel10;
                return null;
            }
            // Up means a larger value, so a negative level 10 is divided to move it toward zero.
            // With a multiplier of 2, Up turns 4 into 8 and -4 into -2, and Down turns 4 into 2
            // and -4 into -8.
            double target = Round((trend == GenerationTrend.Up) == level10 > 0.0
                           ? level10 * multiplier : level10 / multiplier, wholeNumber);
            // For example, a whole-number Down run from 1 gives 0.5, which rounds away from zero
            // back to 1.
            if (target == level10)
            {
                flags = GenerationFlags.RoundingCancelled;
                return null;
            }
            return target;
        }

        // Every row of a recorded run that has a finite stored target, as donors.
        public static List<GenerationDonor> Donors(string trainingKey,
            Dictionary<string, object> level10, Dictionary<string, object> infinite)
        {
            return new GenerationTargetDraft(level10, infinite).rows
                .Where(r => r.storedTarget.HasValue && IsFinite(r.level10) && IsFinite(r.storedTarget.Value))
                .Select(r => new GenerationDonor { trainingKey = trainingKey, path = r.path, level10 = r.level10,
                    target = r.storedTarget.Value, min = r.storedMin, max = r.storedMax }).ToList();
        }

        public static bool IsFinite(double value)
        {
            return !double.IsNaN(value) && !double.IsInfinity(value);
        }

        /// <summary>
        /// row.target must have a value, since .Value is read directly.
        /// </summary>
        public static GenerationDonor FromRow(string trainingKey, GenerationTargetRow row)
        {
            return new GenerationDonor { trainingKey = trainingKey, path = row.path, level10 = row.level10,
                target = row.target.Value, min = row.min, max = row.max, fromBatch = true };
        }

        // Every donor from other runs, split into same-path (preferred) and
        // same-leaf-name (the fallback).
        public static List<(GenerationDonor donor, bool samePath)> Matches(string trainingKey,
            GenerationTargetRow row, IEnumerable<GenerationDonor> pool)
        {
            string leaf = Leaf(row.path);
            // Donors from the row's own run are excluded.
            var others = pool.Where(d => d.trainingKey != trainingKey).ToList();
            // Same-path matches come first in the list, followed by leaf-name matches.
            return others.Where(d => d.path == row.path).Select(d => (d, true))
                .Concat(others.Where(d => d.path != row.path && Leaf(d.path) == leaf).Select(d => (d, false))).ToList();
        }

        // The donor's target and spread, scaled by the ratio of the two level-10 values.
        public static GenerationChoice Ratio(GenerationDonor donor, GenerationTargetRow row)
        {
            // A zero on either side leaves no usable ratio, so the result is null rather than a
            // choice.
            if (donor.level10 == 0.0 || row.level10 == 0.0) return null;
            double ratio = row.level10 / donor.level10;
            // A missing donor min or max stays null through the lifted multiplication.
            double? min = donor.min * ratio, max = donor.max * ratio;
            // For example, with a ratio of -2, the range [1, 3] becomes [-2, -6] and is swapped to
            // [-6, -2].
            if (ratio < 0.0) { double? t = min; min = max; max = t; }   // a negated range flips its ends
            return new GenerationChoice { target = Round(donor.target * ratio, row.isWholeNumber),
                                          min = Round(min, row.isWholeNumber), max = Round(max, row.isWholeNumber) };
        }

        // The whole donor outcome, for metrics whose value is not about the level's size.
        public static GenerationChoice Absolute(GenerationDonor donor, GenerationTargetRow row)
        {
            return new GenerationChoice { target = Round(donor.target, row.isWholeNumber),
                                          min = Round(donor.min, row.isWholeNumber),
                                          max = Round(donor.max, row.isWholeNumber) };
        }

        // The last segment of a dotted path: the metric's name.
        public static string Leaf(string path)
        {
            // A path without a dot is returned whole, since LastIndexOf gives -1.
            return path.Substring(path.LastIndexOf('.') + 1);
        }

        // Surviving levels only whose neighbours disagree on direction; an all-flat run
        // contains none, so a constant metric is never flagged.
        public static List<(int level, bool toHigher)> DirectionChanges(double?[] levels)
        {
            var changes = new List<(int, bool)>();
            int direction = 0, last = -1;
            for (int i = 0; i < levels.Length; i++)
            {
                if (!levels[i].HasValue) continue;
                if (last >= 0)
                {
                    // Flat steps keep the previous direction, so a plateau between two rises is
                    // not a change.
                    int sign = Math.Sign(levels[i].Value - levels[last].Value);
                    if (sign != 0 && direction != 0 && sign != direction)
                        changes.Add((last + 1, direction > 0));
                    if (sign != 0) direction = sign;
                }
                last = i;
            }
            return changes;
        }

        /// <summary>
        /// Midpoints round away from zero, so 2.5 becomes 3 and -2.5 becomes -3, not the default
        /// banker's rounding.
        /// </summary>
        static double Round(double value, bool wholeNumber) { return wholeNumber ? Math.Round(value, MidpointRounding.AwayFromZero) : value; }
        static double? Round(double? value, bool wholeNumber)
        {
            return value.HasValue ? (double?)Round(value.Value, wholeNumber) : null;
        }
    }
}
