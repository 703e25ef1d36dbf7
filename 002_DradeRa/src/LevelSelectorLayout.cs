/*
 * Turns a LevelSelectorState and the current rank decision into a LevelSelectorLayout of five
 * slots and four rails. It also offers pure helpers that return new states for selecting, stepping
 * and scrolling. Build starts the window at centerLevel minus RADIUS and fills each slot through
 * SlotAt and Look. From the same state it then derives the next-rank badge placement, the arrows,
 * the jump chip and the progress rail. No state is kept between calls: each helper takes a state
 * and returns a value or a fresh state.
 */
using System.Collections.Generic;

public static class LevelSelectorViewModel
{
    public static LevelSelectorLayout Build(
        LevelSelectorState state,
        TrainingProgressionRankDecision decision,
        IReadOnlyList<TrainingProgressionRank> ranks)
    {
        LevelSelectorLayout layout = new LevelSelectorLayout();
        int highest = state.highestUnlockedLevel;
        // Slot i shows level firstLevel + i, so a centerLevel of 3 shows levels 1 to 5.
        int firstLevel = state.centerLevel - LevelSelectorLayout.RADIUS;

        layout.heldRank = decision.currentRank;
        layout.nextRank = decision.nextRank;
        layout.nextRankLevel = decision.nextRankLevel;

        for (int i = 0; i < LevelSelectorLayout.SLOT_COUNT; i++)
        {
            layout.slots[i] = SlotAt(state, ranks, firstLevel + i);

            // Records which slot holds the badge for the upcoming rank; it stays -1 when that
            // level is outside the window.
            if (layout.slots[i].kind == LevelSlotKind.NextRankBadge
                && layout.slots[i].rank == decision.nextRank)
            {
                layout.nextBadgeSlot = i;
            }
        }

        // The badge is Hidden when no rank is left to earn, InTrack when it is among the slots,
        // and otherwise Pinned.
        if (!decision.HasNextRank)
        {
            layout.nextBadgePlacement = NextBadgePlacement.Hidden;
        }
        else if (layout.nextBadgeSlot >= 0)
        {
            layout.nextBadgePlacement = NextBadgePlacement.InTrack;
        }
        else
        {
            layout.nextBadgePlacement = NextBadgePlacement.Pinned;
        }

        for (int j = 0; j < layout.rails.Length; j++)
        {
            // Rail j sits between slot j and slot j + 1, so it follows level firstLevel + j.
            layout.rails[j] = RailAfter(firstLevel + j);
        }

        layout.leftArrowEnabled = state.selectedLevel > 1;
        layout.rightArrowEnabled = state.selectedLevel < highest;
        layout.jumpChipVisible = JumpChipVisible(state, state.centerLevel);

        // The progress bar sits on the rail leaving the highest unlocked level. With firstLevel 3
        // and highest 6, offset is 3, the last rail; highest 7 gives 4, past the rails, so the bar
        // is hidden.
        int offset = highest - firstLevel;
        layout.progressVisible = offset >= 0 && offset < layout.rails.Length;
        layout.progressRailIndex = layout.progressVisible ? offset : -1;
        layout.progress = Progress(state);

        return layout;
    }

    public static bool CanSelect(int level, LevelSelectorState state)
    {
        return level >= 1 && level <= state.highestUnlockedLevel;
    }

    /// <summary>
    /// Moves both the selection and the view center to level without clamping; CanSelect separately
    /// reports whether a level lies in 1 to highestUnlockedLevel.
    /// </summary>
    public static LevelSelectorState Select(LevelSelectorState state, int level)
    {
        return new LevelSelectorState(
            level,
            level,
            state.highestUnlockedLevel,
            state.highestLevelScore);
    }

    public static LevelSelectorState Step(LevelSelectorState state, int delta)
    {
        return Select(state, state.selectedLevel + delta);
    }

    /// <summary>
    /// Shifts only the view; the selection stays, so it can leave the visible slots.
    /// </summary>
    public static LevelSelectorState Scroll(LevelSelectorState state, int delta)
    {
        return new LevelSelectorState(
            state.selectedLevel,
            state.centerLevel + delta,
            state.highestUnlockedLevel,
            state.highestLevelScore);
    }

