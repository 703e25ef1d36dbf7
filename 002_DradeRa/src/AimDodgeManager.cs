/*
 * Runs an aim-and-dodge drill in the mid square. A ChasingCastersSpawner on the same object sends
 * casters whose abilities the player dodges, while the player lands the champion's aim abilities
 * on them. Setup binds the spawner callbacks, the timer and the end handler for normal (countdown)
 * or survival (lives) mode, and InstantiateChampion hooks each flagged aim ability. During
 * Training the time since the last hit taken builds up, and hits, dodges and ability hits or
 * misses drive a combo and the longest dodge streak. Normal mode ends when the timer handler
 * reports done; survival mode ends on the champion's death.
 */
using System;
using UnityEngine;

public class AimDodgeManager : MobaTrainingParent
{
    /// <summary>
    /// Awake fetches this from the same GameObject, so it must exist before either properties
    /// setter runs.
    /// </summary>
    private ChasingCastersSpawner _spawner;

    private ResultAimDodge _resultData = new ResultAimDodge();

    /// <summary>
    /// Current run of dodges and ability hits. Any hit taken or ability missed resets it to zero.
    /// </summary>
    private int _currentCombo;
    /// <summary>
    /// Seconds since the last hit taken, grown in UpdateTrainingState and compared with
    /// maximumDodgeTime on each hit and at the end.
    /// </summary>
    private float _timeSinceLastDodge;
    /// <summary>
    /// Normal mode reads one fixed value from this; survival mode hands it to an
    /// AbilityCooldownOverTimeModifier.
    /// </summary>
    private FloatLogaritmic _flashCooldown;

    protected override void Awake()
    {
        base.Awake();
        ActorsTargetValidation.Player.SetActorValidation(ActorType.None);
        _spawner = GetComponent<ChasingCastersSpawner>();
        FindObjectOfType<IdleCounter>()?.Deactivate();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        AudioManager.instance.StopMusic();
    }

    /// <summary>
    /// Normal mode counts down from the configured duration and ends on that timer. The spawner
    /// receives the resultsDodge object itself plus the hit and dodge callbacks; the handlers here
    /// only read those dodge counters.
    /// </summary>
    protected override void SetTrainingProperties(TrainingParentSO trainingParentSo)
    {
        var aimDodgeSO = trainingParentSo as AimDodgeSO;
        _trainingDuration = aimDodgeSO.trainingDefinition.trainingDuration;
        _timer = gameObject.AddComponent<CountdownTimer>();

        _spawner.SetProperties(aimDodgeSO.ChasingCastersSpawnDefinitions,
                    _resultData.resultsDodge,
                    null,
                    OnPlayerHitByAbility,
                    OnPlayerDodgedAbility,
                    null,
                    null);
                    
        _spawner.SetMaxAliveEntities(
            aimDodgeSO.ChasingCastersSpawnDefinitions.maxEntitiesAlive);

        _flashCooldown = new FloatLogaritmic(aimDodgeSO.flashCooldown, default);

        TrainingEndHandler = new TimerTrainingEndHandler(_timer, this);
    }

