using UnityEngine;

/// <summary>
/// Handles the movement of a circle that starts a given position and ends up where the travel direction intersects the bounderies of a cirfle delimited from between the starting position and the circle's radius
/// </summary>
public class DirectionalProjectileMovementController : ProjectileMovementController
{
    protected Vector3 _direction;

    protected virtual void Start()
    {
        _direction = _projectile.CasteablePawnData.direction;
        // With no aim direction given, it falls back to the owner's facing.
        if (_direction == Vector3.zero)
            _direction = _projectile.CasteablePawnData.owner.transform.forward;
    }

    protected override void UpdateMovement()
    {
        _projectileMovementDispatcher.Move(_direction);
    }

    protected override void UpdateLifeTime()
    {
        // Squared distances avoid a square root. Overshoot is snapped back onto the exact range
        // point at the current height before the destination event.
        if ((_projectile.CasteablePawnData.spawnPosition - transform.position).sqrMagnitude >= _projectile.CasteablePawnData.range * _projectile.CasteablePawnData.range)
        {
            Vector3 position = _projectile.CasteablePawnData.spawnPosition + _direction * _projectile.CasteablePawnData.range;
            position.y = transform.position.y;
            transform.position = position;
            _projectile.OnSkillShotProjectileReachedDestination();
        }
    }
}
