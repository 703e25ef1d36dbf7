/*
 * Runs a lane training where the player last-hits minions while dodging abilities from a chasing
 * caster spawner on the chosen lane. Setup runs through LoadTrainingProperties and then the normal
 * or survival property method. These choose the end handler, the idle time limit and the mistake
 * responses, and connect the spawners' and champion's events to counters in _resultData and to the
 * HUD. The state field cvv moves from the start state through Training to End. While in Training,
 * hits, misses and kills are counted, and an idle timer kills the player if they stop acting.
 * Ending stops the spawners, and the results are gathered and shown one second later.
 */
using UnityEngine;
using static TrainingManager;
using System.Linq;

#region COMMENTS
/// <summary>
/// AimDodgeLasthit training goal is to try to kill as many minions as possible.
///
/// At the same time, the player will also need to dodge enemy abilities sent to him.
///
/// The dodge mechanic is achieved when the enemy abilities sent towards the player miss him.
/// </summary>
#endregion
public class AimDodgeLastHitManager : MobaTrainingParent
{
    [SerializeField]
    protected IdleCounter _idleCounter;

    protected WaveController _waveController;

    /// <summary>
    /// Seconds the player may stay idle before the champion is killed. It is fixed in normal mode
    /// and follows a progression in survival mode.
    /// </summary>
    protected FloatProgression _idleCounterSeconds;
    /// <summary>
    /// Spawn pose worked out in InstantiateChampion and reapplied at every start.
    /// </summary>
    protected Vector3 _championInitPosition;
    protected Vector3 _championInitEuler;

    protected TrainingKey trainingKey;

    protected ResultAimDodgeLastHit _resultData = new ResultAimDodgeLastHit();

