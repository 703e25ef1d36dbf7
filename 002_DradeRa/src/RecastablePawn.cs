using UnityEngine;

/// <summary>
/// Projectile that spawns a pawn at its target position when its ability is recast, then destroys itself.
/// On reaching its destination, a configurable list of GameObjects is destroyed or activated.
/// </summary>
public class RecastablePawn : Projectile
{
    /// <summary>
    /// Data the spawned pawn runs on. Leave empty to hand it this projectile's own.
    /// </summary>
    [SerializeField, Tooltip("Data the spawned pawn runs on. Leave empty to hand it this projectile's own")] private CasteablePawnSO _pawnData;

    [SerializeField] private GameObject[] objectsToDestroyWhenRecast;
    [SerializeField] private GameObject[] objectsToActivateWhenRecast;

    public event Delegates.VoidVoidDelegate OnPawnHitEvent;
    public event Delegates.VoidVoidDelegate OnPawnMissedEvent;

    public override void Initialize()
    {
        base.Initialize();
        // The pawn only spawns when the ability is recast, never on impact or on arrival.
        _baseCasteable.OnRecast += SpawnPawn;
        OnProjectileReachedDestinationEvent += SetRecastEffects;
        foreach (var objectToActivate in objectsToActivateWhenRecast)
        {
            // Activated objects start hidden so they only appear once the destination is reached.
            objectToActivate.SetActive(false);
        }
    }

    public void SetRecastEffects()
    {
        foreach (var objectToActivate in objectsToActivateWhenRecast)
        {
            objectToActivate.SetActive(true);
        }
        foreach (var objectToDestroy in objectsToDestroyWhenRecast)
        {
            Destroy(objectToDestroy);
        }

        // Unsubscribing makes these effects run only once, even if the destination is reached
        // again.
        OnProjectileReachedDestinationEvent -= SetRecastEffects;
    }

    public void SpawnPawn()
    {
        var position = _casteablePawnData.targetPosition;
        // The pawn lands on the stored target position, wherever the projectile is when the recast
        // happens.
        var pawn = Instantiate(GetSpawnedPawnData().CasteablePawn.PawnPrefab);
        pawn.transform.position = position;
        var castsPawn = pawn.GetComponent<ICasteablePawn>();
        if (castsPawn == null)
        {
            Debug.LogError(">>>Spawned a skillshot without its component attached.");
            return;
        }
        // This forwards the invocation list as it stands at spawn time; handlers added to these
        // events later never reach the pawn.
        castsPawn.OnPawnHitEvent += OnPawnHitEvent;
        castsPawn.OnPawnMissedEvent += OnPawnMissedEvent;
        castsPawn.SetPawnData(_baseCasteable, GetSpawnedPawnData());
        castsPawn.Initialize();

        // Unsubscribing before destruction stops a later recast from calling into a destroyed
        // projectile.
        _baseCasteable.OnRecast -= SpawnPawn;
        Destroy(gameObject);
    }

    // The spawned pawn runs on this projectile's data, with its own pawn, range and width when it has one.
    private CasteablePawnData GetSpawnedPawnData()
    {
        if (_pawnData == null)
        {
            return _casteablePawnData;
        }

        var pawnData = _casteablePawnData;
        pawnData.CasteablePawn = _pawnData;
        pawnData.range = _pawnData.GetAbilityRange();
        pawnData.width = _pawnData.GetLateralExtent();
        return pawnData;
    }
}
