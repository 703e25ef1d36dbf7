/*
 * Runs the Shootvival training, in which the player champion faces ranged casters, melee champions
 * and minions from three spawners in a square mid area. SetTrainingProperties or
 * SetSurvivalProperties configures the spawners, timer, end handler and player progressions from
 * the matching definition asset. InstantiateChampion connects the champion's events to the shared
 * ResultShootvival. The Update*State methods reset and start the spawners and timer, then end the
 * run. A timed run ends when its countdown handler reports the end, and a survival run ends when
 * the champion dies. In both cases EndTraining stops everything and records the counts before
 * results are set.
 */
using System;
using UnityEngine;

public class ShootvivalManager : MobaTrainingParent
{
    [SerializeField]
    private ChasingCastersSpawner _championSpawner;
    [SerializeField]
    private ChasingChampionSpawner _meleeSpawner;
    [SerializeField]
    private ChasingMinionSpawner _minionSpawner;

    /// <summary>
    /// Its sections are handed to the spawners during property setup, so the spawners and the
    /// callbacks below write into one result.
    /// </summary>
    private ResultShootvival _resultData = new ResultShootvival();

    private FloatLogaritmic _flashCooldown;
    private FloatLogaritmic _ghostCooldown;
    private FloatLogaritmic attackSpeedProgression;

    protected override void Awake()
    {
        base.Awake();
        FindObjectOfType<IdleCounter>()?.Deactivate();
    }

    protected override void SetTrainingProperties(TrainingParentSO trainingParentSo)
    {
        // The definition must be a ShootvivalSO, because the as-cast yields null otherwise.
        var so = trainingParentSo as ShootvivalSO;
        _trainingDuration = so.trainingDefinition.trainingDuration;
        // A countdown timer drives the timed end handler created at the end of this method.
        _timer = gameObject.AddComponent<CountdownTimer>();

        //Set Chasing Caster
        _championSpawner.SetProperties(so.ChasingCastersSpawnDefinitions, _resultData.resultsDodge, _resultData.resultsEnemyChampions,
            null, OnPlayerDodgedAbility);
        _championSpawner.SetMaxAliveEntities(so.ChasingCastersSpawnDefinitions.maxEntitiesAlive);
        
        //Set Melee Spawner
        _meleeSpawner.SetProperties(new FloatLogaritmic(so.meleeChampionsPerSecond), so.meleeChampionSpeed,
            so.meleeChampionLives, _resultData.resultsEnemyChampions);
        _meleeSpawner.SetMaxAliveEntities(so.maxMeleeChampionsAlive);
        
        //Set Minion Spawner
        _minionSpawner.SetProperties(new FloatLogaritmic(so.minionsPerSecond), so.minionSpeed, so.minionLives,
            _resultData.ResultsEnemyEntities);
        _minionSpawner.SetMaxAliveEntities(so.maxMinionsAlive);

        attackSpeedProgression = new FloatLogaritmic(so.playerAttackSpeed);
        _flashCooldown = new FloatLogaritmic(so.flashCooldown);
        _ghostCooldown = new FloatLogaritmic(so.ghostCooldown);

        TrainingEndHandler = new TimerTrainingEndHandler(_timer, this);
    }

