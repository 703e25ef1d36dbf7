/*
 * Keeps a caster enemy spacing itself around the player champion. It roams along positions from
 * PerpendicularPositionGetter. When its AbilityQ ability is off cooldown, it picks by chance
 * between a real chase, which ends in a cast, and a fake-out chase, which ends in a retreat. Both
 * the cast and the fake-out lead to a walk to a random point from the supplied circle positions,
 * and that walk returns the enemy to roaming. Awake finds the player and the components; an
 * Initialize overload then copies the progression ranges, sets speed and ability, builds the aim
 * handler and calls InitStates directly.
 */
using UnityEngine;

public class SpacingAI : SimpleFiniteStateMachine, IAICaster
{
    private RangeValuesProgression _movementIntervals;
    private RangeValuesProgression _timeToRetreat;
    private RangeValuesProgression _timeToCast;
    private RangeValuesProgression _waitTimeAterCast;
    private float _minDistanceToPlayer;
    private ISpawnPositions _circlePosition;
    private float _counterToCast;
    private float _randomTimeToCast;
    private Coroutine _movementCoroutine;
    private Vector3[] _enemyWalkableLimits = new Vector3[2];
    private Vector3 _enemyChaseLimit;
    private PerpendicularPositionGetter _positions;

    //Aim stats
    private ChampionController _playerChampionController;
    private SpellCasterManager _spellCaster;
    private BaseAbility _abilityToCast;
    private CasterAimHandler _aimHandler;
    protected SpawnerBase _spawner;

    private IntLogaritmic _chanceForFakeOut;
    private IntLogaritmic _chanceForChase;
    private float _timeToStartChasing;
    private RangeValuesProgression _maxFakeOut;

    protected virtual void Awake()
    {
        _spellCaster = GetComponent<SpellCasterManager>();
        _controller = GetComponent<ChampionController>();
        _playerChampionController = MobaTrainingParent.GetChampionPlayer();
        if (!_controller)
        {
            Debug.LogError(">>>RoamingChampionIA: Couldn't find ChampionController component");
        }
    }

    protected override void InitStates()
    {
        // Roaming positions come from the perpendicular getter set up in Initialize, not from
        // _circlePosition.
        RoamingState roaming = new RoamingState(this, _positions, _controller.GetSpeed(), "Roaming");
        // True only while the ability is off cooldown, so roaming cannot turn into a chase or a
        // fake-out before then.
        var playerClose = new Condition_BoolDelegateCondition(() =>
        {
            return !_abilityToCast.IsOnCooldown;
        });


        // FakeOut may repeat only up to a sampled streak limit, while Chasing's limit of
        // int.MaxValue leaves chases unbounded.
        var statesList = new System.Collections.Generic.List<StateTransitionByChanceData>()
        {
            new StateTransitionByChanceData("FakeOut",(int)_maxFakeOut.GetValueInRange(),_chanceForFakeOut),
            new StateTransitionByChanceData("Chasing",int.MaxValue,_chanceForChase)
        };
        // Each entry into roaming re-samples the fake-out streak limit. The element is read,
        // changed and written back so the edit lands in the list even when the element is a value
        // type.
        roaming.OnEnterDelegate = () =>
        {
            var temp = statesList[0];
            temp.streakLimit = (int)_maxFakeOut.GetValueInRange();
            statesList[0] = temp;
        };

        // _timeToStartChasing was sampled once in Initialize, so this enemy uses the same value on
        // every roaming pass.
        roaming.transitions.Add(new TransitionByChance("roamingToChaseOrFakeOut", statesList,
            playerClose, _timeToStartChasing));


        states.Add(roaming);

        ChasingTargetState chasing = new ChasingTargetState(this, MobaTrainingParent.GetChampionPlayer(), "Chasing");
        var toCast = new System.Collections.Generic.List<Condition>()
        {
            new Condition_Timer(_timeToCast),
            new Condition_AtDistance(EasingUtil.EspaceLolToUni(_minDistanceToPlayer), MobaTrainingParent.GetChampionPlayer().transform, transform)
        };
        // OR: the cast comes when the timer runs out or the player is within the converted minimum
        // distance, whichever happens first.
        chasing.transitions.Add(new Transition("ChaseToCast", "Cast", toCast, 0f, CONDITION_OPERATOR.OR));
        states.Add(chasing);

        // A fake-out chases just like the real chase, but under its own state name, and it leaves
        // for Retreating instead of casting.
        ChasingTargetState chasingFakeOut = new ChasingTargetState(this, MobaTrainingParent.GetChampionPlayer(), "FakeOut");
        var toIdle = new System.Collections.Generic.List<Condition>()
        {
            new Condition_Timer(_timeToRetreat),
            new Condition_AtDistance(EasingUtil.EspaceLolToUni(_minDistanceToPlayer), MobaTrainingParent.GetChampionPlayer().transform, transform)
        };
        chasingFakeOut.transitions.Add(new Transition("FakeOutToRetreat", "Retreating", toIdle, 0f, CONDITION_OPERATOR.OR));
        states.Add(chasingFakeOut);

        //CAST ATTACK
        CastingState casting = new CastingState(this, _spellCaster, _aimHandler, _abilityToCast);
        Condition_EventTrigger onFinishCasting = new Condition_EventTrigger();
        _spellCaster.OnFinishedCasting += onFinishCasting.Trigger;
        // The post-cast wait is sampled once here, when the states are built.
        casting.transitions.Add(new Transition("CastToRoam", "Retreating", onFinishCasting, _waitTimeAterCast.GetValueInRange()));
        states.Add(casting);

        //SetPosition
        WalkToRandomPosition walkRandom = new WalkToRandomPosition(this, _circlePosition);
        // The destination is a copied Vector3, so without the subscription below the check would
        // keep the first point; UpdateTargetPosition follows each new random point. Being within 5
        // of it counts as arrived.
        Condition_AtDistanceFromPosition atPoint = new Condition_AtDistanceFromPosition(5, walkRandom.destinationPoint, Controller.transform);
        walkRandom.OnSetNewDestination += atPoint.UpdateTargetPosition;

        walkRandom.transitions.Add(new Transition("RetreatToRoam", "Roaming", atPoint));
        states.Add(walkRandom);

        ChangeState(roaming.StateName);

    }

