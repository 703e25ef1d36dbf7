using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Data structure defining a state with probabilistic transition weighting.
/// 
/// Used by TransitionByChance to implement weighted random state selection
/// with streak limiting to prevent same state being selected too many times in a row.
/// </summary>
public struct StateTransitionByChanceData
  {
    /// <summary>
    /// Name of the state to transition to.
    /// </summary>
    public string stateName;

    /// <summary>
    /// Current streak count (how many times this state has been selected consecutively).
    /// </summary>
    public int streak;

    /// <summary>
    /// Maximum consecutive selections of this state before it is skipped.
    /// </summary>
    public int streakLimit;

    /// <summary>
    /// Probability weighting for this state.
    /// </summary>
    public IntLogaritmic chance;

    /// <summary>
    /// Creates a new state data entry with an int chance value.
    ///
    /// <param name="name">State name.</param>
    /// <param name="streakLimitValue">Max consecutive selections.</param>
    /// <param name="chanceValue">Probability weight as int.</param>
    /// <param name="streakValue">Initial streak count (default: 0).</param>
    /// </summary>
    public StateTransitionByChanceData(string name, int streakLimitValue, int chanceValue, int streakValue = 0)
    {
      stateName = name;
      streak = streakValue;
      streakLimit = streakLimitValue;
      // Wraps the int in an IntLogaritmic, whose GetValue supplies the weight used in the roll.
      chance = new IntLogaritmic(chanceValue);
    }

    /// <summary>
    /// Creates a new state data entry with a logarithmic chance value.
    ///
    /// <param name="name">State name.</param>
    /// <param name="streakLimitValue">Max consecutive selections.</param>
    /// <param name="chanceValue">Probability weight as IntLogaritmic.</param>
    /// <param name="streakValue">Initial streak count (default: 0).</param>
    /// </summary>
    public StateTransitionByChanceData(string name, int streakLimitValue, IntLogaritmic chanceValue, int streakValue = 0)
    {
      stateName = name;
      streak = streakValue;
      streakLimit = streakLimitValue;
      // A new IntLogaritmic is built from the one given instead of storing it directly.
      chance = new IntLogaritmic(chanceValue);
    }
  }

/// <summary>
/// Transition that selects the next state based on weighted probability.
/// 
/// Evaluates base conditions, then uses random selection weighted by chance values
/// to pick from available states. Includes streak limiting to prevent same state
/// being selected too many times in a row.
/// </summary>
public class TransitionByChance : Transition
{
    /// <summary>
    /// List of states and their probability weights/streak limits.
    /// </summary>
    private List<StateTransitionByChanceData> _statesDataList;

  /// <summary>
  /// Creates a new probabilistic transition.
  ///
  /// <param name="transitionName">Unique name for debugging.</param>
  /// <param name="statesDataList">States with their probability weights and streak limits.</param>
  /// <param name="condition">Initial condition to enable this transition.</param>
  /// <param name="waitTime">Delay before transition occurs (seconds). Default: 0.</param>
  /// <param name="conditionOperator">How to combine multiple conditions: AND or OR. Default: AND.</param>
  /// </summary>
  public TransitionByChance(string transitionName, List<StateTransitionByChanceData> statesDataList, Condition condition, float waitTime = 0,
        CONDITION_OPERATOR conditionOperator = CONDITION_OPERATOR.AND)
    {
        name = transitionName;
        // The base constructor leaves _nextState unset; the target state comes from the roll
        // instead.
        _conditions.Add(condition);
        _conditionOperator = conditionOperator;
        _statesDataList = statesDataList;
        _waitTime = waitTime;
    }

  /// <summary>
  /// Creates a new probabilistic transition with multiple conditions.
  ///
  /// <param name="transitionName">Unique name for debugging.</param>
  /// <param name="statesDataList">States with their probability weights and streak limits.</param>
  /// <param name="conditions">List of base conditions to check.</param>
  /// <param name="waitTime">Delay before transition occurs (seconds). Default: 0.</param>
  /// <param name="conditionOperator">How to combine multiple conditions: AND or OR. Default: AND.</param>
  /// </summary>
  public TransitionByChance(string transitionName, List<StateTransitionByChanceData> statesDataList, List<Condition> conditions, float waitTime = 0,
        CONDITION_OPERATOR conditionOperator = CONDITION_OPERATOR.AND)
    {
        name = transitionName;
        _conditions = conditions;
        _conditionOperator = conditionOperator;
        _statesDataList = statesDataList;
        _waitTime = waitTime;
    }

  /// <summary>
  /// Evaluates conditions and selects next state using weighted random selection.
  /// 
  /// Algorithm:
  /// 1. Update base conditions
  /// 2. Check if base conditions are satisfied
  /// 3. If yes, calculate total probability weight across all states
  /// 4. Roll random number to select a state
  /// 5. Reset streak on other states, increment on selected state
  /// 6. Request state change
  ///
  /// Streak limiting: A state that has reached its streakLimit is skipped on the
  /// next roll and its streak is reset.
  /// </summary>
  /// <param name="finiteStateMachine">The state machine to request state change from.</param>
  public override void TryChangeState(SimpleFiniteStateMachine finiteStateMachine)
  {
    UpdateConditions();
    if (!CheckConditions())
  {
    return;
  }

  // The triggered event fires before the roll, even if every state is then skipped by its streak
  // limit.
  OnTransitionTriggered?.Invoke();
  int total = 0;
  foreach (StateTransitionByChanceData statesData in _statesDataList)
  {
    total += statesData.chance.GetValue();
  }

  // Range is exclusive of total, giving 0..total-1; with weights 3 and 1, rolls 0-2 pick the first
  // and 3 picks the second. A zero total always rolls 0 and then selects no state.
  int selected = UnityEngine.Random.Range(0, total);
  int sum = 0;
  bool flag = false;
  for (int i = 0; i < _statesDataList.Count; i++)
      {
        StateTransitionByChanceData stateData = _statesDataList[i];
        sum += stateData.chance.GetValue();
        // A state whose streak has reached its limit is passed over without falling through to the
        // next one, so that roll changes nothing and the streak resets to zero for the next roll.
        if (stateData.streak < stateData.streakLimit && !flag && selected < sum)
        {
          flag = true;
      finiteStateMachine.ChangeState(stateData.stateName, _waitTime);
          stateData.streak++;
        }
    else
    {
      // Every state not chosen this roll has its streak reset, so streaks count only consecutive
      // picks.
      stateData.streak = 0;
    }

    // The struct is a copy, so it must be written back or the streak changes are lost.
    _statesDataList[i] = stateData;
  }
}
}
