/*
 * Keeps a caster enemy near the player champion and casts again and again, where the base class
 * casts only once. Awake always targets the player. An Initialize overload sets speed, ability,
 * callbacks, the cast timing window and the minimum distance, and builds the aim handler. Start
 * then builds the states. The enemy idles near the player and chases when the player gets too far
 * away. A global transition forces a cast once the cast timer has elapsed and the player is within
 * ability range; after each cast the enemy returns to chasing.
 */
using UnityEngine;

public class ChasingCasterAI : CastAndDieAI
{
    private const float CLOSE_PLAYER_DISTANCE_OFFSET = 0.5f;

    private float _minTimeToCast;
    private float _maxTimeToCast;
    private float _minDistanceToPlayer;
    private Coroutine _movementCoroutine;
    private CastingState _castingState;
    private ChannelingState _channelingState;
    /// <summary>
    /// This handler is separate from the one CastAndDieAI keeps privately; it is the one the
    /// casting state here uses.
    /// </summary>
    protected CasterAimHandler _aimHandler;

    protected override void Awake()
    {
        _spellCaster = GetComponent<SpellCasterManager>();
        _controller = GetComponent<ChampionController>();
        _targetChampionController = MobaTrainingParent.GetChampionPlayer();
        if (!_controller)
        {
            Debug.LogError(">>>ChasingCasterAI: Couldn't find ChampionController component");
        }

    }

    protected override void InitStates()
    {
        //Control auto cast
        System.Collections.Generic.List<Condition> autoCastTransitions = new System.Collections.Generic.List<Condition>()
        { new Condition_Timer(new RangeValues(_minTimeToCast, _maxTimeToCast)),
            new Condition_AtDistance(AIHelper.GetAbilityRange(_abilityToCast), _targetChampionController.transform, _controller.transform) };

        // AND: the timer alone is not enough; the player must also be within the ability's range.
        globalTransitions.Add(new Transition("AnyToCast", "Cast", autoCastTransitions, 0, CONDITION_OPERATOR.AND));

        IdleState idleState = new IdleState(this);

        Condition_OutOfRange playerInAimRange = new Condition_OutOfRange(_minDistanceToPlayer, _targetChampionController.transform, _controller.transform);
        idleState.transitions.Add(new Transition("IdleToChase", "Chasing", playerInAimRange));
        states.Add(idleState);


        ChasingTargetState chasingState = new ChasingTargetState(this, MobaTrainingParent.GetChampionPlayer(), "Chasing");
        // The 0.5 gap between the two thresholds keeps the states from flipping at one boundary:
        // with a minimum of 5, chasing starts beyond 5 and stops within 4.5.
        Condition_AtDistance playerOutOfAimRange = new Condition_AtDistance(_minDistanceToPlayer - CLOSE_PLAYER_DISTANCE_OFFSET,
            _targetChampionController.transform, _controller.transform);
        chasingState.transitions.Add(new Transition("ChaseToIdle", "Idle", playerOutOfAimRange));
        states.Add(chasingState);

        CastingState castingState = new CastingState(this, _spellCaster, _aimHandler, _abilityToCast);
        Condition_EventTrigger onFinishCasting = new Condition_EventTrigger();
        _spellCaster.OnFinishedCasting += onFinishCasting.Trigger;
        // A finished cast leads back to chasing instead of dying, so the enemy keeps casting.
        castingState.transitions.Add(new Transition("CastToSearch", "Chasing", onFinishCasting));
        states.Add(castingState);

        ChangeState(idleState.StateName);
    }

    public void Initialize(RangedCasterDefinition paramaters, AbilityType abilityType, Delegates.VoidVoidDelegate onAbilityHitCallback = null,
        Delegates.VoidVoidDelegate onAbilityMissCallback = null)
    {
        _controller.SetBaseMovementSpeed(paramaters.enemyMovementSpeed);
        float currentAttackRange = paramaters.enemiesAttackRange.GetValueInRange();

        SetInitialAbility(abilityType);
        _spellCaster.AddCallbackOnHit(onAbilityHitCallback);
        _spellCaster.AddCallbackOnMiss(onAbilityMissCallback);
        _controller.OnActorFinishedDeadAnimation += Destroy;
        // Only the bounds are stored here. InitStates builds the timer from them at Start, so the
        // setters below must be called before then to take effect.
        _minTimeToCast = paramaters.timeToCast.Min;
        _maxTimeToCast = paramaters.timeToCast.Max;
        _minDistanceToPlayer = paramaters.minDistanceToPlayer;

        // Setting unlimited ability
        _spellCaster.GetAbility(_spellCaster.ChampionController.ChampionDataSo.AimAbilities).CasteableData.coolDown= 0.0f;
        // Built with a null target champion, while the base class passes its target.
        _aimHandler = AIHelper.GetAIAimHandlerBasedOnAbility(Controller as ChampionController, _abilityToCast, currentAttackRange, paramaters.skillshotOffsetArea, null);
    }
    public void Initialize(RangedCasterProgressionDefinition parameters, AbilityType abilityType, Delegates.VoidVoidDelegate onAbilityHitCallback = null,
        Delegates.VoidVoidDelegate onAbilityMissCallback = null)
    {
        _controller.SetBaseMovementSpeed(parameters.rangedSpeed.GetValue());
        // Scales the sampled range by 0.01, so a sampled 550 becomes 5.5.
        float currentAttackRange = parameters.enemiesAttackRange.GetValueInRange() * 0.01f;

        SetInitialAbility(abilityType);
        _spellCaster.AddCallbackOnHit(onAbilityHitCallback);
        _spellCaster.AddCallbackOnMiss(onAbilityMissCallback);
        _controller.OnActorFinishedDeadAnimation += Destroy;
        _minTimeToCast = parameters.minTimeToCast.GetValue();
        _maxTimeToCast = parameters.maxTimeToCast.GetValue();
        _minDistanceToPlayer = parameters.minDistanceToPlayer;

        // Setting unlimited ability
        _spellCaster.GetAbility(_spellCaster.ChampionController.ChampionDataSo.AimAbilities).CasteableData.coolDown = 0.0f;
        _aimHandler = AIHelper.GetAIAimHandlerBasedOnAbility(Controller as ChampionController, _abilityToCast, currentAttackRange, parameters.skillshotOffsetArea.GetValue(), null);
    }

    // The spawner initialises the AI on the frame it makes the actor; the actor's states exist once its Start has run.
    private void Start() => InitStates();

    /// <summary>
    /// Raises the timer window each wave. For example, with a min of 2, an increment of 0.5 and
    /// wave 3, the new min is 3.5. Call it after Initialize, which sets the base window; the timer
    /// built in InitStates at Start reads the fields then.
    /// </summary>
    public void SetRangeTimesToCast(RangeValues timeToCastIncrement, int currentWave)
    {
        _minTimeToCast += timeToCastIncrement.Min * currentWave;
        _maxTimeToCast += timeToCastIncrement.Max * currentWave;
    }

    public void SetRangeTimeToCast(FloatLogaritmic minTimeToCast, FloatLogaritmic maxTimeToCast)
    {
        // Replaces the window outright, where SetRangeTimesToCast adds to it.
        _minTimeToCast = minTimeToCast.GetValue();
        _maxTimeToCast = maxTimeToCast.GetValue();
    }
}
