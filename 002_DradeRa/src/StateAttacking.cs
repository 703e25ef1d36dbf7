/*
 * Keeps an actor attacking one target. On entry it closes the gap through a chasing movement state
 * when the target is out of range, and otherwise stops. Each update starts an attack when the
 * attack handler's cooldown and the owner allow it. Leaving the state always interrupts the
 * handler's current attack. Any state may follow it, and its movement is driven in LateUpdateState
 * by an ActorMovementHandler.
 */
using System.Collections.Generic;
using UnityEngine;

public class StateAttacking : AState
{
    public override ActorStates State => ActorStates.Attacking;

    private Actor _targetToAttack;
    private AttackHandler _attackHandler;
    private readonly ActorPathfinder _pathfinder;
    private readonly ActorMovementHandler _actorMovementHandler;

    private const float TIME_PERCENTAGE_TO_START_CHASE = 0.5f;

    public StateAttacking(Actor owner, Actor target, AttackHandler attackHandler) : base(owner,
        new List<ActorStates>() { ActorStates.MAX })
    {
        _targetToAttack = target;
        _attackHandler = attackHandler;
        _pathfinder = _owner.Pathfinder;

        _actorMovementHandler = new ActorMovementHandler(_owner, _pathfinder);
    }
    
    public override void OnEnterState()
    {
        // A swing already aimed at the same target is left running, so re-entering with the same
        // target does not restart it.
        InterruptPreviousAttack();

        if (!CheckIsInRange())
        {
            // The chase stops at attack range plus the target's radius, and this same state is
            // passed in to be set on the owner when the chase arrives.
            _owner.SetMovementState(new StateChasing(_owner, _targetToAttack, this,
                _owner.GetGameplayAttackRange() + _targetToAttack.GetGameplayRadius()));
            return;
        }

        _owner.ToStopMovement(false);
    }

    public override void UpdateState()
    {
        // A missing or dead target only stops movement; the state itself is not changed here.
        if (_targetToAttack == null || _targetToAttack.GetState() == ActorStates.Dead)
        {
            _owner.ToStopMovement(false);
            return;
        }

        // Multiplied, not divided: before an actor's first attack both are 0, and 0/0 would start an attack out of range.
        if (!CheckIsInRange() && _attackHandler.GetCurrentAttackTime() >=
            TIME_PERCENTAGE_TO_START_CHASE * _attackHandler.GetCurrentAttackDuration()) //50% de la atk time
        {
            // Example: with a 1.0 s attack duration, a target that has left range is chased once
            // the current attack time reaches 0.5 s.
            _owner.SetMovementState(new StateChasing(_owner, _targetToAttack, this,
                _owner.GetGameplayAttackRange() + _targetToAttack.GetGameplayRadius()));
            return;
        }

        if (CanAttack())
        {
            // Before each attack starts, the owner halts and turns to the target, and the animator
            // is told the actor is idle.
            _owner.ToStopMovement(false);
            _owner.LookAt(_targetToAttack.transform.position);
            _owner.AnimatorController?.OnMovementStateChanged(ActorMovementStates.Idle);
            _attackHandler.StartAttack(_targetToAttack);
        }
    }

    public override void LateUpdateState()
    {
        _actorMovementHandler.UpdateMovement();
    }

    public override void OnExitState()
    {
        InterruptAttack();
    }

    public override bool AllowsMovementStateChange()
    {
        return true;
    }

    private void InterruptPreviousAttack()
    {
        // Interrupts only an attack on some other target; no attack at all, or an attack on this
        // target, is left alone.
        if (_attackHandler.IsAttacking(_targetToAttack))
            return;

        if (_attackHandler.IsAttacking())
        {
            _attackHandler.InterruptAttack();
        }
    }

    private void InterruptAttack()
    {
        _attackHandler.InterruptAttack();
    }

    public bool CanAttack()
    {
        // Requires both an attack that is off cooldown and the owner's canAttack flag.
        return !_attackHandler.AttackOnCooldown() && _owner.canAttack;
    }

    private bool CheckIsInRange()
    {
        // Uses the owner's auto-attack range test.
        if (!_owner.IsInAutoAttackRange(_targetToAttack))
        {
            return false;
        }

        return true;
    }

    public Actor GetTarget()
    {
        return _targetToAttack;
    }
}
