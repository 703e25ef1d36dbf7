/*
 * Works out once, at Start, how far the projectile can travel from its initial position before
 * terrain blocks it. TerrainProbe checks along the flattened forward direction using the
 * projectile's radius. That distance becomes a countdown at the outgoing speed, and FixedUpdate
 * destroys the projectile when it runs out. A path blocked at the spawn point destroys the
 * projectile on the first physics step.
 */
using UnityEngine;

/// <summary>
/// Shortens a projectile's life to the distance covered before its path first
/// meets a wall, computed once on start.
/// </summary>
[RequireComponent(typeof(Projectile))]
public class ProjectileWallDetection : MonoBehaviour
{
    private Projectile _projectile;
    private float destroyTime = -1f;
    private bool _blockedAtSpawn;

    private void Start()
    {
        _projectile = GetComponent<Projectile>();
        if (GetComponent<Collider>() == false) Debug.LogError(">>> ProjectileCollisionDetection: Expecting collision but there's no collider on the projectile's parent");

        var initialPosition = _projectile.CasteablePawnData.initialPosition;
        // The forward direction is projected onto the ground plane, so a tilted projectile still
        // probes horizontally.
        var travelDirection = Vector3.ProjectOnPlane(transform.forward, Vector3.up).normalized;
        // This is the distance already covered from initialPosition along the travel direction,
        // clamped so that a negative distance counts as zero.
        float traveled = Mathf.Max(0f, Vector3.Dot(transform.position - initialPosition, travelDirection));
        float maxDistance = traveled + _projectile.ProjectilePawnSo.GetAbilityRange();

        float radius = _projectile.ProjectilePawnSo.ProjectileProperties.projectileWidth / 2f;
        float blocked = TerrainProbe.GetDistanceBlockedByTerrain(initialPosition, travelDirection, maxDistance, radius, TerrainCategory.All);

        // With no wall in range, destroyTime stays at -1, and FixedUpdate never counts down.
        if (blocked >= maxDistance) return;

        // Example: traveled is 1 and blocked is 4, so wallTravel is 3. At 6 units per second,
        // destroyTime becomes 0.5 seconds.
        float wallTravel = blocked - traveled;
        if (wallTravel <= 0f)
        {
            _blockedAtSpawn = true;
            // The collider is disabled so the projectile cannot hit anyone before FixedUpdate
            // destroys it.
            if (TryGetComponent<Collider>(out var collider)) collider.enabled = false;
            return;
        }

        destroyTime = wallTravel / EasingUtil.EspaceLolToUni(_projectile.ProjectilePawnSo.ProjectileProperties.projectileSpeedOutgoing);
    }

    private void FixedUpdate()
    {
        if (_blockedAtSpawn)
        {
            _projectile.DestroyProjectile();
            enabled = false;
            return;
        }

        if (destroyTime <= 0) return;

        destroyTime -= Time.deltaTime;
        if (destroyTime <= 0)
        {
            _projectile.DestroyProjectile();
        }
    }
}