    protected override void SetSurvivalProperties(TrainingParentSO trainingParentSo)
    {
        var so = trainingParentSo as ShootvivalSurvivalSO;
        
        // Survival runs have no time limit: a chronometer counts up and the lives handler decides
        // when the run ends.
        _trainingDuration = int.MaxValue;
        _timer = gameObject.AddComponent<ChronometerTimer>();
        
        //Set Chasing Caster
        _championSpawner.SetProperties(so.ChasingCastersSpawnDefinitions, _resultData.resultsDodge, _resultData.resultsEnemyChampions, 
            null, OnPlayerDodgedAbility);
        _championSpawner.SetMaxAliveEntities(so.ChasingCastersSpawnDefinitions.maxEntitiesAlive);
        
        //Set Melee Spawner
        _meleeSpawner.SetProperties(so.meleeChampionsPerSecond, so.meleeChampionSpeed,
            so.meleeChampionLives, _resultData.resultsEnemyChampions);
        _meleeSpawner.SetMaxAliveEntities(so.maxMeleeChampionsAlive);
        
        //Set Minion Spawner
        _minionSpawner.SetProperties(so.minionsPerSecond, so.minionSpeed, so.minionLives,
            _resultData.ResultsEnemyEntities);
        _minionSpawner.SetMaxAliveEntities(so.maxMinionsAlive);

        attackSpeedProgression = so.playerAttackSpeed;
        _flashCooldown = so.flashCooldown;
        _ghostCooldown = so.ghostCooldown;

        TrainingEndHandler = new LivesTrainingEndHandler(so.trainingDefinition.lives, this);

        // Each mistake updates the lives HUD, flashes the screen edge, plays a sound and applies a
        // health response through the lives handler. PlayerTookHit raises a mistake for every hit
        // taken.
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
        // Sets the starting attack speed before any over-time modifier takes over.
        _championPlayer.SetBaseAttackSpeed(attackSpeedProgression.GetValue());

        if (_isSurvival)
        {
            // In survival, attack speed follows its progression over time and the champion's death
            // ends the run. Results are set only once the death animation finishes.
            _championPlayer.gameObject.AddComponent<AttackSpeedOverTimeModifier>()
                .SetParameters(attackSpeedProgression, 60f / 12f);
            _championPlayer.OnActorDead += EndTraining;
            _championPlayer.OnActorFinishedDeadAnimation += () => SetResults(_resultData);
        }
        else
        {
            // Timed runs add a health-restore modifier and do not subscribe to the death event.
            _championPlayer.gameObject.AddComponent<RestoreHealthModifier>();
        }
        
        _championPlayer.OnActorTookDamage += PlayerTookHit;
        _championPlayer.LastHitHandler.OnKilledChampion += OnPlayerKilledChampion;
        _championPlayer.LastHitHandler.ChampionLastHitEvent += OnPlayerKilledMinion;

        // Connects the hit and miss counters to each aim ability that the champion data flags.
        // None is skipped, and so are abilities the spell manager returns as null.
        foreach (AbilityType abilityType in Enum.GetValues(typeof(AbilityType)))
        {
            if (abilityType == AbilityType.None)
                continue;
            
            if (_championPlayer.ChampionDataSo.AimAbilities.HasFlag(abilityType))
            {
                var ability = _championPlayer.SpellCasterManager.GetAbility(abilityType);
                if (ability == null)
                    continue;

                ability.AddCallbackOnHitAbility(() => OnPlayerHitAbility());
                ability.AddCallbackOnMissedAbility(() => OnPlayerMissedAbility());
            }
        }

        var flashSpell = _championPlayer.SpellCasterManager.GetSummonerSpell(SpellType.Flash);
        var ghostSpell = _championPlayer.SpellCasterManager.GetSummonerSpell(SpellType.Ghost);

        // In survival the Flash and Ghost cooldowns change over time through modifiers. Timed runs
        // set fixed cooldowns once.
        if (_isSurvival)
        {
            _championPlayer.gameObject.AddComponent<AbilityCooldownOverTimeModifier>().SetParameters(flashSpell, _flashCooldown, 60f / 9f);
            _championPlayer.gameObject.AddComponent<AbilityCooldownOverTimeModifier>().SetParameters(ghostSpell, _ghostCooldown, 60f / 9f);
        }
        else
        {
            flashSpell.CasteableData.coolDown = _flashCooldown.GetValue();
            ghostSpell.CasteableData.coolDown = _ghostCooldown.GetValue();
        }
    }

    protected override void InitializeResultData()
    {
        TrainingConfigData trainingConfigData = TrainingConfig.GetCurrentTrainingData();
        _resultData.trainingTitle = new TrainingTitle(trainingConfigData.trainingTitle);
        _resultData.level = trainingConfigData.level;
        _resultData.SaveChampionData(trainingConfigData.championSO);
        // Counters are reset after the title, level and champion data are stored.
        _resultData.InitializeValues();
    }

    protected override void InitializeHUD()
    {
        _hudController.SetParameters(ScoreType.MinionsKilled | ScoreType.Dodges | ScoreType.ChampionsKilled);
        _hudController.SetTimer(_timer);
        _hudController.SetChampionPlayer();
    }
    
