/*
 * Steers the projectile toward a target's body transform each frame, or toward a fixed last-known
 * position. Within contact distance it hits the target if that target is still valid and not yet
 * hit. It then raises reached destination, whether or not a hit happened.
 */
using UnityEngine;

/// <summary>
/// Handles the movement of a projectile that will hurt a target and will be destroyed afterwards if the target is hit or not.
/// </summary>
public class TargetedProjectileMovementController : ProjectileMovementController
{
    private Transform _targetTransform;
    private Vector3 _lastKnownPosition;

    /// <summary>
    /// Contact is compared in squared distance, so the 0.5 radius becomes 0.25.
    /// </summary>
    private const float MIN_CONTACT_DISTANCE = 0.5f;

    void Start()
    {
        // Without a target, _lastKnownPosition keeps any value set through SetLastKnownPosition;
        // the ricochet handler sets it to the spawn position.
        if (_projectile.CasteablePawnData.target)
        {
            SetTarget(_projectile.CasteablePawnData.target.GetBodyTransform());
        }
    }

    public void SetTarget(Transform targetTransform) 
    {
        if (targetTransform == null)
        {
            Debug.LogError(">>> TargetedProjectileMovementController: Couldn't find Target in projectile data.");
            // Using its own position puts the projectile within contact distance, so the next
            // lifetime check raises reached destination.
            _lastKnownPosition = transform.position;
            return;
        }
        _lastKnownPosition = targetTransform.position;
        _targetTransform   = targetTransform;
    }

    public void SetLastKnownPosition(Vector3 lastKnownPosition) => _lastKnownPosition = lastKnownPosition;

    protected override void UpdateMovement()
    {
        // While the target transform exists, the destination follows it. After it is destroyed,
        // the projectile keeps heading to the last recorded position.
        if (_targetTransform)
        {
            _lastKnownPosition = _targetTransform.position;
        }
        _projectileMovementDispatcher.Move((_lastKnownPosition - transform.position).normalized);
    }

    protected override void UpdateLifeTime()
    {
        if ((transform.position - _lastKnownPosition).sqrMagnitude <= (MIN_CONTACT_DISTANCE * MIN_CONTACT_DISTANCE))
        {
            CasteablePawnData casteablePawnData = _projectile.CasteablePawnData;
            // Both the hit and the reached-destination call happen in one tick. The
            // reached-destination handlers, such as destroy or ricochet, then run right after any
            // damage.
            if (_projectile.CasteablePawnData.target 
                && !_projectile.HasActorBeenHit(_projectile.CasteablePawnData.target)
                && TargetValidation.IsValidTarget(casteablePawnData.ownerTeam, casteablePawnData.targetingData,casteablePawnData.target))
            {
                _projectile.OnProjectileHitActor(_projectile.CasteablePawnData.target);
            }
            _projectile.OnSkillShotProjectileReachedDestination();
        }
    }
}
