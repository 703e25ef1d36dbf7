/*
 * Base for an actor's main states. Each subclass names its state and says whether movement states
 * may change during it, and CanGoToState admits the listed states, or any state when
 * ActorStates.MAX is listed.
 */
using System.Collections.Generic;

public abstract class AState : IState
{
    protected Actor _owner;
    
    protected readonly List<ActorStates> _statesTo;
    public abstract ActorStates State { get; }
    public abstract void OnEnterState();
    public abstract bool AllowsMovementStateChange();

    protected AState(Actor owner, List<ActorStates> statesTo)
    {
        _owner = owner;
        _statesTo = statesTo;
    }
    
    public virtual void UpdateState() { }
    public virtual void LateUpdateState() { }
    public virtual void OnExitState() { }
    
    public bool CanGoToState(ActorStates nextState) => _statesTo.Contains(nextState) || _statesTo.Contains(ActorStates.MAX);
}
