/// <summary>
/// Immutable result of a training progression evaluation. Computed once and
/// consumed both by the persist step and the results display so they agree on
/// whether a level change actually happened.
///
/// <see cref="newHighestUnlockedLevel"/> is the highest level unlocked after the
/// step. Level-changed and new-highest-unlocked are tracked separately so level
/// demotions do not lose the highest unlock history.
/// </summary>
public readonly struct TrainingProgressionOutcome
{
    /// <summary>Level that was just completed.</summary>
    public readonly int completedLevel;

    /// <summary>Selected level before this step.</summary>
    public readonly int previousSelectedLevel;

    /// <summary>Newly selected/current level after this step.</summary>
    public readonly int newSelectedLevel;

    /// <summary>Highest unlocked level before this step.</summary>
    public readonly int previousHighestUnlockedLevel;

    /// <summary>Highest unlocked level after this step.</summary>
    public readonly int newHighestUnlockedLevel;

    public TrainingProgressionOutcome(
        int completedLevel,
        int previousSelectedLevel,
        int newSelectedLevel,
        int previousHighestUnlockedLevel,
        int newHighestUnlockedLevel)
    {
        this.completedLevel = completedLevel;
        this.previousSelectedLevel = previousSelectedLevel;
        this.newSelectedLevel = newSelectedLevel;
        this.previousHighestUnlockedLevel = previousHighestUnlockedLevel;
        this.newHighestUnlockedLevel = newHighestUnlockedLevel;
    }

    /// <summary>
    /// Compared with the completed level, not the previous selection; Changed also covers a new
    /// unlock when the level stays the same.
    /// </summary>
    public bool LeveledUp => newSelectedLevel > completedLevel;
    public bool LeveledDown => newSelectedLevel < completedLevel;
    public bool UnlockedNewLevel => newHighestUnlockedLevel > previousHighestUnlockedLevel;
    public bool Changed => newSelectedLevel != previousSelectedLevel || UnlockedNewLevel;
}
