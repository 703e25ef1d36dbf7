/*
 * Runs a kiting drill in which melee champions and minions spawned toward the player must be
 * killed while the player avoids their hits. Set-up comes in two modes. The standard mode turns
 * fixed level values into progressions and ends on a countdown. The survival mode uses the level's
 * progressions directly, ends when the champion dies, and routes each hit through mistake
 * responses that cost lives. Once the champion is created, its events feed the kill, hit and
 * attack counts into ResultsDefensiveKiting and the HUD. EndTraining stops the timer and spawners
 * and records the enemies that were never killed.
 */
using System;
using BehaviorDesigner.Runtime;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;


public class DefensiveKitingManager : MobaTrainingParent
{
    [SerializeField]
    private ChasingChampionSpawner _meleeSpawner;

    [SerializeField]
    private ChasingMinionSpawner _minionSpawner;

    #region Training Vars

    /// <summary>
    /// Attack speed progression shared between the champion's starting attack speed and, in
    /// survival, the over-time modifier.
    /// </summary>
    private FloatLogaritmic attackSpeedProgression;
    private FloatLogaritmic _ghostCooldown;
    private FloatLogaritmic _flashCooldown;

    private int _attacksDone;

    #endregion
    private ResultsDefensiveKiting _resultData = new ResultsDefensiveKiting();

    protected override void Awake()
    {
        base.Awake();
        var idleCounter = Object.FindObjectOfType<IdleCounter>();
        // The null-conditional call leaves scenes without an IdleCounter unaffected.
        idleCounter?.Deactivate();
    }

    protected override void SetTrainingProperties(TrainingParentSO trainingParentSo)
    {
        DefensiveKitingSO kitingSo = trainingParentSo as DefensiveKitingSO;
        _trainingDuration = kitingSo.trainingDefinition.trainingDuration;
        _timer = gameObject.AddComponent<CountdownTimer>();

        // Standard mode wraps each fixed per-second rate in a FloatLogaritmic so both modes pass
        // the same type to the spawners. Speed and lives go in unchanged.
        _meleeSpawner.SetProperties(new FloatLogaritmic(kitingSo.meleeChampionsPerSecond), 
                                    kitingSo.meleeChampionSpeed, 
                                    kitingSo.meleeChampionLives, _resultData.resultsEnemyChampions);
        _meleeSpawner.SetMaxAliveEntities(kitingSo.maxMeleeChampionsAlive);

        _minionSpawner.SetProperties(new FloatLogaritmic(kitingSo.minionsPerSecond), 
                                    kitingSo.minionSpeed, 
                                    kitingSo.minionLives, _resultData.resultsEnemyMinions);
        _minionSpawner.SetMaxAliveEntities(kitingSo.maxMinionsAlive);

        attackSpeedProgression = new FloatLogaritmic(kitingSo.playerAttackSpeed);
        _ghostCooldown = new FloatLogaritmic(kitingSo.ghostCooldown);
        _flashCooldown = new FloatLogaritmic(kitingSo.flashCooldown);

        // The countdown timer created above drives the end condition, so the timer must be
        // assigned first.
        TrainingEndHandler = new TimerTrainingEndHandler(_timer, this);
    }

