/*
 * Runs an aim microgame in which the player's champion, made immune and limited to its aim
 * abilities, shoots roaming targets from AimMicrogameSpawner. Timed mode uses a countdown timer
 * and TimerTrainingEndHandler. Survival mode uses a chronometer, lives and a chain of mistake
 * responses. Ability hit and miss callbacks and the spawner's suicide event update
 * ResultAimMicrogame and raise mistakes. The start step sets cvv to Training, and the end step
 * calls EndTraining, which stops the timer, spawner and idle counter and copies the kill count
 * into the results.
 */
using UnityEngine;
using System;

public class AimMicrogameManager : MobaTrainingParent
{
    private ResultAimMicrogame _resultData = new ResultAimMicrogame();
    private IdleCounter _idleCounter;
    private AimMicrogameSpawner _microgameSpawner;
    private FloatProgression _idleCounterSeconds;

    protected override void Awake()
    {
        base.Awake();

        // Writes the shared static Player mask, so it stays in force after this scene until
        // something resets it.
        ActorsTargetValidation.Player.SetActorValidation(ActorType.None);
        _hudController = UnityEngine.Object.FindObjectOfType<HUDController>();
        _idleCounter = UnityEngine.Object.FindObjectOfType<IdleCounter>();
        _microgameSpawner = GetComponent<AimMicrogameSpawner>();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        AudioManager.instance.StopMusic();
    }

    protected override void SetTrainingProperties(TrainingParentSO trainingParentSo)
    {
        var config = trainingParentSo as AimMicrogameSO;
        _trainingDuration = config.trainingDefinition.trainingDuration;
        _idleCounterSeconds = new FloatProgression(config.idleCounterDefinition.stopSeconds);
        _timer = gameObject.AddComponent<CountdownTimer>();

        _microgameSpawner.SetProperties(config.RoamTargetsDefinition.minionsPerSecond, 
            config.RoamTargetsDefinition.dummySpeedRange, 
            config.RoamTargetsDefinition.minionsLifeSpan, 
            PointSearchType.PHYSICS,
            config.RoamTargetsDefinition.spawnRadiusRestrictionPercentage
            );
        // Each spawned target that expires without being killed is counted as failed and triggers
        // a mistake.
        _microgameSpawner.OnEntitySuicidedEvent += OnTargetFailed;

        // UpdateTrainingState polls this handler each frame to decide when timed mode ends.
        TrainingEndHandler = new TimerTrainingEndHandler(_timer,this);
    }

