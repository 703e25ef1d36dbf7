using System;
using UnityEngine;

/// <summary>
/// Pure, static training progression rules.
///
/// Score drives a one-step-per-finish level decision:
///   - score &gt;= LEVEL_UP_SCORE   -> +1 level
///   - score &lt;  LEVEL_DOWN_SCORE -> -1 level
///   - otherwise                 -> no change
///
/// The selected level never drops below 1, and the highest unlocked level is
/// max(current highest, selected level, new level).
/// </summary>
public static class TrainingProgression
{
    // Score boundaries that drive the level-up/down decision: a score in
    // [LEVEL_DOWN_SCORE, LEVEL_UP_SCORE) keeps the level.
    public const int LEVEL_UP_SCORE = 80;
    public const int LEVEL_DOWN_SCORE = 30;

    /// <summary>
    /// Level-testing only: permission 99 lets a tester pick any level from the
    /// level selector.
    /// </summary>
    public static bool CanForceLevels => PlayerDB.userData is not null && PlayerDB.userData.permission == 99;

    /// <summary>
    /// True for trainings whose level drives progression: non-survival trainings
    /// with levels, started by the user or from the weekly routine.
    /// </summary>
    public static bool AppliesTo(TrainingConfigData trainingData)
    {
        if (!trainingData.trainingTitle.HasLevels || EasingUtil.IsSurvival(trainingData.trainingTitle.trainingKey))
        {
            return false;
        }

        TrainingSource source = trainingData.trainingSource;
        return source == TrainingSource.UserSelected
               || source == TrainingSource.WeeklyRoutine;
    }

    /// <summary>
    /// Scores are read against the thresholds: 80 or more gives +1, below 30 gives -1, e.g. 55
    /// keeps the level.
    /// </summary>
    public static TrainingProgressionOutcome Evaluate(int score, int completedLevel, int highestUnlockedLevel)
    {
        int delta = 0;
        if (score >= LEVEL_UP_SCORE) delta = 1;
        else if (score < LEVEL_DOWN_SCORE) delta = -1;

        // The completed level is also the starting point, so the step is measured from what was
        // just played.
        return Step(completedLevel, completedLevel, highestUnlockedLevel, delta);
    }

    /// <summary>
    /// Moves from <paramref name="selectedLevel"/> by <paramref name="delta"/>,
    /// never below level 1. <paramref name="completedLevel"/> is the level just
    /// played (carried for flags/messaging). Pure.
    /// </summary>
    public static TrainingProgressionOutcome Step(int completedLevel, int selectedLevel, int highestUnlockedLevel, int delta)
    {
        // The selected level is counted as unlocked even if the given ceiling is lower, so
        // previousHighestUnlockedLevel may be above the value passed in.
        int effectiveHighestUnlockedLevel = Math.Max(highestUnlockedLevel, selectedLevel);
        // Level 1 with a score below 30 stays at 1.
        int newSelectedLevel = Mathf.Max(1, selectedLevel + delta);
        int newHighestUnlockedLevel = Math.Max(effectiveHighestUnlockedLevel, newSelectedLevel);

        return new TrainingProgressionOutcome(
            completedLevel,
            selectedLevel,
            newSelectedLevel,
            effectiveHighestUnlockedLevel,
            newHighestUnlockedLevel);
    }
}
