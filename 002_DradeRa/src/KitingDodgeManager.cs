/*
 * Runs a wave-based kiting and dodging drill: the player champion fights melee enemies spawned by
 * KitingDodgeSpawner while untargetable ranged casters throw skillshots at it.
 * SetTrainingProperties or SetSurvivalProperties loads the stats, and Update then drives a state
 * machine: StartSerie, then StartingWave (the countdown), then Training, then EndWave, then either
 * the next wave or EndSerie. EndWave is left only through callbacks. When the spawner reports that
 * the last death animation has ended, or the player's own death animation finishes,
 * CheckTrainingState either ends the serie or spawns the next wave with scaled stats. Hits taken,
 * attacks landed and dodges feed both the HUD and the result data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class KitingDodgeManager : MobaTrainingParent
{
    /// <summary>
    /// Phase of the drill. None is set after results are sent, so Update does nothing afterwards.
    /// </summary>
    public enum TrainingState
    {
        None,
        StartSerie,
        StartingWave,
        Training,
        EndWave,
        EndSerie
    }
    
    [SerializeField]
    private KitingDodgeSpawner _spawnerEnemy;

    private TrainingState _microgameState;

    /// <summary>
    /// Replaces the Flash summoner spell's cooldown on the spawned champion, so the spell can be
    /// used about once a minute in this drill.
    /// </summary>
    private const float PLAYER_FALASH_COOLDOWN = 60f;

    private int _playerHealth;

    private int _playerSpeed;

    private int _playerAttackDamage;

    private float _playerAttackSpeed;

    /// <summary>
    /// Survival-mode stat sources. They are read through GetValue at every wave and are tied to the
    /// spawner's wave counter in SetLogaritmicCycles.
    /// </summary>
    private IntLogaritmic _playerSpeedLogaritmic;
    private IntLogaritmic _playerAttackDamageLogaritmic;
    private FloatLogaritmic _playerAttackSpeedLogaritmic;

    /// <summary>
    /// Per-wave additions for standard mode. GenerateNewWave multiplies them by the wave counter
    /// value.
    /// </summary>
    private ChampionStatsDefinition _playerStatsIncrement;

    [SerializeField]
    private float _distanceOfLane;

    private ResultKitingDodge _resultData = new ResultKitingDodge();

    /// <summary>
    /// True when the increments change any stat. In standard mode the level-up effect is only shown
    /// when this is set.
    /// </summary>
    private bool _statsChange;

    /// <summary>
    /// Counts damage events on enemies during Training. It is shown under ScoreType.Attacks.
    /// </summary>
    private int _autoattacksDone;

    protected override void Awake()
    {
        base.Awake();
        // Restricts the player's valid actor targets to champions.
        ActorsTargetValidation.Player.SetActorValidation(ActorType.Champion);
        FindObjectOfType<IdleCounter>()?.Deactivate();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Stops the music when the drill object is destroyed.
        AudioManager.instance.StopMusic();
    }

    protected override void Start()
    {
        base.Start();
        // Update sees StartSerie on the next frame and starts the first wave from there.
        _microgameState = TrainingState.StartSerie;
    }

    /// <summary>
    /// Ticks every frame. EndWave waits for the death animations (CheckTrainingState); EndSerie
    /// shuts the drill down.
    /// </summary>
    protected override void Update()
    {
        switch (_microgameState)
        {
            case TrainingState.StartSerie:
                UpdateStartSerieState();
                break;
            case TrainingState.StartingWave:
                UpdateStartingWaveState();
                break;
            case TrainingState.Training:
                UpdateTrainingState();
                break;
            case TrainingState.EndSerie:
                UpdateEndState();
                break;
        }
    }

    protected override void SetTrainingProperties(TrainingParentSO trainingParentSo)
    {
        // Assumes the asset is a KitingDodgeSO. Any other type gives null and fails on the next
        // field read.
        KitingDodgeSO gameSo = trainingParentSo as KitingDodgeSO;

        _trainingDuration = gameSo.trainingDefinition.trainingDuration;
        _timer = gameObject.AddComponent<ChronometerTimer>();

        _playerHealth = gameSo.playerAndEnemyStatsDefinition.playerStats.health;
        _playerSpeed = gameSo.playerAndEnemyStatsDefinition.playerStats.speed;
        _playerAttackDamage = gameSo.playerAndEnemyStatsDefinition.playerStats.attackDamage;
        _playerAttackSpeed = gameSo.playerAndEnemyStatsDefinition.playerStats.attackSpeed;
        _playerStatsIncrement = gameSo.playerAndEnemyStatsDefinition.playerStatsIncrement;

        InitializeSpawners();

        // Standard mode ends from the spawner's wave counter, not from lives. The configured
        // duration is passed to the spawner just below as its wave maximum.
        TrainingEndHandler = new CounterTrainingEndHandler(_spawnerEnemy.Counter, this);

        _spawnerEnemy.SetParameters(gameSo.trainingDefinition.trainingDuration, gameSo.rangedCasterDefinition.enemiesRangedCount, gameSo);
        // Evaluated once here. It controls whether later waves show the level-up effect.
        _statsChange = _playerStatsIncrement.WillStatsChange();
    }

    protected override void SetSurvivalProperties(TrainingParentSO trainingParentSo)
    {
        KitingDodgeSurvivalSO gameSo = (trainingParentSo as KitingDodgeSurvivalSO);

        // Survival has no time or wave limit. Both the duration and the spawner's wave maximum are
        // int.MaxValue, and only the lives handler ends the run.
        _trainingDuration = Int32.MaxValue;
        _timer = gameObject.AddComponent<ChronometerTimer>();

        _playerHealth = gameSo.playerHealth;
        _playerSpeedLogaritmic = gameSo.playerSpeed;
        _playerAttackDamageLogaritmic = gameSo.playerAttackDamage;
        _playerAttackSpeedLogaritmic = gameSo.playerAttackSpeed;

        InitializeSpawners();
        SetLogaritmicCycles(gameSo);

        TrainingEndHandler = new LivesTrainingEndHandler(gameSo.trainingDefinition.lives, this);
        // Every hit the player takes goes through TriggerMistakeEvent into these responses: audio,
        // the lives HUD, a red screen edge and the health display.
        MistakeHandler = new MistakeHandler(this);
        MistakeHandler.AddResponse(new AudioResponse(1));
        MistakeHandler.AddResponse(new LifeHudTextResponse(_hudController, (LivesTrainingEndHandler)TrainingEndHandler));
        MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse(0.64f));
        MistakeHandler.AddResponse(new AudioResponse(1));
        MistakeHandler.AddResponse(new PlayerHealthPointsResponse((LivesTrainingEndHandler)TrainingEndHandler));

        _spawnerEnemy.SetParametersSurvival(Int32.MaxValue, gameSo.rangedCasterDefinition.enemiesRangedCount, gameSo);
    }

    /// <summary>
    /// Ties each logarithmic player, melee and ranged stat to the spawner's wave counter. This way
    /// the values read in GenerateNewWave and SpawnMeleeEnemies depend on the current wave.
    /// </summary>
    private void SetLogaritmicCycles(KitingDodgeSurvivalSO levelSO)
    {
        levelSO.playerSpeed.SetCycle(_spawnerEnemy.Counter);
        levelSO.playerAttackDamage.SetCycle(_spawnerEnemy.Counter);
        levelSO.playerAttackSpeed.SetCycle(_spawnerEnemy.Counter);

        levelSO.meleeHealth.SetCycle(_spawnerEnemy.Counter);
        levelSO.meleeSpeed.SetCycle(_spawnerEnemy.Counter);
        levelSO.meleeAttackDamage.SetCycle(_spawnerEnemy.Counter);
        levelSO.meleeAttackSpeed.SetCycle(_spawnerEnemy.Counter);

        levelSO.rangedCasterDefinition.minTimeToCast.SetCycle(_spawnerEnemy.Counter);
        levelSO.rangedCasterDefinition.maxTimeToCast.SetCycle(_spawnerEnemy.Counter);
        levelSO.rangedCasterDefinition.rangedSpeed.SetCycle(_spawnerEnemy.Counter);
        levelSO.rangedCasterDefinition.skillshotOffsetArea.SetCycle(_spawnerEnemy.Counter);
    }

    protected override void InstantiateChampion()
    {
        base.InstantiateChampion();

        // The champion spawns with input off and all abilities disabled. Input is only enabled in
        // PlayWave once the countdown is over.
        _championPlayer.DisableInput();
        _championPlayer.SpellCasterManager.DisableAllAbilities();
        _championPlayer.SpellCasterManager.GetSummonerSpell(SpellType.Flash).CasteableData.coolDown = PLAYER_FALASH_COOLDOWN;
        
        _championPlayer.SetBaseAttackSpeed(_playerAttackSpeed);
        _championPlayer.SetMaxHealth(_playerHealth);
        _championPlayer.SetBaseAttackDamage(_playerAttackDamage);
        _championPlayer.SetBaseMovementSpeed(_playerSpeed);

        // Hits taken count as errors, and the death handlers drive EndWave. EnemyDead and
        // CheckTrainingState detach and reattach the last two.
        _championPlayer.OnActorReceivedAbility += PlayerReceivedAbility;
        _championPlayer.OnActorReceivedAttack += PlayerReceivedAttack;
        _championPlayer.OnActorDead += PlayerDead;
        _championPlayer.OnActorFinishedDeadAnimation += PlayerFinishedDeadAnimation;

        // Needs the spawner to be positioned already, because the player is placed relative to its
        // first enemy slot.
        ResetChampionPosition();
    }

    protected override void InitializeResultData()
    {
        TrainingConfigData trainingConfigData = TrainingConfig.GetCurrentTrainingData();

        _resultData.trainingTitle = new TrainingTitle(trainingConfigData.trainingTitle);
        _resultData.level = trainingConfigData.level;
        _resultData.SaveChampionData(trainingConfigData.championSO);
        _resultData.InitializeValues();
        // These counters are built again in UpdateStartSerieState, so the serie starts from fresh
        // counts.
        _resultData.resultsAttacks.attackDeviationCounter = new AttackDeviationCounter(_championPlayer.AttackDeviation);
        _resultData.resultsAttacks.attackStatisticsCounter = new AttackStatisticsCounter(_championPlayer.AttackHandler);
        _resultData.InitializeValues();
    }

    protected override void InitializeHUD()
    {
        FindObjectOfType<IdleCounter>()?.Deactivate();

        _hudController.SetParameters(ScoreType.Error | ScoreType.Rounds | ScoreType.Dodges | ScoreType.Attacks);
        _hudController.SetTimer(_timer);
        _hudController.SetChampionPlayer();
        // The rounds field starts at "1/N" in standard mode, where N is the counter maximum, and
        // at "1/∞" in survival.
        _hudController.UpdateParameter(ScoreType.Rounds, 1 + "/" + (_isSurvival? "∞" : _spawnerEnemy.Counter.MaxValue));

        if(!_isSurvival)
        {
            _hudController.RemoveParameters(ScoreType.Timer);
        }
    }

    /// <summary>
    /// Puts the spawner at the mid-lane tier-1 turret of the player's side, facing down the lane.
    /// It also routes the spawner's callbacks back into this manager.
    /// </summary>
    private void InitializeSpawners()
    {
        _spawnerEnemy.transform.position = LanePathUtils.GetRelevantPositionInLane(RelevantLanePosition.Tier1Turret, Lane.Mid, _side);
        _spawnerEnemy.transform.forward = LanePathUtils.GetLaneDirection(Lane.Mid, _side);

        _spawnerEnemy.OnActorTookDamage = EnemyTookDamage;
        _spawnerEnemy.OnActorDead = EnemyDead;
        _spawnerEnemy.OnActorDeadAnimationEnd = EnemyDeadAnimation;
        // Misses by ranged casters count as player dodges.
        _spawnerEnemy.OnActorMissedAbility = PlayerDodged;
    }

    protected override void InitializeEnvironment()
    {
        base.InitializeEnvironment();
        MicrogameEnvironmentSetter.Instance.DisableBushes();
    }

    protected override void InitializeObstacles()
    {
        MobaMapObstaclesManager.InstantiateObstacle(Lane.Mid, MapSide.None, "Line");

        // The first small obstacle sits 9 units behind the spawner, against its facing direction.
        Vector3 positionObstacle = _spawnerEnemy.transform.position - _spawnerEnemy.transform.forward * 9;
        Quaternion rotationObstacle = Quaternion.LookRotation(LanePathUtils.GetLaneDirection(Lane.Mid, _side));
        GameObject obstacle = MobaMapObstaclesManager.InstantiateObstacle("ObstacleSmall",
            positionObstacle, 
            rotationObstacle);

        // The second obstacle is _distanceOfLane units further along the first one's forward
        // vector. It is turned to face the opposite lane direction, which closes the strip between
        // them.
        Vector3 positionObstacleTwo = positionObstacle + obstacle.transform.forward * _distanceOfLane;
        Quaternion rotationObstacleTwo = Quaternion.LookRotation(LanePathUtils.GetLaneDirection(Lane.Mid, _side.Opposite()));
        MobaMapObstaclesManager.InstantiateObstacle("ObstacleSmall", positionObstacleTwo, rotationObstacleTwo);
    }

    /// <summary>
    /// Puts the player one attack range in front of the first enemy slot, turned 180 degrees to
    /// face it. For example, a slot at yaw 30 gives a player yaw of 210. The camera is reset
    /// afterwards.
    /// </summary>
    private void ResetChampionPosition()
    {
        float attackRange = _championPlayer.GetGameplayAttackRange();
        Transform transformFirstMob = _spawnerEnemy.GetFirstEnemyTransform();

        Vector3 positionPlayer = transformFirstMob.position + transformFirstMob.forward * attackRange;

        Vector3 eulersRotation = transformFirstMob.eulerAngles;
        eulersRotation.y += 180;

        _championPlayer.RePosition(positionPlayer, eulersRotation);
        CameraController.ResetCameraPosition();
    }

    /// <summary>
    /// Runs on a single frame only. GenerateNewWave switches the state to StartingWave before the
    /// next Update.
    /// </summary>
    private void UpdateStartSerieState()
    {
        ProgressionTimer.StartProgression();
        _resultData.resultsAttacks.attackStatisticsCounter = new AttackStatisticsCounter(_championPlayer.AttackHandler);
        _resultData.resultsAttacks.attackDeviationCounter = new AttackDeviationCounter(_championPlayer.AttackDeviation);
        // The chronometer gets int.MaxValue as its limit, so it never ends the drill by itself.
        _timer.StartTimer(Int32.MaxValue);
        _spawnerEnemy.StartUp();
        GenerateNewWave();
        OnTrainingStart?.Invoke();
    }

    /// <summary>
    /// Spawns the next wave and starts a 3-second countdown. It then sets the player's stats for
    /// the wave and locks input until the countdown ends.
    /// </summary>
    private void GenerateNewWave()
    {
        _spawnerEnemy.GenerateNewWave();
        _hudController.ShowCountdown(3, 1.5f);

        // The spawner's counter after it has advanced for this wave. It scales the standard-mode
        // stats and gates the level-up effect.
        int waveIndex = _spawnerEnemy.Counter.Value;

        // Branches on the training key, not on _isSurvival.
        if (EasingUtil.IsSurvival(_resultData.trainingTitle.trainingKey))
        {
            _championPlayer.SetBaseAttackSpeed(_playerAttackSpeedLogaritmic.GetValue());
            _championPlayer.SetBaseAttackDamage(_playerAttackDamageLogaritmic.GetValue());
            _championPlayer.SetBaseMovementSpeed(_playerSpeedLogaritmic.GetValue());
            if(waveIndex > 0)
            {
                CanvasUIElementsSpawner.instance.InstantiateLvlUp(_championPlayer.gameObject.transform.position, true);
            }
        }
        else
        {
            // Standard stats are the base plus the increment times the counter value. For example,
            // health 500 with an increment of 50 and a counter value of 2 gives 600.
            _championPlayer.SetMaxHealth(_playerHealth + (_playerStatsIncrement.health * waveIndex));
            _championPlayer.SetBaseAttackSpeed(_playerAttackSpeed + (_playerStatsIncrement.attackSpeed * waveIndex));
            _championPlayer.SetBaseAttackDamage(_playerAttackDamage + (_playerStatsIncrement.attackDamage * waveIndex));
            _championPlayer.SetBaseMovementSpeed(_playerSpeed + (_playerStatsIncrement.speed * waveIndex));

            if(waveIndex > 0 && _statsChange)
            {
                CanvasUIElementsSpawner.instance.InstantiateLvlUp(_championPlayer.gameObject.transform.position, true);
            }
        }
        DisableChampionInput();
        _microgameState = TrainingState.StartingWave;
    }

    private void UpdateStartingWaveState()
    {
        // Polled every frame. The wave starts on the first frame the HUD countdown reaches zero.
        if (_hudController.GetCurrentCountdownSeconds() <= 0)
        {
            _hudController.StopCountdown();
            PlayWave();
        }
    }

    private void PlayWave()
    {
        EnableChampionInput();

        _championPlayer.AttackHandler.ResetTimeLostCounter();

        _spawnerEnemy.PlayWave();
        // Turns the player's collider back on. EnemyDead and PlayerDead turn it off at the end of
        // a wave.
        _championPlayer.GetComponent<CapsuleCollider>().enabled = true;
        _microgameState = TrainingState.Training;
    }

    protected override void UpdateTrainingState()
    {
        // Only the lives handler is checked here, every frame. The counter handler is checked only
        // from CheckTrainingState at EndWave.
        if(TrainingEndHandler is LivesTrainingEndHandler && TrainingEndHandler.CheckFinalTraining())
        {
            _microgameState = TrainingState.EndSerie;
        }
    }

    protected override void UpdateEndState()
    {
        _microgameState = TrainingState.None;
        // Disabling the component stops further Update calls, so the results are sent once.
        enabled = false;
        DisableChampionInput();
        _hudController.StopCountdown();
        _timer.StopTimer();
        _spawnerEnemy.DestroyWaveActors();

        // One less than the counter value, so the wave in progress when the serie ended is not
        // counted as survived.
        _resultData.resultsGeneral.wavesSurvived = _spawnerEnemy.Counter.Value - 1;
        SetResults(_resultData);
    }

    /// <summary>
    /// Counts hits only while Training. The spawner also stops reporting once every melee enemy of
    /// the wave is dead.
    /// </summary>
    private void EnemyTookDamage()
    {
        if(_microgameState == TrainingState.Training)
        {
            _autoattacksDone++;
            _hudController.UpdateParameter(ScoreType.Attacks, _autoattacksDone.ToString());
        }
    }

    private void EnemyDead()
    {
        // Runs on every enemy death, in any state, before the state check. PlayWave turns the
        // collider back on.
        _championPlayer.GetComponent<CapsuleCollider>().enabled = false;

        if (_microgameState != TrainingState.Training)
        {
            return;
        }
        if (_spawnerEnemy.AllEnemiesDead())
        {
            _microgameState = TrainingState.EndWave;
            // Once the wave is cleared, the player's death handlers are detached. A later player
            // death therefore cannot start a second EndWave path. CheckTrainingState(true)
            // reattaches them.
            _championPlayer.OnActorDead -= PlayerDead;
            _championPlayer.OnActorFinishedDeadAnimation -= PlayerFinishedDeadAnimation;
            _championPlayer.ToIdle();
            DisableChampionInput();
            // Ranged casters are idled and disabled but stay alive until the next GenerateNewWave
            // destroys them.
            _spawnerEnemy.StopRangedEnemies();
        }
    }

    private void EnemyDeadAnimation()
    {
        CheckTrainingState(true);
    }

    /// <summary>
    /// Called when the last enemy death animation ends (true) or when the player's death animation
    /// ends (false). Outside EndWave it does nothing, so only the first caller moves on.
    /// </summary>
    private void CheckTrainingState(bool allEnemiesDead)
    {
        if (_microgameState != TrainingState.EndWave)
        {
            return;
        }
        // If the end handler reports the end, the serie ends. Otherwise the player is reset and,
        // if dead, revived, and the next wave starts.
        if (TrainingEndHandler.CheckFinalTraining())
        {
            _microgameState = TrainingState.EndSerie;
        }
        else
        {
            ResetChampionPosition();

            if (_championPlayer.GetState() == ActorStates.Dead)
            {
                _championPlayer.Revive();
            }
            // Only the wave-clear path detached the death handlers. After a player death they are
            // still attached, so they are not added a second time.
            if (allEnemiesDead)
            {
                _championPlayer.OnActorDead += PlayerDead;
                _championPlayer.OnActorFinishedDeadAnimation += PlayerFinishedDeadAnimation;
            }
            GenerateNewWave();
            // Refreshes the rounds display from the counter after GenerateNewWave has advanced it.
            _hudController.UpdateParameter(ScoreType.Rounds, _spawnerEnemy.Counter.Value + "/" + (_isSurvival? "∞" : _spawnerEnemy.Counter.MaxValue));
        }
    }

    /// <summary>
    /// The player's death ends the wave only during Training. It idles the player, disables input
    /// and collider, and stops the spawner's enemies. The next step waits for
    /// PlayerFinishedDeadAnimation.
    /// </summary>
    private void PlayerDead()
    {
        if (_microgameState != TrainingState.Training)
        {
            return;
        }
        else
        {
            _microgameState = TrainingState.EndWave;
            _championPlayer.ToIdle();
            DisableChampionInput();
        }
        _championPlayer.GetComponent<CapsuleCollider>().enabled = false;
        _spawnerEnemy.StopWave();
    }

    private void PlayerReceivedAttack(List<IEffect> list)
    {
        _resultData.resultsEnemyChampions.enemyAttacksReceived++;
        // The error total is auto-attacks received plus abilities received.
        _hudController.UpdateParameter(ScoreType.Error, (_resultData.resultsDodge.abilitiesReceived + _resultData.resultsEnemyChampions.enemyAttacksReceived).ToString());
        TriggerMistakeEvent();
    }

    private void PlayerReceivedAbility(List<IEffect> list)
    {
        _resultData.resultsDodge.abilitiesReceived++;
        _hudController.UpdateParameter(ScoreType.Error, (_resultData.resultsDodge.abilitiesReceived + _resultData.resultsEnemyChampions.enemyAttacksReceived).ToString());
        TriggerMistakeEvent();
    }

    private void PlayerDodged()
    {
        _resultData.resultsDodge.abilitiesDodged++;
        _hudController.UpdateParameter(ScoreType.Dodges, _resultData.resultsDodge.abilitiesDodged.ToString());
    }

    private void PlayerFinishedDeadAnimation()
    {
        CheckTrainingState(false);
    }

    /// <summary>
    /// Restores time scale. Input comes back only if the countdown is over and a wave is being
    /// played, so resuming during a countdown keeps the champion locked.
    /// </summary>
    public override void ResumeTraining()
    {
        Time.timeScale = 1;
        if (_hudController.GetCurrentCountdownSeconds() <= 0 && _microgameState == TrainingState.Training)
        {
            EnableChampionInput();
        }
    }
}
