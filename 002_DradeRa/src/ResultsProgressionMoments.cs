using System;

/// <summary>
/// Pure rules for the progression animation of the results screen.
/// </summary>
public static class ResultsProgressionMoments
{
    /// <summary>
    /// The recorded score for the highest unlocked level once the outcome applies:
    /// none for a newly unlocked level, the better of best and score when that level
    /// was the one played, otherwise the previous best.
    /// </summary>
    public static int BestAfter(TrainingProgressionOutcome outcome, int best, int score)
    {
        // A newly unlocked level has no recorded score yet, so its bar starts empty.
        if (outcome.UnlockedNewLevel)
        {
            return 0;
        }
        return outcome.completedLevel == outcome.previousHighestUnlockedLevel
            ? Math.Max(best, score)
            : best;
    }

    public static ResultsProgressionMoment Decide(
        LevelSelectorState before, LevelSelectorState after, ITrainingProgressionRankDecider decider)
    {
        // Checks run in priority order: an unlock outranks a score gain, which outranks a plain
        // move.
        if (after.highestUnlockedLevel > before.highestUnlockedLevel)
        {
            return RankChanged(before, after, decider)
                ? ResultsProgressionMoment.RankUp
                : ResultsProgressionMoment.LevelUnlock;
        }
        if (after.highestLevelScore > before.highestLevelScore)
        {
            return ResultsProgressionMoment.Progress;
        }
        if (after.selectedLevel != before.selectedLevel)
        {
            return ResultsProgressionMoment.Move;
        }
        return ResultsProgressionMoment.None;
    }

    private static bool RankChanged(
        LevelSelectorState before, LevelSelectorState after, ITrainingProgressionRankDecider decider)
    {
        // Rank ids are compared; null on both sides counts as unchanged.
        return decider.Decide(before.highestUnlockedLevel).currentRank?.id
            != decider.Decide(after.highestUnlockedLevel).currentRank?.id;
    }
}
