#nullable enable
using UnityEngine;

namespace DebugTools.GenerationTarget
{
    // Snapshot of one generation-target number: the stored values next to the
    // values the current level resolves to.
    public sealed class GenerationTargetRow
    {
        public string path = null!;
        public double level10;
        public bool isWholeNumber;
        public double? storedTarget;
        public double? storedMin;
        public double? storedMax;
        public double? target;
        public double? min;
        public double? max;

        /// <summary>
        /// Nullable comparison: a null on only one side counts as a change, and null on both sides
        /// does not.
        /// </summary>
        public bool IsChanged => storedTarget != target || storedMin != min || storedMax != max;
    }

    public sealed class SurvivalSource
    {
        public string path = null!;
        public bool isTriad;
        public bool fromLevel10;
        public double initial;
        public double scaling;
        public double constant;
    }
}
