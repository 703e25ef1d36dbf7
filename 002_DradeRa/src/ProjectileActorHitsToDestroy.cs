using UnityEngine;

/// <summary>
/// Destroys a projectile after a set number of actors hit.
/// How many hits allowed is set by the pawn's maxHitsToDestroy (keep it at 0 for projectiles with no hit limit).
/// </summary>
public class ProjectileActorHitsToDestroy : MonoBehaviour, IProjectileActorHitHandler
{
    private int _actorsHit;
    private int _maxActorsToHit;

    private Projectile _projectile;
    private CasteablePawnData _casteablePawnData;

    private void Start()
    {
        _projectile = GetComponent<Projectile>();
        // Subscribed in Start, so hits raised before this object's first frame are not counted.
        _projectile.OnPawnHitEvent += ActorHit;

        // The pawn data must already be on the projectile, and its pawn must be a ProjectilePawnSO
        // for the cast to hold.
        SetProjectileData(_projectile.CasteablePawnData);
    }

    public void SetProjectileData(CasteablePawnData casteablePawnData)
    {
        _casteablePawnData = casteablePawnData;
        SetMaxHitsToDestroy((_casteablePawnData.CasteablePawn as ProjectilePawnSO).maxHitsToDestroy);
    }

    public void SetMaxHitsToDestroy(int value)
    {
        _maxActorsToHit = value;
    }

    public void ActorHit()
    {
        _actorsHit++;

        if (HasReachedMaxActorHits())
        {
            _projectile.DestroyProjectile();
        }
    }

    public bool HasReachedMaxActorHits()
    {
        // A limit of 0 or less never destroys the projectile. A limit of 3 destroys it on the
        // third actor hit.
        return _maxActorsToHit > 0 && _actorsHit >= _maxActorsToHit;
    }
}
