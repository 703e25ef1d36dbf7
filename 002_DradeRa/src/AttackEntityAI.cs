/*
 * Drives an AI caster through a loop of three states: it chases the target until the aim handler
 * reports it in range, attacks, casts the ability, and returns to chasing when the spell caster
 * reports it has finished casting. Awake caches the spell caster and controller. Initialize must
 * run before any state exists, since it sets up the speed, the callbacks, the destroy handlers and
 * the aim handler that the states share.
 */
using DG.Tweening;
using UnityEngine;

public partial class AttackEntityAI : SimpleFiniteStateMachine, IAICaster
{
    protected SpellCasterManager _spellCaster;
    protected Actor _targetEntityController;
    
    protected SpawnerBase _spawner;
    protected BaseAbility _abilityToCast;
    private CasterAimHandler _aimHandler;
    
    protected virtual void Awake()
    {
        _spellCaster       = GetComponent<SpellCasterManager>();
        _controller        = GetComponent<ChampionController>();
        
        if (!_controller) Debug.LogError($">>>RoamingChampionIA: Couldn't find ChampionController component");
    }

    public virtual void Initialize(ChasingCasterDefinition paramaters, AbilityType abilityType, SpawnerBase spawnerManager, Delegates.VoidVoidDelegate onAbilityHitCallback = null, 
    Delegates.VoidVoidDelegate onAbilityMissCallback = null, Delegates.VoidVoidDelegate onSelfDestroy = null, Actor targetEntityController = null)
    {
        // A null argument keeps whatever target is already assigned instead of clearing it.
        if(targetEntityController != null)
            _targetEntityController = targetEntityController;
        
        _spawner         = spawnerManager;
        
        _controller.SetBaseMovementSpeed(paramaters.movementSpeed);
        // Rolled once from the definition's range and used only to build the aim handler.
        float attackRange = paramaters.attackRange.GetValueInRange();
        
        SetInitialAbility(abilityType);
        
        _spellCaster.AddCallbackOnHit(onAbilityHitCallback);
        _spellCaster.AddCallbackOnMiss(onAbilityMissCallback)  ;
        
        _controller.OnSelfDestroy += onSelfDestroy;
        // The game object is removed when the death animation ends, not when OnSelfDestroy fires.
        _controller.OnActorFinishedDeadAnimation += Destroy;  
        
        // Aim:
        _aimHandler = AIHelper.GetAIAimHandlerBasedOnAbility(Controller as ChampionController, _abilityToCast, attackRange, paramaters.skillshotOffsetArea, _targetEntityController);
        
        // InitStates must come after the aim handler is assigned, because the casting state is
        // handed the handler itself.
        InitStates();
    }

    protected override void InitStates()
    {
        //// Define States ////
        // Chasing State:
        ChasingTargetState chasingState = new ChasingTargetState(this, _targetEntityController, "Chasing");
        // Polled condition: the lambda reads _aimHandler each time the transition is checked.
        Condition_BoolDelegateCondition chaseToAttackCondition = new Condition_BoolDelegateCondition(() => _aimHandler.CheckTargetIsInRange());
        Transition chaseToAttackTransition           = new Transition("ChasingToAttack", "Attack", chaseToAttackCondition);
        // Attach transition to state and add state to FSM:
        chasingState.transitions.Add(chaseToAttackTransition);
        states.Add(chasingState);
        
        // Attack State:
        AttackState attackState = new AttackState(this, _targetEntityController);
        // An event trigger is not polled, so the move to Cast happens only after Trigger is called
        // on this condition.
        Condition_EventTrigger attackToCastTriggerCondition = new Condition_EventTrigger();
        Transition attackToCastTransition = new Transition("AttackToCast", "Cast", attackToCastTriggerCondition);
        // Attach transition to state and add state to FSM:
        attackState.transitions.Add(attackToCastTransition);
        states.Add(attackState);
        
        // Cast State :
        CastingState castState = new CastingState(this, _spellCaster, _aimHandler, _abilityToCast);
        Condition_EventTrigger castToChaseTriggerCondition = new Condition_EventTrigger(); // Trigger condition
        // This subscription is what sends the machine back to Chasing after each finished cast.
        _spellCaster.OnFinishedCasting += castToChaseTriggerCondition.Trigger; // Register trigger condition against finished casting event
        Transition castToChaseTransition = new Transition("CastToChase", "Chasing", castToChaseTriggerCondition);
        // Attach transition to state and add state to FSM:
        castState.transitions.Add(castToChaseTransition);
        states.Add(castState);
        
        //// End of Define States ////

        ChangeState(chasingState.StateName, 0.1f);
    }

    protected void Destroy()
    {
        // Destroys the whole GameObject, not just this component.
        UnityEngine.GameObject.Destroy(gameObject);
    }
}