    protected override void SetSurvivalProperties(TrainingParentSO trainingParentSo)
    {
        var config = trainingParentSo as AimSurvivalSO;

        // The largest int keeps the timer and spawner from bounding the session, so survival ends
        // only through lives or death.
        _trainingDuration = int.MaxValue;
        _idleCounterSeconds = config.idleCounterDefinition.stopSeconds;
        _timer = gameObject.AddComponent<ChronometerTimer>();

        _microgameSpawner.SetProperties(config.RoamTargetsDefinition, 
            PointSearchType.PHYSICS,
            0f);
        
        _microgameSpawner.OnEntitySuicidedEvent += OnTargetFailed;

        TrainingEndHandler = new LivesTrainingEndHandler(config.trainingDefinition.lives, this);

        MistakeHandler = new MistakeHandler(this);
        // Both casts rely on TrainingEndHandler having been set to a LivesTrainingEndHandler two
        // lines above.
        MistakeHandler.AddResponse(new LifeHudTextResponse(_hudController, (LivesTrainingEndHandler) TrainingEndHandler));
        MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse(0.64f));
        MistakeHandler.AddResponse(new AudioResponse(1));
        MistakeHandler.AddResponse(new PlayerHealthPointsResponse((LivesTrainingEndHandler) TrainingEndHandler));
    }

    protected override void InitializeEnvironment()
    {
        MicrogameEnvironmentSetter.Instance.SetNavMesh(MicrogameEnvironmentSetter.PlayableArea.MID_CIRCLE);
        MicrogameEnvironmentSetter.Instance.DisableBushes();
    }

    protected override void InitializeObstacles()
    {
        MobaMapObstaclesManager.InstantiateObstacle(Lane.Mid, MapSide.None, "Circle");
    }

    protected override void InstantiateChampion()
    {
        base.InstantiateChampion();
        _championPlayer.SetImmune(true);
        _championPlayer.SpellCasterManager.DisableAllAbilitiesExcept(_championPlayer.ChampionDataSo.AimAbilities);
        
        // Visits every AbilityType value. It explicitly skips None and any ability not flagged in
        // the champion's AimAbilities.
        foreach (AbilityType abilityType in Enum.GetValues(typeof(AbilityType)))
        {
            if (abilityType != AbilityType.None && _championPlayer.ChampionDataSo.AimAbilities.HasFlag(abilityType))
            {
                BaseAbility ability = _championPlayer.SpellCasterManager.GetAbility(abilityType);
                // An aim ability that the spell caster does not own is skipped, so no cooldown
                // override and no hit or miss callbacks are attached to it.
                if(ability == null)
                    continue;

                ability.CasteableData.coolDown = ability.AbilityDataSo.cooldownAimMicrogame;

                // Champion-specific tweaks keyed on the Keyname string: Ezreal's Q stops
                // refreshing its cooldown, and Ezreal's W gets an extra DamageEffect set to zero
                // damage.
                if (_championPlayer.ChampionDataSo.Keyname == "Ezreal")
                {
                    if (ability.AbilityDataSo.abilityType == AbilityType.AbilityQ)
                    {
                        ((EzrealQ)ability).SetAbilityToDontRefreshCooldown();
                    }
                    
                    if (ability.AbilityDataSo.abilityType == AbilityType.AbilityW)
                    {
                        DamageEffect damageEffectW = ability.gameObject.AddComponent<DamageEffect>();
                        damageEffectW.SetDamage(0);
                        ability.Effects.Add(damageEffectW);
                    }
                }

                if (ability is YasuoQ)
                {
                    ((YasuoQ)ability).SetAlwaysCastTornado();
                }
              
                // Every configured aim ability reports to the same two handlers, which feed the
                // hit and miss counters used in the score.
                ability.AddCallbackOnHitAbility(() =>
                {
                    OnPlayerHitAbility();
                });
                
                
                ability.AddCallbackOnMissedAbility(() =>
                {
                    OnPlayerMissedAbility();
                });
            }
        }

        // In survival mode, death ends the training at once, but the results are set only after
        // the death animation has finished.
        if (_isSurvival)
        {
            _championPlayer.OnActorDead += EndTraining;
            _championPlayer.OnActorFinishedDeadAnimation += () => { SetResults(_resultData); };
        }
    }

    protected override void InitializeResultData()
    {
        TrainingConfigData trainingConfigData = TrainingConfig.GetCurrentTrainingData();
        _resultData.trainingTitle = new TrainingTitle(trainingConfigData.trainingTitle);
        _resultData.level = trainingConfigData.level;
        _resultData.SaveChampionData(trainingConfigData.championSO);
        _resultData.ResultsEnemyEntities.SetCustomEntityResultString("ENEMIES_KILLED");
        _resultData.InitializeValues();
        
    }

    protected override void InitializeHUD()
    {
        _hudController.SetParameters(ScoreType.AbilitiesHit);
        _hudController.SetTimer(_timer);

        _hudController.UpdateParameter(ScoreType.AbilitiesHit, "0");
        _hudController.SetChampionPlayer();
    }

    private void ResetChampion()
    {
        _championPlayer.ResetChampion();
        ResetChampionPosition();
        EnableChampionInput();
    }

    private void ResetChampionPosition()
    {
        _championPlayer.RePosition(transform.position, new Vector3(0,0,0));
    }
    
    protected override void UpdateStartState()
    {
        // The champion and spawner are reset before the timer and spawner start, so no state from
        // a previous run leaks into the new one.
        ProgressionTimer.StartProgression();
        ResetChampion();
        _microgameSpawner.ResetSpawnerData();
        _timer.StartTimer(_trainingDuration);
        _microgameSpawner.StartSpawner((int)_trainingDuration);
        _idleCounter.Play(_idleCounterSeconds);
        TrainingParent.OnTrainingStart?.Invoke();
        cvv = TrainingState.Training;
    }

    protected override void UpdateTrainingState()
    {
        // Survival skips the end check and the idle check, because its end comes from the
        // champion's death event.
        if (_isSurvival) return;
        if (TrainingEndHandler.CheckFinalTraining())
        {
            cvv = TrainingState.End;
            return;
        }

        // The idle check pauses while any popup is open.
        if (PopupsManager.instance.currentPopup == null)
        {
            UpdateIdleCheck();
        }
    }

    /// <summary>
    /// Idle cycle: when the idle counter reaches 0 the champion dies. On the next frame with the
    /// champion dead and no countdown shown, a 5-second HUD countdown starts and the idle counter
    /// stops. When that countdown reads 0, the champion revives, the idle counter restarts and the
    /// countdown is hidden.
    /// </summary>
    private void UpdateIdleCheck()
    {
        if(_championPlayer.GetState() == ActorStates.Dead)
        {
            if (_hudController.countdownText.gameObject.activeSelf)
            {
                if (_hudController.GetCurrentCountdownSeconds() == 0)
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

    protected override void UpdateEndState()
    {
        EndTraining();
        SetResults(_resultData);
    }

    /// <summary>
    /// Setting cvv to None and disabling the component stops further updates. The kill count is
    /// copied before the spawner is stopped and reset.
    /// </summary>
    private void EndTraining()
    {
        cvv = TrainingState.None;
        enabled = false;
        _championPlayer.ToIdle();
        DisableChampionInput();
        _hudController.StopCountdown();
        _idleCounter.Stop();
        _resultData.ResultsEnemyEntities.entitiesKilled = _microgameSpawner.GetEntitiesKilledByPlayer();
        _timer.StopTimer();
        _microgameSpawner.StopSpawner();
        _microgameSpawner.ResetSpawnerData();
    }

    void OnTargetFailed()
    {
        TriggerMistakeEvent();
        // This failed count is the denominator partner of kills in
        // ResultAimMicrogame.CalculateScore.
        _resultData.ResultsEnemyEntities.entitiesFailed++;
    }

    void OnPlayerHitAbility()
    {
        // The HUD score shows hits only; misses go straight to the mistake handler.
        _resultData.resultsAim.abilityHits++;
        _hudController.UpdateParameter(ScoreType.AbilitiesHit, _resultData.resultsAim.abilityHits.ToString());
    }
    
    void OnPlayerMissedAbility()
    {
        _resultData.resultsAim.abilityMisses++;
        TriggerMistakeEvent();
    }
}
