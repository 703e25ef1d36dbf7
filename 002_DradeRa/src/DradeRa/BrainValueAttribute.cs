/*
 * Field-only Unity PropertyAttribute that carries an optional label and description for a drawer
 * or tool to read.
 */
using System;

namespace DradeRa
{
    /// <summary>
    /// Marks a variable as "Brain-Tunable". 
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class BrainValueAttribute : UnityEngine.PropertyAttribute
    {
        public string Label { get; }
        public string Description { get; }

        /// <summary>
        /// Both arguments may be omitted, in which case they stay null.
        /// </summary>
        public BrainValueAttribute(string label = null, string description = null)
        {
            Label = label;
            Description = description;
        }
    }
}
