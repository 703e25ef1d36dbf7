using UnityEngine;

/// <summary>
/// Handles the current movement of the projectiles
/// </summary>
[RequireComponent(typeof(Projectile))]
public class ProjectileMovementDispatcher : MonoBehaviour
{
    private float                  _projectileSpeed = 1f;
    private Projectile _projectile;

    private void Awake()
    {
        _projectile                                  = GetComponent<Projectile>();
        // Only the current-speed event is listened to, which SetProjectileSpeed also raises.
        // Acceleration events are not handled here.
        _projectile.OnProjectileChangedCurrentSpeedEvent += SetProjectileSpeed;
    }

    /// <summary>
    /// In ESPACE LOL units
    /// </summary>
    /// <param name="newSpeed"> The speed in ESPACE LOL units </param>
    public void SetProjectileSpeed(float newSpeed)
    {
        _projectileSpeed = EasingUtil.EspaceLolToUni(newSpeed);
    }

    public void Move(Vector3 direction)
    {
        if (_projectile.ProjectileState != ProjectileState.Travelling)
            return;
        // Faces the travel direction every step, which other components read through
        // transform.forward.
        transform.forward = direction;
        transform.position += direction * (_projectileSpeed * Time.deltaTime);
    }
}
