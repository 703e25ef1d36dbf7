/*
 * Asset that wraps ProjectileProperties and derives the ability range, hit radius, lateral extent
 * and indicator size from the projectile's width and travel range.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ProjectileProperties", menuName = "ScriptableObjects/CasteablePawn/ProjectileProperties")]
public class ProjectilePawnSO: CasteablePawnSO
{
    public ProjectileProperties ProjectileProperties;
    public int maxHitsToDestroy = 1;

    public override bool IsGlobal => ProjectileProperties.isGlobal;

    /// <summary>
    /// Global projectiles use the map-wide range from MapLimits instead of their own range.
    /// </summary>
    private float TravelRange => IsGlobal ? MapLimits.GetGlobalRange() : ProjectileProperties.range;

    /// <summary>
    /// Half the width is subtracted, so a range of 10 with a width of 2 gives an ability range of
    /// 9.
    /// </summary>
    public override float GetAbilityRange() => TravelRange - ProjectileProperties.projectileWidth / 2f;
    public override float GetLateralExtent() => ProjectileProperties.projectileWidth;
    public override float GetHitRadius() => ProjectileProperties.projectileWidth / 2f;
    public override IndicatorSize GetIndicatorSize() => new IndicatorSize(ProjectileProperties.projectileWidth * indicatorMultipliers.width, TravelRange * indicatorMultipliers.range);
}
