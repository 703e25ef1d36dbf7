/*
 * Casting data for casts aimed at an actor; StartCasting requires a valid target actor for it.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "TargetedCastingData", menuName = "ScriptableObjects/Cast/TargetedCastingData")]
public class TargetedCastingDataSO : CastingDataSO
{
    public float targetingRange;
    public CastingRangeType casterRangeType;
    public CastingRangeType targetRangeType;
}
