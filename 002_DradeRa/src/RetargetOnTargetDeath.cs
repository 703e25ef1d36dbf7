using System.Linq;
using UnityEngine;

/// <summary>
/// Re-picks a fresh target when the projectile's target dies, rather than flying past where it stood.
/// </summary>
[RequireComponent(typeof(Projectile), typeof(TargetedProjectileMovementController))]
public class RetargetOnTargetDeath : MonoBehaviour
{
    private Projectile _projectile;
    private TargetedProjectileMovementController _movementController;
    private Actor _watchedTarget;

    private void Awake()
    {
        _projectile = GetComponent<Projectile>();
        // Both components are guaranteed by RequireComponent, so these lookups never come back
        // null.
        _movementController = GetComponent<TargetedProjectileMovementController>();
    }

    private void Start()
    {
        // Only the cast target is watched at first; a null target leaves nothing watched and no
        // retargeting happens.
        Watch(_projectile.CasteablePawnData.target);

        // Something else may have killed the target before we started watching.
        if (_watchedTarget && IsDead(_watchedTarget))
        {
            Retarget();
        }
    }

    private void OnDestroy()
    {
        Unwatch();
    }

    private void Watch(Actor target)
    {
        _watchedTarget = target;
        if (_watchedTarget)
        {
            // Each watched actor gets exactly one subscription, removed by Unwatch before any
            // other actor is watched.
            _watchedTarget.OnActorDead += Retarget;
        }
    }

    private void Unwatch()
    {
        if (_watchedTarget)
        {
            _watchedTarget.OnActorDead -= Retarget;
        }

        _watchedTarget = null;
    }

    private void Retarget()
    {
        var deadTarget = _watchedTarget;
        // Unwatching first means a replacement that dies later is handled through its own
        // subscription, never the old one.
        Unwatch();

        // A projectile that is no longer in flight, or whose target was already struck, keeps its
        // course and is not redirected.
        if (_projectile.ProjectileState != ProjectileState.Travelling ||
            _projectile.HasActorBeenHit(deadTarget))
        {
            return;
        }

        var replacement = FindReplacement(deadTarget);
        if (!replacement)
        {
            return;
        }

        _projectile.SetTarget(replacement);
        // Both the projectile's target and the movement controller's transform must change
        // together, or it would fly at one actor while counting hits on another.
        _movementController.SetTarget(replacement.GetBodyTransform());
        Watch(replacement);
    }

    private const float SearchMargin = 300f;

    /// <summary>
    /// Picks a valid actor around the owner, preferring one of the same type as the one that died,
    /// then the one nearest to where it fell. The dead target and the owner are never picked.
    /// </summary>
    private Actor FindReplacement(Actor deadTarget)
    {
        var pawnData = _projectile.CasteablePawnData;
        var owner = pawnData.owner;
        if (!owner || IsDead(owner))
        {
            return null;
        }

        var corpsePosition = deadTarget.transform.position;
        var deadTargetType = deadTarget.ActorDataSo.ActorType;

        // The owner's attack range plus a margin.
        var searchRadius = owner.GetGameplayAttackRange() + EasingUtil.EspaceLolToUni(SearchMargin);

        // A single actor with several colliders would show up several times, hence Distinct. An
        // empty overlap yields null, and the projectile carries on unchanged.
        return Physics.OverlapSphere(owner.transform.position, searchRadius)
            .Select(hit => hit.GetComponent<Actor>())
            .Where(actor => actor && actor != deadTarget && actor != owner)
            .Distinct()
            .Where(actor => IsValidCandidate(actor, owner, pawnData))
            .OrderByDescending(actor => actor.ActorDataSo.ActorType == deadTargetType)
            .ThenBy(actor => (actor.transform.position - corpsePosition).sqrMagnitude)
            .FirstOrDefault();
    }

    private bool IsValidCandidate(Actor actor, Actor owner, CasteablePawnData pawnData)
    {
        return !IsDead(actor) &&
               actor.ActorInGameStatus.TargetableStatus.IsTargetableState() &&
               TargetValidation.IsValidTarget(pawnData.ownerTeam, pawnData.targetingData, actor) &&
               !_projectile.HasActorBeenHit(actor) &&
               owner.IsInAutoAttackRange(actor);
    }

    private static bool IsDead(Actor actor)
    {
        return actor.GetState() == ActorStates.Dead;
    }
}
