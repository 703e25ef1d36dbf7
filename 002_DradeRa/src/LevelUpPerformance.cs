using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public readonly struct LevelSelectorState
{
    public readonly int selectedLevel;
    public readonly int centerLevel;
    public readonly int highestUnlockedLevel;
    public readonly int highestLevelScore;


    public LevelSelectorState(int selectedLevel, int highestUnlockedLevel, int highestLevelScore)
      : this(selectedLevel, selectedLevel, highestUnlockedLevel ,highestLevelScore) {}
    public LevelSelectorState(
        int selectedLevel, int centerLevel, int highestUnlockedLevel, int highestLevelScore)
    {
        // BE floors at 1: a cleared track still unlocked level 1.
        this.highestUnlockedLevel = Math.Max(1, highestUnlockedLevel);
        // You can never have selected above your unlocked level.
        this.selectedLevel = Mathf.Clamp(selectedLevel, 1, this.highestUnlockedLevel);
        // Centre never below 3, the first centre the strip can show.
        this.centerLevel = Math.Max(3, centerLevel);
        // The score is stored unchecked.
        this.highestLevelScore = highestLevelScore;
    }

    public LevelSelectorState WithHighest(int level, int score)
        => new LevelSelectorState(selectedLevel, centerLevel, level, score);
}

/// <summary>
/// One slot of the selector track as the view model describes it: what to put there,
/// not a pooled object. Empty is blank space, as wide as a tile.
/// </summary>
public readonly struct LevelSlot
{
    public static readonly LevelSlot Empty = new LevelSlot(LevelSlotKind.Empty, 0, LevelLook.Locked);

    public readonly LevelSlotKind kind;
    public readonly int level;
    public readonly LevelLook look;

    /// <summary>Set for NextRankBadge only: the rank the label belongs to.</summary>
    public readonly TrainingProgressionRank rank;

    public LevelSlot(LevelSlotKind kind, int level, LevelLook look, TrainingProgressionRank rank = null)
    {
        this.kind = kind;
        this.level = level;
        this.look = look;
        this.rank = rank;
    }

    public bool IsLevel => kind == LevelSlotKind.Level;
    public bool IsSelectable => IsLevel && look != LevelLook.Locked;
}
