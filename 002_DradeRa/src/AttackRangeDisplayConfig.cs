/*
 * Asset holding the in-range colour and fade time for attack range displays.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "AttackRangeDisplayConfig", menuName = "ScriptableObjects/AttackRangeDisplay Configuration")]
public class AttackRangeDisplayConfig : ScriptableObject
{
    public Color insideRangeColor;
    public float fadeTime;
}
