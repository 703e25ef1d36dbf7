/*
 * Projectile is the hub for one cast projectile. It holds the cast data and, while travelling,
 * ticks every movement controller each frame. It records which actors it hit, applies damage to
 * them and raises events that sibling components subscribe to, such as the movement dispatcher,
 * the reached-destination handlers and the trail retraction. SetPawnData must run before
 * Initialize, because Initialize reads the pawn from the data. DestroyProjectile ends travel by
 * switching the state away from Travelling.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Projectile: MonoBehaviour , ICasteablePawn
{
    protected BaseCasteable _baseCasteable;
    protected CasteablePawnData _casteablePawnData;
    public BaseCasteable BaseCasteable => _baseCasteable;
    public CasteablePawnData CasteablePawnData => _casteablePawnData;
    /// <summary>
    /// The `as` cast gives null when the pawn is not a ProjectilePawnSO, and SetPawnData and
    /// SetProjectileData dereference it.
    /// </summary>
    public ProjectilePawnSO ProjectilePawnSo => _casteablePawnData.CasteablePawn as ProjectilePawnSO;
    public ProjectileState ProjectileState => _projectileState;
    
    private ProjectileState _projectileState;
    /// <summary>
    /// Initialize replaces this list with the movement controller components found on this
    /// GameObject; later, for example on a ricochet, a controller can be added at runtime.
    /// </summary>
    private List<IProjectileMovementController> _movementControllers = new List<IProjectileMovementController>();
    private List<Actor> _actorsHit        = new List<Actor>();
    /// <summary>
    /// ResetActorsHit can prune _actorsHit, but this counter only grows, so DestroyProjectile's
    /// miss check counts every hit since spawn.
    /// </summary>
    private int _actorsHitTotal;

    /// <summary>
    /// When true, DestroyProjectile removes the GameObject at once instead of stopping effects and
    /// fading out.
    /// </summary>
    public bool destroyAllComponentsOnImpact;
    [SerializeField] protected GameObject[]     objectsToDestroy;
    [SerializeField] protected ParticleSystem[] particlesToStop;
    public event Delegates.VoidVoidDelegate            OnPawnHitEvent;
    public event Delegates.VoidActorDelegate           OnPawnHitActorEvent;        
    public event Delegates.VoidVoidDelegate            OnPawnMissedEvent;
    public event Delegates.VoidVoidDelegate            OnProjectileReachedDestinationEvent;
    public event Delegates.VoidVoidDelegate            OnProjectileDestroyedEvent;
    public event Delegates.VoidFloatDelegate           OnProjectileChangedSpeedEvent;
    public event Delegates.VoidFloatDelegate           OnProjectileChangedCurrentSpeedEvent;
    public event Delegates.VoidFloatFloatDelegate      OnProjectileChangedAccelerationEvent;
    
    public virtual void Initialize()
    {
        _projectileState = ProjectileState.Travelling;
        _casteablePawnData.CasteablePawn.SpawnEffects.PlayEffect(_casteablePawnData.owner);
        // Only components on this GameObject are collected, not those on children.
        _movementControllers = GetComponents<IProjectileMovementController>().ToList();
    }

    public void SetPawnData(BaseCasteable baseCasteable,CasteablePawnData casteablePawnData)
    {
        _baseCasteable = baseCasteable;
        SetProjectileData(casteablePawnData);
        // The width is already converted to Unity units by ProjectileProperties, so a width of 1
        // gives a collider radius of 0.5.
        if (TryGetComponent<SphereCollider>(out var sphere))
        {
            sphere.radius = ProjectilePawnSo.ProjectileProperties.projectileWidth / 2f;
        }
        if (TryGetComponent<CapsuleCollider>(out var capsule))
        {
            capsule.radius = ProjectilePawnSo.ProjectileProperties.projectileWidth / 2f;
        }
    }
    
    protected virtual void Update()
    {
        // Once the projectile is being destroyed, no controller moves it or checks its lifetime
        // again.
        if (ProjectileState != ProjectileState.Travelling)
            return;
        // The loop runs over a copy because a Tick can change the list. A controller reaching its
        // destination raises the reached-destination event, and the ricochet handler then calls
        // AddProjectileMovementController during this loop.
        foreach (var movement in new List<IProjectileMovementController>(_movementControllers))
        {
            movement.Tick();
        }
    }

    public void SetProjectileCurrentSpeed(float projectileSpeed)
    {
        OnProjectileChangedCurrentSpeedEvent?.Invoke(projectileSpeed);
    }

    /// <summary>
    /// Both events fire: one for the base speed and one for the current speed.
    /// ProjectileMovementDispatcher only listens to the current speed.
    /// </summary>
    public void SetProjectileSpeed(float projectileSpeed)
    {
        OnProjectileChangedSpeedEvent?.Invoke(projectileSpeed);
        OnProjectileChangedCurrentSpeedEvent?.Invoke(projectileSpeed);
    }
    public void SetProjectileAcceleration(float acceleration, float maxSpeed)
    {
        OnProjectileChangedAccelerationEvent?.Invoke(acceleration,maxSpeed);
    }

    public void SetProjectileData(CasteablePawnData casteablePawnData)
    {
        _casteablePawnData = casteablePawnData;
        // Assigning new data also resets the speed to the outgoing speed.
        SetProjectileSpeed(ProjectilePawnSo.ProjectileProperties.projectileSpeedOutgoing);
    }
    
    public void ClearProjetileMovementControllers()
    {
        _movementControllers.Clear();
    }
    
    public void AddProjectileMovementController(IProjectileMovementController newMovementController)
    {
        _movementControllers.Add(newMovementController);
    }
    
    public void ResetActorsHit() => _actorsHit.Clear();

    /// <summary>
    /// Removal walks backwards, so RemoveAt never skips the element that shifts into the freed
    /// slot. The ricochet handler uses this to keep only the champion player locked.
    /// </summary>
    public void ResetActorsHit(System.Predicate<Actor> shouldKeep)
    {
        for (int i = _actorsHit.Count - 1; i >= 0; i--)
        {
            if (!shouldKeep(_actorsHit[i]))
                _actorsHit.RemoveAt(i);
        }
    }

    public void SetTarget(Actor target)
    {
        _casteablePawnData.target = target;
    }
    
    public void OnTargetedProjectileHitNothing()
    {
        // Hit effects play at the projectile's own transform, since no actor was reached.
        ReportMiss();
        OnHitFxs(transform);
        DestroyProjectile();
    }
    
    public virtual void OnSkillShotProjectileReachedDestination()
    {
        OnProjectileReachedDestinationEvent?.Invoke();
    }
    
    public virtual void OnProjectileHitActor(Actor targetHit)
    {
        // Only the champion player is guarded here against being hit twice. The callers check
        // HasActorBeenHit before calling for other actors.
        if (targetHit == MobaTrainingParent.GetChampionPlayer() && _actorsHit.Contains(targetHit))
        {
            return;
        }
            
        // The actor is recorded before damage and events run, so any handler that queries
        // HasActorBeenHit already sees it.
        _actorsHit.Add(targetHit);
        _actorsHitTotal++;
        _casteablePawnData.damageSource.ApplyDamageSource(_casteablePawnData.owner, targetHit);
        OnPawnHitActorEvent?.Invoke(targetHit);
        ReportHit();
        OnHitFxs(targetHit.GetBodyTransform());
    }
    
    protected virtual void ReportHit()
    {
        OnPawnHitEvent?.Invoke();
    }
    
    protected virtual void ReportMiss()
    {
        OnPawnMissedEvent?.Invoke();
    }
    
    public bool HasActorBeenHit(Actor targetHit)
    {
        return _actorsHit.Contains(targetHit);
    }
    
    private void OnHitFxs(Transform hitTransform)
    {
        _casteablePawnData.CasteablePawn.HitEffects.PlayEffects(hitTransform,_casteablePawnData.owner, false);
    }
    
    public void DestroyProjectile()
    {
        // A projectile that never hit anything during its whole life reports a miss on
        // destruction.
        if (_actorsHitTotal <= 0)
        {
            ReportMiss();
        }
        OnProjectileDestroyedEvent?.Invoke();
        // Setting this state stops Update from ticking controllers and stops
        // ProjectileMovementDispatcher.Move.
        _projectileState = ProjectileState.BeingDestroyed;
        if (!destroyAllComponentsOnImpact)
        {
            DestroyProjectileWithFade();
        }
        else
        {
            Destroy(gameObject);
        }
    }
    
    private void DestroyProjectileWithFade()
    {
        // The listed particles stop and the listed VFX objects are destroyed. The collider is
        // disabled so no new triggers occur, and the mesh is hidden. The GameObject lives on for
        // AfterHitFadeDuration seconds so the stopped effects can finish.
        _projectileState = ProjectileState.BeingDestroyed;
        StopParticles();
        DestroyVFXObjects();
        if (TryGetComponent<Collider>(out var collider))
        {
            collider.enabled = false;
        }
        if (TryGetComponent<MeshRenderer>(out var mesh))
        {
            mesh.enabled = false;
        }
        Destroy(gameObject, _casteablePawnData.CasteablePawn.AfterHitFadeDuration);
    }
    
    private void DestroyVFXObjects()
    {
        foreach (var objectToDestroy in objectsToDestroy)
        {
            Destroy(objectToDestroy);
        }
    }
    
    private void StopParticles()
    {
        foreach (var particle in particlesToStop)
        {
            particle.Stop();
        }
    }
}
