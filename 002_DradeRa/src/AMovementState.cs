/*
 * Base for an actor's movement states. It holds the owner and the movement states it may hand over
 * to, and offers enter, update, late update and exit hooks.
 */
using System.Collections.Generic;

public abstract class AMovementState : IState
{
    protected Actor _owner;

    protected readonly List<ActorMovementStates> _statesTo;
    public abstract ActorMovementStates State { get;}
    public abstract void OnEnterState();

    protected AMovementState(Actor owner, List<ActorMovementStates> statesTo)
    {
        _owner = owner;
        _statesTo = statesTo;
    }
    
    public virtual void UpdateState() { }
    public virtual void LateUpdateState() { }
    public virtual void OnExitState() { }
    
    /// <summary>
    /// When the list contains ActorMovementStates.MAX, that entry acts as a wildcard and allows a
    /// change to any state.
    /// </summary>
    public bool CanGoToState(ActorMovementStates nextState) => 
        _statesTo.Contains(nextState) || _statesTo.Contains(ActorMovementStates.MAX);
}
