/*
 * Runs a lane training in which the player's champion faces one friendly defender tower and minion
 * waves, while an idle counter kills the champion if it runs out and a countdown revives it. Awake
 * fetches the WaveController that the property setters need. SetTrainingProperties or
 * SetSurvivalProperties then places the tower, builds its stat progression, picks how the training
 * ends and configures the spawners. The Update*State methods move through start, training and end;
 * the tower's damage and attack speed are refreshed from the progression on every training update.
 * Last hits from the champion, the tower and ally minions all go to OnActorLastHit, which raises
 * success only for the champion; in survival mode mistakes cost lives.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DodgeTowerHitManager : MobaTrainingParent
{
  [SerializeField] protected IdleCounter _idleCounter;
  protected WaveController _waveController;
  protected FloatProgression _idleCounterSeconds;
  protected Vector3 _championInitPosition;
  protected Vector3 _championInitEuler;
  /// <summary>
  /// Start reads trainingTitle from this object, which InitializeResultData fills from the current
  /// training config.
  /// </summary>
  protected ResultDodgeTowerHitData _resultData = new ResultDodgeTowerHitData();

  TowerController _towerController;
  TowerSOProgression _towerProgression;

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

    // In survival mode each death of the player champion also counts as a mistake.
    if (EasingUtil.IsSurvival(_resultData.trainingTitle.trainingKey))
    {
      GetChampionPlayer().OnActorDead += TriggerMistakeEvent;
    }

    RepositionChampion();
  }

  protected override void LoadTrainingProperties()
  {
    // The chronometer is added before the base loading runs so _timer exists; InitializeHUD and
    // UpdateStartState both use it.
    _timer = gameObject.AddComponent<ChronometerTimer>();
    base.LoadTrainingProperties();
  }

  protected override void SetTrainingProperties(TrainingParentSO trainingParentSo)
  {
    DodgeTowerHitSO levelSO = trainingParentSo as DodgeTowerHitSO;

    _trainingDuration = levelSO.trainingDefinition.trainingDuration;
    // Outside survival the idle limit is one fixed value; the survival setter builds it from an
    // initial value, a step and a cycle instead.
    _idleCounterSeconds = new FloatProgression((float)levelSO.idleCounterDefinition.stopSeconds);

    // Outside survival the training ends through the wave controller's counter, so Awake must
    // already have set _waveController.
    TrainingEndHandler = new CounterTrainingEndHandler(_waveController.Counter, this);

    // The tower is created before InitializeSpawners because _towerController is passed on to the
    // wave controller there.
    InstatiateLastTowerOfLane(levelSO.towerDefinition.GetTowerSO());

    _towerProgression = new TowerSOProgression(levelSO.towerDefinition.GetTowerSO());

    InitializeSpawners(levelSO.minionWaveDefinition);
  }

  protected override void SetSurvivalProperties(TrainingParentSO trainingParentSo)
  {
    DodgeTowerHitSOSurvival levelSO = trainingParentSo as DodgeTowerHitSOSurvival;

    // Survival has no time limit; it ends only when the lives run out.
    _trainingDuration = int.MaxValue;
    _idleCounterSeconds = new FloatProgression(levelSO.idleCounterDefinition.stopSeconds.initialValue,
    levelSO.idleCounterDefinition.stopSeconds.progressionValue, levelSO.idleCounterDefinition.stopSeconds.progressionCycle);
    TrainingEndHandler = new LivesTrainingEndHandler((int)levelSO.trainingDefinition.lives, this);


    MistakeHandler = new MistakeHandler(this);
    // The cast holds because TrainingEndHandler was set to a LivesTrainingEndHandler just above.
    MistakeHandler.AddResponse(new LifeHudTextResponse(_hudController, (LivesTrainingEndHandler)TrainingEndHandler));
    MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse());
    MistakeHandler.AddResponse(new AudioResponse(1));
    MistakeHandler.AddResponse(new PlayerHealthPointsResponse((LivesTrainingEndHandler)TrainingEndHandler));

    InstatiateLastTowerOfLane(levelSO.towerDefinition.GetTowerSO());
    // In survival the tower's stats move from the base tower data toward the progression data as
    // the wave counter grows, using the definition's minion progression count.
    _towerProgression = new TowerSOProgression(levelSO.towerDefinition.GetTowerSO(), levelSO.towerProgressionDefinition.GetTowerSO(), levelSO.minionWaveDefinition.minionProgressionCount, _waveController.Counter);

    InitializeSpawners(levelSO.minionWaveDefinition);
  }

  protected override void InstantiateChampion()
  {
    base.InstantiateChampion();

    // Outside survival a RestoreHealthModifier is added to the champion.
    if (!EasingUtil.IsSurvival(TrainingConfig.GetCurrentTrainingData().trainingTitle.trainingKey))
    {
      _championPlayer.gameObject.AddComponent<RestoreHealthModifier>();
    }

    _championPlayer.SetImmune(false);
    // All abilities are disabled; afterwards only the Flash summoner spell is changed here, to a
    // 15-second cooldown.
    _championPlayer.SpellCasterManager.DisableAllAbilities();
    _championPlayer.SpellCasterManager.GetSummonerSpell(SpellType.Flash).CasteableData.coolDown = 15f;
    // The champion's last hits are scored by OnActorLastHit.
    _championPlayer.ActorLastHitEvent += OnActorLastHit;

    //Repoition Champion
    Vector3[] pathPoints;
    pathPoints = LanePathUtils.GetPathCompleteTerrain(_lane);
    // The lane path is cut to a range of 10 around its center; for Blue the point order is
    // reversed, so pathPoints[2] is the third point counted from the other end, and the path needs
    // at least three points.
    pathPoints = LanePathUtils.GetPathRangeArroundCenter(pathPoints, 10);

    if (_side == MapSide.Blue)
      pathPoints = pathPoints.Reverse().ToArray();

    // The start pose is stored here and applied by RepositionChampion.
    LanePathUtils.GetInitialPositionAndRotation(ref _championInitPosition, ref _championInitEuler, pathPoints[2], _side, _lane);
  }

  private void AddDodgedSkill()
  {
    _resultData.resultsDodge.abilitiesDodged++;
    _hudController.UpdateParameter(ScoreType.Dodges, _resultData.resultsDodge.abilitiesDodged.ToString());
  }

  private void AddReceivedSkill()
  {
    _resultData.resultsDodge.abilitiesReceived++;
    // A received skill counts as a mistake before the HUD error count is updated.
    TriggerMistakeEvent();
    _hudController.UpdateParameter(ScoreType.Error, _resultData.resultsDodge.abilitiesReceived.ToString());
  }

  protected override void InitializeResultData()
  {
    TrainingConfigData trainingData = TrainingConfig.GetCurrentTrainingData();

    _resultData.trainingTitle = new TrainingTitle(trainingData.trainingTitle);
    _resultData.level = (int)trainingData.level;
    _resultData.SaveChampionData(trainingData.championSO);

    _resultData.InitializeValues();
  }

  protected virtual void InitializeSpawners(MinionWaveBaseDefinition waveDefinition)
  {
    // The tower built in InstatiateLastTowerOfLane is handed to the waves, so it must exist before
    // this call.
    _waveController.SetProperties(waveDefinition, _side == MapSide.Blue, _lane, true, _towerController);
    // Last hits by ally minions go to OnActorLastHit as well, where they count as mistakes.
    _waveController.AllySpawner.VoidAttackResultDelegate = OnActorLastHit;
  }

  protected override void InitializeObstacles()
  {
    // Besides the lane obstacle, one obstacle is placed 9 units behind each spawner and faces
    // along the lane direction of that spawner's side.
    MobaMapObstaclesManager.InstantiateObstacle(_lane, MapSide.None);

    Vector3 positionPlayer = _waveController.AllySpawner.transform.position - (_waveController.AllySpawner.transform.forward * 9);
    Quaternion rotationPlayer = Quaternion.LookRotation(LanePathUtils.GetLaneDirection(_lane, _side));
    MobaMapObstaclesManager.InstantiateObstacle("Obstacle", positionPlayer, rotationPlayer);

    Vector3 positionEnemy = _waveController.EnemySpawner.transform.position - (_waveController.EnemySpawner.transform.forward * 9);
    Quaternion rotationEnemy = Quaternion.LookRotation(LanePathUtils.GetLaneDirection(_lane, _side.Opposite()));
    MobaMapObstaclesManager.InstantiateObstacle("Obstacle", positionEnemy, rotationEnemy);
  }

  protected override void InitializeHUD()
  {
    // The flags are combined with a bitwise OR so the HUD shows both error and dodge counts.
    _hudController.SetParameters(ScoreType.Error | ScoreType.Dodges);
    _hudController.SetTimer(_timer);

    _hudController.SetChampionPlayer();
  }

  protected override void UpdateStartState()
  {
    ProgressionTimer.StartProgression();
    RepositionChampion();
    _championPlayer.ResetChampion();
    EnableChampionInput();

    _waveController.StartWaves(_trainingDuration);

    // Outside survival the counter end handler is rebuilt on each start; a survival lives handler
    // is kept.
    if (!(TrainingEndHandler is LivesTrainingEndHandler))
    {
      TrainingEndHandler = new CounterTrainingEndHandler(_waveController.Counter, this);
    }

    _timer.StartTimer(int.MaxValue);

    UpdateTowerStats();

    // The idle counter starts only after the champion has been reset and input enabled.
    _idleCounter.Play(_idleCounterSeconds);
    cvv = TrainingState.Training;
    OnTrainingStart?.Invoke();
  }

  protected override void UpdateTrainingState()
  {
    // The idle check runs only while no popup is open; otherwise the idle counter is paused and
    // told whether the popup is the settings popup.
    if (PopupsManager.instance.currentPopup == null)
    {
      UpdateIdleCheck();
    }
    else
    {
      _idleCounter.Pause(PopupsManager.instance.currentPopup is SettingsPopUp);
    }

    if (TrainingEndHandler.CheckFinalTraining())
    {
      cvv = TrainingState.End;
    }

    // Refreshing the tower every frame applies progression changes while the training runs.
    UpdateTowerStats();
  }

  protected override void UpdateEndState()
  {
    cvv = TrainingState.None;

    // Disabling this component stops further Update calls, so the end state runs once.
    enabled = false;
    _championPlayer.ToIdle();
    DisableChampionInput();

    _idleCounter.Stop();
    _hudController.StopCountdown();

    _waveController.Stop();
    // The shared static ally and enemy lists are emptied so later trainings start without leftover
    // actors.
    MobaTrainingParent.allies.Clear();
    MobaTrainingParent.enemies.Clear();

    _timer.StopTimer();

    // Dead-minion data is read from the enemy spawner before the results are handed to SetResults.
    _resultData.resultsLasthit.lastHitMinionDatas = _waveController.EnemySpawner.GetDeadMinionsByAttack();

    SetResults(_resultData);
  }

  /// <summary>
  /// A dead champion first gets a 5-second countdown with the idle counter stopped; once the
  /// countdown reaches zero it is revived, the idle counter restarts and the countdown hides. A
  /// living champion dies when the idle counter reads exactly zero.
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
        _hudController.ShowCountdown(5, 1.0f, false);
        _idleCounter.Stop();
      }
    }
    else if (_idleCounter.GetSeconds() == 0)
    {
      _championPlayer.ToDie();
    }
  }

  protected void RepositionChampion()
  {
    _championPlayer.RePosition(_championInitPosition, _championInitEuler);
    CameraController.ResetCameraPosition();
  }

  /// <summary>
  /// A MobaMapTowersManager is used once to place defender tower index 2 of the lane, then the
  /// component is destroyed.
  /// </summary>
  private void InstatiateLastTowerOfLane(TowerSO towerSO)
  {
    MobaMapTowersManager towerManager = GetComponent<MobaMapTowersManager>();

    _towerController = towerManager.InstantiateDefenderLane(true, _side == MapSide.Blue, _lane, 2);
    Destroy(towerManager);

    _towerController.InitTower("TowerDefender_Friends", towerSO, true);
    // Health is set straight from the tower data; damage and attack speed come from
    // UpdateTowerStats.
    _towerController.SetHealth(towerSO.health);
    _towerController.ActorLastHitEvent += OnActorLastHit;
  }

  private void UpdateTowerStats()
  {
    // The progression returns the tower data that applies now, and its damage and attack speed
    // replace the tower's base values.
    TowerSO enemyTowerProgression = _towerProgression.GetValue();

    _towerController.SetBaseAttackDamage(enemyTowerProgression.attackDamage);
    _towerController.SetBaseAttackSpeed(enemyTowerProgression.attackSpeed);
  }

  /// <summary>
  /// Success only when the attacker's name matches the champion's key; a last hit by the tower or
  /// an ally minion triggers a mistake.
  /// </summary>
  protected void OnActorLastHit(AttackResult attackResult)
  {
    if (attackResult.attackerName == _championPlayer.GetKeyName())
    {
      OnTrainingMechanicSuccess?.Invoke();
    }
    else
    {
      TriggerMistakeEvent();
    }
  }
}

/// <summary>
/// Result record for this training: dodge counts plus per-minion last-hit data, saved, loaded and
/// turned into statistics in that order.
/// </summary>
public class ResultDodgeTowerHitData : ResultMobaData
{
  public ResultsDodge resultsDodge = new ResultsDodge();
  public ResultsLasthit resultsLasthit = new ResultsLasthit();

  public override void InitializeValues()
  {
    resultsDodge.abilitiesDodged = 0;
    resultsDodge.abilitiesReceived = 0;
    // A new list is made on each reset, so earlier minion data is not carried over.
    resultsLasthit.lastHitMinionDatas = new System.Collections.Generic.List<LastHitMinionData>();
  }

  public override void Serialize(System.Collections.Generic.Dictionary<string, object> fs)
  {
    // The base fields are handled first, then dodge, then last-hit; Deserialize reads them back in
    // the same order.
    base.Serialize(fs);

    resultsDodge.Serialize(fs);
    resultsLasthit.Serialize(fs);
  }

  public override void Deserialize(System.Collections.Generic.Dictionary<string, object> fs)
  {
    base.Deserialize(fs);

    resultsDodge.Deserialize(fs);
    resultsLasthit.Deserialize(fs);
  }

  public override void CalculateScore()
  {
    int correctlyKilledMinions = 0;
    int totalDeadMinions = 0;

    int survivalTime = 0;

    // A null minion list is skipped and the totals stay zero.
    if (resultsLasthit.lastHitMinionDatas != null)
    {
      int minionDataCount = resultsLasthit.lastHitMinionDatas.Count;

      for (int i = 0; i < minionDataCount; ++i)
      {
        LastHitMinionData aux = resultsLasthit.lastHitMinionDatas[i];

        correctlyKilledMinions += aux.correctlyLastHitted;
        totalDeadMinions += aux.totalDeadMinions;

        if(resultsLasthit.lastHitMinionDatas.Count != minionDataCount)
        {
          resultsLasthit.lastHitMinionDatas.Add(aux);
        }
        else
        {
          LastHitMinionData finalLastHitMinionData = resultsLasthit.lastHitMinionDatas[i];
          finalLastHitMinionData.correctlyLastHitted = aux.correctlyLastHitted;
          finalLastHitMinionData.totalDeadMinions = aux.totalDeadMinions;
          resultsLasthit.lastHitMinionDatas[i] = finalLastHitMinionData;
        }
      }
    }

    // Survival trainings score their elapsed training time.
    score = EasingUtil.IsSurvival(trainingTitle.trainingKey) ? trainingTime : survivalTime;
    Debug.LogError("This training doesn't have a score formula");
  }

  public override StatisticsLists GetStatisticsList()
  {
    List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>> averageStats = new List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>>();
    List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>> spiderStats = new List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>>();

    // Dodge statistics are added to both lists before last-hit statistics.
    resultsDodge.ToStatistics(ref averageStats, ref spiderStats);
    resultsLasthit.ToStatistics(ref averageStats, ref spiderStats);

    return new StatisticsLists(averageStats, spiderStats);
  }
}
