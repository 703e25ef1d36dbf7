using System;
using UnityEngine;

namespace DradeRa
{
    /// <summary>
    /// Marks a value as "visible" in the User's Behaviour Designer.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class UserEditableAttribute : PropertyAttribute
    {
        public string Label { get; }
        /// <summary>
        /// Unset bounds default to the full float range, so they never clamp. Step defaults to 0.
        /// </summary>
        public float Min { get; set; } = float.MinValue;
        public float Max { get; set; } = float.MaxValue;
        public float Step { get; set; }
        public string Tooltip { get; set; }

        public UserEditableAttribute(string label = null)
        {
            Label = label;
        }
    }
}
