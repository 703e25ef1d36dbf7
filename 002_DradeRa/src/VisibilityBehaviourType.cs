/*
 * Two visibility behaviours; StayInside is 0, the default when unset.
 */
using UnityEngine;

public enum VisibilityBehaviourType
{
    StayInside,
    StayOutside
}
