using UnityEngine;
using UnityEngine.UI;

/// <summary>Which kind of rank change the local player's row makes on screen.</summary>
public enum RankingClimbKind
{
    None,    // No previous or current entry, or the score is unchanged — nothing to animate.
    InPlace, // Score changed without a better position on the page — snap.
    Climb,   // Score changed and the position on the page improved.
}

/// <summary>Decisions and curves of the ranking climb, kept free of components.</summary>
public static class RankingClimb
{
    /// <summary>The rank change the local player's row makes when the table appears.</summary>
    /// <param name="previous">The entry at the time the previous snapshot was taken (null if there was none).</param>
    /// <param name="me">The current entry (null if there is none anymore).</param>
    public static RankingClimbKind Decide(LeaderBoardEntry previous, LeaderBoardEntry me)
    {
        // An unchanged score means no change to show, even if other players moved the position.
        if (previous == null || me == null || previous.score == me.score)
            return RankingClimbKind.None;

        // A climb needs both positions known, a smaller number than before, and the row on the
        // current page.
        if (previous.position.HasValue && me.position.HasValue &&
            me.position.Value < previous.position.Value && me.inPage)
            return RankingClimbKind.Climb;

        return RankingClimbKind.InPlace;
    }

    /// <summary>Eased progress of the climb for a normalized time in [0, 1].</summary>
    public static float Travel(float time)
    {
        // The power 1.6 slows the start, then the quartic ease-out slows the end; time 0.5 gives
        // about 0.33 then about 0.80.
        float normalized = Mathf.Pow(Mathf.Clamp01(time), 1.6f);
        return 1f - Mathf.Pow(1f - normalized, 4f);
    }
}