    protected override void SetSurvivalProperties(TrainingParentSO trainingParentSo)
    {
        DefensiveKitingSurvivalSO kitingSo = trainingParentSo as DefensiveKitingSurvivalSO;
        // The duration is effectively unlimited, and the ChronometerTimer counts up instead of
        // down.
        _trainingDuration = Int32.MaxValue;
        _timer = gameObject.AddComponent<ChronometerTimer>();

        _meleeSpawner.SetProperties(kitingSo.meleeChampionsPerSecond, 
                                    kitingSo.meleeChampionSpeed, 
                                    kitingSo.meleeChampionLives, _resultData.resultsEnemyChampions);
        _meleeSpawner.SetMaxAliveEntities(kitingSo.maxMeleeChampionsAlive);

        _minionSpawner.SetProperties(kitingSo.minionsPerSecond, 
                                    kitingSo.minionSpeed, 
                                    kitingSo.minionLives, _resultData.resultsEnemyMinions);
        _minionSpawner.SetMaxAliveEntities(kitingSo.maxMinionsAlive); 

        attackSpeedProgression = kitingSo.playerAttackSpeed;
        _ghostCooldown = kitingSo.ghostCooldown;
        _flashCooldown = kitingSo.flashCooldown;
        
        // The end handler must be assigned before the responses below, which cast it to
        // LivesTrainingEndHandler.
        TrainingEndHandler = new LivesTrainingEndHandler(kitingSo.trainingDefinition.lives, this);
        
        MistakeHandler = new MistakeHandler(this);
        MistakeHandler.AddResponse(new LifeHudTextResponse(_hudController, (LivesTrainingEndHandler)TrainingEndHandler));
        MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse(0.64f));
        MistakeHandler.AddResponse(new AudioResponse(1));
        MistakeHandler.AddResponse(new PlayerHealthPointsResponse((LivesTrainingEndHandler)TrainingEndHandler));

    }

    protected override void InstantiateChampion()
    {
        base.InstantiateChampion();

        // Input stays off until UpdateStartState resets the champion and turns it back on.
        // Abilities stay disabled, so only attacks and summoner spells are in play.
        _championPlayer.DisableInput();
        _championPlayer.SpellCasterManager.DisableAllAbilities();
        // The champion starts at the current value of the same progression that, in survival, the
        // attack-speed modifier is given.
        _championPlayer.SetBaseAttackSpeed(attackSpeedProgression.GetValue());

        if (_isSurvival)
        {
            _championPlayer.gameObject.AddComponent<AttackSpeedOverTimeModifier>().
                                SetParameters(attackSpeedProgression, 5f);

            // Survival ends on death: EndTraining stops the drill at once, and results are shown
            // only after the death animation has played.
            _championPlayer.OnActorDead += EndTraining;
            _championPlayer.OnActorFinishedDeadAnimation += () => SetResults(_resultData);

        }else{
            // Outside survival, health is restored, so damage only counts toward the results.
            _championPlayer.gameObject.AddComponent<RestoreHealthModifier>();
        }

        UpdateSummonersCooldown();

        _championPlayer.OnActorTookDamage += PlayerReceivedDamage;
        _championPlayer.LastHitHandler.ChampionLastHitEvent += OnPlayerKilledMinion;
        _championPlayer.LastHitHandler.OnKilledChampion += OnPlayerKilledChampion;
        _championPlayer.AttackHandler.OnExecutedAttack += PlayerExecutedAttack;
    }

    private void UpdateSummonersCooldown()
    {
        var flashSpell = _championPlayer.SpellCasterManager.GetSummonerSpell(SpellType.Flash);
        var ghostSpell = _championPlayer.SpellCasterManager.GetSummonerSpell(SpellType.Ghost);
        
        // A modifier is added only for summoner spells the champion actually has. A missing Flash
        // or Ghost is skipped.
        if (flashSpell != null)
            _championPlayer.gameObject.AddComponent<AbilityCooldownOverTimeModifier>()
                                        .SetParameters(flashSpell, _flashCooldown, 5f);
        
        if (ghostSpell != null)
            _championPlayer.gameObject.AddComponent<AbilityCooldownOverTimeModifier>()
                                        .SetParameters(ghostSpell, _ghostCooldown, 5f);
    }
    
    protected override void InitializeEnvironment()
    {
        MicrogameEnvironmentSetter.Instance.SetNavMesh(MicrogameEnvironmentSetter.PlayableArea.MID_CIRCLE);
        MicrogameEnvironmentSetter.Instance.DisableBushes();
    }

    protected override void InitializeObstacles()
    {
        // The circular obstacle matches the circular mid area set as the nav mesh above.
        MobaMapObstaclesManager.InstantiateObstacle(Lane.Mid, MapSide.None, "Circle");
    }

    protected override void InitializeResultData()
    {
        var trainingData = TrainingConfig.GetCurrentTrainingData();
        _resultData.trainingTitle = new TrainingTitle(trainingData.trainingTitle);
        _resultData.level = trainingData.level;
        _resultData.SaveChampionData(trainingData.championSO);
        // These counters hook into _championPlayer, so the champion must exist before the result
        // data is initialised.
        _resultData.resultsKiting.attackStatisticsCounter = new AttackStatisticsCounter(_championPlayer.AttackHandler);
        _resultData.resultsKiting.attackDeviationCounter = new AttackDeviationCounter(_championPlayer.AttackDeviation);
        _resultData.InitializeValues();
    }

    protected override void InitializeHUD()
    {
        _hudController.SetParameters(ScoreType.MinionsKilled | ScoreType.Attacks);
        _hudController.SetTimer(_timer);
        _hudController.SetChampionPlayer();
    }

    protected override void UpdateStartState()
    {
        // After these steps the state changes to Training, so this start sequence runs once per
        // drill.
        ProgressionTimer.StartProgression();
        ResetChampion();
        _meleeSpawner.ResetSpawnerData();
        _minionSpawner.ResetSpawnerData();
        _timer.StartTimer(_trainingDuration);
        // float.MaxValue is passed so the spawners keep running until EndTraining stops them.
        _meleeSpawner.StartSpawner(float.MaxValue);
        _minionSpawner.StartSpawner(float.MaxValue);        
        TrainingParent.OnTrainingStart?.Invoke();
        cvv = TrainingState.Training;
    }

    protected override void UpdateTrainingState()
    {
        // Only the standard mode ends here. Survival ends through the champion's death event.
        if(TrainingEndHandler.CheckFinalTraining() && !_isSurvival) //OnTimerFinished
            cvv = TrainingState.End;
    }

    private void EndTraining()
    {
        cvv = TrainingState.None;
        // Disabling the component stops its Update calls.
        enabled = false;
        DisableChampionInput();
        _timer.StopTimer();
        _meleeSpawner.StopSpawner();
        _minionSpawner.StopSpawner();
        _hudController.StopCountdown();
        // Enemies the spawners report as suicided are recorded as enemies that were not killed.
        _resultData.resultsEnemyChampions.enemyMeleeChampionsNotKilled = _meleeSpawner.GetTotalEntitiesSuicided();
        
        _resultData.resultsEnemyMinions.entitiesFailed = _minionSpawner.GetTotalEntitiesSuicided();
    }

    protected override void UpdateEndState()
    {
        // Survival results are set after the death animation, so this step applies only to the
        // standard mode.
        if (_isSurvival) return;
        EndTraining();
        SetResults(_resultData);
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

    private void OnPlayerKilledMinion(int minionsKilled, int gold)
    {
        // The handler passes a running total, so the count is overwritten rather than added to.
        _resultData.resultsEnemyMinions.entitiesKilled = minionsKilled;
        // The HUD shows minions and champions together, for example 7 minions and 2 champions
        // shows 9.
        _hudController.UpdateParameter(ScoreType.MinionsKilled, (minionsKilled+ _resultData.resultsEnemyChampions.enemyMeleeChampionsKilled).ToString());
    }

    void OnPlayerKilledChampion(Actor actor, int championsKilled)
    {
        _resultData.resultsEnemyChampions.enemyMeleeChampionsKilled = championsKilled;
        _hudController.UpdateParameter(ScoreType.MinionsKilled, (championsKilled+_resultData.resultsEnemyMinions.entitiesKilled).ToString());
    }

    private void PlayerReceivedDamage(Actor attacker)
    {
        _resultData.resultsEnemyChampions.enemyAttacksReceived++;
        // Every hit taken counts toward the results and raises a mistake event, whose survival
        // responses are registered in SetSurvivalProperties.
        TriggerMistakeEvent();
    }

    private void PlayerExecutedAttack()
    {
        // Attacks made outside the Training state, such as after the end, are not counted.
        if (cvv == TrainingState.Training)
        {
            _attacksDone++;
            _hudController.UpdateParameter(ScoreType.Attacks, _attacksDone.ToString());
        }
    }
}
