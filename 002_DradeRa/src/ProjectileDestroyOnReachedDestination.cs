using UnityEngine;

/// <summary>
/// Destroys the projectile when the skill shot reached destination event is raised.
/// </summary>
public class ProjectileDestroyOnReachedDestination : MonoBehaviour, IProjectileReachedDestionationHandler
{
    private Projectile _projectile;
    
    private void Awake()
    {
        _projectile = GetComponent<Projectile>();
        _projectile.OnProjectileReachedDestinationEvent += ReachedDestination;
    }

    public void ReachedDestination()
    {
        _projectile.DestroyProjectile();
    }
}