    /// <summary>
    /// Survival counts up with no practical limit and ends on lives. Each mistake goes to the lives
    /// text, red screen edge, sound and health responses.
    /// </summary>
    protected override void SetSurvivalProperties(
                                TrainingParentSO trainingParentSo)
    {
        var aimDodgeSO = trainingParentSo as AimDodgeSurvivalSO;
        _trainingDuration = int.MaxValue;
        _timer = gameObject.AddComponent<ChronometerTimer>();


        _spawner.SetProperties(aimDodgeSO.ChasingCastersSpawnDefinitions,
                    _resultData.resultsDodge,
                    null,
                    OnPlayerHitByAbility,
                    OnPlayerDodgedAbility,
                    null,
                    null);

                    _spawner.SetMaxAliveEntities(aimDodgeSO.ChasingCastersSpawnDefinitions.maxEntitiesAlive);

        _flashCooldown = aimDodgeSO.flashCooldown;
        TrainingEndHandler
            = new LivesTrainingEndHandler(aimDodgeSO.trainingDefinition.lives,
                                        this);

        MistakeHandler = new MistakeHandler(this);
        MistakeHandler.AddResponse(
            new LifeHudTextResponse(_hudController,
                                    TrainingEndHandler
                                    as LivesTrainingEndHandler));
        MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse());
        MistakeHandler.AddResponse(
            new AudioResponse(1));
        MistakeHandler.AddResponse(
            new PlayerHealthPointsResponse(TrainingEndHandler
                                            as LivesTrainingEndHandler));
    }

    protected override void InitializeEnvironment()
    {
        MicrogameEnvironmentSetter.Instance
            .SetNavMesh(MicrogameEnvironmentSetter.PlayableArea.MID_SQUARE);
    }

    protected override void InitializeObstacles()
    {
        MobaMapObstaclesManager.InstantiateObstacle(Lane.Mid, MapSide.None, "Square");
    }

    protected override void InstantiateChampion()
    {
        // In survival, death ends the run and results are set after the death animation; normal
        // mode adds a RestoreHealthModifier instead.
        base.InstantiateChampion();

        if (_isSurvival)
        {
            _championPlayer.OnActorDead += EndTraining;
            _championPlayer.OnActorFinishedDeadAnimation += () => { SetResults(_resultData); };
        }

        if (!_isSurvival)
            _championPlayer.gameObject.AddComponent<RestoreHealthModifier>();

        foreach (AbilityType abilityType in Enum.GetValues(typeof(AbilityType))) //goes through all possible abilities avoiding none
        {
            // Zero is skipped because HasFlag with a zero flag is true for every value; abilities
            // not flagged in AimAbilities are skipped too.
            if ((int)abilityType == 0 ||
                !_championPlayer.ChampionDataSo.AimAbilities.HasFlag(abilityType))
                continue;

            BaseAbility ability = _championPlayer.SpellCasterManager.GetAbility(abilityType); //gets the ability related to the flagged ability

            // For one champion keyname, its W ability gets an extra DamageEffect set to 0 damage.
            if (_championPlayer.ChampionDataSo.Keyname == "Ezreal" &&
                ability.AbilityDataSo.abilityType == AbilityType.AbilityW)
            {
                DamageEffect damageEffect = ability.gameObject
                                                   .AddComponent<DamageEffect>();
                damageEffect.SetDamage(0);
                ability.Effects.Add(damageEffect);
            }

            // Abilities of that Q type are set through SetAlwaysCastTornado.
            if (ability is YasuoQ)
                (ability as YasuoQ).SetAlwaysCastTornado();

            // Hits and misses of every hooked ability feed the aim counters and the combo.
            ability.AddCallbackOnHitAbility(() => { OnPlayerHitAbility(); });

            ability.AddCallbackOnMissedAbility(() => { OnPlayerMissedAbility(); });
        }

        BaseSummonerSpell flashSpell = _championPlayer.SpellCasterManager
                                                    .GetSummonerSpell(SpellType
                                                                        .Flash);
        // Survival passes Flash and _flashCooldown to an AbilityCooldownOverTimeModifier; normal
        // mode sets Flash's cooldown once.
        if (_isSurvival)
            _championPlayer
                .gameObject
                .AddComponent<AbilityCooldownOverTimeModifier>()
                .SetParameters(flashSpell, _flashCooldown);
        else
            flashSpell.CasteableData.coolDown = _flashCooldown.GetValue();
    }

    protected override void InitializeResultData()
    {
        TrainingConfigData configurationBinaryData
            = TrainingConfig.GetCurrentTrainingData();

        _resultData.trainingTitle
            = new TrainingTitle(configurationBinaryData.trainingTitle);
        _resultData.level = configurationBinaryData.level;
        _resultData.SaveChampionData(configurationBinaryData.championSO);

        _resultData.InitializeValues();
        // Besides zeroing the results, clears the combo and the dodge streak so each run starts
        // from zero.
        _currentCombo = 0;
        _timeSinceLastDodge = 0;
    }

    protected override void InitializeHUD()
    {
        _hudController
        .SetParameters(ScoreType.Error 
                       | ScoreType.Dodges
                       | ScoreType.ChampionsKilled);
        _hudController.SetTimer(_timer);
        _hudController.UpdateParameter(ScoreType.Dodges, "0");
        _hudController.UpdateParameter(ScoreType.ChampionsKilled, "0");
        _hudController.UpdateParameter(ScoreType.Error, "0");
        _hudController.SetChampionPlayer();
    }

    /// <summary>
    /// Runs only once, because it moves cvv to Training after resetting the champion and starting
    /// the timer and spawner with the same duration.
    /// </summary>
    protected override void UpdateStartState()
    {
        ProgressionTimer.StartProgression();
        ResetChampion();
        _spawner.ResetSpawnerData();
        _timer.StartTimer(_trainingDuration);
        _spawner.StartSpawner(_trainingDuration);
        OnTrainingStart?.Invoke();
        cvv = TrainingState.Training;
    }

    protected override void UpdateTrainingState()
    {
        // Survival does not poll the end handler here, since death ends that mode through
        // EndTraining. The frame that ends a normal run returns before adding deltaTime.
        if (TrainingEndHandler.CheckFinalTraining() && !_isSurvival)
        {
            cvv = TrainingState.End;
            return;
        }
        _timeSinceLastDodge += Time.deltaTime;
    }

    protected override void UpdateEndState()
    {
        EndTraining();
        SetResults(_resultData);
    }

    /// <summary>
    /// Called from UpdateEndState and from the survival death event. Setting None and disabling the
    /// component stop further Updates. The open streak is kept if it is the longest, capped at
    /// _trainingDuration: with a 60 second run and a streak of 60.02, the cap stores 60.
    /// </summary>
    private void EndTraining()
    {
        cvv = TrainingState.None;
        enabled = false;
        _hudController.StopCountdown();
        _spawner.StopSpawner();
        DisableChampionInput();
        _championPlayer.ToIdle();

        _timer.StopTimer();

        if (_resultData.resultsDodge.maximumDodgeTime < _timeSinceLastDodge)
            _resultData.resultsDodge.maximumDodgeTime =
                _timeSinceLastDodge >= _trainingDuration ? _trainingDuration :
                                                            _timeSinceLastDodge;
    }

    private void ResetChampion()
    {
        _championPlayer.ResetChampion();
        
        ResetChampionPosition();
        EnableChampionInput();
    }

    private void ResetChampionPosition()
    {
        _championPlayer.RePosition(transform.position, new Vector3(0, 0, 0));
    }

    private void OnPlayerHitByAbility()
    {
        // Counted only during Training. Error shows abilitiesReceived, which this method reads but
        // does not raise. The streak up to this hit is kept if it is the longest, before
        // ResetCombo zeroes it.
        if (cvv == TrainingState.Training)
        {
            _hudController.UpdateParameter(ScoreType.Error,
                                    _resultData.resultsDodge.abilitiesReceived
                                                            .ToString());

            // if when champion got a hit and got to the maximumDodgeTime
            if (_resultData.resultsDodge.maximumDodgeTime < _timeSinceLastDodge)
                _resultData.resultsDodge.maximumDodgeTime = _timeSinceLastDodge;

            ResetCombo();

            TriggerMistakeEvent();
        }
    }
    private void OnPlayerDodgedAbility()
    {
        // Dodges reported after the champion has died are ignored.
        if (_championPlayer.GetState() == ActorStates.Dead)
            return;

        if (cvv == TrainingState.Training)
        {
            _hudController.UpdateParameter(ScoreType.Dodges,
                                    _resultData.resultsDodge.abilitiesDodged
                                                            .ToString());
            AddToCombo();
        }
    }
    private void OnPlayerHitAbility()
    {
        // The aim counters change in every state. Unlike dodge events, these callbacks do not
        // check the training state.
        _resultData.resultsAim.abilityHits++;
        _hudController.UpdateParameter(ScoreType.ChampionsKilled,
                                       _resultData.resultsAim.abilityHits.ToString());
        AddToCombo();
    }
    private void OnPlayerMissedAbility()
    {
        // A missed ability breaks the combo and counts as a mistake; like hits, it does not check
        // the training state.
        _resultData.resultsAim.abilityMisses++;
        ResetCombo();
        TriggerMistakeEvent();
    }
    /// <summary>
    /// Dodges and ability hits extend the same combo, and maxCombo keeps its peak.
    /// </summary>
    private void AddToCombo()
    {
        _currentCombo++;
        if (_currentCombo > _resultData.resultsGeneral.maxCombo)
        {
            _resultData.resultsGeneral.maxCombo = _currentCombo;
        }
    }
    /// <summary>
    /// Also restarts the dodge streak timer.
    /// </summary>
    private void ResetCombo()
    {
        _currentCombo = 0;
        _timeSinceLastDodge = 0;
    }
}