    public void Initialize(SpacingAIDefinition parameters, ISpawnPositions circlePosition, 
        Delegates.VoidVoidDelegate onAbilityHitCallback = null, Delegates.VoidVoidDelegate onAbilityMissCallback = null)
    {
        _circlePosition = circlePosition;
        _movementIntervals = parameters.movementIntervals;
        _timeToRetreat = parameters.timeToRetreating;
        _timeToCast = parameters.timeToCast;
        _waitTimeAterCast = parameters.timeToRetreatingAfterCast;
        _chanceForFakeOut = parameters.chanceForFakeOut;
        // The two chances complement each other: a fake-out chance of 30 leaves 70 for chasing.
        _chanceForChase = 100 - parameters.chanceForFakeOut;
        _maxFakeOut = parameters.maxFakeOutsInARow;
        _timeToStartChasing = parameters.timeToStartChasing.GetValueInRange();
        _controller.SetBaseMovementSpeed(parameters.enemyMovementSpeed);
        float currentAttackRange = parameters.enemiesAttackRange.GetValueInRange();

        // Always uses AbilityQ. It is set before the aim handler is built from it, and InitStates
        // runs last.
        SetInitialAbility(AbilityType.AbilityQ);
        _spellCaster.AddCallbackOnHit(onAbilityHitCallback);
        _spellCaster.AddCallbackOnMiss(onAbilityMissCallback);
        _minDistanceToPlayer = parameters.minDistanceToPlayer;
        _positions = new PerpendicularPositionGetter();
        // Relies on the player champion found in Awake, so Awake must run before Initialize.
        _positions.SetProperties(_playerChampionController, _controller, _movementIntervals);
        _aimHandler = AIHelper.GetAIAimHandlerBasedOnAbility(Controller as ChampionController,
            _abilityToCast, currentAttackRange, parameters.skillshotOffsetArea, null);
        InitStates();
    }
    public void Initialize(SpacingAIProgressionDefinition parameters, ISpawnPositions circlePosition,
        Delegates.VoidVoidDelegate onAbilityHitCallback = null, Delegates.VoidVoidDelegate onAbilityMissCallback = null)
    {
        _circlePosition = circlePosition;
        _movementIntervals = parameters.movementIntervals;
        _timeToRetreat = parameters.timeToRetreating;
        _timeToCast = parameters.timeToCast;
        _maxFakeOut = parameters.maxFakeOutsInARow;
        _waitTimeAterCast = parameters.timeToRetreatingAfterCast;
        _chanceForFakeOut = parameters.ChanceForFakeOut;
        // The chase chance starts at the complement of the fake-out chance's initial value and
        // scales with the negated factor, so as one rises the other falls.
        _chanceForChase = new IntLogaritmic(100- _chanceForFakeOut.initialValue, -_chanceForFakeOut.scalingFactor, _chanceForFakeOut.constantValue);
        _timeToStartChasing = parameters.timeToStartChasing.GetValueInRange();
        _controller.SetBaseMovementSpeed(parameters.rangedSpeed.GetValue());
        float currentAttackRange = parameters.enemiesAttackRange.GetValueInRange();

        SetInitialAbility(AbilityType.AbilityQ);
        _spellCaster.AddCallbackOnHit(onAbilityHitCallback);
        _spellCaster.AddCallbackOnMiss(onAbilityMissCallback);
        _minDistanceToPlayer = parameters.minDistanceToPlayer;
        _positions = new PerpendicularPositionGetter();
        _positions.SetProperties(_playerChampionController, _controller, _movementIntervals);
        _aimHandler = AIHelper.GetAIAimHandlerBasedOnAbility(Controller as ChampionController,
            _abilityToCast, currentAttackRange, parameters.skillshotOffsetArea.GetValue(), null);
        InitStates();
    }

    public void SetAreaRestrictions(Vector3 firstLimit, Vector3 secondLimit, float distanceBetweenWalkableLimits, MapSide side)
    {
        if (side == MapSide.Blue)
        {
            _enemyWalkableLimits[0] = firstLimit;
            _enemyChaseLimit = secondLimit;
        }
        else
        {
            _enemyWalkableLimits[0] = secondLimit;
            _enemyChaseLimit = firstLimit;
        }

        Vector3 goingToEnemyBaseLimitDirection = (_enemyChaseLimit - _enemyWalkableLimits[0]).normalized;
        // The second limit lies behind the first, away from the chase limit: on the Blue side,
        // with a first limit of (0,0,0), a second of (10,0,0) and a distance of 3, it lands at
        // (-3,0,0).
        _enemyWalkableLimits[1] = _enemyWalkableLimits[0] - (goingToEnemyBaseLimitDirection * distanceBetweenWalkableLimits);
    }

    public void SetInitialAbility(AbilityType aimAbility)
    {
        _abilityToCast = _spellCaster.GetAbility(aimAbility);
    }

    public AbilityType GetInitialAbility()
    {
        // Needs an ability set first; with none, the dereference fails.
        return _abilityToCast.AbilityDataSo.abilityType;
    }

    public BaseAbility GetAbilityToCast()
    {
        return _abilityToCast;
    }
}
