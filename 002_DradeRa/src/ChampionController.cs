/*
 * Drives a champion actor by routing input commands into walking, attacking, casting and
 * channeling states, and by choosing what movement follows when a cast or channel ends. Each frame
 * it also records which objects lie between the agent and its destination, and times how long the
 * heading has stayed steady. Input and attacking are gated by two flags that other code toggles.
 * Revive and its end-of-frame coroutine restore health, pathing, collider and states, while smite
 * damage is read and written on the summoner spell's DamageEffect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(SpellCasterManager))]
public class ChampionController : Actor
{
    [Header("Champion")]
    private Vector3 _oldPlayerPosition = Vector3.zero;

    private bool _canHandleInput = true;
    private bool _canAttack = true;
    private float _counter;
    private SpellCasterManager _spellCasterManager;
    private BasePassive _passive;

    /// <summary>
    /// Names of objects hit by the per-frame sphere cast along the current path; rebuilt on every
    /// Update.
    /// </summary>
    private readonly List<string> _pathHitsNames = new List<string>();

    public event Delegates.VoidVoidDelegate OnChampionRevive;
    public event Delegates.VoidBoolDelegate OnInputToggled;

    public RangeDisplay _attackArea { get; private set; }
    public List<string> PathHitsNames => _pathHitsNames;
    public SpellCasterManager SpellCasterManager => _spellCasterManager;
    public BasePassive Passive => _passive;
    public ChampionDataSO ChampionDataSo => _actorDataSo as ChampionDataSO;

    private void OnEnable()
    {
        ShowAllCanvasElements();
    }

    private void OnDisable()
    {
        HideAllCanvasElements();
    }

    protected override void Awake()
    {
        base.Awake();
        _spellCasterManager = GetComponent<SpellCasterManager>();
    }

    protected override void Update()
    {
        base.Update();
        CheckActorsInPath();
        CheckIfPlayerIsSideStep();
    }

    private void CheckActorsInPath()
    {
        // Without a pathfinder the previous names stay in the list; past this point the list is
        // cleared, so an invalid agent leaves it empty.
        if (!_pathfinder)
        {
            return;
        }

        _pathHitsNames.Clear();

        if (!_pathfinder.ValidAgent())
        {
            return;
        }

        Vector3 startPos = _pathfinder.transform.position;
        Vector3 direction = _pathfinder.GetDestination() - startPos;

        // Casting at height 1 with y removed from the direction keeps the sweep horizontal, and
        // its length equals the horizontal distance to the destination.
        startPos.y = 1;
        direction.y = 0;

        RaycastHit[] hitResult = Physics.SphereCastAll(startPos, 1f, direction, direction.magnitude);

        for (int i = 0; i < hitResult.Length; i++)
        {
            _pathHitsNames.Add(hitResult[i].transform.name);
        }
    }

    /// <summary>
    /// Accumulates time while the heading toward the destination stays within 20 degrees of the
    /// stored one. Example: stored point (10,0,0), player at origin, new destination (0,0,10) gives
    /// 90 degrees, so the counter resets.
    /// </summary>
    private void CheckIfPlayerIsSideStep()
    {
        if (!_pathfinder)
        {
            return;
        }

        _counter += Time.deltaTime;
        Vector3 destination = Pathfinder.GetDestination();
        Vector3 playerPosition = transform.position;

        // Exact vector equality, so only standing precisely on the destination resets the counter
        // here.
        if (playerPosition == destination)
        {
            _counter = 0;
        }
        else
        {
            Vector3 oldPlayerPositionDirection = _oldPlayerPosition - playerPosition;
            Vector3 newPlayerPositionDirection = destination - playerPosition;

            oldPlayerPositionDirection.Normalize();
            newPlayerPositionDirection.Normalize();

            if (Mathf.Abs(Vector3.Angle(oldPlayerPositionDirection, newPlayerPositionDirection)) > 20)
            {
                _counter = 0;
            }
        }

        // Stores the destination rather than the player position, so the next frame compares
        // headings toward consecutive destinations.
        _oldPlayerPosition = Pathfinder.GetDestination();
    }

    /// <summary>
    /// True once the heading has held for more than half a second without a reset.
    /// </summary>
    public bool CheckIfIsNotChangingDirection()
    {
        return _counter > 0.5f;
    }

    // Called from PlayerInputDistributor
    public void ToWalkAttack(Vector3 destination, Actor actorToAttack)
    {
        // A clicked actor takes priority; otherwise the champion walks and automatic attacking is
        // switched on.
        if (actorToAttack)
        {
            ToAttack(actorToAttack);
            return;
        }
        ToWalk(destination);
        AutomaticAttackHandler.SetAutomaticAttack(true);
    }

    // Called from PlayerInputDistributor
    // More performant while clicking to update walk target.
    public void UpdateWalkingTarget(Vector3 destination)
    {
        // Retargets the existing walking state instead of building a new one; from any other
        // movement state it falls back to ToWalk.
        if (_currentMovementState is StateWalking walking)
        {
            walking.UpdateDestination(destination);
            return;
        }
        ToWalk(destination);
    }

    public override void ToAttack(Actor targetToAttack)
    {
        // Attack requests are silently dropped while DisableAttacking is in effect.
        if (GetCanAttack())
        {
            base.ToAttack(targetToAttack);
        }
    }

    public void ToCastAbility(CastData castData, BaseCasteable abilityData)
    {
        SetState(new StateCasting(this, castData, abilityData));
    }

    public void ToStopCastingAbility(BaseCasteable abilityData)
    {
        // A pending death must not be overwritten by the forced StateNone below.
        if (GetUpcomingState() == ActorStates.Dead)
        {
            return;
        }

        ForceState(new StateNone(this));

        // Resumes the path only when the ability asks for it and the champion is not mid-dash;
        // otherwise it idles and automatic attacking follows the idle setting.
        if (abilityData.CasteableData.castingData.resumeWalkAfterCast && GetMovementState() != ActorMovementStates.Dashing)
        {
            AttemptPathResuming();
            return;
        }
        
        SetMovementState(new StateIdle(this));
        AutomaticAttackHandler.SetAutomaticAttack(AutomaticAttackHandler.ActivateAutomaticAttackOnIdle);
    }

    public void AttemptPathResuming()
    {
        // While another action state is still running, only movement is reset to idle and that
        // state is left in place.
        if (GetState() != ActorStates.None)
        {
            ForceMovementState(new StateIdle(this, false));
            return;
        }

        // Re-enters attacking on a remembered target, then still continues to the movement
        // decision below.
        if (_targetToAttack != null)
        {
            SetState(new StateAttacking(this, _targetToAttack, AttackHandler));
        }

        if (!_pathfinder.ArrivedAtDestination())
        {
            _pathfinder.Resume();
        }
        
        // Walking needs both an intent to move and a destination; anything else ends in idle.
        if (_pathfinder.IsAttemptingToMove() && _pathfinder.HasDestination())
        {
            ForceMovementState(new StateWalking(this, _pathfinder.GetDestination()));
            return;
        }
        ForceMovementState(new StateIdle(this));
    }

    public void ToChannelAbility(ChannelingProperties channelingProperties, BaseCasteable abilityData,
        ChannelData channelData)
    {
        SetState(new StateChanneling(this, channelingProperties, abilityData, channelData));
    }

    public void ToStopChannelingAbility()
    {
        // Skips when dead or about to die, so the death state is not replaced.
        if (GetState() == ActorStates.Dead || GetUpcomingState() == ActorStates.Dead)
        {
            return;
        }

        // The movement state is chosen before the action state is forced back to None.
        if (_pathfinder.IsMoving())
        {
            SetMovementState(new StateWalking(this, _pathfinder.GetDestination()));
        }
        else
        {
            SetMovementState(new StateIdle(this));
        }

        ForceState(new StateNone(this));
    }
    
    /// <summary>
    /// Empty, so dying runs no champion-specific logic; the champion comes back through Revive.
    /// </summary>
    protected override void DyingLogic()
    {
    }

    public void InitChampion(ChampionSO championSO)
    {
        // SetActor runs first because ConfigurePassive reads ChampionDataSo, which is a cast of
        // the actor data.
        SetActor(championSO);
        InitActor(championSO.keyName);
        SetBaseAttackRange(championSO.attackRange);
        ConfigurePassive();
    }

    private void ConfigurePassive()
    {
        // No passive is created when the actor data is not a ChampionDataSO or has no passive
        // prefab.
        if (!ChampionDataSo || !ChampionDataSo.PassivePrefab)
        {
            return;
        }

        _passive = Instantiate(ChampionDataSo.PassivePrefab, transform);
        _passive.Initialize(this);
    }
    
    public void SetCameraOnChampion()
    {
        // Uses a CameraController on this object if there is one, otherwise adds one to the main
        // camera's object.
        if (!TryGetComponent<CameraController>(out var cameraController))
        {
            cameraController = CameraController.MainCamera.gameObject.AddComponent<CameraController>();
        }

        cameraController.SetChampion(this);
    }

    public void ResetChampion()
    {
        GoldManager.Reset();
        LastHitHandler.Reset();
        Revive();
    }

    public void Revive()
    {
        OnChampionRevive?.Invoke();
        AnimatorController.OnMovementStateChanged(ActorMovementStates.Idle);
        _targetToAttack = null;
        ResetHealth();
        _pathfinder.Reset();
        // Pointing the destination at the current position keeps the pathfinder from walking
        // toward an old target.
        _pathfinder.SetDestination(transform.position);

        if (TryGetComponent<Collider>(out var coll))
        {
            coll.enabled = true;
        }
        
        // Only the object tagged as player is re-registered as the training's champion player.
        if (CompareTag(PLAYER_TAG))
        {
            MobaTrainingParent.SetChampionPlayer(this);
        }

        // The state reset is deferred to the end of the frame, so it lands after this frame's
        // updates.
        StartCoroutine(ReviveChampionEndOfFrame());
    }

    private IEnumerator ReviveChampionEndOfFrame()
    {
        yield return new WaitForEndOfFrame();
        ForceMovementState(new StateIdle(this));
        ForceState(new StateNone(this));
    }

    public void InitializeRangeDisplay()
    {
        _attackArea = gameObject.AddComponent<RangeDisplay>();
        _attackArea.SetRange(new RangeDisplayActorAttack(this));
    }

    public bool IsInputEnabled() => _canHandleInput;

    public void DisableInput()
    {
        _canHandleInput = false;
        OnInputToggled?.Invoke(_canHandleInput);
    }

    public void EnableInput()
    {
        _canHandleInput = true;
        OnInputToggled?.Invoke(_canHandleInput);
    }


    public void EnableAttacking()
    {
        _canAttack = true;
    }
    
    public void DisableAttacking()
    {
        _canAttack = false;
    }

    public bool GetCanAttack() => _canAttack;

    public int GetSmiteDamage()
    {
        // Returns 0 without a smite spell; otherwise returns the DamageEffect's damage truncated
        // to int.
        if(_spellCasterManager.GetSummonerSpell(SpellType.Smite)!=null)
            return (int) _spellCasterManager.GetSummonerSpell(SpellType.Smite).GetComponent<DamageEffect>().GetDamage();
        return 0;
    }

    public void SetSmiteDamage(int newValue)
    {
        // Does nothing when the champion has no smite; otherwise the HUD is refreshed to show the
        // new damage.
        if(_spellCasterManager.GetSummonerSpell(SpellType.Smite)!=null)
        {
            _spellCasterManager.GetSummonerSpell(SpellType.Smite).GetComponent<DamageEffect>().SetDamage(newValue);
            UpdateHUD();
        }
    }
}
