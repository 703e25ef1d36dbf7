/*
 * Changes a projectile's speed by a stored acceleration, capped at a maximum, and pushes the
 * result to the Projectile found on the same object in Awake. While enabled, the projectile's
 * change events overwrite acceleration, maximum and current speed; Start then applies the
 * serialized initial values. The speed starts at zero until a speed event arrives.
 */
using UnityEngine;

/// <summary>
/// Speeds the projectile up (or slows it down) by an acceleration over time, as opposed to flying
/// at a constant speed.
/// </summary>
public class ProjectileAccelerationOverTime : MonoBehaviour, IProjectileMovementController
{
    [SerializeField] private int _initialAcceleration;
    [SerializeField] private int _initialMaxSpeed;
    
    private Projectile _projectile;
    private float _acceleration;
    private float _maxSpeed;
    private float _speed;
    private bool _enabled = true;

    private void Awake()
    {
        _projectile = GetComponent<Projectile>();
    }

    private void OnEnable()
    {
        _projectile.OnProjectileChangedAccelerationEvent += SetAcceleration;
        _projectile.OnProjectileChangedSpeedEvent += SetCurrentSpeed;
    }

    private void OnDisable()
    {
        _projectile.OnProjectileChangedAccelerationEvent -= SetAcceleration;
        _projectile.OnProjectileChangedSpeedEvent -= SetCurrentSpeed;
    }

    private void Start()
    {
        SetAcceleration(_initialAcceleration, _initialMaxSpeed);
    }

    public void SetAcceleration(float newAcceleration, float maxSpeed)
    {
        _acceleration = newAcceleration;
        _maxSpeed = maxSpeed;
    }
    
    public void SetCurrentSpeed(float newSpeed)
    {
        _speed = newSpeed;
    }

    public void Tick()
    {
        // Zero acceleration skips the push, leaving the projectile's speed untouched.
        if (!_enabled || _acceleration == 0)
        {
            return;
        }

        // Acceleration 2 over a 0.5 s frame adds 1; only an upper bound is applied afterwards.
        _speed += _acceleration * Time.deltaTime;

        if (_speed > _maxSpeed)
        {
            _speed = _maxSpeed;
        }

        _projectile.SetProjectileCurrentSpeed(_speed);
    }

    public void SetActiveState(bool newState)
    {
        _enabled = newState;
    }
}
