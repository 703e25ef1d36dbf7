using System.Collections.Generic;

/// <summary>
/// Represents a transition between states in the finite state machine.
/// 
/// Evaluates conditions and automatically changes to the next state when all conditions
/// are met. Supports optional delays and logical operators (AND/OR) for combining conditions.
/// Can be subclassed for custom transition logic (e.g., probability-based transitions).
/// </summary>
public class Transition
{
  /// <summary>
  /// Optional event invoked when this transition is triggered (before state change).
  /// Useful for logging, animations, or other side effects.
  /// </summary>
  public Delegates.VoidVoidDelegate OnTransitionTriggered;

  /// <summary>
  /// Identifier for the next state to transition to.
  /// Must match a state registered in the state machine.
  /// </summary>
  protected string _nextState;

  /// <summary>
  /// List of conditions that must be evaluated for this transition.
  /// All conditions are checked each frame, and transition fires when criteria are met.
  /// </summary>
  protected List<Condition> _conditions = new List<Condition>();

  /// <summary>
  /// Determines how multiple conditions are combined: AND (all must be true) or OR (any can be true).
  /// </summary>
  protected CONDITION_OPERATOR _conditionOperator;

  /// <summary>
  /// Delay before the transition actually occurs, in seconds.
  /// Useful for animations or wind-up effects before state change.
  /// </summary>
  protected float _waitTime;

  /// <summary>
  /// Human-readable name for debugging and logging purposes.
  /// </summary>
  public string name;

  /// <summary>
  /// Enabled flag of this transition.
  /// </summary>
  protected bool _enabled = true;

  /// <summary>
  /// Protected constructor. Use derived transitions TransitionByChance, or create your own transition.
  /// </summary>
  protected Transition() { }

  /// <summary>
  /// Creates a new transition between states.
  ///
  /// <param name="transitionName">Unique name for debugging and identification.</param>
  /// <param name="nextState">The state to transition to when conditions are met.</param>
  /// <param name="condition">Initial condition to check.</param>
  /// <param name="waitTime">Delay before transition occurs (seconds). Default: 0.</param>
  /// <param name="conditionOperator">How to combine multiple conditions: AND or OR. Default: AND.</param>
  /// </summary>
  public Transition(string transitionName, string nextState, Condition condition, float waitTime = 0,
      CONDITION_OPERATOR conditionOperator = CONDITION_OPERATOR.AND)
  {
    name = transitionName;
    _nextState = nextState;
    _conditionOperator = conditionOperator;
    // A null condition is stored as is and throws later when the conditions are updated.
    _conditions.Add(condition);
    _waitTime = waitTime;
  }

  /// <summary>
  /// Creates a new transition with multiple conditions.
  ///
  /// <param name="transitionName">Unique name for debugging and identification.</param>
  /// <param name="nextState">The state to transition to when conditions are met.</param>
  /// <param name="conditions">List of conditions to check.</param>
  /// <param name="waitTime">Delay before transition occurs (seconds). Default: 0.</param>
  /// <param name="conditionOperator">How to combine multiple conditions: AND or OR. Default: AND.</param>
  /// </summary>
  public Transition(string transitionName, string nextState, List<Condition> conditions, float waitTime = 0,
      CONDITION_OPERATOR conditionOperator = CONDITION_OPERATOR.AND)
  {
    name = transitionName;
    _nextState = nextState;
    _conditionOperator = conditionOperator;
    // The caller's list is kept by reference, so later changes to it alter this transition.
    _conditions = conditions;
    _waitTime = waitTime;
  }

  /// <summary>
  /// Evaluates conditions and changes state if criteria are met.
  /// 
  /// Updates all conditions, then checks if they satisfy the configured operator (AND/OR).
  /// If true, invokes OnTransitionTriggered and requests a state change.
  /// </summary>
  /// <param name="finiteStateMachine">The state machine to request state change from.</param>
  public virtual void TryChangeState(SimpleFiniteStateMachine finiteStateMachine)
  {
        // Conditions are updated every check, before they are evaluated, even when the transition
        // does not fire.
        UpdateConditions();
        if (CheckConditions())
        {
      OnTransitionTriggered?.Invoke();
            // OnTransitionTriggered fires before the change request, even if the wait time later
            // delays or the machine overrides the change.
            finiteStateMachine.ChangeState(_nextState, _waitTime);
        }
    }

  /// <summary>
  /// Called when the state owning this transition is entered.
  /// Notifies all conditions.
  /// </summary>
  public void CallConditionOnEnter()
    {
        foreach (Condition condition in _conditions)
        {
            condition.OnEnter();
        }
    }

  /// <summary>
  /// Updates all conditions to refresh their state.
  /// Called each frame before checking if conditions are met.
  /// </summary>
  protected void UpdateConditions()
    {
        foreach (Condition condition in _conditions)
        {
            condition.OnUpdate();
        }
    }

  /// <summary>
  /// Checks if conditions are satisfied based on the configured operator.
  /// 
  /// AND: All conditions must be true.
  /// OR: At least one condition must be true.
  /// </summary>
  /// <returns>True if the configured logical operation succeeds.</returns>
  protected bool CheckConditions()
  {
    switch (_conditionOperator)
    {
      case CONDITION_OPERATOR.AND:
        return CheckWithAND();

      case CONDITION_OPERATOR.OR:
        return CheckWithOR();
    }

    // Reached only for an operator value other than AND or OR, which never fires.
    return false;
  }

  /// <summary>
  /// Checks all conditions with AND logic.
  /// All conditions must be true for the transition to succeed.
  /// </summary>
  protected bool CheckWithAND()
  {
    // An empty list passes AND, so a transition with no conditions fires every check.
    foreach (Condition condition in _conditions)
    {
            if (!condition.CheckCondition())
            {
                return false;
            }
        }
    // Triggered callbacks fire only after all conditions pass, so none fires on a partial match.
    foreach (Condition condition in _conditions)
    {
            condition.OnConditionTriggered?.Invoke();
    }
    return true;
  }

  /// <summary>
  /// Checks all conditions with OR logic.
  /// At least one condition must be true for the transition to succeed.
  /// </summary>
  protected bool CheckWithOR()
  {
    foreach (Condition condition in _conditions)
    {
      // Only the first true condition gets its triggered callback; later ones are neither
      // evaluated nor notified.
      if (condition.CheckCondition())
      {
        condition.OnConditionTriggered?.Invoke();
        return true;
      }
    }

    // An empty list fails OR, so such a transition never fires.
    return false;
  }

  /// <summary>
  /// Returns the identifier of the state this transition leads to.
  /// </summary>
  #region Implementation of ITransition

  public string GetNextState()
  {
    return _nextState;
  }

  #endregion
}
