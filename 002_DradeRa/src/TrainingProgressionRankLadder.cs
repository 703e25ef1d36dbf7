using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pure decision layer for the training progression ladder. Given an ordered list of
/// ranks and the player's highest unlocked level it names the current rank, the next
/// rank, the next-rank level and the progress between them.
///
/// No state, no time input, no UI. The ladder is keyed off highest unlocked level
/// (never a selected level), so dropping a level cannot demote the rank.
/// </summary>
public static class TrainingProgressionRankLadder
{
    /// <summary>
    /// Decides the ladder position for a highest-unlocked level.
    /// </summary>
    public static TrainingProgressionRankDecision Decide(
        IReadOnlyList<TrainingProgressionRank> ranks,
        int highestUnlockedLevel)
    {
        // An empty or null ladder gives no ranks and progress 0.
        if (ranks == null || ranks.Count == 0)
        {
            return new TrainingProgressionRankDecision(null, null, 0, 0f);
        }

        // Rank 0 is current even when the level is below its start; the scan stops at the first
        // rank not yet reached, so it relies on ascending start levels.
        int currentIndex = 0;
        for (int index = 1; index < ranks.Count; index++)
        {
            if (ranks[index].startLevel <= highestUnlockedLevel)
            {
                currentIndex = index;
            }
            else
            {
                break;
            }
        }

        var currentRank = ranks[currentIndex];
        if (currentIndex == ranks.Count - 1)
        {
            return new TrainingProgressionRankDecision(currentRank, null, 0, 1f);
        }

        var nextRank = ranks[currentIndex + 1];
        int span = nextRank.startLevel - currentRank.startLevel;
        // Starts 1 and 4 with highest 2 give 1/3; a span of zero or less, from bad ordering, gives
        // full progress.
        float progress = span <= 0
            ? 1f
            : Mathf.Clamp01((highestUnlockedLevel - currentRank.startLevel) / (float)span);

        return new TrainingProgressionRankDecision(currentRank, nextRank, nextRank.startLevel, progress);
    }

    /// <summary>
    /// Returns the rank that starts exactly at <paramref name="level"/> (the first
    /// rank excluded), or null if that level grants no rank.
    /// </summary>
    public static TrainingProgressionRank RankGrantedAt(
        IReadOnlyList<TrainingProgressionRank> ranks,
        int level)
    {
        if (ranks == null)
        {
            return null;
        }

        // Index 0 is skipped because the first rank is held from the start and is never "granted".
        for (int index = 1; index < ranks.Count; index++)
        {
            if (ranks[index].startLevel == level)
            {
                return ranks[index];
            }
        }

        return null;
    }

    /// <summary>
    /// Validation helpers for content assets. Returns human-readable problems; empty
    /// when the ladder is well formed. First rank must start at level 1, ids must be
    /// non-empty and unique, and start levels must strictly ascend.
    /// </summary>
    public static List<string> Validate(IReadOnlyList<TrainingProgressionRank> ranks)
    {
        var problems = new List<string>();
        if (ranks == null || ranks.Count == 0)
        {
            problems.Add("No ranks defined.");
            return problems;
        }

        if (ranks[0].startLevel != TrainingConfigData.DEFAULT_LEVEL)
        {
            problems.Add($"First rank must start at level {TrainingConfigData.DEFAULT_LEVEL}.");
        }

        var seenIds = new HashSet<string>();
        for (int index = 0; index < ranks.Count; index++)
        {
            string id = ranks[index].id;
            if (string.IsNullOrEmpty(id))
            {
                problems.Add($"Rank at index {index} has no id.");
            }
            else if (!seenIds.Add(id))
            {
                problems.Add($"Duplicate rank id '{id}'.");
            }

            // An equal start level also counts as a problem, since a rank with the same start
            // could never be reached by Decide.
            if (index > 0 && ranks[index].startLevel <= ranks[index - 1].startLevel)
            {
                problems.Add(
                    $"Rank '{ranks[index].id}' starts at {ranks[index].startLevel}, not above the previous rank ({ranks[index - 1].startLevel}).");
            }
        }

        return problems;
    }
}
