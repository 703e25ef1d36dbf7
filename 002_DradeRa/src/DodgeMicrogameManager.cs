/*
 * Runs the dodge microgame: enemy casters from the spawner shoot at the player, whose abilities
 * are disabled and whose flash cooldown is configured here. The manager counts hits, dodges,
 * combos and the longest stretch without being hit. Setup builds either a timed mode (countdown,
 * fixed flash cooldown, revive on death) or a survival mode (chronometer, lives, mistake
 * responses, flash cooldown modified over time). UpdateStartState then starts the timer and
 * spawner together. The spawner's callbacks update the HUD and the shared _resultData until
 * EndTraining closes the run.
 */
using UnityEngine;

/// <summary>
/// Class that implements the <see cref="MobaTrainingParent"/> for the dodge microgame. <br />
/// </summary>
public class DodgeMicrogameManager : MobaTrainingParent
{
    ChasingCastersSpawner _championSpawner;
    ResultDodgeMicrogame _resultData = new ResultDodgeMicrogame();
    private float _timeSinceLastDodge;
    private int _currentCombo;
    private FloatLogaritmic _flashCooldown;

    protected override void Awake()
    {
        base.Awake();
        ActorsTargetValidation.Player.SetActorValidation(ActorType.None);

        // The spawner must sit on the same GameObject, because both property setters dereference
        // it without a null check.
        _championSpawner = this.GetComponent<ChasingCastersSpawner>();
        _hudController = FindObjectOfType<HUDController>();
        FindObjectOfType<IdleCounter>()?.Deactivate();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        AudioManager.instance.StopMusic();
    }

    protected override void SetTrainingProperties(TrainingParentSO trainingParentSo)
    {
        var dodgeMicrogameSo = trainingParentSo as DodgeMicrogameSO;
        _trainingDuration = dodgeMicrogameSo.trainingDefinition.trainingDuration;
        _timer = this.gameObject.AddComponent<CountdownTimer>();

        // Passing resultsDodge makes the spawner increment abilitiesReceived and abilitiesDodged
        // itself before these callbacks run, so the callbacks only read the counters.
        _championSpawner.SetProperties(dodgeMicrogameSo.ChasingCastersSpawnDefinitions, _resultData.resultsDodge, null, OnPlayerHitByAbility, OnPlayerDodgedAbility);
        _championSpawner.SetMaxAliveEntities(dodgeMicrogameSo.ChasingCastersSpawnDefinitions.maxEntitiesAlive);
        _flashCooldown = new FloatLogaritmic(dodgeMicrogameSo.flashCooldown);
        TrainingEndHandler = new TimerTrainingEndHandler(_timer, this);
    }

