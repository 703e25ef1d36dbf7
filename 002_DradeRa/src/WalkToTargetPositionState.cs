using UnityEngine;

/// <summary>
/// State that forces movement to a specific target position and disables attacking.
/// 
/// Allows the target position to be updated while walking.
/// </summary>
public class WalkToTargetPositionState : SimpleState
{
    /// <summary>
    /// Current target position being pursued.
    /// </summary>
    private Vector3 _targetPos;

    /// <summary>
    /// Creates a new WalkToTargetPositionState.
    ///
    /// <param name="finiteStateMachine">State machine managing this state.</param>
    /// <param name="target">Initial target position.</param>
    /// </summary>
    public WalkToTargetPositionState(SimpleFiniteStateMachine finiteStateMachine, Vector3 target) : base("Evading")
    {
        this.finiteStateMachine = finiteStateMachine;
        this._targetPos = target;
    }

    /// <summary>
    /// Called when entering this state. Disables attacking and starts walking to target.
    /// </summary>
    public override void OnEnter()
    {
        ((ChampionController)finiteStateMachine.Controller).DisableAttacking();
        finiteStateMachine.Controller.ToWalk(_targetPos);
    }

    /// <summary>
    /// Updates the target position while walking.
    ///
    /// Immediately updates walking direction to new target.
    ///
    /// <param name="target">New target position.</param>
    /// </summary>
    public void SetTarget(Vector3 target)
    {
        _targetPos = target;
        // Re-issues the walk immediately; calling this while the state is inactive would also move
        // the actor.
        finiteStateMachine.Controller.ToWalk(_targetPos);
    }
}