    protected override void UpdateStartState()
    {
        // Spawner data is reset before the spawners start, so each run begins from zero counts.
        // The spawners get no time limit and are stopped only in EndTraining.
        ProgressionTimer.StartProgression();
        ResetChampion();

        _championSpawner.ResetSpawnerData();
        _meleeSpawner.ResetSpawnerData();
        _minionSpawner.ResetSpawnerData();

        _timer.StartTimer(_trainingDuration);
        _championSpawner.StartSpawner(float.MaxValue);
        _meleeSpawner.StartSpawner(float.MaxValue);
        _minionSpawner.StartSpawner(float.MaxValue);

        TrainingParent.OnTrainingStart?.Invoke();
        cvv = TrainingParent.TrainingState.Training;
    }

    protected override void UpdateTrainingState()
    {
        // Only timed runs leave the training state here; survival runs end through the champion's
        // death event.
        if ((TrainingEndHandler.CheckFinalTraining() && !_isSurvival))
        {
            cvv = TrainingParent.TrainingState.End;
        }
    }

    private void EndTraining()
    {
        // Setting the state to None and disabling the component stops this manager's Unity
        // updates.
        cvv = TrainingParent.TrainingState.None;
        enabled = false;
        
        DisableChampionInput();
        
        _timer.StopTimer();
        _championSpawner.StopSpawner();
        _meleeSpawner.StopSpawner();
        _minionSpawner.StopSpawner();
        _hudController.StopCountdown();

        // Enemies that a spawner counts as suicided are stored as not killed or failed. The failed
        // minions then lower the entity percentage in the score.
        _resultData.resultsEnemyChampions.enemyRangedChampionsNotKilled = _championSpawner.GetTotalEntitiesSuicided();
        _resultData.resultsEnemyChampions.enemyMeleeChampionsNotKilled = _meleeSpawner.GetTotalEntitiesSuicided();
        _resultData.ResultsEnemyEntities.entitiesFailed = _minionSpawner.GetTotalEntitiesSuicided();
    }

    protected override void UpdateEndState()
    {
        // Survival results are set after the death animation instead.
        if (!_isSurvival)
        {
            EndTraining();
            SetResults(_resultData);
        }
    }

    private void ResetChampion()
    {
        _championPlayer.ResetChampion();
        ResetChampionPosition();
        EnableChampionInput();
    }

    private void ResetChampionPosition()
    {
        _championPlayer.RePosition(transform.position, new Vector3(0f, 0f, 0f));
    }

    private void PlayerTookHit(Actor attacker)
    {
        TriggerMistakeEvent();
    }

    private void OnPlayerMissedAbility()
    {
        _resultData.resultsAim.abilityMisses++;
    }

    private void OnPlayerHitAbility()
    {
        _resultData.resultsAim.abilityHits++;
    }

    private void OnPlayerDodgedAbility()
    {
        // No HUD update once the champion is dead. The dodge counter is not changed here, only
        // shown; the caster spawner was given the same dodge section.
        if (_championPlayer.GetState() == ActorStates.Dead)
        {
            return;
        }

        _hudController.UpdateParameter(ScoreType.Dodges, _resultData.resultsDodge.abilitiesDodged.ToString());
    }

    private void OnPlayerKilledChampion(Actor actorKilled, int championsKilled)
    {
        // Melee and ranged kills are counted separately, and the HUD shows their sum.
        if(actorKilled.IsMelee())
            _resultData.resultsEnemyChampions.enemyMeleeChampionsKilled++;
        else
            _resultData.resultsEnemyChampions.enemyRangedChampionsKilled++;
        
        int totalChampionsKilled = 
            _resultData.resultsEnemyChampions.enemyMeleeChampionsKilled +
            _resultData.resultsEnemyChampions.enemyRangedChampionsKilled;
        
        _hudController.UpdateParameter(ScoreType.ChampionsKilled, totalChampionsKilled.ToString());
    }

    private void OnPlayerKilledMinion(int minionsKilled, int gold)
    {
        // The event supplies a running total, so the value is assigned rather than incremented.
        // The gold argument is not used.
        _resultData.ResultsEnemyEntities.entitiesKilled = minionsKilled;
        _hudController.UpdateParameter(ScoreType.MinionsKilled, minionsKilled.ToString());
    }
}
