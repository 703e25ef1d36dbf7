using System;
using UnityEngine;

/// <summary>
/// One rank of the training progression ladder, unlocked once the player's highest
/// unlocked level reaches <see cref="startLevel"/>. The rank is tied to the highest
/// level the player has ever reached, not to the current/selected level.
/// </summary>
[Serializable]
public class TrainingProgressionRank
{
    /// <summary>Stable identifier, e.g. "rank_4".</summary>
    public string id;

    /// <summary>Localization key for the displayed rank name.</summary>
    public string nameKey;

    /// <summary>Badge art for this rank tier.</summary>
    public BadgeVisualSO visual;

    /// <summary>First level at which this rank is unlocked. Must be strictly ascending.</summary>
    [Min(1)]
    public int startLevel = 1;

    public TrainingProgressionRank()
    {
    }

    /// <summary>
    /// startLevel is set as given; the [Min(1)] limit only applies in the inspector.
    /// </summary>
    public TrainingProgressionRank(string id, string nameKey, int startLevel)
    {
        this.id = id;
        this.nameKey = nameKey;
        this.startLevel = startLevel;
    }

    /// <summary>Display name resolved through the localization manager.</summary>
    public string LocalizedName => LocalizationManager.instance == null
        ? nameKey
        : LocalizationManager.instance.GetLocalizedValue(nameKey);
}

/// <summary>
/// Result of deciding the current rank for a given highest-unlocked level.
/// </summary>
public readonly struct TrainingProgressionRankDecision
{
    /// <summary>The rank the highest-unlocked level currently belongs to.</summary>
    public readonly TrainingProgressionRank currentRank;

    /// <summary>The next rank to pursue, or null when the player is at the final rank.</summary>
    public readonly TrainingProgressionRank nextRank;

    /// <summary>Level at which <see cref="nextRank"/> unlocks (the "Lvl X" marker). 0 when at the last rank.</summary>
    public readonly int nextRankLevel;

    /// <summary>
    /// Fraction [0,1] of the way from the current rank toward the next one, based on
    /// the highest unlocked level. 1 when at the final rank.
    /// </summary>
    public readonly float progress;

    public TrainingProgressionRankDecision(
        TrainingProgressionRank currentRank,
        TrainingProgressionRank nextRank,
        int nextRankLevel,
        float progress)
    {
        this.currentRank = currentRank;
        this.nextRank = nextRank;
        this.nextRankLevel = nextRankLevel;
        this.progress = progress;
    }

    public bool HasNextRank => nextRank != null;
}
