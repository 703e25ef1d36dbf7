/*
 * Neutral actor state that only notifies the animator on entry and, unlike the dead state, allows
 * movement state changes.
 */
using UnityEngine;

public class StateNone : AState
{
    public override ActorStates State => ActorStates.None;
    
    public StateNone(Actor owner) : base(owner, statesTo: new() { ActorStates.MAX }) { }

    public override void OnEnterState() {
        _owner.AnimatorController?.OnActorStateChanged(ActorStates.None);
    }

    public override bool AllowsMovementStateChange() {
        return true;
    }
}
