/*
 * Runs a caster that chases a target, charges its ability once in range, releases it, and then
 * dies. Initialize sets speed, picks the ability and draws the range. It then derives the channel
 * duration from that range, wires the callbacks and builds the aim handler. Only then does it call
 * InitStates, which reads the channel duration and the aim handler. The states run Chasing,
 * Channeling, Cast, then ToDie.
 */
using System;
using UnityEngine;

public class XerathAggroAI : CastAndDieAI
{
    private Coroutine _castingCoroutine;
    private float _randomCastTime;
    private float _totalRandomCastTime;

    private CasterAimHandler _aimHandler;

    /// <summary>
    /// Base Awake runs first, then the components are fetched. Initialize needs both _spellCaster
    /// and _controller.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        _spellCaster = GetComponent<SpellCasterManager>();
        _controller = GetComponent<ChampionController>();
        
        if (!_controller)
        {
            Debug.LogError(">>>XerathAggroAI: Couldn't find XerathChampionController component");
        }

        _controller.OnActorDead += OnXerathDead;
    }

    private void OnXerathDead()
    {
        if(_castingCoroutine != null)
        {
            StopCoroutine(_castingCoroutine);
        }
    }

    protected override void InitStates()
    {
        // CHASE STATE
        ChasingTargetState chasingState = new ChasingTargetState(this, _targetChampionController, States.Chasing);

        // Chasing ends as soon as the aim handler's range check passes. There is no cooldown check
        // here.
        var canReachTargetCondition = new Condition_BoolDelegateCondition(()=>_aimHandler.CheckTargetIsInRange());

        chasingState.transitions.Add(new Transition(Transitions.ChaseToChanneling, States.Channeling, canReachTargetCondition));

        states.Add(chasingState);






        // CHANNELING STATE
        ChannelingState channelingState = new ChannelingState(this, _spellCaster, _abilityToCast);

        // The float is copied now, so _totalRandomCastTime must be set before InitStates. The
        // charge lasts this long before the release in Cast.
        Condition_Timer castingTimer = new Condition_Timer(_totalRandomCastTime);

        channelingState.transitions.Add(new Transition(Transitions.ChannelingToCast, States.Cast, castingTimer));
        states.Add(channelingState);

        // CASTING STATE
        CastingState castingState = new CastingState(this, _spellCaster, _aimHandler, _abilityToCast);

        Condition_EventTrigger OnFinishedCastingCondition = new Condition_EventTrigger();
        _spellCaster.OnFinishedCasting += OnFinishedCastingCondition.Trigger;

        // After the cast finishes, the AI goes to ToDie, with SUICIDE_TIME passed alongside the
        // trigger.
        castingState.transitions.Add(new Transition(Transitions.CastToDie, States.ToDie, OnFinishedCastingCondition, SUICIDE_TIME, CONDITION_OPERATOR.AND));

        states.Add(castingState);


        // DIE
        DieState dieState = new DieState(this, _spawner, 0);
        states.Add(dieState);

        // Starts chasing after a 0.1 s delay.
        ChangeState(chasingState.StateName, 0.1f);
    }

    public override void Initialize(ChasingCasterDefinition paramaters, AbilityType abilityType, SpawnerBase spawnerManager, Delegates.VoidVoidDelegate onAbilityHitCallback = null, Delegates.VoidVoidDelegate onAbilityMissCallback = null, Delegates.VoidVoidDelegate onSelfDestroy = null, ChampionController targetController = null)
    {
        // A null argument keeps whatever target the field already holds.
        if(targetController != null)
        {
            _targetChampionController = targetController;
        }
        _spawner = spawnerManager;

        _controller.SetBaseMovementSpeed(paramaters.movementSpeed);

        float range = paramaters.attackRange.GetValueInRange();
        SetInitialAbility(abilityType);

        // The drawn range feeds both this channel duration and the aim handler built below.
        _totalRandomCastTime = AIHelper.GetChargedAbilityChannelTimeFromPercentage(_abilityToCast, range);

        _spellCaster.AddCallbackOnHit(onAbilityHitCallback);
        _spellCaster.AddCallbackOnMiss(onAbilityMissCallback);
        // Adding a null delegate with += leaves the event unchanged.
        _controller.OnSelfDestroy += onSelfDestroy;
        // Destroy runs once the death animation finishes.
        _controller.OnActorFinishedDeadAnimation += Destroy;

        _aimHandler = AIHelper.GetAIAimHandlerBasedOnAbility(Controller as ChampionController, _abilityToCast, range, paramaters.skillshotOffsetArea, _targetChampionController);

        InitStates();
    }

    public override void Initialize(ChasingCasterProgressionDefinition paramaters, AbilityType abilityType, SpawnerBase spawnerManager, Delegates.VoidVoidDelegate onAbilityHitCallback = null, Delegates.VoidVoidDelegate onAbilityMissCallback = null, Delegates.VoidVoidDelegate onSelfDestroy = null, ChampionController targetController = null)
    {
        if (targetController != null)
        {
            _targetChampionController = targetController;
        }
        _spawner = spawnerManager;

        _controller.SetBaseMovementSpeed(paramaters.movementSpeed.GetValue());

        // The range is drawn uniformly between the current min and max. For example, min 5 and max
        // 9 gives any float from 5 to 9 inclusive.
        float range = UnityEngine.Random.Range(paramaters.attackRangeMin.GetValue(), paramaters.attackRangeMax.GetValue());
        SetInitialAbility(abilityType);

        _totalRandomCastTime = AIHelper.GetChargedAbilityChannelTimeFromPercentage(_abilityToCast, range);

        _spellCaster.AddCallbackOnHit(onAbilityHitCallback);
        _spellCaster.AddCallbackOnMiss(onAbilityMissCallback);
        _controller.OnSelfDestroy += onSelfDestroy;
        _controller.OnActorFinishedDeadAnimation += Destroy;

        _aimHandler = AIHelper.GetAIAimHandlerBasedOnAbility(Controller as ChampionController, _abilityToCast, range, paramaters.skillshotOffsetArea.GetValue(), _targetChampionController);

        InitStates();
    }

    private void OnDrawGizmos()
    {

    }
}