    protected override void SetSurvivalProperties(TrainingParentSO trainingParentSo)
    {
        var dodgeMicrogameSo = trainingParentSo as DodgeMicrogameSurvivalSO;
        // int.MaxValue keeps the run from ending on time. Survival instead ends through the death
        // hook added in InstantiateChampion.
        _trainingDuration = int.MaxValue;
        _timer = this.gameObject.AddComponent<ChronometerTimer>();

        _championSpawner.SetProperties(dodgeMicrogameSo.ChasingCastersSpawnDefinitions, _resultData.resultsDodge, null, OnPlayerHitByAbility, OnPlayerDodgedAbility);
        _championSpawner.SetMaxAliveEntities(dodgeMicrogameSo.ChasingCastersSpawnDefinitions.maxEntitiesAlive);
        _flashCooldown = dodgeMicrogameSo.flashCooldown;
        TrainingEndHandler = new LivesTrainingEndHandler(dodgeMicrogameSo.trainingDefinition.lives, this);

        MistakeHandler = new MistakeHandler(this);
        MistakeHandler.AddResponse(new LifeHudTextResponse(_hudController, (LivesTrainingEndHandler)TrainingEndHandler));
        MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse(0.64f));
        MistakeHandler.AddResponse(new AudioResponse(1));
        MistakeHandler.AddResponse(new PlayerHealthPointsResponse((LivesTrainingEndHandler)TrainingEndHandler));
    }

    protected override void InitializeEnvironment()
    {
        MicrogameEnvironmentSetter.Instance.SetNavMesh(MicrogameEnvironmentSetter.PlayableArea.MID_SQUARE);
    }

    protected override void InitializeObstacles()
    {
        MobaMapObstaclesManager.InstantiateObstacle(Lane.Mid, MapSide.None, "Square");
    }

    protected override void InstantiateChampion()
    {
        base.InstantiateChampion();

        _championPlayer.SpellCasterManager.DisableAllAbilities();
        BaseSummonerSpell flash = _championPlayer.SpellCasterManager.GetSummonerSpell(SpellType.Flash);

        // In survival, death ends the run, and results are set only after the death animation
        // finishes.
        if (_isSurvival)
        {

            _championPlayer.OnActorDead += EndTraining;
            _championPlayer.OnActorFinishedDeadAnimation += () => SetResults(_resultData);

            _championPlayer.gameObject.AddComponent<AbilityCooldownOverTimeModifier>().SetParameters(flash, _flashCooldown, 5f);
        }
        else
        {

            _championPlayer.gameObject.AddComponent<RestoreHealthModifier>();
            // Timed mode uses one fixed cooldown, which is read once here.
            flash.CasteableData.coolDown = _flashCooldown.GetValue();
        }
    }

    protected override void InitializeResultData()
    {
        TrainingConfigData trainingData = TrainingConfig.GetCurrentTrainingData();


        _resultData.trainingTitle = new TrainingTitle(trainingData.trainingTitle);
        _resultData.level = trainingData.level;
        _resultData.SaveChampionData(trainingData.championSO);

        _resultData.resultsDodge.maximumDodgeTime = 0;
        _resultData.InitializeValues();
    }

    protected override void InitializeHUD()
    {
        _hudController.SetParameters(ScoreType.Error | ScoreType.Dodges);
        _hudController.SetTimer(_timer);
        _hudController.UpdateParameter(ScoreType.Dodges, "0");
        _hudController.UpdateParameter(ScoreType.Error, "0");
        _hudController.SetChampionPlayer();
    }

    protected override void UpdateStartState()
    {
        ProgressionTimer.StartProgression();
        ResetChampion();
        _championSpawner.ResetSpawnerData();
        _timer.StartTimer(_trainingDuration);
        _championSpawner.StartSpawner(_trainingDuration);

        TrainingParent.OnTrainingStart?.Invoke();
        cvv = TrainingParent.TrainingState.Training;
    }

    protected override void UpdateTrainingState()
    {
        // Counts the time since the last hit, or since training began. ResetCombo zeroes it on
        // each hit, and dodges leave it running.
        _timeSinceLastDodge += Time.deltaTime;
        // Survival skips the end check and the revive, so death is final there.
        if (_isSurvival)
            return;

        if (TrainingEndHandler.CheckFinalTraining())
            cvv = TrainingParent.TrainingState.End;
        else if (_championPlayer.GetState() == ActorStates.Dead)
            _championPlayer.Revive();
    }

    protected override void UpdateEndState()
    {
        EndTraining();
        SetResults(_resultData);
    }

    private void EndTraining()
    {
        cvv = TrainingParent.TrainingState.None;
        // Disabling the component stops Unity's per-frame updates, so the state machine no longer
        // runs after this point.
        this.enabled = false;
        DisableChampionInput();

        _timer.StopTimer();
        _championSpawner.StopSpawner();
        _hudController.StopCountdown();

        // Records the streak that is still running at the end, capped at the training duration.
        // With a 60 s duration and a streak of 61.3 s, the stored value is 60.
        if (_resultData.resultsDodge.maximumDodgeTime < _timeSinceLastDodge)
        {
            _resultData.resultsDodge.maximumDodgeTime = _timeSinceLastDodge >= _trainingDuration ? _trainingDuration : _timeSinceLastDodge;
        }
    }

    private void ResetChampion()
    {
        _championPlayer.ResetChampion();
        EnableChampionInput();
        _championPlayer.RePosition(this.transform.position, new Vector3(0, 0, 0));
    }

    public void OnPlayerHitByAbility()
    {
        // Hits outside the Training state are ignored, including any that land after EndTraining.
        if (cvv == TrainingState.Training)
        {
            _hudController.UpdateParameter(ScoreType.Error, _resultData.resultsDodge.abilitiesReceived.ToString());

            // A hit ends the current hit-free streak, so that streak is compared with the best one
            // before ResetCombo clears it.
            if (_resultData.resultsDodge.maximumDodgeTime < _timeSinceLastDodge)
            {
                _resultData.resultsDodge.maximumDodgeTime = _timeSinceLastDodge;
            }
            ResetCombo();

            // Survival is detected here from the training key rather than from _isSurvival. A
            // mistake feeds the responses registered in SetSurvivalProperties.
            if (EasingUtil.IsSurvival(_resultData.trainingTitle.trainingKey))
                TriggerMistakeEvent();
        }
    }



    public void OnPlayerDodgedAbility()
    {
        // The spawner's miss delegate already skips counting dodges while the player is dead. This
        // check keeps the combo and the HUD consistent with that.
        if (_championPlayer.GetState() != ActorStates.Dead)
        {
            _hudController.UpdateParameter(ScoreType.Dodges, _resultData.resultsDodge.abilitiesDodged.ToString());
            AddToCombo();
        }
    }

    private void AddToCombo()
    {
        _currentCombo++;
        // maxCombo keeps the longest run of dodges without a hit across the whole session.
        if (_currentCombo > _resultData.resultsGeneral.maxCombo)
        {
            _resultData.resultsGeneral.maxCombo = _currentCombo;
        }
    }


    private void ResetCombo()
    {
        _currentCombo = 0;
        _timeSinceLastDodge = 0;
    }
}
