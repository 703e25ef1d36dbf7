using UnityEngine;

/// <summary>
/// The first time the projectile reaches its destination, it stops its current
/// movement, optionally clears the targets it hit on the way out (the player
/// stays locked unless canHitPlayerTwice is on), and flies back to its
/// owner/caster with the returning speed and acceleration.
/// The second time it reaches its destination, it is destroyed.
/// </summary>
public class ProjectileRicochetOnReachedDestination : MonoBehaviour, IProjectileReachedDestionationHandler
{
    [SerializeField] private bool _clearTargetsHitOnReturn = true;
    [SerializeField] private float         _initialSpeedReturning;
    [SerializeField] private float         _accelerationReturning;
    [SerializeField] private float         _maxSpeed;
    [SerializeField] private bool          _canHitPlayerTwice;
    [SerializeField] private GameObject[]  _objectsToHideWhenRicochet;
    [SerializeField] private GameObject[]  _objectsToShowWhenRicochet;
    
    private Projectile _projectile;
    private bool _startedRicochet;

    public Delegates.VoidVoidDelegate OnProjectileRicochet;
    
    private void Awake()
    {
        _projectile = GetComponent<Projectile>();
        _projectile.OnProjectileReachedDestinationEvent += ReachedDestination;
    }

    public void ReachedDestination()
    {
        if (!_startedRicochet)
        {
            // TryGetComponent returns only one controller, assumed to be the outgoing one.
            if (_projectile.TryGetComponent<ProjectileMovementController>(out ProjectileMovementController movementController))
            {
                movementController.SetActiveState(false); // Deactivate Directional move so it doesn't execute by mistake
            }

            if (_clearTargetsHitOnReturn)
                _projectile.ResetActorsHit(actor => !_canHitPlayerTwice && actor == MobaTrainingParent.GetChampionPlayer());

            _projectile.SetTarget(_projectile.CasteablePawnData.owner);
            // Added after the old controller is parked. Projectile only ticks controllers in its
            // list, hence the explicit Add below.
            TargetedProjectileMovementController targetedProjectileController = _projectile.gameObject.AddComponent<TargetedProjectileMovementController>();
            if (_projectile.CasteablePawnData.owner == null) // => Probably recasted toward a skillshot
            {
                targetedProjectileController.SetLastKnownPosition(_projectile.CasteablePawnData.spawnPosition);
            }
            
            _projectile.AddProjectileMovementController(targetedProjectileController);
            // The return speed is set after the new controller is added, so the dispatcher flies
            // back at this speed.
            _projectile.SetProjectileSpeed(_initialSpeedReturning);
            _projectile.SetProjectileAcceleration(_accelerationReturning, _maxSpeed);

            for (int i = 0; i < _objectsToHideWhenRicochet.Length; i++)
            {
                _objectsToHideWhenRicochet[i].SetActive(false);
            }
            
            for (int i = 0; i < _objectsToShowWhenRicochet.Length; i++)
            {
                _objectsToShowWhenRicochet[i].SetActive(true);
            }
            OnProjectileRicochet?.Invoke();
        }
        else
        {
            _projectile.DestroyProjectile();
        }

        // Set after the branch so the first call runs the return logic exactly once.
        _startedRicochet = true;
    }
}
