/*
 * Drives an allied champion in the smite microgame with a one-state machine. Initialize sets the
 * target, attack damage and a random attack speed, and it must run before Start. Start then builds
 * an attack state aimed at that target. A transition toward "ToDie" fires once the attack
 * finishes, and the object destroys itself after its death animation.
 */
using UnityEngine;

public class SmiteMicrogameAlly : SimpleFiniteStateMachine
{
    private Actor _actorToChase;
    private RangeValues _attackSpeed;
    
    private void Awake()
    {
        _controller = GetComponent<Actor>();
        if (!_controller)
        {
            Debug.LogError(">>>ChasingMinionAI: Couldn't find Actor");
        }
    }

    public void Initialize(Actor actorToChase, RangeValues attackSpeed, IntLogaritmic attackDamage)
    {
        _actorToChase = actorToChase;
        _attackSpeed = attackSpeed;
        // The damage progression is read once, at initialization.
        _controller.SetBaseAttackDamage(attackDamage.GetValue());
        SetNewAttackSpeed();

        // Removes the ally's GameObject once its death animation ends.
        _controller.OnActorFinishedDeadAnimation += () => { Destroy(gameObject); };
    }

    // States are built once the actor has started (its Start sets its first state), because the
    // attack state orders the attack on entering.
    private void Start()
    {
        InitStates();
    }

    protected override void InitStates()
    {
        AttackState attackState= new AttackState(this, _actorToChase);
        Condition_BoolDelegateCondition conditionToDie = new
            Condition_BoolDelegateCondition(() => attackState.attackFinished);
        attackState.transitions.Add(new Transition
            ("AttackToIdle", "ToDie", conditionToDie));
        
        states.Add(attackState);
        
        ChangeState(attackState.StateName);
    }

    public void SetNewAttackSpeed()
    {
        // Draws a new value from the range on each call.
        _controller.SetBaseAttackSpeed(_attackSpeed.GetValueInRange());
    }
}
