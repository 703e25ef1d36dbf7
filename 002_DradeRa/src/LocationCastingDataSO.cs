/*
 * Casting data for location casts, which adds a cast range and a walk-to-range flag.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PositionCastingData", menuName = "ScriptableObjects/Cast/PositionCastingData")]
public class LocationCastingDataSO : CastingDataSO
{
    public float castRange;
    public bool walkToRangeToCast;
}
