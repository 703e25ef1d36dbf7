/*
 * Looks up the sibling Projectile on Awake and subscribes ReachedDestination to its
 * reached-destination event.
 */
using UnityEngine;

public class ProjectileSpawnEntityOnReachedDestination : MonoBehaviour, IProjectileReachedDestionationHandler
{
     private Projectile _projectile;
    
    private void Awake()
    {
        _projectile = GetComponent<Projectile>();
        _projectile.OnProjectileReachedDestinationEvent += ReachedDestination;
    }

    public void ReachedDestination()
    {
    }
}
