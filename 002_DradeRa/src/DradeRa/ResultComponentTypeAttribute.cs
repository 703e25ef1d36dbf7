using System;
using UnityEngine;

namespace DradeRa
{
    /// <summary>
    /// Marks a string field as containing a component type name that should be dynamically
    /// populated from the ModularResult's component storage.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ResultComponentTypeAttribute : PropertyAttribute
    {
    }
}
