/*
 * Data-less field marker; the obstacle module tags its obstacle name with it.
 */
using System;

namespace DradeRa.Modules
{
    [AttributeUsage(AttributeTargets.Field)]
    public class ObstacleDropdownAttribute : Attribute
    {
    }
}
