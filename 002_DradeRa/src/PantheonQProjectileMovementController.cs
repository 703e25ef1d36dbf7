using UnityEngine;

/// <summary>
/// Moves like DirectionalProjectileMovementController, and tilts the first child of this GameObject
/// around its local x axis by the angle between the spawn height and the range. While travelling,
/// that child's height is lowered from the spawn offset to zero in proportion to the distance
/// travelled; the destination is reached once the range has been covered.
/// </summary>
public class PantheonQProjectileMovementController : DirectionalProjectileMovementController
{
    private Transform visuals;

    /// <summary>
    /// The tilt matches the straight line from the spawn height down to the ground at full range.
    /// For example, a height of 1 over a range of 1 gives 45 degrees.
    /// </summary>
    protected override  void Start()
    {
        base.Start();
        visuals = transform.GetChild(0);
        float range = _projectile.CasteablePawnData.range;
        float height = _projectile.CasteablePawnData.CasteablePawn.SpawnOffset.y;
        var angle = Mathf.Rad2Deg * Mathf.Atan(height / range);
        visuals.localRotation = Quaternion.Euler(new Vector3(angle, 0f, 0f));
    }

    protected override void UpdateLifeTime()
    {
        float distanceTravelled = Vector3.Distance(_projectile.CasteablePawnData.spawnPosition, transform.position);
        var visualsPosition = visuals.transform.position;
        // Sets the world-space Y of the child. The lerp parameter passes 1 on the last frame and
        // Mathf.Lerp clamps it, so the height stays at 0.
        visualsPosition.y = Mathf.Lerp(_projectile.CasteablePawnData.CasteablePawn.SpawnOffset.y, 0, distanceTravelled / _projectile.CasteablePawnData.range);
        visuals.transform.position = visualsPosition;
        
        // No snap back to range here, unlike the base class, so the projectile may stop slightly
        // past it.
        if (distanceTravelled >= _projectile.CasteablePawnData.range)
        {
            _projectile.OnSkillShotProjectileReachedDestination();
        }
    }
}
