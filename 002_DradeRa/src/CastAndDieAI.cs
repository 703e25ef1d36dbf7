/*
 * Drives a one-shot caster enemy through three states: it chases the target champion, casts one
 * ability once the aim handler reports the target in range, then enters a die state timed by
 * SUICIDE_TIME. Awake gets the spell caster and controller and defaults the target to the player
 * champion. One of the Initialize overloads must run after that. It picks the ability, wires the
 * hit, miss and self-destroy callbacks, builds the aim handler and calls InitStates last. When the
 * death animation ends, Destroy removes the object and tells the spawner.
 */
using UnityEngine;

public class CastAndDieAI : SimpleFiniteStateMachine, IAICaster
{
    /// <summary>
    /// Seconds handed to the DieState built in InitStates.
    /// </summary>
    protected const float SUICIDE_TIME = 1.3f;

    protected SpellCasterManager _spellCaster;
    protected ChampionController _targetChampionController;
    protected Vector3 _playerPositionOnHit;
    protected SpawnerBase _spawner;
    protected BaseAbility _abilityToCast;
    private CasterAimHandler _aimHandler;

    protected virtual void Awake()
    {
        _spellCaster = GetComponent<SpellCasterManager>();
        _controller = GetComponent<ChampionController>();
        if (_targetChampionController == null)
        {
            _targetChampionController = MobaTrainingParent.GetChampionPlayer();
        }
        if (!_controller)
        {
            Debug.LogError(">>>RoamingChampionIA: Couldn't find ChampionController component");
        }
    }

    public virtual void Initialize(ChasingCasterDefinition paramaters, AbilityType abilityType,
        SpawnerBase spawnerManager, Delegates.VoidVoidDelegate onAbilityHitCallback = null,
        Delegates.VoidVoidDelegate onAbilityMissCallback = null, Delegates.VoidVoidDelegate onSelfDestroy = null,
        ChampionController targetChampionController = null)
    {
        // An explicit target replaces the player champion set in Awake; passing null keeps that
        // one.
        if (targetChampionController != null)
        {
            _targetChampionController = targetChampionController;
        }
        _spawner = spawnerManager;
        _controller.SetBaseMovementSpeed(paramaters.movementSpeed);
        // Sampled once, so this enemy keeps one attack range for its whole life.
        float currentAttackRange = paramaters.attackRange.GetValueInRange();

        // Order matters here: the ability must be chosen before the aim handler is built from it.
        // InitStates runs last because the casting state and the range check read _abilityToCast
        // and _aimHandler.
        SetInitialAbility(abilityType);
        _spellCaster.AddCallbackOnHit(onAbilityHitCallback);
        _spellCaster.AddCallbackOnMiss(onAbilityMissCallback);
        _controller.OnSelfDestroy += onSelfDestroy;
        // Once the death animation ends, the object removes itself and informs the spawner.
        _controller.OnActorFinishedDeadAnimation += Destroy;
        _aimHandler = AIHelper.GetAIAimHandlerBasedOnAbility(Controller as ChampionController, _abilityToCast, currentAttackRange, paramaters.skillshotOffsetArea, _targetChampionController);
        InitStates();
    }

    public virtual void Initialize(ChasingCasterProgressionDefinition paramaters, AbilityType abilityType,
        SpawnerBase spawnerManager, Delegates.VoidVoidDelegate onAbilityHitCallback = null,
        Delegates.VoidVoidDelegate onAbilityMissCallback = null, Delegates.VoidVoidDelegate onSelfDestroy = null,
        ChampionController targetChampionController = null)
    {
        if (targetChampionController != null)
        {
            _targetChampionController = targetChampionController;
        }
        _spawner = spawnerManager;
        _controller.SetBaseMovementSpeed(paramaters.movementSpeed.GetValue());
        // Picks a range uniformly between the two progression values, so a minimum of 4 and a
        // maximum of 6 give any value from 4 to 6.
        float currentAttackRange = UnityEngine.Random.Range(paramaters.attackRangeMin.GetValue(), paramaters.attackRangeMax.GetValue());

        SetInitialAbility(abilityType);
        _spellCaster.AddCallbackOnHit(onAbilityHitCallback);
        _spellCaster.AddCallbackOnMiss(onAbilityMissCallback);
        _controller.OnSelfDestroy += onSelfDestroy;
        _controller.OnActorFinishedDeadAnimation += Destroy;
        _aimHandler = AIHelper.GetAIAimHandlerBasedOnAbility(Controller as ChampionController, _abilityToCast, currentAttackRange, paramaters.skillshotOffsetArea.GetValue(), _targetChampionController);
        InitStates();
    }

    protected override void InitStates()
    {
        ChasingTargetState chasingState = new ChasingTargetState(this, _targetChampionController, "Chasing");
        // Evaluated by the state machine, so the chase ends as soon as the aim handler reports the
        // target within the sampled attack range.
        Condition_BoolDelegateCondition playerInCastingRange = new Condition_BoolDelegateCondition(() =>
        {
            return _aimHandler.CheckTargetIsInRange();
        });
        chasingState.transitions.Add(new Transition("ChasingToCast", "Cast", playerInCastingRange));
        states.Add(chasingState);

        CastingState castingState = new CastingState(this, _spellCaster, _aimHandler, _abilityToCast);
        Condition_EventTrigger onFinishCasting = new Condition_EventTrigger();
        // The spell caster's finished-casting event fires this trigger, so a completed cast leads
        // straight to the die state.
        _spellCaster.OnFinishedCasting += onFinishCasting.Trigger;
        castingState.transitions.Add(new Transition("CastToDie", "ToDie", onFinishCasting));
        states.Add(castingState);

        DieState dieState = new DieState(this, _spawner, SUICIDE_TIME);
        states.Add(dieState);

        ChangeState(chasingState.StateName);

    }

    public void SetInitialAbility(AbilityType aimAbility)
    {
        _abilityToCast = _spellCaster.GetAbility(aimAbility);
    }

    public AbilityType GetInitialAbility()
    {
        // Needs an ability set through SetInitialAbility first; with none, the dereference fails.
        return _abilityToCast.AbilityDataSo.abilityType;
    }

    protected void Destroy()
    {
        // Unity destroys the object at the end of the frame, so gameObject is still valid when it
        // is passed to the spawner below.
        Destroy(gameObject);

        if (_spawner != null)
        {
            _spawner.OnEntityKilledByPlayer(gameObject);
        }
    }

    protected void OnDrawGizmos()
    {
        base.OnDrawGizmos();
        // Debug drawing in the editor; it needs both a target and a current state.
        if (_targetChampionController != null && _currentState != null)
        {
            if(_currentState.StateName != "Searching")
            {
                Gizmos.color = Color.yellow;
                Gizmos.DrawCube(_playerPositionOnHit, new Vector3(0.5f, 0.5f, 0.5f));
                Vector3 championPosition = _targetChampionController.transform.position;
                Vector3 destination = _targetChampionController.Pathfinder.GetDestination();
                // The offset line is drawn only when the aim handler has a non-zero offset and the
                // target is moving, judged by its position differing from its pathfinder
                // destination.
                if (_aimHandler.GetOffsetDirection() != Vector3.zero && championPosition != destination)
                {
                    Gizmos.DrawLine(_playerPositionOnHit - _aimHandler.GetOffsetDirection(), _playerPositionOnHit);
                    Gizmos.DrawSphere(_playerPositionOnHit - _aimHandler.GetOffsetDirection(), 0.25f);
                }
            }
            
        }
    }

    public BaseAbility GetAbilityToCast()
    {
        return _abilityToCast;
    }
}
