/// <summary>
/// State that handles minion combat.
/// 
/// Attacks the current target and subscribes the target handler to the
/// target's death so a new target can be chosen.
/// </summary>
public class MinionAttackState : SimpleState
{
    #region Fields

    /// <summary>
    /// The actor currently being attacked.
    /// </summary>
    private Actor _target;

    /// <summary>
    /// Handler that provides targeting logic (which enemy to target next).
    /// </summary>
    private MinionTargetHandler _targetHandler;

    #endregion

    /// <summary>
    /// Creates a new MinionAttackState.
    ///
    /// <param name="finiteStateMachine">State machine managing this state.</param>
    /// <param name="target">Initial target to attack.</param>
    /// <param name="targetHandler">Target selection logic.</param>
    /// </summary>
    public MinionAttackState(SimpleFiniteStateMachine finiteStateMachine, Actor target, MinionTargetHandler targetHandler) : base("Attack")
    {
        this.finiteStateMachine = finiteStateMachine;
        _target = target;
        _targetHandler = targetHandler;
    }

    #region Implementation of SimpleState

    /// <summary>
    /// Called when entering attack state. Takes the handler's target and subscribes to its death event.
    /// </summary>
        public override void OnEnter()
    {
        // The constructor's target is only the previous one to unsubscribe from; the handler's
        // choice replaces it on every entry.
        UpdateTarget(_targetHandler.GetTarget());
    }

    #endregion

    /// <summary>
    /// Issues an attack command to the actors controller.
    /// </summary>
    public void Attack()
    {
        finiteStateMachine.Controller.ToAttack(_target);
    }

    /// <summary>
    /// Switches to a new target when current one dies or becomes invalid.
    ///
    /// <param name="newTarget">The new target actor.</param>
    /// </summary>
    public void UpdateTarget(Actor newTarget)
    {
        if (_target != null)
        {
            // Unsubscribing first keeps the handler from being added twice or from reacting to a
            // target no longer attacked.
            _target.OnActorDead -= _targetHandler.ResetData;
        }

        _target = newTarget;

        // A null newTarget throws here, after the old subscription has been removed.
        _target.OnActorDead += _targetHandler.ResetData;

        // Every target change issues a fresh attack command at once.
        Attack();
    }
}
