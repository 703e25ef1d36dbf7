/*
 * Drives an enemy champion that spaces against the player. It idles until training starts, then
 * roams through a perpendicular position getter set on the player. From there it randomly commits
 * to a short or a long chase, casts its skillshot, retreats to a random point and roams again.
 * Either Initialize overload copies the timing parameters, sets speed, picks the ability, and
 * builds the aim handler and position getter. Only then does it call InitStates, because the
 * states and condition lambdas use those objects. The progression overload also adds over-time
 * modifiers for speed and cast range.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpacingTopAI : SimpleFiniteStateMachine, IAICaster
{
private ChampionController _playerChampionController;
    private SpellCasterManager _spellCaster;
    private BaseAbility _abilityToCast;
    private CasterAimHandler _aimHandler;
    private PerpendicularPositionGetter _perpendicularPositionGetter;
    private ISpawnPositions _circlePositionToRetreat;
    private IntLogaritmic _distanceToAttack;
    private RangeValuesProgression _timeToStartChasing;
    private RangeValuesProgression _shortCastingTime;
    private RangeValuesProgression _longCastingTime;
    private RangeValuesProgression _shortChasingMaxFakeOut;
    private RangeValuesProgression _movementIntervals;
    private IntLogaritmic _shortChasingChance;

    void Awake()
    {
        _spellCaster = GetComponent<SpellCasterManager>();
        _controller = GetComponent<ChampionController>();
        // The player champion is read here, before Initialize. It is the target of both chasing
        // states and of the roaming position getter.
        _playerChampionController = MobaTrainingParent.GetChampionPlayer();
    }

    public void Initialize(SpacingTopAIDefinition parameters, SingleChasingCasterDefinition enemyDefinition, ISpawnPositions circlePosition)
    {
        _circlePositionToRetreat = circlePosition;

        ChasingCasterDefinition championDefinition = enemyDefinition.GetChampionDefinition();

        _timeToStartChasing = parameters.transitionTimeToStartChasing;
        _movementIntervals = parameters.movementIntervals;
        _shortChasingMaxFakeOut = parameters.maxShortChasesInARow;
        _shortChasingChance = parameters.shortChaseChance;
        _longCastingTime = parameters.timeToCastFromLongChasing;
        _shortCastingTime = parameters.timeToRetreatingFromShortChasing;

        // Speed is set before InitStates, so the roaming state reads it through GetSpeed.
        _controller.SetBaseMovementSpeed(parameters.enemyMovementSpeed);

        // With no abilities at all it returns before states exist, so the machine stays without
        // states.
        if (!SetAbilityToCast(championDefinition.skillshotToUse)) return;

        float castingPercentage = parameters.distanceToCastAbilityPercentage;

        _aimHandler = AIHelper.GetAIAimHandlerBasedOnAbility(Controller as ChampionController, _abilityToCast, castingPercentage, parameters.skillshotOffsetArea);

        _perpendicularPositionGetter = new PerpendicularPositionGetter();
        // Must exist before InitStates, which hands it to the roaming state at construction.
        _perpendicularPositionGetter.SetProperties(_playerChampionController, _controller, _movementIntervals);

        InitStates();
    }

    public void Initialize(SpacingTopProgressionAIDefinition parameters, SingleChasingCasterLogaritmicDefinition enemyDefinition, ISpawnPositions circlePosition)
    {
        _circlePositionToRetreat = circlePosition;

        SingleChasingCasterLogaritmicDefinition casterEnemyDefinition = enemyDefinition;

        _timeToStartChasing = parameters.transitionTimeToStartChasing;
        _movementIntervals = parameters.movementIntervals;
        _shortChasingMaxFakeOut = parameters.maxShortChasesInARow;
        _shortChasingChance = parameters.shortChaseChance;
        _longCastingTime = parameters.timeToCastFromLongChasing;
        _shortCastingTime = parameters.timeToRetreatingFromShortChasing;

        _controller.SetBaseMovementSpeed(parameters.enemyMovementSpeed.GetValue());
        // Added before the ability check, so it stays attached even when setup returns early.
        gameObject.AddComponent<MoveSpeedOverTimeModifier>().SetParameters(parameters.enemyMovementSpeed, 5);

        if (!SetAbilityToCast(casterEnemyDefinition.GetChampion().skillshotToUse)) return;

        float castingPercentage = parameters.distanceToCastAbility.GetValue();

        _aimHandler = AIHelper.GetAIAimHandlerBasedOnAbility(Controller as ChampionController, _abilityToCast, castingPercentage, parameters.skillshotOffsetArea.GetValue());
        // Gets the same aim handler instance that the global cast transition and the casting state
        // read.
        gameObject.AddComponent<AbilityRangeCasterAIOverTimeModifier>().SetParameters(_aimHandler, _abilityToCast, parameters.distanceToCastAbility, 5f);

        _perpendicularPositionGetter = new PerpendicularPositionGetter();
        _perpendicularPositionGetter.SetProperties(_playerChampionController, _controller, _movementIntervals);

        InitStates();
    }

    protected override void InitStates()
    {
        // These lambdas read _aimHandler, _abilityToCast and _currentState when checked, not now.
        // _currentState is non-null there because global transitions only run once a state is
        // active.
        var chasingShouldCast = new Condition_BoolDelegateCondition(() => _aimHandler.CheckTargetIsInRange());
        var canCastAbilityCondition = new Condition_BoolDelegateCondition(()=>! _abilityToCast.IsOnCooldown);
        var currentStateShouldNotFollowCaster = new Condition_BoolDelegateCondition(()=> _currentState.StateName != States.Retreating);

        List<Condition> toCastConditions = new List<Condition>()
        {
            chasingShouldCast,
            canCastAbilityCondition,
            currentStateShouldNotFollowCaster
        };

        // Global cast transition built from the three conditions above. The machine skips it while
        // already in Cast, and the third condition keeps it out of Retreating.
        globalTransitions.Add(new Transition(Transitions.ToCast, States.Cast, toCastConditions));

        // IDLE
        IdleState idleState = new IdleState(this);

        Condition_EventTrigger startTrainingCondition = new Condition_EventTrigger();
        // Subscribed to a static event. The latched trigger lets Idle leave for Roaming once
        // training starts.
        TrainingParent.OnTrainingStart += startTrainingCondition.Trigger;
        idleState.transitions.Add(new Transition(Transitions.IdleToRoaming, States.Roaming, startTrainingCondition));

        states.Add(idleState);


        // ROAMING
        RoamingState roamingState = new RoamingState(this, _perpendicularPositionGetter, _controller.GetSpeed(), States.Roaming);

        var canCastAbilityCondition4 = new Condition_BoolDelegateCondition(()=>!_abilityToCast.IsOnCooldown);
        // Long chasing gets 100 minus the short-chase chance read here, and short chasing gets the
        // chance itself, so a chance of 30 splits 70 to 30. The second argument is int.MaxValue
        // for long chasing. For short chasing it is maxShortChasesInARow, drawn once and truncated
        // to int.
        List<StateTransitionByChanceData> possibleStates2 = new List<StateTransitionByChanceData>()
        {
            new StateTransitionByChanceData
            (
                States.LongChasing,
                int.MaxValue,
                100-_shortChasingChance.GetValue()
            ),
            new StateTransitionByChanceData
            (
                States.ShortChasing,
                (int)_shortChasingMaxFakeOut.GetValueInRange(),
                _shortChasingChance
            )
        };
        // Gated on the ability being off cooldown. The value from transitionTimeToStartChasing is
        // drawn once here, not on each visit.
        roamingState.transitions.Add(new TransitionByChance
            (
                Transitions.RoamingToChase,
                possibleStates2,
                canCastAbilityCondition4,
                _timeToStartChasing.GetValueInRange()
            )
        );
        states.Add(roamingState);


        
        // RETREATING
        WalkToRandomPosition retreatingState = new WalkToRandomPosition(this, _circlePositionToRetreat);

        // Reached within 2 units of the retreat point. The constructor copies the point by value.
        Condition_AtDistanceFromPosition atTargetCondition = new Condition_AtDistanceFromPosition
            (2f,
            retreatingState.destinationPoint,
            Controller.transform);

        // Keeps the condition on each new retreat point. Without it the check would test only the
        // point present at construction.
        retreatingState.OnSetNewDestination += atTargetCondition.UpdateTargetPosition;

        retreatingState.transitions.Add(new Transition(Transitions.RetreatingToRoaming, States.Roaming, atTargetCondition));

        states.Add(retreatingState);



        // SHORT CHASING
        ChasingTargetState shortChasingState = new ChasingTargetState(this, _playerChampionController, States.ShortChasing);

        // Short chases leave for Retreating after a timer drawn from
        // timeToRetreatingFromShortChasing. Their own transition never casts, but the global cast
        // transition still can.
        Condition_Timer timerToRetreat = new Condition_Timer(_shortCastingTime);

        shortChasingState.transitions.Add(new Transition(Transitions.ShortChasingToRetreating, States.Retreating, timerToRetreat));

        states.Add(shortChasingState);



        // LONG CHASING
        ChasingTargetState longChasingState = new ChasingTargetState(this, _playerChampionController, States.LongChasing);
        
        // Long chases go to Cast on their timer alone, without the range and cooldown checks of
        // the global transition.
        Condition_Timer timerToCast = new Condition_Timer(_longCastingTime);

        longChasingState.transitions.Add(new Transition(Transitions.LongChasingToCast, States.Cast, timerToCast));

        states.Add(longChasingState);


        
        // CASTING STATE
        CastingState castingState = new CastingState(this, _spellCaster, _aimHandler, _abilityToCast);

        Condition_EventTrigger endCastingCondition = new Condition_EventTrigger();
        // The latched trigger fires when the spell caster reports the cast finished, which sends
        // the AI to Retreating.
        _spellCaster.OnFinishedCasting += endCastingCondition.Trigger;

        castingState.transitions.Add(new Transition(Transitions.CastToRoam, States.Retreating, endCastingCondition, 0.1f, CONDITION_OPERATOR.AND));

        states.Add(castingState);



        // Enters Idle after a 0.1 s delay, through the coroutine path of ChangeState.
        ChangeState(idleState.StateName, 0.1f);
    }




    /// <summary>
    /// Sets the named skillshot, or the first ability when the caster lacks it; false when the
    /// caster has no abilities at all.
    /// </summary>
    private bool SetAbilityToCast(AbilityType aimAbility)
    {
        SetInitialAbility(aimAbility);
        if (_abilityToCast != null) return true;

        // Logged as an error even when the fallback below succeeds.
        Debug.LogError($">>>SpacingTopAI: Ability {aimAbility} not found on {name}");
        // Fallback to first available ability
        var abilities = _spellCaster.GetAllAbilities();
        if (abilities.Count > 0)
        {
            _abilityToCast = abilities[0];
            Debug.LogWarning($">>>SpacingTopAI: Fallback ability found: {_abilityToCast.name}");
            return true;
        }
        Debug.LogError(">>>SpacingTopAI: No abilities found");
        return false;
    }

    public void SetInitialAbility(AbilityType aimAbility)
    {
        // May leave _abilityToCast null when the caster lacks this type; SetAbilityToCast checks
        // for that.
        _abilityToCast = _spellCaster.GetAbility(aimAbility);
    }

    /// <summary>
    /// Reports the type of the ability actually chosen, which after a fallback differs from the one
    /// requested. An ability must have been set first.
    /// </summary>
    public AbilityType GetInitialAbility() => _abilityToCast.AbilityDataSo.abilityType;

    public BaseAbility GetAbilityToCast() => _abilityToCast;
}
