using System;

/// <summary>
/// Categorizes each <see cref="TrainingKey"/> by its focus.
/// Useful for UI grouping, analytics, and session presets.
/// Keys the number of elements of the game.
/// </summary>
[Serializable]
public enum TrainingSkill
{
    /// <summary>
    /// The order sets the values; _MAX equals the number of skills.
    /// </summary>
    LH,
    Dodge,
    Kiting,
    Smite,
    Aim,
    Warmup,
    /// <summary>
    /// Survival appears here as a skill, although TrainingSkillFlags has no Survival flag.
    /// </summary>
    Survival,
    Spacing,
    Peeling,
    _MAX
}
