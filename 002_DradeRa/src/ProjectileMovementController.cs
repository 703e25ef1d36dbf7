using UnityEngine;

/// <summary>
/// Contract the Projectile ticks each frame while Travelling.
/// </summary>
public interface IProjectileMovementController
{
    void Tick();
    void SetActiveState(bool newState);
}

/// <summary>
/// Abstract class that provides the state machine to track the states of the skillshot projectiles
/// Whatever this class doesn't provide has to be placed inside implementations of this class
/// </summary>
public abstract class ProjectileMovementController : MonoBehaviour, IProjectileMovementController
{
    protected Projectile _projectile;
    protected ProjectileMovementDispatcher _projectileMovementDispatcher;
    protected bool _enabled = true;

    /// <summary>
    /// Expects a ProjectileMovementDispatcher and a Projectile on the same GameObject. Neither is
    /// required by attribute.
    /// </summary>
    private void Awake()
    {
        _projectileMovementDispatcher = GetComponent<ProjectileMovementDispatcher>();
        _projectile = GetComponent<Projectile>();
    }

    /// <summary>
    /// Movement always runs before the lifetime check, so a destination check sees this frame's
    /// position.
    /// </summary>
    public void Tick()
    {
        if (!_enabled)
            return;
        UpdateMovement();
        UpdateLifeTime();
    }

    /// <summary>
    /// Lets a controller be parked without removing it from the Projectile's list.
    /// </summary>
    public void SetActiveState(bool newState)
    {
        _enabled = newState;
    }

    protected abstract void UpdateMovement();

    protected abstract void UpdateLifeTime();
}
