/*
 * When the projectile reaches its destination, it stops in place and waits. It is destroyed once
 * _timeForExpiration seconds have passed since arrival.
 */
using UnityEngine;

/// <summary>
/// Waits for recast and destroys the projectile.
/// </summary>
public class ProjectileRecastOnReachedDestination : MonoBehaviour, IProjectileReachedDestionationHandler
{
    [SerializeField] private float _timeForExpiration;

    private Projectile _projectile;
    private bool _waitingForRecast;
    private float _elapsedTime;
    
    private void Awake()
    {
        _projectile = GetComponent<Projectile>();
        _projectile.OnProjectileReachedDestinationEvent += ReachedDestination;
    }

    public void ReachedDestination()
    {
        // A speed of zero reaches the dispatcher through the current-speed event, so the
        // projectile holds its position while waiting.
        _projectile.SetProjectileSpeed(0);
        _waitingForRecast = true;
    }

    void Update()
    {
        if (!_waitingForRecast)
            return;

        // The timer only runs after arrival, because _waitingForRecast is set only in
        // ReachedDestination.
        _elapsedTime += Time.deltaTime;
        if (_elapsedTime >= _timeForExpiration)
        {
            _projectile.DestroyProjectile();
        }
    }
}
