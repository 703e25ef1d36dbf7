/*
 * Turns trigger overlaps with actors into hits on the sibling Projectile. The checks are that the
 * actor is a valid target for the owner's team and has not been hit yet. Detection is switched off
 * when the projectile moves with a TargetedProjectileMovementController.
 */
using UnityEngine;

[RequireComponent(typeof(Projectile))]
public class ProjectileCollisionDetection : MonoBehaviour
{
    private Projectile _projectile;
    private bool _detectsCollisionWithEnemies = true;

    private void Awake()
    {
        _projectile = GetComponent<Projectile>();
        if (GetComponent<Collider>() == false) Debug.LogError(">>> ProjectileCollisionDetection: Expecting collision but there's no collider on the projectile's parent");

        // A targeted projectile resolves its hit in its controller when it gets close enough, so
        // trigger overlaps are ignored.
        if (TryGetComponent<TargetedProjectileMovementController>(out TargetedProjectileMovementController targetedDetection))
        {
            _detectsCollisionWithEnemies = false;
        }
    }

    /// <summary>
    /// OnTriggerStay fires on every physics step during an overlap, and the HasActorBeenHit check
    /// keeps one actor from being hit repeatedly.
    /// </summary>
    protected virtual void OnTriggerStay(Collider other)
    {
        if(!_detectsCollisionWithEnemies)
            return;
        if (other.TryGetComponent<Actor>(out Actor actorHit))
        {
            CasteablePawnData data = _projectile.CasteablePawnData;
            if (TargetValidation.IsValidTarget(data.ownerTeam,data.targetingData, actorHit) && !_projectile.HasActorBeenHit(actorHit))
                _projectile.OnProjectileHitActor(actorHit);
        }
    }
}
