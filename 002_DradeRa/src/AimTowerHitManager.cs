/*
 * Runs a last-hit aim training in four variants picked by training key: timed or survival, each
 * with or without a defending tower in the lane. LoadTrainingProperties calls one setup method,
 * which fills shared fields (duration, idle-counter progression, end handler, champion damage) and
 * wires the dummy spawner, the optional tower and the minion waves. RealignSpawnArea then moves
 * the dummy spawn area by side and lane. The inherited state machine calls UpdateStartState,
 * UpdateTrainingState and UpdateEndState, which start, poll and stop the spawner, waves, idle
 * counter and tower stat progression. Last hits by anyone but the champion and missed aim
 * abilities raise the mistake event, and ResultAimTowerHit turns the collected last-hit data into
 * a score.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class AimTowerHitManager : MobaTrainingParent
{
    #region MonoBehaviour

    /// <summary>
    /// Every setup method and InitializeSpawners read _waveController, so a WaveController must sit
    /// on this same GameObject.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        _waveController = GetComponent<WaveController>();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        AudioManager.instance.StopMusic();
    }

    protected override void Start()
    {
        base.Start();
        // Puts the champion at the start pose that InstantiateChampion stored, and resets the
        // camera.
        RepositionChampion();

        // Only survival modes count the champion's own death as a mistake here;
        // InstantiateChampion also subscribes the same handler, so it is removed first to keep a
        // single subscription.
        if (EasingUtil.IsSurvival(_resultData.trainingTitle.trainingKey))
        {
            GetChampionPlayer().OnActorDead -= TriggerMistakeEvent;
            GetChampionPlayer().OnActorDead += TriggerMistakeEvent;
        }
    }

    #endregion

    #region MobaTrainingParent

    /// <summary>
    /// A training key without a case below throws, so each new key needs its own setup branch here.
    /// </summary>
    protected override void LoadTrainingProperties()
    {
        var currentData = TrainingConfig.GetCurrentTrainingData();
        var trainingKey = currentData.trainingTitle.trainingKey;

        // The timer counts up in every mode, and UpdateStartState starts it with int.MaxValue;
        // timed modes end through the wave counter, not through this timer.
        _timer = gameObject.AddComponent<ChronometerTimer>();

        // The player may only target minions, while minions may target minions and towers.
        ActorsTargetValidation.Player.SetActorValidation(ActorType.Minion);
        ActorsTargetValidation.Minion.SetActorValidation(ActorType.Minion | ActorType.Tower);

        switch (trainingKey)
        {
            case TrainingKey.AIM_LAST_HIT:
                SetTrainingProperties(currentData);
                break;
            case TrainingKey.AIM_LAST_HIT_SURVIVAL:
                SetSurvivalTrainingProperties(currentData);
                break;
            case TrainingKey.AIM_TOWER_HIT:
                SetTrainingPropertiesWithTowers(currentData);
                break;
            case TrainingKey.AIM_TOWER_HIT_SURVIVAL:
                SetSurvivalTrainingPropertiesWithTowers(currentData);
                break;
            default:
                throw new Exception($">>> {trainingKey} handle not found.");
        }

        // Runs after the setup so the spawn area and _isUnderTower end up matching the training
        // key.
        RealignSpawnArea(trainingKey);
    }

    /// <summary>
    /// Timed setup without a tower. The level asset must be an AimLastHitSO: with any other type
    /// the `as` cast gives null and the next line throws.
    /// </summary>
    private void SetTrainingProperties(TrainingConfigData trainingData)
    {
        hasTowers = false;

        var levelProperties = trainingData.levelSO as AimLastHitSO;
        _trainingDuration = levelProperties.trainingDefinition.trainingDuration;
        _idleCounterSeconds = new FloatProgression(levelProperties.idleCounterDefinition.stopSeconds);
        // The training ends when the wave controller's counter says so, not when time runs out.
        TrainingEndHandler = new CounterTrainingEndHandler(_waveController.Counter, this);

        //Champion
        _championAttackDamage = levelProperties.championDamage;

        //Spawner
        var spawnFrequency = new SpawnFrequencySeconds(levelProperties.dummyDefinition.dummiesPerSecond);
        _spawner.SetProperties(levelProperties.dummyDefinition);
        // In timed mode a dummy that kills itself only raises the HUD error count, not the mistake
        // event.
        _spawner.OnEntitySuicidedEvent += IncreaseFailures;
        // Each spawned dummy counts every ability it receives as one hit in the results and on the
        // HUD.
        _spawner.OnSpawnEntity += (dummy) =>
        {
            dummy.OnActorReceivedAbility += (fxs) =>
            {
                _resultData.resultsAim.abilityHits++;
                _hudController.UpdateParameter(ScoreType.AbilitiesHit,
                    _resultData.resultsAim.abilityHits.ToString());
            };
        };

        //MinionWave
        InitializeSpawners(levelProperties.minionWaveDefinition);
    }

    /// <summary>
    /// Survival setup without a tower. Duration is int.MaxValue, so only the lives handler ends the
    /// run.
    /// </summary>
    private void SetSurvivalTrainingProperties(TrainingConfigData trainingData)
    {
        hasTowers = false;

        var levelProperties = trainingData.levelSO as AimLastHitSOSurvival;
        _trainingDuration = int.MaxValue;
        _idleCounterSeconds = new FloatProgression(
            levelProperties.idleCounterDefinition.stopSeconds.initialValue,
            levelProperties.idleCounterDefinition.stopSeconds.progressionValue,
            levelProperties.idleCounterDefinition.stopSeconds.progressionCycle);
        // The HUD lives text and the health-point response both hold this same
        // LivesTrainingEndHandler, so they report one shared lives count.
        TrainingEndHandler = new LivesTrainingEndHandler(levelProperties.trainingDefinition.lives, this);
        MistakeHandler = new MistakeHandler(this);
        MistakeHandler.AddResponse(new LifeHudTextResponse(_hudController,
            TrainingEndHandler as LivesTrainingEndHandler));
        MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse(0.64f));
        MistakeHandler.AddResponse(new AudioResponse());
        MistakeHandler.AddResponse(new PlayerHealthPointsResponse(TrainingEndHandler as LivesTrainingEndHandler));
        
        //Champion
        _championAttackDamage = levelProperties.championDamage;

        //Spawner
        var spawnFrequency = new SpawnLogaritmicFrequencySeconds(levelProperties.dummyDefinition.dummiesPerSecond);
        _spawner.SetProperties(levelProperties.dummyDefinition);
        _spawner.OnEntitySuicidedEvent += IncreaseFailures;
        // In survival a suicided dummy costs a life through the mistake event, as well as raising
        // the error count.
        _spawner.OnEntitySuicidedEvent += TriggerMistakeEvent;
        _spawner.OnSpawnEntity += (dummy) =>
        {
            dummy.OnActorReceivedAbility += (fxs) =>
            {
                _resultData.resultsAim.abilityHits++;
                _hudController.UpdateParameter(ScoreType.AbilitiesHit,
                    _resultData.resultsAim.abilityHits.ToString());
            };
        };

        //MinionWave
        InitializeSpawners(levelProperties.minionWaveDefinition);
    }

    /// <summary>
    /// Timed setup with a tower. The flags are set before InitializeSpawners runs because it passes
    /// _isUnderTower and _towerController to the waves.
    /// </summary>
    private void SetTrainingPropertiesWithTowers(TrainingConfigData trainingData)
    {
        hasTowers = true;
        _isUnderTower = true;

        var levelProperties = trainingData.levelSO as AimTowerHitSO;
        _trainingDuration = levelProperties.trainingDefinition.trainingDuration;
        _idleCounterSeconds = new FloatProgression(levelProperties.idleCounterDefinition.stopSeconds);
        TrainingEndHandler = new CounterTrainingEndHandler(_waveController.Counter, this);

        //Champion
        _championAttackDamage = levelProperties.championDamage;

        //Spawner
        var spawnFrequency = new SpawnFrequencySeconds(levelProperties.dummyDefinition.dummiesPerSecond);
        _spawner.SetProperties(levelProperties.dummyDefinition);
        _spawner.OnEntitySuicidedEvent += IncreaseFailures;
        _spawner.OnSpawnEntity += (dummy) =>
        {
            dummy.OnActorReceivedAbility += (fxs) =>
            {
                _resultData.resultsAim.abilityHits++;
                _hudController.UpdateParameter(ScoreType.AbilitiesHit,
                    _resultData.resultsAim.abilityHits.ToString());
            };
        };

        //Tower
        InstatiateLastTowerOfLane(levelProperties.towerDefinition.GetTowerSO());
        // Built from the same TowerSO as the tower; UpdateTowerStats reads it each frame.
        _towerProgression = new TowerSOProgression(levelProperties.towerDefinition.GetTowerSO());

        //MinionWave
        InitializeSpawners(levelProperties.minionWaveDefinition);
    }

    /// <summary>
    /// Survival setup with a tower: the lives and mistake wiring of the survival setup plus the
    /// tower of the timed tower setup.
    /// </summary>
    private void SetSurvivalTrainingPropertiesWithTowers(TrainingConfigData trainingData)
    {
        hasTowers = true;
        _isUnderTower = true;

        var levelProperties = trainingData.levelSO as AimTowerHitSOSurvival;
        _trainingDuration = int.MaxValue;
        _idleCounterSeconds = new FloatProgression(
            levelProperties.idleCounterDefinition.stopSeconds.initialValue,
            levelProperties.idleCounterDefinition.stopSeconds.progressionValue,
            levelProperties.idleCounterDefinition.stopSeconds.progressionCycle);
        TrainingEndHandler = new LivesTrainingEndHandler(levelProperties.trainingDefinition.lives, this);
        MistakeHandler = new MistakeHandler(this);
        MistakeHandler.AddResponse(new LifeHudTextResponse(_hudController,
            TrainingEndHandler as LivesTrainingEndHandler));
        MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse(0.64f));
        MistakeHandler.AddResponse(new AudioResponse());
        MistakeHandler.AddResponse(new PlayerHealthPointsResponse(TrainingEndHandler as LivesTrainingEndHandler));
        
        //Champion
        _championAttackDamage = levelProperties.championDamage;

        //Spawner
        var spawnFrequency = new SpawnLogaritmicFrequencySeconds(levelProperties.dummyDefinition.dummiesPerSecond);
        _spawner.SetProperties(levelProperties.dummyDefinition);
        _spawner.OnEntitySuicidedEvent += IncreaseFailures;
        _spawner.OnEntitySuicidedEvent += TriggerMistakeEvent;
        _spawner.OnSpawnEntity += (dummy) =>
        {
            dummy.OnActorReceivedAbility += (fxs) =>
            {
                _resultData.resultsAim.abilityHits++;
                _hudController.UpdateParameter(ScoreType.AbilitiesHit,
                    _resultData.resultsAim.abilityHits.ToString());
            };
        };

        //Tower
        InstatiateLastTowerOfLane(levelProperties.towerDefinition.GetTowerSO());
        _towerProgression = new TowerSOProgression(levelProperties.towerDefinition.GetTowerSO());

        //MinionWave
        InitializeSpawners(levelProperties.minionWaveDefinition);
    }

    /// <summary>
    /// Moves the dummy spawn area to an anchor. Tower keys use side-specific anchors, and all other
    /// keys use the side-free Top, Mid and Bot anchors. A lane other than Top, Mid or Bot leaves
    /// the position unchanged.
    /// </summary>
    private void RealignSpawnArea(TrainingKey key)
    {
        if (key == TrainingKey.AIM_TOWER_HIT ||
            key == TrainingKey.AIM_TOWER_HIT_SURVIVAL)
        {
            // The tower setups also set it, since InitializeSpawners reads it before this runs.
            _isUnderTower = true;

            // Any side other than Blue, MapSide.None included, uses the Red anchors.
            if (_side == MapSide.Blue)
            {
                switch (_lane)
                {
                    case Lane.Top:
                        _spawnArea.transform.position = BlueTop.transform.position;
                        break;
                    case Lane.Mid:
                        _spawnArea.transform.position = BlueMid.transform.position;
                        break;
                    case Lane.Bot:
                        _spawnArea.transform.position = BlueBot.transform.position;
                        break;
                }
            }
            else
            {
                switch (_lane)
                {
                    case Lane.Top:
                        _spawnArea.transform.position = RedTop.transform.position;
                        break;
                    case Lane.Mid:
                        _spawnArea.transform.position = RedMid.transform.position;
                        break;
                    case Lane.Bot:
                        _spawnArea.transform.position = RedBot.transform.position;
                        break;
                }
            }
        }
        else
        {
            // Without a tower, dummies spawn at the neutral lane anchor.
            _isUnderTower = false;

            switch (_lane)
            {
                case Lane.Top:
                    _spawnArea.transform.position = Top.transform.position;
                    break;
                case Lane.Mid:
                    _spawnArea.transform.position = Mid.transform.position;
                    break;
                case Lane.Bot:
                    _spawnArea.transform.position = Bot.transform.position;
                    break;
            }
        }
    }

    //PRE TRAINING
    protected override void InstantiateChampion()
    {
        base.InstantiateChampion();
        _championPlayer.SetBaseAttackDamage(_championAttackDamage);
        _championPlayer.SetImmune(false);

        if (_championPlayer.TryGetComponent(out SpellCasterManager spellCasterManager))
        {
            // The aim abilities are the only ones left enabled, and each miss with them raises the
            // mistake event.
            var abilityToDisable = _championPlayer.ChampionDataSo.AimAbilities;
            spellCasterManager.DisableAllAbilitiesExcept(abilityToDisable);
            spellCasterManager.DisableAllAbilitiesExcept(abilityToDisable);
            
            spellCasterManager.AddCallbackOnMiss(abilityToDisable, TriggerMistakeEvent);
        }

        // Last hits made by the champion go through OnActorLastHit, which checks the attacker's
        // name.
        _championPlayer.ActorLastHitEvent += OnActorLastHit;
        _championPlayer.OnActorDead += TriggerMistakeEvent;
        // A champion without a SpellCasterManager has no miss callback to register.
        if (spellCasterManager != null)
            spellCasterManager.AddCallbackOnMiss(IncreaseFailures);

        //InitialPosition logic
        var path = LanePathUtils.GetPathCompleteTerrain(_lane);
        // The full lane path is trimmed around its center, and for Red it is reversed, so path[2]
        // is the third point counted from the other end.
        path = LanePathUtils.GetPathRangeArroundCenter(path, 10);

        if (_side == MapSide.Red)
        {
            path = path.Reverse().ToArray();
        }

        LanePathUtils.GetInitialPositionAndRotation(ref _championInitPosition, ref _championInitEuler,
            path[2],
            _side, _lane);
    }

    /// <summary>
    /// InitializeValues zeroes the aim counters and gives the last-hit list a fresh empty list.
    /// </summary>
    protected override void InitializeResultData()
    {
        var championConfigData = TrainingConfig.GetCurrentTrainingData();

        _resultData.trainingTitle = new TrainingTitle(championConfigData.trainingTitle);
        _resultData.level = championConfigData.level;
        _resultData.SaveChampionData(championConfigData.championSO);
        _resultData.InitializeValues();
    }

    /// <summary>
    /// In non-tower modes _towerController is still null here, because only the tower setups create
    /// it.
    /// </summary>
    protected virtual void InitializeSpawners(MinionWaveBaseDefinition waveDefinition)
    {
        _waveController.SetProperties(waveDefinition, _side == MapSide.Blue, _lane, _isUnderTower, _towerController);
        // Attack results from the ally spawner go to OnActorLastHit, so a last hit by an allied
        // minion counts as a mistake.
        _waveController.AllySpawner.VoidAttackResultDelegate = OnActorLastHit;
        // Every enemy minion gets a SpellShield buff as soon as it spawns.
        _waveController.EnemySpawner.OnActorSpawner += AddBanshee;
    }

    private void AddBanshee(Actor enemy)
    {
        enemy.BuffManager.ApplyBuff("SpellShield", "Training");
    }

    /// <summary>
    /// _failures only feeds the HUD Error field; it is not written into _resultData here.
    /// </summary>
    private void IncreaseFailures()
    {
        _failures++;
        _hudController.UpdateParameter(ScoreType.Error, _failures.ToString());
    }

    /// <summary>
    /// Needs the wave spawners already placed by InitializeSpawners. A blocker goes 9 units behind
    /// each spawner: for example, a spawner at (0,0,0) facing +Z gets one at (0,0,-9). Each blocker
    /// faces along the lane for that spawner's side.
    /// </summary>
    protected override void InitializeObstacles()
    {
        MobaMapObstaclesManager.InstantiateObstacle(_lane, MapSide.None, "");

        //Instantiate out of area buffer
        Vector3 buffPos = _waveController.AllySpawner.transform.position - _waveController.AllySpawner.transform.forward * 9f;
        Quaternion buffRot = Quaternion.LookRotation(LanePathUtils.GetLaneDirection(_lane, _side));
        MobaMapObstaclesManager.InstantiateObstacle("Obstacle", buffPos, buffRot, null);

        //Instantiate out of area buffer
        buffPos = _waveController.EnemySpawner.transform.position - _waveController.EnemySpawner.transform.forward * 9f;
        buffRot = Quaternion.LookRotation(LanePathUtils.GetLaneDirection(_lane, _side.Opposite()));
        MobaMapObstaclesManager.InstantiateObstacle("Obstacle", buffPos, buffRot, null);
    }

    /// <summary>
    /// Both counters start at "0" before any hit or error happens.
    /// </summary>
    protected override void InitializeHUD()
    {
        _hudController.SetParameters(ScoreType.Error | ScoreType.AbilitiesHit);
        _hudController.SetTimer(_timer);
        _hudController.UpdateParameter(ScoreType.Error, 0.ToString());
        _hudController.UpdateParameter(ScoreType.AbilitiesHit, 0.ToString());
    }

    //TRAINING LOOP
    protected override void UpdateStartState()
    {
        ProgressionTimer.StartProgression();
        _timer.StartTimer(int.MaxValue);
        _spawner.ResetSpawnerData();
        _spawner.StartSpawner();
        RepositionChampion();
        _championPlayer.ResetChampion();
        EnableChampionInput();
        _waveController.StartWaves(_trainingDuration);

        // Timed modes rebuild the counter handler here, after StartWaves. In survival the
        // LivesTrainingEndHandler is kept because the mistake responses hold that same instance.
        if (!(TrainingEndHandler is LivesTrainingEndHandler))
        {
            TrainingEndHandler = new CounterTrainingEndHandler(_waveController.Counter, this);
        }

        // Applies the first tower progression values before the first training frame.
        UpdateTowerStats();

        _idleCounter.Play(_idleCounterSeconds);
        
        cvv = TrainingState.Training;
        OnTrainingStart?.Invoke();
    }

    /// <summary>
    /// The idle check runs only when no popup is open. An open popup pauses the idle counter and
    /// passes true only for SettingsPopUp. Tower stats still update on the frame where the end is
    /// detected.
    /// </summary>
    protected override void UpdateTrainingState()
    {
        if (PopupsManager.instance.currentPopup == null)
            UpdateIdleCheck();
        else
            _idleCounter.Pause(PopupsManager.instance.currentPopup is SettingsPopUp ? true : false);

        if (TrainingEndHandler.CheckFinalTraining())
        {
            cvv = TrainingState.End;
        }

        UpdateTowerStats();
    }

    /// <summary>
    /// Disabling the component stops further state updates. Results are gathered one second later
    /// through Invoke, which looks the method up by its name string, so renaming InvokeEndSerie
    /// would stop it being called with no compile error.
    /// </summary>
    protected override void UpdateEndState()
    {
        cvv = TrainingState.None;
        enabled = false;
        _championPlayer.ToIdle();
        DisableChampionInput();
        _idleCounter.Stop();
        _hudController.StopCountdown();
        _spawner.StopSpawner();
        _spawner.ResetSpawnerData();
        _waveController.Stop();

        allies.Clear();
        enemies.Clear();

        Invoke("InvokeEndSerie", 1f);
    }

    void InvokeEndSerie()
    {
        // Takes the enemy spawner's record of dead minions into the results before SetResults
        // reads them.
        _resultData.resultsLasthit.lastHitMinionDatas = _waveController.EnemySpawner.GetDeadMinionsByAttack();
        SetResults(_resultData);
        _timer.StopTimer();
    }

    #endregion

    #region Idle

    /// <summary>
    /// Handles idle death and respawn. An alive champion dies when the idle counter is exactly 0.
    /// On the first dead frame the countdown text is hidden, so a 5-second countdown starts and the
    /// idle counter stops. On later frames, once the countdown reaches 0 or below, the champion
    /// revives and the idle counter restarts from the same progression.
    /// </summary>
    protected virtual void UpdateIdleCheck()
    {
        if (_championPlayer.GetState() == ActorStates.Dead)
        {
            if (_hudController.countdownText.gameObject.activeSelf)
            {
                if (_hudController.GetCurrentCountdownSeconds() <= 0)
                {
                    _championPlayer.Revive();
                    _idleCounter.Play(_idleCounterSeconds);
                    _hudController.StopCountdown();
                }
            }
            else
            {
                _hudController.ShowCountdown(5, 1f, false);
                _idleCounter.Stop();
            }
        }
        else
        {
            if (_idleCounter.GetSeconds() == 0)
                _championPlayer.ToDie();
        }
    }

    #endregion

    #region ChampionDependency

    protected void RepositionChampion()
    {
        _championPlayer.RePosition(_championInitPosition, _championInitEuler);
        CameraController.ResetCameraPosition();
    }

    #endregion

    #region Tower

    /// <summary>
    /// Creates the defender tower for this side and lane, then destroys the MobaMapTowersManager
    /// component, so a call in a later frame would find none. The tower's last hits go to
    /// OnActorLastHit, so a minion killed by the tower counts as a mistake.
    /// </summary>
    private void InstatiateLastTowerOfLane(TowerSO towerSO)
    {
        var mobaMapTowersManager = GetComponent<MobaMapTowersManager>();

        _towerController = mobaMapTowersManager.InstantiateDefenderLane(true, _side == MapSide.Blue, _lane, 2);
        Destroy(mobaMapTowersManager);

        _towerController.InitTower("TowerDefender_Friends", towerSO, true);
        _towerController.SetHealth(towerSO.health);
        _towerController.ActorLastHitEvent += OnActorLastHit;
    }

    /// <summary>
    /// Does nothing without a tower. Otherwise it reapplies the current progression values every
    /// frame, so tower damage and speed follow the progression over time.
    /// </summary>
    private void UpdateTowerStats()
    {
        if (!hasTowers)
            return;

        var towerUpdated = _towerProgression.GetValue();

        // Reconfigurar dano da torre para cada treino
        _towerController.SetBaseAttackDamage(towerUpdated.attackDamage);
        _towerController.SetBaseAttackSpeed(towerUpdated.attackSpeed);
    }

    #endregion

    #region Attacks

    /// <summary>
    /// Success and mistake are told apart only by attacker name. A last hit whose attacherName
    /// equals the champion's key name fires OnTrainingMechanicSuccess; a tower or allied minion
    /// name raises the mistake event.
    /// </summary>
    protected void OnActorLastHit(AttackResult attackResult)
    {
        if (attackResult.attackerName == _championPlayer.GetKeyName())
            OnTrainingMechanicSuccess?.Invoke();
        else
            TriggerMistakeEvent();
    }

    #endregion

    #region ScriptableObject

    [SerializeField] protected IdleCounter _idleCounter;
    [SerializeField] protected GameObject _spawnArea;
    protected WaveController _waveController;
    protected FloatProgression _idleCounterSeconds;
    /// <summary>
    /// Set by the tower setups and by RealignSpawnArea, and passed to the wave controller in
    /// InitializeSpawners.
    /// </summary>
    protected bool _isUnderTower;
    protected Vector3 _championInitPosition;
    protected Vector3 _championInitEuler;
    /// <summary>
    /// Null in non-tower modes; UpdateTowerStats only touches it when hasTowers is true.
    /// </summary>
    private TowerController _towerController;
    private TowerSOProgression _towerProgression;
    private int _championAttackDamage;

    #endregion

    #region Score

    /// <summary>
    /// Filled by InitializeResultData, then passed to SetResults when the training ends.
    /// </summary>
    protected ResultAimTowerHit _resultData = new ResultAimTowerHit();
    private int _failures;
    /// <summary>
    /// Set by the setup methods; when false, UpdateTowerStats returns at once.
    /// </summary>
    private bool hasTowers;
    [SerializeField] private DummySpawner _spawner;

    /// <summary>
    /// Spawn-area anchors for the tower-less keys; RealignSpawnArea uses them whatever the side.
    /// </summary>
    [SerializeField, Header("Aim Hit")]
    private Transform Top;

    [SerializeField] private Transform Mid;
    [SerializeField] private Transform Bot;
    
    [SerializeField, Header("Aim Tower Hit Blue")]
    private Transform BlueTop;

    [SerializeField] private Transform BlueMid;
    [SerializeField] private Transform BlueBot;
    
    [SerializeField, Header("Aim Tower Hit Red")]
    private Transform RedTop;

    [SerializeField] private Transform RedMid;
    [SerializeField] private Transform RedBot;

    #endregion
}

/// <summary>
/// Result record for this training. It adds an aim section and a last-hit section to the base
/// result data, and these are written and read after the base fields in the same fixed order.
/// </summary>
public class ResultAimTowerHit : ResultMobaData
{
    public ResultsAim resultsAim = new ResultsAim();
    public ResultsLasthit resultsLasthit = new ResultsLasthit();

    public override void InitializeValues()
    {
        resultsAim.abilityHits = 0;
        resultsAim.abilityMisses = 0;

        resultsLasthit.lastHitMinionDatas = new List<LastHitMinionData>();
    }

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        resultsAim.Serialize(fs);
        resultsLasthit.Serialize(fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        resultsAim.Deserialize(fs);
        resultsLasthit.Deserialize(fs);
    }

    /// <summary>
    /// Adds up correct last hits and dead minions across all entries. For example, entries (3 of 4)
    /// and (5 of 6) give GetPercentage(8, 10). A null or empty list, or zero dead minions, leaves
    /// the value at 0. Survival keys score trainingTime instead.
    /// </summary>
    public override void CalculateScore()
    {
        var correctlyLastHittedCount = 0;
        var totalValidMinionsCount = 0;

        if (resultsLasthit.lastHitMinionDatas != null)
        {
            var listCount = resultsLasthit.lastHitMinionDatas.Count;
            for (var i = 0; i < listCount; i++)
            {
                var data = resultsLasthit.lastHitMinionDatas[i];
                correctlyLastHittedCount += data.correctlyLastHitted;
                totalValidMinionsCount += data.totalDeadMinions;
                // The list is not changed inside the loop, so the count stays equal and only the
                // else branch runs; each entry is then written back with its own values.
                if (resultsLasthit.lastHitMinionDatas.Count != listCount)
                {
                    resultsLasthit.lastHitMinionDatas.Add(data);
                }
                else
                {
                    var newData = resultsLasthit.lastHitMinionDatas[i];
                    newData.correctlyLastHitted = data.correctlyLastHitted;
                    newData.totalDeadMinions = data.totalDeadMinions;
                    resultsLasthit.lastHitMinionDatas[i] = newData;
                }
            }
        }

        var lastHitCountMod = 0;
        if (totalValidMinionsCount > 0)
            lastHitCountMod += EasingUtil.GetPercentage(correctlyLastHittedCount, totalValidMinionsCount);

        score = EasingUtil.IsSurvival(trainingTitle.trainingKey) ? trainingTime : lastHitCountMod;
    }

    /// <summary>
    /// Aim statistics come before last-hit statistics in both returned lists.
    /// </summary>
    public override StatisticsLists GetStatisticsList()
    {
        var result = new List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>>();
        var spidResults = new List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>>();

        resultsAim.ToStatistics(ref result, ref spidResults);
        resultsLasthit.ToStatistics(ref result, ref spidResults);

        return new StatisticsLists(result, spidResults);
    }
}