    private TowerController _towerController;
    private TowerSOProgression _towerProgression;
    [SerializeField]
    private ChasingCastersSpawner _championSpawnerBot;
    [SerializeField]
    private ChasingCastersSpawner _championSpawnerMid;
    [SerializeField]
    private ChasingCastersSpawner _championSpawnerTop;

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
        RepositionChampion();
    }

    protected override void LoadTrainingProperties()
    {
        TrainingConfigData data = TrainingConfig.GetCurrentTrainingData();
        System.Collections.Generic.Dictionary<string, object> args = data.args;
        trainingKey = data.trainingTitle.trainingKey;

        // The chronometer counts up, and both the player and minions are set to take minions as
        // their targets before the base loading runs.
        _timer = gameObject.AddComponent<ChronometerTimer>();
        ActorsTargetValidation.Player.SetActorValidation(ActorType.Minion);
        ActorsTargetValidation.Minion.SetActorValidation(ActorType.Minion);

        base.LoadTrainingProperties();
    }

    protected override void SetTrainingProperties(TrainingParentSO trainingParentSo)
    {
        AimDodgeLastHitSO trainingData = trainingParentSo as AimDodgeLastHitSO;

        _trainingDuration = trainingData.trainingDefinition.trainingDuration;
        _idleCounterSeconds = new FloatProgression(trainingData.idleCounterDefinition.stopSeconds);
        // In normal mode the training ends through the wave counter.
        TrainingEndHandler = new CounterTrainingEndHandler(_waveController.Counter, this);

        // Enemy champion objectives(casters + Champion)
        ChasingCastersSpawner context = null;
        // _lane must be Bot, Mid or Top. Otherwise context stays null and the call below throws.
        // The same choice is made again in UpdateStartState and UpdateEndState.
        switch (_lane)
        {
            case Lane.Bot:
                context = _championSpawnerBot;
                break;
            case Lane.Mid:
                context = _championSpawnerMid;
                break;
            case Lane.Top:
                context = _championSpawnerTop;
                break;
        }
        // Only the hit and dodge callbacks are passed, and they feed abilitiesReceived and
        // abilitiesDodged.
        context.SetProperties(trainingData.ChasingCastersSpawnDefinitions, null, null, OnPlayerHitByAbility, OnPlayerDodgedAbility, null, null);

        InitializeSpawners(trainingData.minionWaveDefinition);
    }

    protected override void SetSurvivalProperties(TrainingParentSO trainingParentSo)
    {

        AimDodgeLasthitSOSurvival trainingData = trainingParentSo as AimDodgeLasthitSOSurvival;

        // Survival has no time limit, so it ends only through lives or death.
        _trainingDuration = int.MaxValue;
        _idleCounterSeconds = new FloatProgression(trainingData.idleCounterDefinition.stopSeconds.initialValue, trainingData.idleCounterDefinition.stopSeconds.progressionValue, trainingData.idleCounterDefinition.stopSeconds.progressionCycle);

        // Enemy champion objectives(casters + Champion)
        ChasingCastersSpawner context = null;
        switch (_lane)
        {
            case Lane.Bot:
                context = _championSpawnerBot;
                break;
            case Lane.Mid:
                context = _championSpawnerMid;
                break;
            case Lane.Top:
                context = _championSpawnerTop;
                break;
        }
        context.SetProperties(trainingData.ChasingCastersSpawnDefinitions, null, null, OnPlayerHitByAbility, OnPlayerDodgedAbility, null, null);
        // The casts to LivesTrainingEndHandler below rely on this assignment.
        TrainingEndHandler = new LivesTrainingEndHandler(trainingData.trainingDefinition.lives, this);

        MistakeHandler = new MistakeHandler(this);
        MistakeHandler.AddResponse(new LifeHudTextResponse(_hudController, (LivesTrainingEndHandler)TrainingEndHandler));
        // Each mistake in survival updates the life HUD, flashes the screen edge, plays audio and
        // changes player health, in the order the responses are added.
        MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse(0.64f));
        MistakeHandler.AddResponse(new AudioResponse(1));
        MistakeHandler.AddResponse(new PlayerHealthPointsResponse((LivesTrainingEndHandler)TrainingEndHandler));

        InitializeSpawners(trainingData.minionWaveDefinition);
    }

    private void OnPlayerDodgedAbility()
    {
        _resultData.resultsDodge.abilitiesDodged++;
        _hudController.UpdateParameter(ScoreType.Dodges, _resultData.resultsDodge.abilitiesDodged.ToString());
    }

    private void OnPlayerHitByAbility()
    {
        _resultData.resultsDodge.abilitiesReceived++;
    }

    protected override void InstantiateChampion()
    {
        base.InstantiateChampion();
        if (!EasingUtil.IsSurvival(TrainingConfig.GetCurrentTrainingData().trainingTitle.trainingKey))
        {

            // Outside survival the player's health is restored over time.
            _championPlayer.gameObject.AddComponent<RestoreHealthModifier>();
        }
        _championPlayer.SetImmune(false);

        SpellCasterManager spell;
        if (_championPlayer.TryGetComponent(out spell))
        {
            AbilityType playerAbility = _championPlayer.ChampionDataSo.AimAbilities;
            // Every ability is disabled, and then callbacks are added for the champion's aim
            // ability. A miss both counts as a miss and raises a mistake.
            spell.DisableAllAbilities();

            spell.AddCallbackOnHit(playerAbility, OnPlayerHitAbility);
            spell.AddCallbackOnMiss(playerAbility, OnPlayerMissAbility);
            spell.AddCallbackOnMiss(playerAbility, TriggerMistakeEvent);

            spell.GetSummonerSpell(SpellType.Flash).CasteableData.coolDown = 15f;
        }
        else
        {
            Debug.LogError(">>> ShootvivalTrainingManager: Couldn't find SpellCaster in player's champion.");
        }

        _championPlayer.ActorLastHitEvent += OnActorLastHit;
        _championPlayer.OnActorReceivedAbility += OnPlayerReceivedAbility;
        _championPlayer.LastHitHandler.ChampionLastHitEvent += OnPlayerKilledMinion;
        _championPlayer.LastHitHandler.OnKilledChampion += OnPlayerKilledChampion;

        Vector3[] currentLanePath = LanePathUtils.GetPathCompleteTerrain(_lane);
        // The lane path is trimmed around its centre and reversed for Red. This means point 2 is
        // near the player's own side of the trimmed path, and the spawn pose is taken from it.
        currentLanePath = LanePathUtils.GetPathRangeArroundCenter(currentLanePath, 10);
        if (_side == MapSide.Red) currentLanePath = currentLanePath.Reverse().ToArray();
        LanePathUtils.GetInitialPositionAndRotation(ref _championInitPosition, ref _championInitEuler, currentLanePath[2], _side, _lane);
    }

    /// <summary>
    /// Any ability that lands on the player counts as a mistake.
    /// </summary>
    private void OnPlayerReceivedAbility(System.Collections.Generic.List<IEffect> list)
    {
        TriggerMistakeEvent();
    }

    private void OnPlayerHitAbility()
    {

    }

    /// <summary>
    /// Ability hits are counted per champion kill reported by LastHitHandler, and only while cvv is
    /// Training.
    /// </summary>
    private void OnPlayerKilledChampion(Actor actorKilled, int KilledChampions)
    {
        if (cvv == TrainingState.Training)
        {
            _resultData.resultsAim.abilityHits++;
            _hudController.UpdateParameter(ScoreType.AbilitiesHit, _resultData.resultsAim.abilityHits.ToString());
        }
    }

    private void OnPlayerMissAbility()
    {
        if (cvv == TrainingState.Training)
        {
            _resultData.resultsAim.abilityMisses++;
        }
    }

    private void OnPlayerKilledMinion(int minionsKilled, int gold)
    {
        if (cvv == TrainingState.Training)
        {
            // The handler passes a running total, so the value is assigned rather than
            // incremented.
            _resultData.ResultsEnemyEntities.entitiesKilled = minionsKilled;
            _hudController.UpdateParameter(ScoreType.MinionsKilled, minionsKilled.ToString());
        }
    }

    protected override void InitializeResultData()
    {
        TrainingConfigData data = TrainingConfig.GetCurrentTrainingData();
        _resultData.trainingTitle = new TrainingTitle(data.trainingTitle);
        _resultData.level = data.level;
        _resultData.SaveChampionData(data.championSO);

        _resultData.InitializeValues();
    }

    protected virtual void InitializeSpawners(MinionWaveBaseDefinition levelSO)
    {
        // The bool marks whether the player is on the Blue side. Allied last hits go to
        // OnActorLastHit, and each spawned ally gets the SpellShield buff.
        _waveController.SetProperties(levelSO, _side == MapSide.Blue, _lane, false, _towerController);
        _waveController.AllySpawner.VoidAttackResultDelegate = OnActorLastHit;
        _waveController.AllySpawner.OnActorSpawner += AddBanshee;
        _waveController.EnemySpawner.OnActorSpawner += AddMinionSpawned;
    }

    private void AddMinionSpawned(Actor actora)
    {
    }

    protected override void InitializeObstacles()
    {
        MobaMapObstaclesManager.InstantiateObstacle(_lane, MapSide.None);
        // Two obstacles are placed 9 units behind each minion spawner. Each one faces against the
        // lane direction of its own side.
        Vector3 obstaclePos = _waveController.AllySpawner.transform.position - _waveController.AllySpawner.transform.forward * 9f;
        Quaternion obstacleRot = Quaternion.LookRotation(-LanePathUtils.GetLaneDirection(_lane, _side));
        MobaMapObstaclesManager.InstantiateObstacle("Obstacle", obstaclePos, obstacleRot);

        Vector3 obstaclePos1 = _waveController.EnemySpawner.transform.position - _waveController.EnemySpawner.transform.forward * 9f;
        Quaternion obstacleRot1 = Quaternion.LookRotation(-LanePathUtils.GetLaneDirection(_lane, _side.Opposite()));
        MobaMapObstaclesManager.InstantiateObstacle("Obstacle", obstaclePos1, obstacleRot1);
    }

    private void AddBanshee(Actor enemy)
    {
        enemy.BuffManager.ApplyBuff("SpellShield", "Training");
    }

    protected override void InitializeHUD()
    {
        _hudController.SetParameters(ScoreType.MinionsKilled | ScoreType.Dodges | ScoreType.AbilitiesHit);
        _hudController.SetTimer(_timer);
        _hudController.UpdateParameter(ScoreType.Dodges, "0");
        _hudController.UpdateParameter(ScoreType.AbilitiesHit, "0");
        _hudController.UpdateParameter(ScoreType.MinionsKilled, "0");
        _hudController.SetChampionPlayer();
    }

    protected override void UpdateStartState()
    {
        // The champion is repositioned before ResetChampion and input is enabled before waves
        // start. Outside survival the counter end handler is rebuilt so the counter it reads is
        // fresh for each start.
        ProgressionTimer.StartProgression();

        RepositionChampion();
        _championPlayer.ResetChampion();
        EnableChampionInput();
        _waveController.StartWaves(_trainingDuration);

        if (!(TrainingEndHandler is LivesTrainingEndHandler))
        {
            TrainingEndHandler = new CounterTrainingEndHandler(_waveController.Counter, this);
        }

        ChasingCastersSpawner context = null;
        switch (_lane)
        {
            case Lane.Bot:
                context = _championSpawnerBot;
                break;
            case Lane.Mid:
                context = _championSpawnerMid;
                break;
            case Lane.Top:
                context = _championSpawnerTop;
                break;
        }
        context.ResetSpawnerData();
        // float.MaxValue keeps the caster spawner running until UpdateEndState stops it.
        context.StartSpawner(float.MaxValue);

        _timer.StartTimer(int.MaxValue);
        _idleCounter.Play(_idleCounterSeconds);

        cvv = TrainingState.Training;
        OnTrainingStart?.Invoke();
    }

    protected override void UpdateTrainingState()
    {
        // The idle check runs only when no popup is open. With a popup open the idle counter is
        // paused, and the argument tells it whether the popup is the settings popup.
        if (PopupsManager.instance.currentPopup == null)
        {
            UpdateIdleCheck();
        }
        else
        {
            _idleCounter.Pause(PopupsManager.instance.currentPopup is SettingsPopUp);
        }
        if (TrainingEndHandler.CheckFinalTraining()) cvv = TrainingState.End;
    }

    protected override void UpdateEndState()
    {
        // Disabling the component stops further Update calls, so the end state runs only once.
        cvv = TrainingState.None;
        enabled = false;
        if (EasingUtil.IsSurvival(trainingKey))
            _championPlayer.ToDie();
        else
            _championPlayer.ToIdle();
        DisableChampionInput();
        ChasingCastersSpawner context = null;
        switch (_lane)
        {
            case Lane.Bot:
                context = _championSpawnerBot;
                break;
            case Lane.Mid:
                context = _championSpawnerMid;
                break;
            case Lane.Top:
                context = _championSpawnerTop;
                break;
        }
        context.ResetSpawnerData();
        context.StopSpawner();

        _idleCounter.Stop();
        _hudController.StopCountdown();

        // The one-second delay lets the final state settle before the results are gathered.
        Invoke(nameof(InvokeEndSerie), 1f);
    }

    private void InvokeEndSerie()
    {
        // Dead minions are read before the waves stop. Then the shared ally and enemy lists are
        // cleared and the timer stops before results are shown.
        _resultData.resultsLasthit.lastHitMinionDatas = _waveController.EnemySpawner.GetDeadMinionsByAttack();
        SetResults(_resultData);
        _waveController.Stop();

        allies.Clear();
        enemies.Clear();
        _timer.StopTimer();

        _displayResults.ShowResults(_resultData);
    }

    protected virtual void UpdateIdleCheck()
    {
        // A dead champion starts a five-second countdown and the idle counter is stopped. When the
        // countdown reaches 0, the champion revives and the idle counter restarts. A living
        // champion whose idle counter reaches 0 is killed, which starts this same revive cycle.
        if (_championPlayer.GetState() == ActorStates.Dead)
        {
            // In this survival mode death ends the training.
            if (trainingKey == TrainingKey.AIM_DODGE_LASTHIT_SURVIVAL)
            {
                cvv = TrainingState.End;
            }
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

    protected void OnActorLastHit(AttackResult attackResult)
    {
        // A last hit counts as a success only when the reported attacker's name equals the
        // player's key name. Any other attacker raises a mistake.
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
