/*
 * Ranged attack that turns this prefab into a projectile: after the base setup it places the
 * object at the owner's spawn point (optionally mirrored), picks a speed, fills a
 * CasteablePawnData with owner, target, team and this attack as damage source, and initializes the
 * Projectile. OnLaunched fires last, once the projectile is fully set up.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(TargetedProjectileMovementController))]
public class RangedAttack : BaseAttack
{
    [SerializeField] private ProjectilePawnSO projectilePawn;
    [SerializeField, Tooltip("Spawns the shot mirrored across the owner's sagittal plane. Use it on champions that fire from two weapons: the configured spawn point covers one, this the other.")]
    private bool _mirrorSpawnPointX;
    [Tooltip("Projectile speed in LoL units for this attack prefab. 0 uses the owner's Firestore projectileSpeed. Use it when one champion fires attacks at different speeds (e.g. Jinx minigun vs rockets).")]
    [SerializeField] private float _projectileSpeedOverride = 0f;
    private Projectile _projectile;

    public event Action<RangedAttack> OnLaunched;
    public Actor Owner => _owner;
    public Actor Target => _target;
    public float ProjectileSpeed { get; private set; }


    public Transform SpawnPivot { get; private set; }

    public void SetMirrorSpawnPoint(bool mirror)
    {
        _mirrorSpawnPointX = mirror;
    }

    public override void InitializeAttack(Actor owner, Actor target)
    {
        base.InitializeAttack(owner, target);

        // Without a Projectile only the base setup happens, and OnLaunched is not raised.
        if (!TryGetComponent(out _projectile))
        {
            return;
        }

        SpawnPivot = owner.attackSpawnPoint;
        transform.position = GetSpawnPosition();

        // Example: an override of 2000 is used as is, while 0 falls back to the owner's projectile
        // speed.
        ProjectileSpeed = _projectileSpeedOverride > 0f ? _projectileSpeedOverride : owner.GetProjectileSpeed();

        CasteablePawnData castPawnData = new CasteablePawnData()
        {
            CasteablePawn = projectilePawn,
            initialPosition = transform.position,
            owner = _owner,
            damageSource = this,
            target = _target,
            ownerTeam = owner.Team,
            targetingData = new(TargetRelativeToTeam.Enemy, ActorType.Any)
        };
        _projectile.SetProjectileData(castPawnData);
        _projectile.SetProjectileSpeed(ProjectileSpeed);
        _projectile.Initialize();
        if (!TryGetComponent(out TargetedProjectileMovementController movement))
        {
            Debug.LogError(">>> RangedAutoAttack: Couldn't find a targeted projectile movement controller.");
            // The component is added to the projectile's object so the projectile still has a
            // movement controller.
            _projectile.gameObject.AddComponent<TargetedProjectileMovementController>();
        }

        OnLaunched?.Invoke(this);
    }

    private Vector3 GetSpawnPosition()
    {
        // Without a spawn point the shot starts one unit above the owner, and mirroring is not
        // applied.
        if (!_owner.attackSpawnPoint)
        {
            return _owner.transform.position + Vector3.up;
        }

        if (!_mirrorSpawnPointX)
        {
            return _owner.attackSpawnPoint.position;
        }

        // Mirrors in the owner's local space: a spawn point at local (0.3, 1.2, 0.5) becomes
        // (-0.3, 1.2, 0.5) before conversion back to world space.
        Vector3 spawnLocal = _owner.transform.InverseTransformPoint(_owner.attackSpawnPoint.position);
        spawnLocal.x = -spawnLocal.x;
        return _owner.transform.TransformPoint(spawnLocal);
    }
}
