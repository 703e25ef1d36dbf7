using System.Collections.Generic;

/// <summary>
/// Abstract base class for all AI states in the finite state machine.
/// 
/// Defines the lifecycle of a state (Enter/Update/Exit) and manages transitions
/// to other states based on conditions. Provides optional delegates for custom
/// state behavior without subclassing.
/// </summary>
public abstract class SimpleState : ISimpleState
{
    private string _stateName;
    /// <summary>
    /// Unique identifier for this state (e.g., "Idle", "Chasing", "Attacking").
    /// </summary>
    public string StateName
    {
        get { return _stateName; }
        protected set { _stateName = value; }
    }

    /// <summary>
    /// List of transitions that can move this state to other states.
    /// Evaluated each frame in CheckTransitions().
    /// </summary>
    public List<Transition> transitions = new List<Transition>();

    /// <summary>
    /// Optional event invoked when entering this state.
    /// Useful for running code without subclassing (e.g., logging, animations).
    /// </summary>
    public Delegates.VoidVoidDelegate OnEnterDelegate;

    /// <summary>
    /// Optional event invoked each frame while in this state.
    /// </summary>
    public Delegates.VoidVoidDelegate OnUpdateDelegate;

    /// <summary>
    /// Optional event invoked when exiting this state.
    /// </summary>
    public Delegates.VoidVoidDelegate OnExitDelegate;

    /// <summary>
    /// Back-reference to the state machine that owns this state.
    /// Used by transitions to trigger state changes.
    /// </summary>
    public SimpleFiniteStateMachine finiteStateMachine;

    /// <summary>
    /// Creates a new SimpleState with the given name.
    ///
    /// <param name="newStateName">Unique identifier for this state.</param>
    /// </summary>
    public SimpleState(string newStateName)
    {
        // Names are how transitions find states, so two states sharing a name cannot be told apart
        // by ChangeState.
        StateName = newStateName;
    }

    #region Implementation of IState / ISimpleState

    /// <summary>
    /// Called when transitioning into this state.
    /// Invokes subclass implementation and optional OnEnterDelegate.
    /// </summary>
    public void OnEnterState()
    {
        // The subclass hook runs before the delegate, so the delegate sees the state as already
        // set up; the same order holds for update and exit.
        OnEnter();
        OnEnterDelegate?.Invoke();
    }

    /// <summary>
    /// Called every frame while this state is active.
    /// Invokes subclass implementation and optional OnUpdateDelegate.
    /// </summary>
    public void OnUpdateState()
    {
        OnUpdate();
        OnUpdateDelegate?.Invoke();
    }

    /// <summary>
    /// Called when transitioning out of this state.
    /// Invokes subclass implementation and optional OnExitDelegate.
    /// </summary>
    public void OnExitState()
    {
        OnExit();
        OnExitDelegate?.Invoke();
    }

    #endregion

    #region Callbacks

    /// <summary>
    /// Override to implement custom logic when entering this state.
    /// </summary>
    #region Implementation of IState

    public virtual void OnEnter()
    {

    }

    /// <summary>
    /// Override to implement custom logic that runs every frame while in this state.
    /// </summary>
    public virtual void OnUpdate()
    {

    }

    /// <summary>
    /// Override to implement custom logic when exiting this state.
    /// </summary>
    public virtual void OnExit()
    {

    }

    #endregion

    #endregion

    /// <summary>
    /// Evaluates and triggers transitions to other states.
    /// Called each frame by the state machine. Lets every transition
    /// try to change the state.
    /// </summary>
    public void CheckTransitions()
    {
        // Every transition is tried even after one fires, so with several true in one frame the
        // machine receives several ChangeState calls and how they resolve is up to ChangeState.
        for (int i = 0; i < transitions.Count; i++)
        {
            transitions[i].TryChangeState(finiteStateMachine);
        }
    }

    /// <summary>
    /// Notifies the conditions of all transitions that this state has been entered.
    /// </summary>
    public void CallConditionsEnter()
    {
        for (int i = 0; i < transitions.Count; i++)
        {
            // Lets conditions reset their own timers or counters each time the owning state is
            // entered.
            transitions[i].CallConditionOnEnter();
        }
    }
}