    /// <summary>
    /// Picks a center that keeps the next rank level at or left of the last slot, but never below
    /// MIN_CENTER, which keeps the first slot at level 1 or above. With selected 10 and the next
    /// rank at 8, min(10, 6) = 6 shows levels 4 to 8; selected 1 gives 3, showing 1 to 5.
    /// </summary>
    public static int RestingCenter(int selectedLevel, TrainingProgressionRankDecision decision)
    {
        int center = selectedLevel;

        if (decision.HasNextRank)
        {
            center = System.Math.Min(center, decision.nextRankLevel - LevelSelectorLayout.RADIUS);
        }

        return System.Math.Max(LevelSelectorLayout.MIN_CENTER, center);
    }

    public static LevelSlot SlotAt(
        LevelSelectorState state,
        IReadOnlyList<TrainingProgressionRank> ranks,
        int level)
    {
        if (level < 1)
        {
            return LevelSlot.Empty;
        }

        // RankGrantedAt may return null for levels that grant no rank. Such levels, and rank
        // levels already reached, become ordinary Level slots that still carry their rank.
        TrainingProgressionRank rank = TrainingProgressionRankLadder.RankGrantedAt(ranks, level);

        if (rank != null && level > state.highestUnlockedLevel)
        {
            return new LevelSlot(
                LevelSlotKind.NextRankBadge,
                level,
                LevelLook.Locked,
                rank);
        }

        return new LevelSlot(
            LevelSlotKind.Level,
            level,
            Look(level, state.selectedLevel, state.highestUnlockedLevel),
            rank);
    }

    public static RailLook RailAfter(int level)
    {
        if (level < 1)
        {
            return RailLook.None;
        }

        return RailLook.Solid;
    }

    public static float Progress(LevelSelectorState state)
    {
        // A score of 40 gives 0.5, and any score of 80 or more clamps to 1.
        return UnityEngine.Mathf.Clamp01(state.highestLevelScore / 80f);
    }

    public static bool JumpChipVisible(LevelSelectorState state, float viewCenter)
    {
        // viewCenter is a float, so this can be checked mid-scroll. Highest 10 with center 7 gives
        // a distance of 3, so the chip shows; center 8 gives 2, so it is hidden, since the slots
        // reach RADIUS levels on each side.
        return UnityEngine.Mathf.Abs(state.highestUnlockedLevel - viewCenter) > 2.5f;
    }

    public static bool SelectedChipVisible(LevelSelectorState state, float viewCenter)
    {
        // Never shown when the selection is the highest unlocked level.
        return state.selectedLevel != state.highestUnlockedLevel
            && UnityEngine.Mathf.Abs(state.selectedLevel - viewCenter) > 2.5f;
    }

    /// <summary>
    /// The checks run in order, so Locked wins over any selection, and SelectedHighest wins over
    /// Selected or Highest alone.
    /// </summary>
    private static LevelLook Look(int level, int selected, int highest)
    {
        if (level > highest)
        {
            return LevelLook.Locked;
        }

        if (level == selected && level == highest)
        {
            return LevelLook.SelectedHighest;
        }

        if (level == selected)
        {
            return LevelLook.Selected;
        }

        if (level == highest)
        {
            return LevelLook.Highest;
        }

        return LevelLook.Unlocked;
    }
}

public sealed class LevelSelectorLayout
{
    public const int RADIUS = 2;
    public const int SLOT_COUNT = 5;
    public const int MIN_CENTER = 3;

    public readonly LevelSlot[] slots = new LevelSlot[LevelSelectorLayout.SLOT_COUNT];
    /// <summary>
    /// Four rails fill the gaps between the SLOT_COUNT slots.
    /// </summary>
    public readonly RailLook[] rails = new RailLook[4];
    public TrainingProgressionRank heldRank;
    public TrainingProgressionRank nextRank;
    public int nextRankLevel;
    /// <summary>
    /// -1 means the next rank's badge is not in the window.
    /// </summary>
    public int nextBadgeSlot = -1;
    public NextBadgePlacement nextBadgePlacement;
    public bool leftArrowEnabled;
    public bool rightArrowEnabled;
    public bool jumpChipVisible;
    public bool progressVisible;
    public int progressRailIndex = -1;
    public float progress;

    public int FirstLevel => slots[0].level;

    public int SlotOf(int level)
    {
        // Gives the index relative to the center slot, and the result can fall outside 0 to 4.
        // With center level 7, level 5 maps to 0 and level 10 to 5.
        return level - slots[2].level + 2;
    }
}
