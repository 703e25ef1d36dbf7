/*
 * Base behaviour for every combatant in the training scene: Awake builds its helper objects, Start
 * puts it into its first action and movement states, and each frame ticks those two state
 * machines, buffs, the animator and automatic attacks. Stats live in three ActorSO objects:
 * original holds maxima and reference values, base holds base speeds, and resolved holds the live
 * values most getters read. Setters raise stats events. Attacks flow from SpawnAttack through
 * ApplyAttack and DealDamage to the target's TakeDamage, and damage involving the player is queued
 * and summed per target in LateUpdate. SetActor must run before InitActor, which refuses to work
 * while any ActorSO slot is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using static Delegates;
using Random = UnityEngine.Random;

/// <summary>
/// Subclasses adapt behaviour through the virtual members (ToAttack, ToDie, SpawnAttack,
/// DealDamage, TakeDamage, DyingLogic, the stat setters); AddActorToTraining casts a Player-tagged
/// actor to ChampionController.
/// </summary>
public class Actor : MonoBehaviour
{
    /// <summary>
    /// AddActorToTraining and RemoveActorOfTraining match the GameObject tag against these; any
    /// other tag gets no training list and no team. The Player tag also removes the "Selection"
    /// child in InitActor and enables damage popups in DealDamage.
    /// </summary>
    public const string PLAYER_TAG = "Player";
    public const string ALLIES_TAG = "Allies";
    public const string ENEMIES_TAG = "Enemies";
    public const string MONSTERS_TAG = "Monsters";

    [HideInInspector] public Outline outline;
    /// <summary>
    /// Optional; GetBodyTransform returns the actor's own transform when this is unset.
    /// </summary>
    [SerializeField] private Transform _bodyTransform;
    /// <summary>
    /// When null, SpawnAttack places the projectile 1 unit above the actor's position instead.
    /// </summary>
    public Transform attackSpawnPoint;
    [SerializeField] protected ActorDataSO _actorDataSo;
    /// <summary>
    /// Taken in Awake; Start sets its radius from the data asset, and GetGameplayRadius and
    /// IsInAutoAttackRange read it back in Unity units.
    /// </summary>
    private CapsuleCollider gameplayCollision;
    /// <summary>
    /// Immune makes TakeDamage return a zero-damage result without touching health; immortal makes
    /// GetHealthLoss cap damage so health stays at least 1.
    /// </summary>
    protected bool isImmune;
    protected bool isImmortal;

    /// <summary>
    /// Channel values are written on a 0-255 scale and divided by 255 because Unity colours use the
    /// 0-1 range.
    /// </summary>
    public static readonly Color enemyOutlineColor = new (255.0f/255.0f, 107.0f/255.0f, 108.0f/255.0f);
    public static readonly Color allyOutlineColor = new (9.0f/255.0f,191.0f/255.0f,246.0f/255.0f);

    public List<IMOBACanvasElement> spawnedCanvasElements = new ();
    /// <summary>
    /// Filled by DealDamage during the frame and emptied by SpawnUIAttackFeedbacks in LateUpdate.
    /// </summary>
    protected List<CanvasAttackFeedback> _attackFeedbacks = new ();
    public bool canAttack = true;
    
    /// <summary>
    /// Built in Awake with 2.5f; ReceiveAttack adds an attacker only while this actor is alive and
    /// is that attacker's current target.
    /// </summary>
    [HideInInspector] public DecayingActorList attackers;

    /// <summary>
    /// About 0.1923; GetWindUpPercentage falls back to it when the data gives no positive wind-up
    /// share.
    /// </summary>
    public static readonly float GENERIC_WINDUP_PERCENTAGE = 19.23077f/100.0f; // Para todos los campeones

    [HeaderAttribute("Stats (runtime)")]
    [SerializeReference] private ActorSO originalActorSO;
    [SerializeReference] protected ActorSO baseActorSO;
    [SerializeReference] protected ActorSO resolvedActorSO;
    
    #region Events
    /// <summary>
    /// Every event is raised with ?.Invoke, so having no subscribers is allowed; HealthEvent
    /// carries current health and its fraction of max health.
    /// </summary>
    public event VoidIntFloatDelegate HealthEvent;
    public event VoidAttackResultDelegate ActorLastHitEvent;
    public event VoidVoidDelegate OnActorDead;
    public event VoidVoidDelegate OnSelfDestroy;
    public event VoidVoidDelegate OnActorFinishedDeadAnimation;
    public event VoidActorDelegate OnActorTookDamage;
    public event VoidListDelegate<IEffect> OnActorReceivedAbility;
    public event VoidListDelegate<IEffect> OnActorReceivedAttack;
    public event VoidActorDelegate OnActorDealtAttack;
    public event VoidVoidDelegate OnAttackSpawning;
    public event VoidTDelegate<BaseAttack> OnAttackSpawned;
    public event VoidActorListDelegate<IEffect> OnActorDealingAttack;
    public event VoidActorListDelegate<IEffect> OnActorDealingAbility;
    public event VoidVoidDelegate OnActorBaseStatsChanged;
    public event VoidVoidDelegate OnActorResolvedStatsChanged;
    public event VoidActorActorDelegate OnActorKilledByActor;
    public event VoidVoidDelegate OnActorUpdatedRenderers;
    public event VoidVoidDelegate OnActorStateChanged;
    public event VoidActorDelegate OnAttackerAdded;
    /// <summary>
    /// ActorSmiteUse raises this with the value 4.
    /// </summary>
    public event VoidIntDelegate OnSummonerSpellCast;
    #endregion

    #region Public properties
    /// <summary>
    /// The components behind these are created in Awake, except StatesLockout, which stays null
    /// until Start. VisibilityHandler is null without fog of war, AnimatorController is null
    /// without an Animator child, and Pathfinder is null without an ActorPathfinder child.
    /// </summary>
    public ActorDataSO ActorDataSo => _actorDataSo;
    public CanvasGroup CanvasParent => _canvasParent;
    public StatesLockout StatesLockout => _statesLockout;
    public Team Team => _team;
    public VisibilityHandler VisibilityHandler => _visibilityHandler;
    public IActorAnimatorController AnimatorController => _animatorController;
    public ActorPathfinder Pathfinder => _pathfinder;
    public AttackHandler AttackHandler => _attackHandler;
    public LastHitHandler LastHitHandler => _lastHitHandler;
    public AutomaticAttackHandler AutomaticAttackHandler => _automaticAttackHandler;
    public AttackDeviation AttackDeviation => _attackDeviation;
    public Actor AttackTarget => _targetToAttack;
    public BuffManager BuffManager => _buffManager;
    public ActorStatsHandler Stats => _statsHandler;
    public ActorCCHandler CC => _ccHandler;
    public ActorInGameStatus ActorInGameStatus => _actorInGameStatusManager;
    public GoldManager GoldManager => _goldManager;
    #endregion
    
    #region States
    protected AState _currentState;
    /// <summary>
    /// Holds the last candidate accepted by SetState or ForceState; the Get*State getters report
    /// MAX while a slot is still null.
    /// </summary>
    protected AState _upcomingState;
    protected AMovementState _currentMovementState;
    protected AMovementState _upcomingMovementState;
    #endregion
    #region Components
    private CanvasGroup _canvasParent; // Parent for the canvas used in the UI bars
    private StatesLockout _statesLockout;
    protected Actor _targetToAttack;
    /// <summary>
    /// A null value means no override; the attack prefab override falls back to the data asset's
    /// prefab in AttackPrefab.
    /// </summary>
    private string _attackAnimationOverride;
    private GameObject _attackPrefabOverride;
    private BuffManager _buffManager;
    private ActorStatsHandler _statsHandler;
    private ActorCCHandler _ccHandler;
    private VisibilityHandler _visibilityHandler;
    private AttackHandler _attackHandler;
    private AttackDeviation _attackDeviation;
    private LastHitHandler _lastHitHandler;
    private IActorAnimatorController _animatorController;
    private AutomaticAttackHandler _automaticAttackHandler;
    protected ActorPathfinder _pathfinder;
    private ActorInGameStatus _actorInGameStatusManager;
    private GoldManager _goldManager;
    private Team _team;
    #endregion

    /// <summary>
    /// Only helpers are built here; states and the lockout wait for Start, so the state-based
    /// methods (SetState, ToAttack, ToDie) cannot be used before Start. AddMovementComponents also
    /// snaps the actor to its pathfinder's position.
    /// </summary>
    protected virtual void Awake()
    {
        gameplayCollision = GetComponent<CapsuleCollider>();
        attackers = new DecayingActorList(this, 2.5f);
        AddStatsHandler();
        AddCCHandler();
        AddVisibilityHandler();
        AddAttackHandler();
        AddLastHitHandler();
        AddAnimatorController();
        AddMovementComponents();
        AddBuffManager();
        AddActorInGameStatus();
        AddAutomaticAttackHandler();
        AddGoldManager();
    }

    /// <summary>
    /// The lockout is created first because SetState reads it. ForceState is used because no
    /// current state exists yet to approve the transition with CanGoToState.
    /// </summary>
    protected virtual void Start()
    {
        _statesLockout = new StatesLockout();
        ForceState(new StateNone(this));
        ForceMovementState(new StateIdle(this, true));
        SetGameplayRadius(_actorDataSo.CollisionsData.GameplayRadius);
    }

    /// <summary>
    /// AddMovementComponents reparents the pathfinder off this object, so destroying the actor
    /// would not take it along; it is destroyed explicitly here.
    /// </summary>
    protected void OnDestroy()
    {
        _statsHandler?.Dispose();
        _ccHandler?.Dispose();
        _animatorController?.Dispose();

        if (_pathfinder)
        {
            Destroy(_pathfinder.gameObject);
        }
    }

    /// <summary>
    /// Order per frame: action state, movement state, buffs, the optional animator, then automatic
    /// attacks.
    /// </summary>
    protected virtual void Update()
    {
        _currentState.UpdateState();
        _currentMovementState.UpdateState();
        _buffManager.Update();
        _animatorController?.Tick();
        _automaticAttackHandler.Update();
    }

    /// <summary>
    /// Feedbacks are flushed after every Update has run, so all hits dealt this frame are summed
    /// into one popup per target.
    /// </summary>
    protected virtual void LateUpdate()
    {
        _currentState.LateUpdateState();
        _currentMovementState.LateUpdateState();
        SpawnUIAttackFeedbacks();
    }
    
    /// <summary>
    /// Needs SetActor first. It renames the object, registers it by tag and team, optionally spawns
    /// a health bar, and for the player removes the "Selection" child.
    /// </summary>
    public void InitActor(string name, bool healthBar = true)
    {
        if (originalActorSO == null || baseActorSO == null || resolvedActorSO == null)
        {
            Debug.LogError(">>>Actor: Initializing actor but ActorSO is not set.");
            return;
        }
        
        gameObject.name = name;
        AddActorToTraining();
        if (healthBar) CanvasUIElementsSpawner.instance.InstantiateHealthBar(this);
        var selection = transform.Find("Selection");
        if (selection && CompareTag(PLAYER_TAG))
        {
            Destroy(selection.gameObject);
        }
    }

    public void SetTeam(Team team)
    {
        _team = team;
    }

    /// <summary>
    /// Allies join Team.Blue, Enemies Team.Red, Monsters Team.Neutral; the Player is stored through
    /// SetChampionPlayer and also joins Team.Blue.
    /// </summary>
    private void AddActorToTraining()
    {
        switch (tag)
        {
            case ALLIES_TAG:
                MobaTrainingParent.allies.Add(this);
                SetTeam(Team.Blue);
                break;
            case ENEMIES_TAG:
                MobaTrainingParent.enemies.Add(this);
                SetTeam(Team.Red);
                break;
            case MONSTERS_TAG:
                MobaTrainingParent.monsters.Add(this);
                SetTeam(Team.Neutral);
                break;
            case PLAYER_TAG:
                Debug.Assert(this is ChampionController);
                MobaTrainingParent.SetChampionPlayer((ChampionController)this);
                SetTeam(Team.Blue);
                break;
        }
    }

    /// <summary>
    /// There is no Player case, so the player champion is never taken out here; ToDie and
    /// ToSelfDestroy both call this.
    /// </summary>
    protected void RemoveActorOfTraining()
    {
        switch (tag)
        {
            case ALLIES_TAG:
                MobaTrainingParent.allies.Remove(this);
                break;
            case ENEMIES_TAG:
                MobaTrainingParent.enemies.Remove(this);
                break;
            case MONSTERS_TAG:
                MobaTrainingParent.monsters.Remove(this);
                break;
        }
    }

    /// <summary>
    /// Each call builds a new ActorSO from the given one, so the original, base and resolved slots
    /// are distinct objects.
    /// </summary>
    protected ActorSO CloneActorSO(ActorSO actorSO) => new ActorSO(actorSO);

    #region Canvas
    /// <summary>
    /// Both methods toggle the alpha of the shared CanvasGroup, so they show or hide all UI bars at
    /// once; they do nothing before SetCanvasElementsParent.
    /// </summary>
    public void ShowAllCanvasElements()
    {
        if (_canvasParent != null) _canvasParent.alpha = 1;
    }

    public void HideAllCanvasElements()
    {
        if (_canvasParent != null) _canvasParent.alpha = 0;
    }

    /// <summary>
    /// Only the first element matching the predicate is removed and destroyed.
    /// </summary>
    public void DestroyCanvasElementByCondition(Predicate<IMOBACanvasElement> element)
    {
        var elementToDestroy = spawnedCanvasElements.Find(element);
        if (elementToDestroy != null)
        {
            spawnedCanvasElements.Remove(elementToDestroy);
            elementToDestroy.DestroyElement();
        }
    }

    /// <summary>
    /// Groups queued hits by target. The first entry for a target is kept and later damage is added
    /// onto it, so hits of 30 and 45 on one target become one popup of 75.
    /// </summary>
    private void SpawnUIAttackFeedbacks()
    {
        if(_attackFeedbacks.Count == 0) return;
        
        List<CanvasAttackFeedback> summarizedAttackFeedbacks = new List<CanvasAttackFeedback>();
        foreach (var attack in _attackFeedbacks)
        {
            var found = false;
            foreach (var summarizedAttack in summarizedAttackFeedbacks)
            {
                if (summarizedAttack.targetToDamage != attack.targetToDamage)
                {
                    continue;
                }
                
                summarizedAttack.attackResult.damage += attack.attackResult.damage;
                found = true;
                break;
            }

            if (!found) summarizedAttackFeedbacks.Add(attack);
        }
        
        foreach (var basicAttack in summarizedAttackFeedbacks)
        {
            // A total of 0 (for example, only hits on an immune target) spawns no popup.
            if(basicAttack.attackResult.damage != 0){
                CanvasUIElementsSpawner.instance.InstantiateAttack(
                    basicAttack.attackResult,
                    basicAttack.targetToDamage.transform.position,
                    this
                );
            }
        }
        
        _attackFeedbacks.Clear();
    }
    #endregion
    #region States
    /// <summary>
    /// Rejects a null state, a transition the current state does not allow, or a locked state.
    /// Otherwise it exits the old state, enters the new one and raises OnActorStateChanged. It
    /// relies on Start having set _currentState and _statesLockout.
    /// </summary>
    public void SetState(AState nextState)
    {
        if (nextState == null) return;
        if (!_currentState.CanGoToState(nextState.State) || _statesLockout.IsStateLocked(nextState.State)) return;

        _upcomingState = nextState;

        
 
        _currentState.OnExitState();
        _currentState = _upcomingState;
        _currentState.OnEnterState();
        OnActorStateChanged?.Invoke();
    }

    /// <summary>
    /// Skips the transition and lockout checks and raises no OnActorStateChanged; it also tolerates
    /// a null current state, which Start needs.
    /// </summary>
    protected void ForceState(AState nextState)
    {
        if (nextState == null) return;

        _upcomingState = nextState;

        _currentState?.OnExitState();
        _currentState = nextState;
        _currentState.OnEnterState();
        
        
    }

    /// <summary>
    /// Same checks as SetState but for the movement machine, and no event is raised.
    /// </summary>
    public void SetMovementState(AMovementState nextState)
    {
        if (nextState == null) return;
        if (!_currentMovementState.CanGoToState(nextState.State) || _statesLockout.IsMovementStateLocked(nextState.State)) return;

        _upcomingMovementState = nextState;


        
        _currentMovementState.OnExitState();
        _currentMovementState = _upcomingMovementState;
        _currentMovementState.OnEnterState();
    }

    /// <summary>
    /// Unchecked counterpart of SetMovementState, used by Start and forced stops.
    /// </summary>
    protected void ForceMovementState(AMovementState nextState)
    {
        if (nextState == null) return;

        _upcomingMovementState = nextState;

        _currentMovementState?.OnExitState();
        _currentMovementState = nextState;
        _currentMovementState.OnEnterState();
    }

    public void ToIdle()
    {
        // An actor made this frame has not started yet: Start puts it in its idle states.
        if (_currentMovementState == null) return;
        // Stop pathfind transform from reseting player pos
        if (_currentMovementState.State != ActorMovementStates.Dashing)
        {
            // Setting the destination to the current position cancels any path in progress.
            _pathfinder.SetDestination(transform.position);
        }

        if (_currentState.State == ActorStates.Attacking)
        {
            SetState(new StateNone(this));
        }

        // ToStopMovement enables automatic attack when ActivateAutomaticAttackOnIdle is set, so
        // the call that follows it turns it off again.
        _targetToAttack = null;
        ToStopMovement();
        
        //cancel the autoattack
        _automaticAttackHandler.SetAutomaticAttack(false);
    }

    /// <summary>
    /// The target is cleared and the destination set even when the current state forbids a movement
    /// change; in that case only the states stay as they are.
    /// </summary>
    public void ToWalk(Vector3 destination)
    {
        _targetToAttack = null;
        _pathfinder.SetDestination(destination);

        if (_currentState == null || !_currentState.AllowsMovementStateChange()) return;

        SetState(new StateNone(this));
        SetMovementState(new StateWalking(this, destination));
    }

    /// <summary>
    /// Goes through SetMovementState, so a disallowed transition or a lockout can refuse the dash.
    /// </summary>
    public void ToDash(DashData dashData)
    {
        SetMovementState(new StateDashing(this, dashData));
    }

    public virtual void ToAttack(Actor targetToAttack)
    {
        if(targetToAttack == null) return;
        // Attacking the same target again is ignored, so a repeated order does not restart the
        // attack state.
        if(_currentState.State == ActorStates.Attacking && (((StateAttacking)_currentState).GetTarget() == targetToAttack) ) return;
        
        SetAttackTarget(targetToAttack);
        SetState(new StateAttacking(this, _targetToAttack, _attackHandler));
    }

    public void SetAttackTarget(Actor target)
    {
        _targetToAttack = target;
    }

    /// <summary>
    /// The early return keeps OnActorDead from firing twice; ForceState is used so death overrides
    /// any state regardless of transition rules.
    /// </summary>
    public virtual void ToDie()
    {
        if (_currentState.State == ActorStates.Dead) return;
        
        ForceState(new StateDead(this));
        RemoveActorOfTraining();
        OnActorDead?.Invoke();
    }

    public void ActorSmiteUse()
    {
        OnSummonerSpellCast?.Invoke(4);
    }
    
    public void UpdateHUD() => NotifyStatsChanged(); 

    /// <summary>
    /// Unlike ToDie there is no dead check, OnSelfDestroy is raised instead of OnActorDead, and the
    /// object is destroyed at once.
    /// </summary>
    public void ToSelfDestroy() 
    {
        ForceState(new StateDead(this));
        RemoveActorOfTraining();
        OnSelfDestroy?.Invoke();
        Destroy(gameObject);
    }

    /// <summary>
    /// Rotates the pathfinder's transform, not the actor's, after EasingUtil.NormalizeVectorHeight
    /// adjusts the point against the pathfinder's position.
    /// </summary>
    public void LookAt(Vector3 worldPosition)
    {
        worldPosition = EasingUtil.NormalizeVectorHeight(worldPosition, _pathfinder.transform.position);
        _pathfinder.transform.LookAt(worldPosition);
    }

    /// <summary>
    /// Turns the actor's own transform as well as the pathfinder, so both face the point in the
    /// same frame.
    /// </summary>
    public void LookAtInstantly(Vector3 worldPosition)
    {
        worldPosition = EasingUtil.NormalizeVectorHeight(worldPosition, this.transform.position);
        transform.LookAt(worldPosition);
        this.LookAt(worldPosition);
    }

    /// <summary>
    /// A default (zero) rotation means "keep the current rotation", so an explicit zero rotation
    /// cannot be applied here. Resetting the pathfinder and targeting the new position keeps it
    /// from walking back.
    /// </summary>
    public void RePosition(Vector3 position, Vector3 rotation = default)
    {
        transform.position = position;
        if (rotation != default) transform.eulerAngles = rotation;
        if (_pathfinder)
        {
            _pathfinder.Reset();
            _pathfinder.SetDestination(transform.position);
        }
    }
    
    /// <summary>
    /// With force the idle state is entered regardless of transition rules; automatic attack then
    /// follows the handler's ActivateAutomaticAttackOnIdle setting.
    /// </summary>
    public void ToStopMovement(bool force = false)
    {
        if(force) 
            ForceMovementState(new StateIdle(this, true));
        else 
            SetMovementState(new StateIdle(this, true));
        
        _automaticAttackHandler.SetAutomaticAttack(this.AutomaticAttackHandler.ActivateAutomaticAttackOnIdle);
    }

    /// <summary>
    /// Always forces idle and always turns automatic attack off.
    /// </summary>
    public void ForceStopMovement()
    {
        ForceMovementState(new StateIdle(this, true));
        _automaticAttackHandler.SetAutomaticAttack(false);
    }

    /// <summary>
    /// Uses StateIdle with false instead of true and leaves automatic attack untouched.
    /// </summary>
    public void ToPauseMovement()
    {
        SetMovementState(new StateIdle(this, false));
    }
    #endregion


    #region SetGet Stats
    /// <summary>
    /// The original is cloned from newActor, then base and resolved are cloned from that clone, so
    /// later edits to any slot leave newActor and the other slots unchanged.
    /// </summary>
    public virtual void SetActor(ActorSO newActor)
    {
        originalActorSO = CloneActorSO(newActor);
        baseActorSO = CloneActorSO(originalActorSO);
        resolvedActorSO = CloneActorSO(originalActorSO);
        NotifyStatsChanged();
    }

    /// <summary>
    /// Writes only resolvedActorSO; base is untouched. SetBaseAttackRange and SetBaseVisionRange do
    /// the same.
    /// </summary>
    public virtual void SetBaseAttackDamage(int attackDamage)
    {
        resolvedActorSO.attackDamage = attackDamage;
        NotifyStatsChanged();
    }

    /// <summary>
    /// Writes base and resolved, so GetBaseSpeed and GetSpeed agree until SetResolvedSpeed changes
    /// the live value.
    /// </summary>
    public virtual void SetBaseMovementSpeed(int movementSpeed)
    {
        baseActorSO.speed = movementSpeed;
        resolvedActorSO.speed = movementSpeed;
        NotifyStatsChanged();
    }

    /// <summary>
    /// Mathf.RoundToInt rounds halves to even: 342.5 becomes 342 and 342.6 becomes 343. Only the
    /// resolved event is raised.
    /// </summary>
    public void SetResolvedSpeed(float speed)
    {
        resolvedActorSO.speed = Mathf.RoundToInt(speed);
        OnActorResolvedStatsChanged?.Invoke();
    }

    public virtual void SetBaseAttackRange(float attackRange)
    {
        resolvedActorSO.attackRange = attackRange;
        NotifyStatsChanged();
    }

    public virtual void SetBaseAttackSpeed(float attackSpeed)
    {
        baseActorSO.attackSpeed = attackSpeed;
        resolvedActorSO.attackSpeed = attackSpeed;
        NotifyStatsChanged();
    }
    
    /// <summary>
    /// Leaves base attack speed alone, so GetAdditionalAttackSpeed reflects the change.
    /// </summary>
    public void SetResolvedAttackSpeed(float attackSpeed)
    {
        resolvedActorSO.attackSpeed = attackSpeed;
        OnActorResolvedStatsChanged?.Invoke();
    }

    public virtual void SetImmune(bool isImmune)
    {
        this.isImmune = isImmune;
    }

    public virtual void SetImmortal(bool isImmortal)
    {
        this.isImmortal = isImmortal;
    }

    /// <summary>
    /// When immortal the loss is clamped to 0..health-1: with 50 health an 80 hit becomes 49 and
    /// leaves 1; at 1 health it becomes 0. Without immortality damage passes unchanged.
    /// </summary>
    protected int GetHealthLoss(int damage)
    {
        if (!isImmortal) return damage;
        
        return Mathf.Clamp(damage, 0, resolvedActorSO.health - 1);
    }

    /// <summary>
    /// Unlike the other setters this raises no stats event.
    /// </summary>
    public virtual void SetBaseVisionRange(float visionRange)
    {
        resolvedActorSO.visionRange = visionRange;
    }

    /// <summary>
    /// The value is given in the data's units and converted with EasingUtil.EspaceLolToUni before
    /// being written to the collider.
    /// </summary>
    public virtual void SetGameplayRadius(float newRadius)
    {
        gameplayCollision.radius = EasingUtil.EspaceLolToUni(newRadius);
    }

    #region Gold
    /// <summary>
    /// Writes only the resolved gold, with no event; TakeDamage reports this value on a kill.
    /// </summary>
    public virtual void SetGoldValue(int newGoldValue) => resolvedActorSO.gold = newGoldValue;
    #endregion
    
    #region Canvas
    public void SetCanvasElementsParent(CanvasGroup canvasParent) => _canvasParent = canvasParent;
    #endregion

    #region Common Getters
    /// <summary>
    /// Max health comes from originalActorSO, while GetHealth reads the resolved copy.
    /// </summary>
    public int GetMaxHealth() => originalActorSO.health;
    public Transform GetBodyTransform()
    {
        if (!_bodyTransform) return transform;

        return _bodyTransform;
    }
    public bool IsMelee() => resolvedActorSO.isMelee;
    public string GetKeyName() => _actorDataSo.Keyname;

    /// <summary>
    /// MAX is returned as a sentinel while the slot is null, before Start has run.
    /// </summary>
    public ActorStates GetState() => _currentState?.State ?? ActorStates.MAX;
    public AState GetAState() => _currentState;
    public ActorMovementStates GetMovementState() => _currentMovementState?.State ?? ActorMovementStates.MAX;
    public ActorStates GetUpcomingState() => _upcomingState?.State ?? ActorStates.MAX;
    public ActorMovementStates GetUpcomingMovementState() => _upcomingMovementState?.State ?? ActorMovementStates.MAX;
    public int GetHealth() => resolvedActorSO.health;
    /// <summary>
    /// Integer arithmetic truncates: 37 of 120 health gives 3700 / 120 = 30.
    /// </summary>
    public int GetCurrentHealthPercentage() => GetHealth() * 100 / GetMaxHealth();
    public float GetVisionRange() => resolvedActorSO.visionRange;
    public float GetSpeedInUnityUnits() => EasingUtil.EspaceLolToUni(resolvedActorSO.speed);
    public float GetSpeed() => resolvedActorSO.speed;
    public float GetBaseSpeed() => baseActorSO.speed;
    public int GetAttackDamage() => resolvedActorSO.attackDamage;
    public float GetAttackRange() => resolvedActorSO.attackRange;
    /// <summary>
    /// Adds this actor's gameplay radius from the data to its attack range before converting.
    /// IsInAutoAttackRange then adds the target's collider radius, which is already in Unity units.
    /// </summary>
    public float GetGameplayAttackRange() => EasingUtil.EspaceLolToUni(resolvedActorSO.attackRange + _actorDataSo.CollisionsData.GameplayRadius);
    public float GetAttackSpeed() => resolvedActorSO.attackSpeed;
    public float GetBaseAttackSpeed() => baseActorSO.attackSpeed;
    /// <summary>
    /// Measured against the original value, so it becomes non-zero once SetResolvedAttackSpeed or
    /// SetBaseAttackSpeed changes the resolved one.
    /// </summary>
    public float GetAdditionalAttackSpeed() => resolvedActorSO.attackSpeed - originalActorSO.attackSpeed;
    public float GetAttackDuration() => resolvedActorSO.AttackDuration;
    /// <summary>
    /// With an attack duration of 1.3 and the generic share, the wind-up is about 1.3 × 0.1923 ≈
    /// 0.25.
    /// </summary>
    public float GetWindUpTime() => GetAttackDuration() * GetWindUpPercentage();
    public float GetWindUpPercentage()
    {
        // Zero or a negative value counts as unset.
        if (resolvedActorSO.windUpPercentage > 0)
            return resolvedActorSO.windUpPercentage;
        
        return GENERIC_WINDUP_PERCENTAGE;
    }
    public float GetProjectileSpeed() => resolvedActorSO.projectileSpeed;
    public int GetAbilityPower() => resolvedActorSO.abilityPower;
    public int GetAbilityHaste() => resolvedActorSO.abilityHaste;
    public int GetArmor() => resolvedActorSO.armor;
    public int GetMagicResistance() => resolvedActorSO.magicResistance;
    public int GetGoldValue() => resolvedActorSO.gold;
    public Vector3 GetRealPosition() => transform.position;
    public float GetGameplayRadius() => gameplayCollision.radius;
    
    public bool IsInAutoAttackRange(Actor target)
    {
        // Compares centre-to-centre distance with both reaches, so larger targets are hit from
        // farther away.
        return Vector3.Distance(transform.position, target.transform.position) <= GetGameplayAttackRange() + target.GetGameplayRadius();
    }
    
    #endregion
    #endregion

    #region Components
    private void AddVisibilityHandler()
    {
        // Without fog of war no VisibilityHandler is added and the VisibilityHandler property
        // stays null.
        if (!MobaTrainingParent.TrainingHasFogOfWar()) return;
        
        _visibilityHandler = gameObject.AddComponent<VisibilityHandler>();
        _visibilityHandler.SetOwner(this);
    }

    private void AddAttackHandler()
    {
        _attackHandler = gameObject.AddComponent<AttackHandler>();
        _attackHandler.SetOwner(this);
        // The deviation helper is built on top of the attack handler, so the handler must exist
        // first.
        _attackDeviation = new AttackDeviation(_attackHandler);
    }
    
    private void AddAutomaticAttackHandler()
    {
        _automaticAttackHandler = new AutomaticAttackHandler(this);
    }

    private void AddLastHitHandler()
    {
        _lastHitHandler = new LastHitHandler(this);
    }

    private void AddAnimatorController()
    {
        // Without an Animator child no controller is made, which is why Update and OnDestroy use
        // ?. on it.
        Animator animatorComponent = GetComponentInChildren<Animator>();
        if (!animatorComponent) return;
        
        // A child component implementing the interface is preferred; otherwise a plain
        // ActorAnimatorController is created. AnimationEvents is added to the Animator's object.
        _animatorController = GetComponentInChildren<IActorAnimatorController>() ?? new ActorAnimatorController();
        _animatorController.Initialize(animatorComponent, this);
        animatorComponent.gameObject.AddComponent<AnimationEvents>();
    }

    private void AddStatsHandler()
    {
        _statsHandler = new ActorStatsHandler();
        _statsHandler.SetOwner(this);
    }

    private void AddCCHandler()
    {
        _ccHandler = new ActorCCHandler();
        _ccHandler.SetOwner(this);
    }

    private void AddBuffManager()
    {
        _buffManager = new BuffManager();
        _buffManager.SetOwner(this);
        // Both handlers only raise OnActorUpdatedRenderers whenever a buff is added or removed.
        _buffManager.OnBuffAdded += OnBuffAdded;
        _buffManager.OnBuffRemoved += OnBuffRemoved;
    }
    
    private void AddActorInGameStatus()
    {
        _actorInGameStatusManager = new ActorInGameStatus();
    }
    
    private void AddGoldManager()
    {
        _goldManager = new GoldManager(this);
    }

    private void AddMovementComponents()
    {
        _pathfinder = GetComponentInChildren<ActorPathfinder>();
        if (!_pathfinder) return;
        
        // The pathfinder moves to the actor's parent so it is no longer carried by the actor's
        // transform; the actor then snaps to where the pathfinder stands.
        _pathfinder.transform.SetParent(transform.parent);
        _pathfinder.Initialize(this);
        transform.position = _pathfinder.transform.position;
    }
    #endregion

    public void OnBuffAdded(Buff buff)
    {
        OnActorUpdatedRenderers?.Invoke();
    }

    public void OnBuffRemoved(Buff buff)
    {
        OnActorUpdatedRenderers?.Invoke();
    }

    /// <summary>
    /// The float is truncated toward zero (-12.7 becomes -12), and zero is skipped with no event.
    /// The result is clamped to 0..max. Death is not triggered here; TakeDamage checks for 0
    /// afterwards.
    /// </summary>
    public void AddHealth(float health)
    {
        if(health == 0.0f)
            return;
        
        resolvedActorSO.health += (int)health;
        resolvedActorSO.health = Mathf.Clamp(resolvedActorSO.health, 0, GetMaxHealth());
        NotifyHealthEvent(resolvedActorSO.health);
    }

    /// <summary>
    /// Not clamped, so values above max are kept; a value of 0 or less calls ToDie before the
    /// health event is raised.
    /// </summary>
    public void SetHealth(int value)
    {
        resolvedActorSO.health = value;
        
        if (resolvedActorSO.health <= 0) ToDie();
        
        NotifyHealthEvent(resolvedActorSO.health);
    }

    public void ResetHealth()
    {
        resolvedActorSO.health = GetMaxHealth();
        NotifyHealthEvent(resolvedActorSO.health);
    }

    /// <summary>
    /// Writes original and resolved health, so the actor is refilled to the new maximum; base
    /// health is left as it was.
    /// </summary>
    public void SetMaxHealth(int value)
    {
        originalActorSO.health = value;
        resolvedActorSO.health = value;
        NotifyHealthEvent(resolvedActorSO.health);
        NotifyStatsChanged();
    }

    private void NotifyStatsChanged()
    {
        OnActorBaseStatsChanged?.Invoke();
        OnActorResolvedStatsChanged?.Invoke();
    }

    private void NotifyHealthEvent(int health)
    {
        // For example, 30 of 120 health gives 0.25.
        var lifePercentage = (float)health / (float)GetMaxHealth();
        HealthEvent?.Invoke(resolvedActorSO.health, lifePercentage);
    }

    /// <summary>
    /// Raises OnActorFinishedDeadAnimation first, then hands removal to DyingLogic, which
    /// subclasses can override instead of destroying the object.
    /// </summary>
    public void DestroyGameObject()
    {
        OnActorFinishedDeadAnimation?.Invoke();
        DyingLogic();
    }

    protected virtual void DyingLogic()
    {
        Destroy(gameObject);
    }

    #region Attack
    public string AttackAnimationOverride => _attackAnimationOverride;

    public void SetAttackAnimationOverride(string stateName)
    {
        _attackAnimationOverride = stateName;
    }

    public void ClearAttackAnimationOverride()
    {
        _attackAnimationOverride = null;
    }

    private GameObject AttackPrefab
    {
        get {
            if(!_attackPrefabOverride)
                return _actorDataSo.AttackData.AttackPrefab;
            
            return _attackPrefabOverride;
        }
    }
    
    public void SetAttackPrefab(GameObject attackPrefab)
    {
        _attackPrefabOverride = attackPrefab;
    }

    public void ResetAttackPrefab()
    {
        _attackPrefabOverride = null;
    }

    /// <summary>
    /// Nothing happens without a target or when either actor is dead. With no prefab the hit lands
    /// at once, and melee champions play sound effect 2. A prefab with a BaseAttack is initialised
    /// and then left to itself. Any other prefab is only placed and turned, and melee actors apply
    /// the hit straight away.
    /// </summary>
    public virtual void SpawnAttack()
    {
        if (!_targetToAttack || _targetToAttack.GetState() == ActorStates.Dead || _currentState.State == ActorStates.Dead)
            return;

        if (!AttackPrefab)
        {
            ApplyAttack(_targetToAttack);
            if(resolvedActorSO.isMelee && this.GetComponent<ChampionController>() != null) AudioManager.instance.PlayEffectUp(2);
            return;
        }

        GameObject prefabInstance = InstantiateAttack(AttackPrefab, _targetToAttack, out var baseAttack);
        if (baseAttack) return;

        prefabInstance.transform.position = attackSpawnPoint != null ? attackSpawnPoint.position : transform.position + new Vector3(0, 1.0f, 0);
        prefabInstance.transform.forward = transform.forward;
        
        if (resolvedActorSO.isMelee)
        {
            ApplyAttack(_targetToAttack);
            if(this.GetComponent<ChampionController>() != null) AudioManager.instance.PlayEffectUp(2);
        }
    }

    /// <summary>
    /// Returns the prefab's BaseAttack, or destroys the instance and returns null when it has none;
    /// no position is set here.
    /// </summary>
    public BaseAttack SpawnAttackFromPrefab(GameObject attackPrefab, Actor target)
    {
        if(!attackPrefab) return null;
        
        GameObject prefabInstance = InstantiateAttack(attackPrefab, target, out var baseAttack);
        if (baseAttack) return baseAttack;
        Destroy(prefabInstance);
        return null;
    }
    
    /// <summary>
    /// OnAttackSpawning fires before instantiation, while OnAttackSpawned fires only when the
    /// instance carries a BaseAttack.
    /// </summary>
    private GameObject InstantiateAttack(GameObject attackPrefab, Actor target, out BaseAttack baseAttack)
    {
        OnAttackSpawning?.Invoke();
        
        var prefabInstance = Instantiate(attackPrefab);
        if (prefabInstance.TryGetComponent(out baseAttack))
        {
            baseAttack.InitializeAttack(this, target);
            OnAttackSpawned?.Invoke(baseAttack);
        }
        
        return prefabInstance;
    }

    /// <summary>
    /// Order: the target registers the attacker, OnActorDealtAttack fires, then damage equal to the
    /// live attack damage is dealt.
    /// </summary>
    public void ApplyAttack(Actor attackTarget)
    {
        attackTarget.ReceiveAttack(this);
        OnActorDealtAttack?.Invoke(attackTarget);
        DealDamage(attackTarget, GetAttackDamage());
    }

    /// <summary>
    /// Raises OnActorReceivedAttack with null effects; the attacker is recorded only while this
    /// actor has health and is the attacker's current target.
    /// </summary>
    public void ReceiveAttack(Actor attacker)
    {
        OnActorReceivedAttack?.Invoke(null);
        if (resolvedActorSO.health > 0 && this == attacker.GetAttackTarget())
        {
            attackers.Add(attacker);
            OnAttackerAdded?.Invoke(attacker);
        }
    }

    public void ReceiveAttack(Actor attacker, List<IEffect> effects)
    {
        if (attacker)
        {
            attacker.NotifyDealingAttack(this, effects);
        }
        
        OnActorReceivedAttack?.Invoke(effects);

        // OrderBy on a bool puts false before true and is stable, so non-damage effects run first
        // in their original order: [Damage, Slow, Damage] runs Slow, Damage, Damage.
        foreach (var effect in effects.OrderBy(fx => fx.Category == EffectCategory.Damage))
        {
            effect.ApplyEffect(attacker, this);
        }
    }

    public void NotifyDealingAttack(Actor target, List<IEffect> effects)
    {
        OnActorDealingAttack?.Invoke(target, effects);
    }

    /// <summary>
    /// Unlike ReceiveAttack, ability effects run in list order with no reordering; a null attacker
    /// skips only the dealing notification.
    /// </summary>
    public void ReceiveAbility(Actor attacker, List<IEffect> effects)
    {
        if (attacker)
        {
            attacker.NotifyDealingAbility(this, effects);
        }
        
        OnActorReceivedAbility?.Invoke(effects);
        for (int i = 0; i < effects.Count; i++)
        {
            effects[i].ApplyEffect(attacker, this);
        }
    }

    public void NotifyDealingAbility(Actor target, List<IEffect> effects)
    {
        OnActorDealingAbility?.Invoke(target, effects);
    }

    public Actor GetAttackTarget()
    {
        return _targetToAttack;
    }

    public void ResetAttack()
    {
        _attackHandler.ResetAttackCooldown();
    }

    /// <summary>
    /// Returns the target's result. It drops the current target on a kill, queues a popup only when
    /// the player deals or takes the hit, and raises the last-hit event for the killing blow.
    /// </summary>
    public virtual AttackResult DealDamage(Actor targetToDamage, float damage)
    {
        var attackResult = targetToDamage.TakeDamage(this, damage);

        if (attackResult.isDead && _targetToAttack == targetToDamage)
        {
            _targetToAttack = null;
        }

        //El de atacar
        if ((targetToDamage.CompareTag(PLAYER_TAG) || (this != null && this.CompareTag(PLAYER_TAG)) ))
        {
            _attackFeedbacks.Add(new CanvasAttackFeedback(attackResult, targetToDamage, this));
        }

        if (attackResult.isLastHit)
        {
            ActorLastHit(attackResult);
        }

        return attackResult;
    }

    public void ActorLastHit(AttackResult attackResult)
    {
        ActorLastHitEvent?.Invoke(attackResult);
    }

    /// <summary>
    /// The attacker must not be null, since its key name is read first. Immune targets return
    /// damage 0 with no events. Already-dead targets return isDead. The reported damage is the full
    /// amount even when immortality capped the loss. Example: at 50 health an 80 hit clamps health
    /// to 0, so the actor dies, reports 80 damage, and adds gold.
    /// </summary>
    public virtual AttackResult TakeDamage(Actor attacker, float damage)
    {
        var result = new AttackResult();
        result.attackerName = attacker.GetKeyName();
        result.target = this;
        if (isImmune) return result;

        if (GetState() == ActorStates.Dead)
        {
            result.isDead = true;
            return result;
        }

        AddHealth(-GetHealthLoss((int)damage));
        result.damage = (int) damage;
        TookDamage(attacker);
        
        // AddHealth clamps at 0, so exactly 0 is the only death value this check needs to catch.
        if (resolvedActorSO.health != 0) return result;

        ToDie(); 
        ActorKilledByActorEvent(this, attacker);
        result.isDead = true;
        result.isLastHit = true;
        result.gold = GetGoldValue();
        return result;
    }
    
    protected void ActorKilledByActorEvent(Actor actorA, Actor actorB) => OnActorKilledByActor?.Invoke(actorA, actorB); 

    protected void TookDamage(Actor attacker) => OnActorTookDamage?.Invoke(attacker);
    #endregion
    
    public bool IsVisible()
    {
        // Layer 0 is Unity's Default layer; any other layer counts as not visible.
        return gameObject.layer == 0;
    }

    private void OnDrawGizmosSelected()
    {
    }
}
