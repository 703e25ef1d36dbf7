using System;

/// <summary>
/// Categorizes each <see cref="TrainingKey"/> by its focus.
/// Useful for UI grouping, analytics, and session presets.
/// Keys the number of elements of the game.
/// </summary>
[Serializable]
public enum TrainingSkillV2
{
    /// <summary>
    /// Numbered from 0, so a value can index arrays of size _MAX, which is 7.
    /// </summary>
    Aim = 0,
    Dodge,
    Kiting,
    LastHit,
    Smite,
    Spacing,
    Peeling,
    _MAX
}
