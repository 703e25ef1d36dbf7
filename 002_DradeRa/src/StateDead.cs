/*
 * Terminal actor state that strips buffs, halts movement and pathfinding, and plays the death
 * animation. It also detaches the owner from its target's attacker list, clears its own attackers
 * and disables its collider. It refuses every movement state change.
 */
using UnityEngine;

public class StateDead : AState
{
    private readonly ActorPathfinder _pathfinder;

    public override ActorStates State => ActorStates.Dead;

    public StateDead(Actor owner) : base(owner, new()) {
        _pathfinder = _owner.Pathfinder;
    }

    public override void OnEnterState()
    {
        _owner.BuffManager.RemoveAllBuffs();
        _owner.ToStopMovement();
        _pathfinder.DeactivatePathfinder();
        _owner.AnimatorController?.OnDeath();
        
        // Removes the owner from its target's attacker list so that list no longer holds a dead
        // actor.
        if (_owner.GetAttackTarget()) {
            _owner.AttackTarget.attackers.Remove(_owner);
        }

        _owner.attackers.Clear();

        if (_owner.gameObject.TryGetComponent(out Collider collider)) {
            collider.enabled = false;
        }
    }

    public override bool AllowsMovementStateChange() {
        return false;
    }
}
