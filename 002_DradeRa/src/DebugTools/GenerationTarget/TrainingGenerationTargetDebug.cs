using System;
using UnityEngine;

namespace DebugTools.GenerationTarget
{
    /// <summary>
    /// Trend of a training level compared to the previous session.
    /// </summary>
    public enum GenerationTrend
    {
        /// <summary>
        /// Same is the default, value 0.
        /// </summary>
        Same,
        Up,
        Down
    }

    /// <summary>
    /// Bit flags describing conditions that make a generation result untrustworthy.
    /// All flags are additive — a record can carry multiple flags simultaneously.
    /// </summary>
    [Flags]
    public enum GenerationFlags
    {
        /// <summary>
        /// None means no problem was found.
        /// </summary>
        None = 0,

        Mixed = 1 << 0,

        /// <summary>
        /// Each flag is one bit, so a record can carry several at once; test them with HasFlag.
        /// </summary>
        ZeroAtLevel10 = 1 << 1,

        RoundingCancelled = 1 << 2,

        NotANumber = 1 << 3,

        /// <summary>
        /// Add new flags at the next free shift.
        /// </summary>
        SurvivalDisagrees = 1 << 4,
    }
}
