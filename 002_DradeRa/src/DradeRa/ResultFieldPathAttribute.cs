using System;
using UnityEngine;

namespace DradeRa
{
    /// <summary>
    /// Marks a string field as containing a field path that should be dynamically
    /// populated based on the selected component type's serialized fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ResultFieldPathAttribute : PropertyAttribute
    {
    }
}
