/*
 * Unity asset, made from the Create menu, holding a duration and a colour for inspector editing.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "MovementRestrictionConfig", menuName = "ScriptableObjects/MovementRestrictionConfig", order = 1)]

public class MovementRestrictionConfig : ScriptableObject
{
    public float timeOnScreen;
    public Color color;
}
