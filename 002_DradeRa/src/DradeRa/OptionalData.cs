using System;

namespace DradeRa
{
    [Serializable]
    public struct OptionalFloat
    {
        /// <summary>
        /// The value only matters when the enabled flag is set.
        /// </summary>
        public bool enabled;
        public float value;
    }

    [Serializable]
    public struct OptionalInt
    {
        public bool enabled;
        public int value;
    }

    /// <summary>
    /// Three ways of applying a result: set it, increment it, or add the value.
    /// </summary>
    public enum ResultOperation
    {
        Set,
        Increment,
        AddValue
    }
}
