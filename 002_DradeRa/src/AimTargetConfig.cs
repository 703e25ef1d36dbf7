/*
 * Asset holding the distance-to-colour list and move-attack colour read by AimTargetController.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "ScriptableObjects/AimTargetConfig", fileName = "AimTargetConfig", order = 1)]
public class AimTargetConfig : ScriptableObject
{
    public List<ColorInRange> coloronRangeWaterfall;
    public Color moveAttackColor;
}
