/*
 * Counts physics time and asks the Projectile to destroy itself once that time reaches
 * timeToDestroy.
 */
using UnityEngine;

/// <summary>
/// Destroys the projectile after a lifetime elapses.
/// </summary>
public class ProjectileDestroyAfterTime : MonoBehaviour
{
    private Projectile _projectile;
    
    private float elapsedTime;
    [SerializeField] private float timeToDestroy;

    private void Awake()
    {
        _projectile = GetComponent<Projectile>();
    }

    private void FixedUpdate()
    {
        // The check runs before the increment, so a timeToDestroy of 0 destroys on the first
        // FixedUpdate.
        if (elapsedTime >= timeToDestroy)
        {
            _projectile.DestroyProjectile();
        }

        elapsedTime += Time.fixedDeltaTime;
    }
}
