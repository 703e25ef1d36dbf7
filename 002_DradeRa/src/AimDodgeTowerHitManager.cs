/*
 * Runs a lane training in which the player's champion, placed near the lane's last allied tower,
 * dodges abilities from one chasing-caster spawner and aims its own abilities while minion waves
 * fight under the tower. LoadTrainingProperties reads team and lane from the current training
 * args. SetTrainingProperties (normal mode) or SetSurvivalProperties (survival mode) then use them
 * to pick the spawner, build the tower, set up the waves and the end rule. UpdateStartState starts
 * waves, spawner, timer and idle counter, and UpdateTrainingState refreshes tower stats, checks
 * idleness and tests the end condition. Callbacks from spawner, champion and waves accumulate into
 * _resultData, which UpdateEndState hands to the results screen after a one second delay.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AimDodgeTowerHitManager : MobaTrainingParent
{
	[SerializeField]
	protected IdleCounter _idleCounter;

	protected WaveController _waveController;

	protected bool isLeftField;

	protected Lane lane;

	protected FloatProgression _idleCounterSeconds;

	protected Vector3 _championInitPosition;

	protected Vector3 _championInitEuler;

	private TowerController _towerController;

	private TowerSOProgression _towerProgression;

	protected TrainingKey trainingKey;

	protected ResultAimDodgeTowerHit _resultData = new ResultAimDodgeTowerHit();

	[SerializeField]
	private ChasingCastersSpawner _championSpawnerBotRed;

	[SerializeField]
	private ChasingCastersSpawner _championSpawnerMidRed;

	[SerializeField]
	private ChasingCastersSpawner _championSpawnerTopRed;

	[SerializeField]
	private ChasingCastersSpawner _championSpawnerBotBlue;

	[SerializeField]
	private ChasingCastersSpawner _championSpawnerMidBlue;

	[SerializeField]
	private ChasingCastersSpawner _championSpawnerTopBlue;

	private ChasingCastersSpawner _selectedSpawner;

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
		Dictionary<string, object> args = TrainingConfig.GetCurrentTrainingData().args;
		trainingKey = TrainingConfig.GetCurrentTrainingData().trainingTitle.trainingKey;
		// TEAM 0 means the left field, which maps to the Blue spawners below. lane and isLeftField
		// must be set before the spawner switch and tower placement read them.
		isLeftField = (int)args["TEAM"] == 0;
		lane = (Lane)args["LANE"];
		_timer = base.gameObject.AddComponent<ChronometerTimer>();
		// The player may only target minions, while minions may target both minions and towers.
		ActorsTargetValidation.Player.SetActorValidation(ActorType.Minion);
		ActorsTargetValidation.Minion.SetActorValidation(ActorType.Minion | ActorType.Tower);
		base.LoadTrainingProperties();
	}

	protected override void SetTrainingProperties(TrainingParentSO trainingParentSo)
	{
		AimDodgeTowerHitSO aimDodgeTowerHitSO = trainingParentSo as AimDodgeTowerHitSO;
		_trainingDuration = aimDodgeTowerHitSO.trainingDefinition.trainingDuration;
		// Normal mode uses a fixed idle limit taken straight from the definition.
		_idleCounterSeconds = new FloatProgression((float)aimDodgeTowerHitSO.idleCounterDefinition.stopSeconds);
		// Normal mode ends on the wave counter rather than on lives.
		TrainingEndHandler = new CounterTrainingEndHandler(_waveController.Counter, this);
		// Lane and side pick one of six spawners, for example Mid on the left field gives
		// _championSpawnerMidBlue.
		switch (lane)
		{
		case Lane.Bot:
			if (isLeftField)
			{
				_selectedSpawner = _championSpawnerBotBlue;
			}
			else
			{
				_selectedSpawner = _championSpawnerBotRed;
			}
			break;
		case Lane.Mid:
			if (isLeftField)
			{
				_selectedSpawner = _championSpawnerMidBlue;
			}
			else
			{
				_selectedSpawner = _championSpawnerMidRed;
			}
			break;
		case Lane.Top:
			if (isLeftField)
			{
				_selectedSpawner = _championSpawnerTopBlue;
			}
			else
			{
				_selectedSpawner = _championSpawnerTopRed;
			}
			break;
		}
		// Only the hit and dodge callbacks are wired, so each ability aimed at the player ends in
		// exactly one of the two counters.
		_selectedSpawner.SetProperties(aimDodgeTowerHitSO.ChasingCastersSpawnDefinitions, null, null, OnPlayerHitByAbility, OnPlayerDodgedAbility, null, null);
		InstantiateLastTowerOfLane(aimDodgeTowerHitSO.towerDefinition.GetTowerSO());
		InitializeSpawners(aimDodgeTowerHitSO.minionWaveDefinition);
		// Without progression data the tower stats stay at their base values for the whole run.
		_towerProgression = new TowerSOProgression(aimDodgeTowerHitSO.towerDefinition.GetTowerSO());
	}

	protected override void SetSurvivalProperties(TrainingParentSO trainingParentSo)
	{
		AimDodgeTowerHitSurvivalSO aimDodgeTowerHitSurvivalSO = trainingParentSo as AimDodgeTowerHitSurvivalSO;
		// Survival never ends by time; LivesTrainingEndHandler ends it when lives run out.
		_trainingDuration = int.MaxValue;
		// Here the idle limit progresses from an initial value by progressionValue every
		// progressionCycle.
		_idleCounterSeconds = new FloatProgression(aimDodgeTowerHitSurvivalSO.idleCounterDefinition.stopSeconds.initialValue, aimDodgeTowerHitSurvivalSO.idleCounterDefinition.stopSeconds.progressionValue, aimDodgeTowerHitSurvivalSO.idleCounterDefinition.stopSeconds.progressionCycle, null);
		switch (lane)
		{
		case Lane.Bot:
			if (isLeftField)
			{
				_selectedSpawner = _championSpawnerBotBlue;
			}
			else
			{
				_selectedSpawner = _championSpawnerBotRed;
			}
			break;
		case Lane.Mid:
			if (isLeftField)
			{
				_selectedSpawner = _championSpawnerMidBlue;
			}
			else
			{
				_selectedSpawner = _championSpawnerMidRed;
			}
			break;
		case Lane.Top:
			if (isLeftField)
			{
				_selectedSpawner = _championSpawnerTopBlue;
			}
			else
			{
				_selectedSpawner = _championSpawnerTopRed;
			}
			break;
		}
		_selectedSpawner.SetProperties(aimDodgeTowerHitSurvivalSO.ChasingCastersSpawnDefinitions, null, null, OnPlayerHitByAbility, OnPlayerDodgedAbility, null, null);
		TrainingEndHandler = new LivesTrainingEndHandler(aimDodgeTowerHitSurvivalSO.trainingDefinition.lives, this);
		// Each mistake fans out to every response: life text on the HUD, a red screen edge at
		// 0.64, a sound and the player's health points.
		MistakeHandler = new MistakeHandler(this);
		MistakeHandler.AddResponse(new LifeHudTextResponse(_hudController, (LivesTrainingEndHandler)TrainingEndHandler));
		MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse(0.64f));
		MistakeHandler.AddResponse(new AudioResponse(1));
		MistakeHandler.AddResponse(new PlayerHealthPointsResponse((LivesTrainingEndHandler)TrainingEndHandler));
		InstantiateLastTowerOfLane(aimDodgeTowerHitSurvivalSO.towerDefinition.GetTowerSO());
		InitializeSpawners(aimDodgeTowerHitSurvivalSO.minionWaveDefinition);
		// Tower stats step from the base tower toward the progression tower, driven by the wave
		// counter every minionProgressionCount waves.
		_towerProgression = new TowerSOProgression(aimDodgeTowerHitSurvivalSO.towerDefinition.GetTowerSO(), aimDodgeTowerHitSurvivalSO.towerProgressionDefinition.GetTowerSO(), aimDodgeTowerHitSurvivalSO.minionWaveDefinition.minionProgressionCount, _waveController.Counter);
	}

	private void OnPlayerDodgedAbility()
	{
		// Counter and HUD text are updated together so the shown value always equals the stored
		// total.
		_resultData.resultsDodge.abilitiesDodged++;
		_hudController.UpdateParameter(ScoreType.Dodges, _resultData.resultsDodge.abilitiesDodged.ToString());
	}

	private void OnPlayerHitByAbility()
	{
		_resultData.resultsDodge.abilitiesReceived++;
		_hudController.UpdateParameter(ScoreType.Error, _resultData.resultsDodge.abilitiesReceived.ToString());
	}

	protected override void InstantiateChampion()
	{
		base.InstantiateChampion();
		// Only normal mode gets health restoration; survival relies on lives.
		if (!EasingUtil.IsSurvival(TrainingConfig.GetCurrentTrainingData().trainingTitle.trainingKey))
		{
			_championPlayer.gameObject.AddComponent<RestoreHealthModifier>();
		}
		_championPlayer.SetImmune(true);
		SpellCasterManager component;
		if (_championPlayer.TryGetComponent<SpellCasterManager>(out component))
		{
			AbilityType aimAbilities = _championPlayer.ChampionDataSo.AimAbilities;
			// All abilities are disabled first, then hit and miss callbacks are registered for the
			// aim abilities only.
			component.DisableAllAbilities();
			component.AddCallbackOnHit(aimAbilities, OnPlayerHitAbility);
			component.AddCallbackOnMiss(aimAbilities, OnPlayerMissAbility);
			// A missed aim ability both counts as a miss and triggers a mistake.
			component.AddCallbackOnMiss(aimAbilities, TriggerMistakeEvent);
			component.GetSummonerSpell(SpellType.Flash).CasteableData.coolDown = 15f;
		}
		else
		{
			Debug.LogError(">>> ShootvivalTrainingManager: Couldn't find SpellCaster in player's champion.");
		}
		_championPlayer.ActorLastHitEvent += OnActorLastHit;
		_championPlayer.OnActorReceivedAbility += OnPlayerReceivedAbility;
		_championPlayer.LastHitHandler.ChampionLastHitEvent += OnPlayerKilledMinion;
		_championPlayer.LastHitHandler.OnKilledChampion += OnPlayerKilledChampion;
		Vector3[] pathCompleteTerrain = LanePathUtils.GetPathCompleteTerrain(lane);
		// The lane path is cut to a range of 10 around its center and reversed for the right
		// field, so index 2 always counts from the player's own side.
		pathCompleteTerrain = LanePathUtils.GetPathRangeArroundCenter(pathCompleteTerrain, 10);
		if (!isLeftField)
		{
			pathCompleteTerrain = pathCompleteTerrain.Reverse().ToArray();
		}
		LanePathUtils.GetInitialPositionAndRotation(ref _championInitPosition, ref _championInitEuler, pathCompleteTerrain[2], _side, lane);
	}

	private void OnPlayerReceivedAbility(List<IEffect> list)
	{
		// Any ability landing on the player counts as a mistake, in addition to the error counter
		// fed by the spawner.
		TriggerMistakeEvent();
	}

	private void OnPlayerHitAbility()
	{
	}

	private void OnPlayerKilledChampion(Actor actorKilled, int KilledChampions)
	{
		// A champion kill counts as an aim hit, but only while the training is running.
		if (cvv == TrainingState.Training)
		{
			_resultData.resultsAim.abilityHits++;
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
			// The event passes a running total, so it is assigned rather than added.
			_resultData.ResultsEnemyEntities.entitiesKilled = minionsKilled;
		}
	}

	protected override void InitializeResultData()
	{
		TrainingConfigData currentTrainingData = TrainingConfig.GetCurrentTrainingData();
		_resultData.trainingTitle = new TrainingTitle(currentTrainingData.trainingTitle);
		_resultData.level = currentTrainingData.level;
		_resultData.SaveChampionData(currentTrainingData.championSO);
		// All counters are zeroed so a repeated series starts from clean totals.
		_resultData.InitializeValues();
	}

	protected virtual void InitializeSpawners(MinionWaveBaseDefinition levelSO)
	{
		// Waves are set up to fight under the tower created in InstantiateLastTowerOfLane, which
		// must run first.
		_waveController.SetProperties(levelSO, isLeftField, lane, underTower: true, _towerController);
		_waveController.AllySpawner.VoidAttackResultDelegate = OnActorLastHit;
		_waveController.AllySpawner.OnActorSpawner += AddBanshee;
		_waveController.EnemySpawner.OnActorSpawner += AddMinionSpawned;
	}

	private void AddMinionSpawned(Actor actora)
	{
	}

	private void AddBanshee(Actor enemy)
	{
		// Every allied minion gets a SpellShield buff as it spawns.
		enemy.BuffManager.ApplyBuff("SpellShield", "Training");
	}

	protected override void InitializeObstacles()
	{
		MobaMapObstaclesManagerTwoSided component = GetComponent<MobaMapObstaclesManagerTwoSided>();
		Debug.Log(isLeftField);
		component.InstantiateLaneObstacles(lane, isLeftField);
		InstantiateSpawnObstacle(component, _waveController.AllySpawner.transform);
		InstantiateSpawnObstacle(component, _waveController.EnemySpawner.transform);
		// The obstacles manager is destroyed once the lane and both spawn obstacles are placed.
		Object.Destroy(component);
	}

	private void InstantiateSpawnObstacle(MobaMapObstaclesManagerTwoSided mapObstacles, Transform spawnerTransform)
	{
		// The obstacle sits 9 units behind the spawner, e.g. a spawner at the origin facing +z
		// gives (0, 0, -9).
		Vector3 position = spawnerTransform.position - spawnerTransform.forward * 9f;
		mapObstacles.InstantiateObstacle(position, Quaternion.Euler(spawnerTransform.eulerAngles));
	}

	protected override void InitializeHUD()
	{
		_hudController.SetParameters(ScoreType.Dodges | ScoreType.AbilitiesHit);
		_hudController.SetTimer(_timer);
		_hudController.UpdateParameter(ScoreType.Dodges, "0");
		_hudController.UpdateParameter(ScoreType.AbilitiesHit, "0");
		_hudController.SetChampionPlayer();
	}

	protected override void UpdateStartState()
	{
		ProgressionTimer.StartProgression();
		RepositionChampion();
		_championPlayer.ResetChampion();
		EnableChampionInput();
		_waveController.StartWaves(_trainingDuration);
		// In normal mode the end handler is rebuilt on each start so it follows the wave counter
		// of the new run; survival keeps its lives handler.
		if (!(TrainingEndHandler is LivesTrainingEndHandler))
		{
			TrainingEndHandler = new CounterTrainingEndHandler(_waveController.Counter, this);
		}
		_selectedSpawner.ResetSpawnerData();
		// float.MaxValue lets the spawner run until UpdateEndState stops it.
		_selectedSpawner.StartSpawner(3.40282347E+38f);
		_timer.StartTimer(int.MaxValue);
		_idleCounter.Play(_idleCounterSeconds);
		cvv = TrainingState.Training;
		TrainingParent.OnTrainingStart?.Invoke();
		// Applying tower stats here means the first training frame already uses the current
		// progression value.
		UpdateTowerStats();
	}

	protected override void UpdateTrainingState()
	{
		UpdateTowerStats();
		// The idle check runs only without a popup; with one, the idle counter is paused and a
		// settings popup passes true to Pause.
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
	}

	protected override void UpdateEndState()
	{
		cvv = TrainingState.None;
		// Disabling the component stops further state updates.
		base.enabled = false;
		if (trainingKey == TrainingKey.AIM_DODGE_TOWERHIT_SURVIVAL)
		{
			_championPlayer.ToDie();
		}
		else
		{
			_championPlayer.ToIdle();
		}
		DisableChampionInput();
		_selectedSpawner.ResetSpawnerData();
		_selectedSpawner.StopSpawner();
		_idleCounter.Stop();
		_hudController.StopCountdown();
		// Invoke calls the method by name, so renaming InvokeEndSerie means updating this string.
		Invoke("InvokeEndSerie", 1f);
	}

	private void InvokeEndSerie()
	{
		// Dead minion data is read before the waves are stopped.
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
		// In survival a dead champion ends the run; otherwise a 5 second countdown starts and the
		// champion revives when it reaches zero.
		if (_championPlayer.GetState() == ActorStates.Dead)
		{
			if (trainingKey == TrainingKey.AIM_DODGE_TOWERHIT_SURVIVAL)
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
				_hudController.ShowCountdown(5, 1f);
				_idleCounter.Stop();
			}
		}
		else if (_idleCounter.GetSeconds() == 0f)
		{
			_championPlayer.ToDie();
		}
	}

	protected void RepositionChampion()
	{
		_championPlayer.RePosition(_championInitPosition, _championInitEuler);
		CameraController.ResetCameraPosition();
	}

	private void InstantiateLastTowerOfLane(TowerSO towerSO)
	{
		MobaMapTowersManager component = GetComponent<MobaMapTowersManager>();
		// Places the lane's defender tower at index 2 as an ally on the player's side and drops
		// the towers manager afterwards.
		_towerController = component.InstantiateDefenderLane(isAlly: true, isLeftField, lane, 2);
		Object.Destroy(component);
		_towerController.InitTower("TowerDefender_Friends", towerSO, true);
		_towerController.SetHealth(towerSO.health);
		_towerController.ActorLastHitEvent += OnActorLastHit;
	}

	private void UpdateTowerStats()
	{
		// Reads the current progression value, so stats follow the wave counter in survival and
		// stay fixed in normal mode.
		TowerSO value = _towerProgression.GetValue();
		_towerController.SetBaseAttackDamage(value.attackDamage);
		_towerController.SetBaseAttackSpeed(value.attackSpeed);
	}

	protected void OnActorLastHit(AttackResult attackResult)
	{
		// A last hit by the player is a success; a last hit by anyone else, such as the tower or
		// an allied minion, is a mistake.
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
