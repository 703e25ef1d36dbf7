/*
 * Sizes an AoE pawn from its serialized shape. Range is the shape's forward extent and width is
 * its lateral extent. The indicator scales both by indicatorMultipliers, so with the default width
 * multiplier of 1.65, a lateral extent of 2 gives a width of 3.3.
 */
using UnityEngine;

/// <summary>
/// Defines an AoE pawn type by its shape.
/// </summary>
[CreateAssetMenu(fileName = "AOEProperties", menuName = "ScriptableObjects/CasteablePawn/AOEProperties")]
public class AoEPawnDefinition : CasteablePawnSO
{
    [SerializeReference]
    public AOEPawnShape Shape = new CircleShape();

    /// <summary>
    /// Puts a circle back when the inspector clears the shape, so the getters below always have a
    /// shape to read.
    /// </summary>
    private void OnValidate()
    {
        if (Shape == null)
        {
            Shape = new CircleShape();
        }
    }

    public override float GetAbilityRange() => Shape.GetForwardExtent();

    public override float GetLateralExtent() => Shape.GetLateralExtent();

    public override float GetHitRadius() => Shape.GetHitRadius();

    public override IndicatorSize GetIndicatorSize() => new IndicatorSize(GetLateralExtent() * indicatorMultipliers.width, GetAbilityRange() * indicatorMultipliers.range);
}
