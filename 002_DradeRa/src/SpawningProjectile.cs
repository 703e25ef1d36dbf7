using UnityEngine;

/// <summary>
/// A projectile that, on impact or on reaching its destination, spawns a pawn and destroys itself.
/// </summary>
public class SpawningProjectile : Projectile
{
    [SerializeField] private CasteablePawnSO _pawnData;

    private bool _hasSpawned;

    public override void OnProjectileHitActor(Actor targetHit)
    {
        // Any actor hit ends the flight at once; the actor itself is not used here.
        SpawnAndDestroy();
    }

    public override void OnSkillShotProjectileReachedDestination()
    {
        // The base behaviour runs first, then the spawn, so the projectile is only destroyed after
        // the base handling is done.
        base.OnSkillShotProjectileReachedDestination();
        SpawnAndDestroy();
    }

    /// <summary>
    /// Left empty so the projectile never reports on its own; only the spawned pawn's events,
    /// relayed below, count.
    /// </summary>
    protected override void ReportHit()
    {
    }

    protected override void ReportMiss()
    {
    }

    // Hits and misses are reported by the spawned pawn instead.
    private void RelayHit()
    {
        base.ReportHit();
    }

    private void RelayMiss()
    {
        base.ReportMiss();
    }

    // Hit and destination callbacks can both land, which would spawn the pawn twice.
    private void SpawnAndDestroy()
    {
        if (_hasSpawned)
        {
            return;
        }

        // The flag is set before spawning so a callback raised during spawning or destruction
        // cannot spawn a second pawn.
        _hasSpawned = true;
        SpawnPawn();
        DestroyProjectile();
    }

    /// <summary>
    /// Spawns the pawn at the projectile's position, on the target's height, facing the projectile's heading.
    /// </summary>
    private void SpawnPawn()
    {
        if (!_pawnData)
        {
            Debug.LogError(">>>" + name + ": no pawn to spawn on impact.");
            return;
        }

        var pawnObject = Instantiate(_pawnData.PawnPrefab);
        var pawnTransform = pawnObject.transform;
        // Height is taken from the target position rather than the projectile, so the pawn sits at
        // the target's level even when the projectile flies higher.
        pawnTransform.position = new Vector3(transform.position.x, _casteablePawnData.targetPosition.y, transform.position.z);
        // Only the projectile's yaw is applied, on top of the prefab's authored rotation, so pitch
        // or roll in flight never tilts the pawn.
        pawnTransform.rotation = Quaternion.Euler(0, transform.eulerAngles.y, 0) * pawnTransform.rotation;

        if (!pawnObject.TryGetComponent(out ICasteablePawn casteablePawn))
        {
            Debug.LogError(">>>" + name + ": " + _pawnData.PawnPrefab.name + " has no ICasteablePawn component.");
            return;
        }

        // Subscribing before Initialize means a hit or miss raised during initialisation is still
        // relayed.
        casteablePawn.OnPawnHitEvent += RelayHit;
        casteablePawn.OnPawnMissedEvent += RelayMiss;
        casteablePawn.SetPawnData(_baseCasteable, GetSpawnedPawnData());
        casteablePawn.Initialize();
    }

    // The spawned pawn runs on this projectile's data, with its own pawn, range and width.
    private CasteablePawnData GetSpawnedPawnData()
    {
        // The data is modified as a copy and handed on, so this projectile's own data keeps its
        // original range and width.
        var pawnData = _casteablePawnData;
        pawnData.CasteablePawn = _pawnData;
        pawnData.range = _pawnData.GetAbilityRange();
        pawnData.width = _pawnData.GetLateralExtent();
        return pawnData;
    }
}
