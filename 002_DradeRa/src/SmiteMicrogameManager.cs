/*
 * Runs the smite microgame: a target spawns along with allies built from attack speed and damage
 * ranges, and the player must smite it once its health is at or below a threshold. Smite damage
 * and that threshold are both built from the same enemyThreshold setting. Setup reads a training
 * or survival asset to configure both spawners, the smite cooldown, and the end and mistake
 * handlers. Target events drive each round: a received spell is judged as a success or a failure,
 * and a death without a spell is a failure. The end of the death animation, or a timed destroy
 * after a failure, calls NextRound.
 */
using System;
using UnityEngine;

public class SmiteMicrogameManager : MobaTrainingParent
{
    #region DataDefinition

    private ResultSmiteMicrogame _resultData = new();
    
    /// <summary>
    /// Consecutive successes. Any failure resets it to zero, and it is used to raise maxCombo.
    /// </summary>
    private int _combo;
    
    /// <summary>
    /// Set when a spell effect reaches the current target and cleared in NextRound.
    /// CheckSpellCasted uses it to tell a smite kill from a kill by others.
    /// </summary>
    private bool _smiteCasted;
    
    /// <summary>
    /// Starts with Int32.MaxValue as its maximum. Training mode resets it with the training
    /// duration, and it counts finished rounds.
    /// </summary>
    private CounterController _counter = new(Int32.MaxValue);

    [NonSerialized] private BaseCasteable smite;

    [NonSerialized] private IntLogaritmic _smiteDamage;
    [NonSerialized] private FloatLogaritmic _smiteCooldown;
    
    [SerializeField] private SmiteMicrogameTargetSpawner _targetSpawner;
    [SerializeField] private SmiteMicrogameAllySpawner _alliesSpawner;

    #endregion

    #region Methods

    protected override void Awake()
    {
        base.Awake();
        ActorsTargetValidation.Player.SetActorValidation(ActorType.Monster);
        CanvasUIElementsSpawner.instance.SetValidActorType(ActorType.None);
        FindObjectOfType<IdleCounter>()?.Deactivate();
        _hudController = FindObjectOfType<HUDController>();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        AudioManager.instance.StopMusic();
    }

    protected override void Start()
    {
        base.Start();
        cvv = TrainingState.Start;
    }

    #region Initialization

    /// <summary>
    /// Training mode wraps each asset setting in a new IntLogaritmic or FloatLogaritmic. Smite
    /// damage and the target threshold are separate objects built from the same enemyThreshold.
    /// </summary>
    protected override void SetTrainingProperties(TrainingParentSO trainingParentSo)
    {
        var castedSO = (SmiteMicrogameSO)trainingParentSo;
        _targetSpawner.InitializeSpawner(new IntLogaritmic(castedSO.enemyThreshold), 
            new IntLogaritmic(castedSO.enemyMaxHealth), this);
        _alliesSpawner.InitializeSpawner(castedSO.allyAttackSpeedRange, castedSO.allyAttackDamageRange, this);
        _smiteCooldown = new FloatLogaritmic(castedSO.smiteCooldown);
        _smiteDamage = new IntLogaritmic(castedSO.enemyThreshold);

        InstantiateObstacles();

        _timer = gameObject.AddComponent<ChronometerTimer>();
        _counter.Reset(castedSO.trainingDefinition.trainingDuration);
        // CounterTrainingEndHandler reads the round counter to decide when training ends.
        TrainingEndHandler = new CounterTrainingEndHandler(_counter, this);
        MistakeHandler = new MistakeHandler(this);
        MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse(.64f));
        MistakeHandler.AddResponse(new AudioResponse(1));
    }
    
    /// <summary>
    /// Survival takes the logarithmic values straight from the asset instead of wrapping them, and
    /// ends on lives rather than on the counter.
    /// </summary>
    protected override void SetSurvivalProperties(TrainingParentSO trainingParentSo)
    {
        var castedSO = (SmiteMicrogameSurvivalSO)trainingParentSo;
        _targetSpawner.InitializeSpawner(castedSO.enemyThreshold, castedSO.enemyMaxHealth, this);
        _alliesSpawner.InitializeSpawner(castedSO.allyAttackSpeedRange, castedSO.allyAttackDamageRange, this);
        _smiteCooldown = castedSO.smiteCooldown;
        _smiteDamage = castedSO.enemyThreshold;

        InstantiateObstacles();
        
        _timer = gameObject.AddComponent<ChronometerTimer>();
        TrainingEndHandler = new LivesTrainingEndHandler(castedSO.trainingDefinition.lives, this);
        MistakeHandler = new MistakeHandler(this);
        // Both lives responses cast TrainingEndHandler, so they must come after it is set to a
        // LivesTrainingEndHandler above.
        MistakeHandler.AddResponse(new LifeHudTextResponse(_hudController, (LivesTrainingEndHandler)TrainingEndHandler));
        MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse(.64f));
        MistakeHandler.AddResponse(new AudioResponse(1));
        MistakeHandler.AddResponse(new PlayerHealthPointsResponse((LivesTrainingEndHandler)TrainingEndHandler));
    }

    private void InstantiateObstacles()
    {
        MobaMapObstaclesManager.InstantiateObstacle(Lane.Top, MapSide.None, "Jungle");
    }

    /// <summary>
    /// Disables the champion's abilities before smite is fetched. In survival the player's death
    /// ends the training, and results are set once the death animation finishes.
    /// </summary>
    protected override void InstantiateChampion()
    {
        base.InstantiateChampion();
        _championPlayer.SpellCasterManager.DisableAllAbilities();
        if (_isSurvival)
        {
            _championPlayer.OnActorDead += EndTraining;
            _championPlayer.OnActorFinishedDeadAnimation += () => SetResults(_resultData);
        }

        smite = _championPlayer.SpellCasterManager.GetSummonerSpell(SpellType.Smite);
        // InitializeHUD reads this damage back from the same DamageEffect for the buff label.
        smite.GetComponent<DamageEffect>().SetDamage(_smiteDamage.GetValue());
        if (_isSurvival)
        {
            // In survival the cooldown goes to a modifier component with 5f, and the early return
            // skips the fixed cooldown below.
            _championPlayer.gameObject.AddComponent<AbilityCooldownOverTimeModifier>()
                .SetParameters(smite, _smiteCooldown, 5f);
            return;
        }
        smite.CasteableData.coolDown = _smiteCooldown.GetValue();
    }

    #endregion

    #region HUD

    protected override void InitializeResultData()
    {
        var trainingData = TrainingConfig.GetCurrentTrainingData();
        _resultData.trainingTitle = new TrainingTitle(trainingData.trainingTitle);
        _resultData.level = trainingData.level;
        _resultData.SaveChampionData(trainingData.championSO);
        _resultData.InitializeValues();
    }
    
    protected override void InitializeHUD()
    {
        _hudController.SetParameters(ScoreType.Error | ScoreType.MS | ScoreType.Rounds | ScoreType.AbilitiesHit | ScoreType.LostHealth);
        // Interpolates a literal 0, so the lost-health slot starts at zero.
        _hudController.UpdateParameter(ScoreType.LostHealth, $"<sprite=5> {0}");
        _hudController.UpdateParameter(ScoreType.MS, "0 ms");
        _hudController.UpdateParameter(ScoreType.Rounds, GetCurrentRoundHUDString());
        _hudController.RemoveParameters(ScoreType.Timer);
        _hudController.SetChampionPlayer();
        _hudController.AddBuff(SpellSlotsHandler.GetSpellIcon(SpellType.Smite), 
            smite.gameObject.GetComponent<DamageEffect>().GetDamage().ToString());
    }

    /// <summary>
    /// Called after every success and failure. Stores the target's lost smite time in the results,
    /// then refreshes the health left after a smite, the hit and error counts, the reaction time
    /// and the round display.
    /// </summary>
    public void UpdateHUD()
    {
        var lostTime = GetTarget().GetTimeLost();
        var health = GetTarget().GetLeftoverHealthAfterDamage(_smiteDamage.GetValue());
        
        // Health minus smite damage picks the icon: below zero gets sprite 3, exactly zero gets
        // sprite 5, and above zero gets sprite 2. Example: 900 health and 1000 damage give -100
        // and sprite 3.
        var healthIcon =
            health < 0
                ? "<sprite=3>" : 
                health == 0 ? "<sprite=5>" :
                "<sprite=2>";
        
        _resultData.resultsSmite.AddSmiteLostTime(lostTime);
        _hudController.UpdateParameter(ScoreType.LostHealth, $"{healthIcon} {health}");
        _hudController.UpdateParameter(ScoreType.AbilitiesHit, _resultData.resultsGeneral.hits.ToString());
        _hudController.UpdateParameter(ScoreType.Error, _resultData.resultsGeneral.failures.ToString());
        // Clamping hides negative times, such as -1000 from a target that never reached its
        // threshold. The unclamped value is still stored above.
        _hudController.UpdateParameter(ScoreType.MS, $"{Mathf.Clamp(lostTime, 0, Mathf.Infinity)} ms");
        _hudController.UpdateParameter(ScoreType.Rounds, GetCurrentRoundHUDString());
    }
    
    private string GetCurrentRoundHUDString()
    {
        // Shows the round as one-based. A counter value of 0 with a maximum of 10 reads 1/10, or
        // 1/∞ in survival.
        return (_counter.Value + 1) + "/" + (_isSurvival ? "∞" : _counter.MaxValue.ToString());
    }
    #endregion
    
    #region StateMachineUpdate

    protected override void UpdateStartState()
    {
        ProgressionTimer.StartProgression();
        ResetChampion();
        OnTrainingStart?.Invoke();
        cvv = TrainingState.Training;
    }

    protected override void UpdateTrainingState()
    {
        if (TrainingEndHandler.CheckFinalTraining()) cvv = TrainingState.End;
    }
    
    protected override void UpdateEndState()
    {
        EndTraining();
        SetResults(_resultData);
    }

    /// <summary>
    /// Shared by the end state and, in survival, by the champion's death event. Disabling this
    /// component stops its further Update calls.
    /// </summary>
    private void EndTraining()
    {
        _alliesSpawner.DestroyAllies();
        cvv = TrainingState.None;
        enabled = false;
        DisableChampionInput();
    }

    #endregion

    private void ResetChampion()
    {
        EnableChampionInput();
        _championPlayer.ToIdle();
        _championPlayer.RePosition(transform.position, new Vector3(0, 0, 0));
    }
    
    /// <summary>
    /// Subscribed to the target's received-ability event. Only SpellEffect entries count, and each
    /// one is judged by whether the target had reached its threshold, so two such entries in one
    /// list count twice.
    /// </summary>
    public void CheckDamageSource(System.Collections.Generic.List<IEffect> effects)
    {
        foreach (var effect in effects)
        {
            if (effect is not SpellEffect) continue;
            
            _smiteCasted = true;
            if (GetTarget().InSmiteThreshold())
            {
                Success();
            }
            else
            {
                Failure();
            }
        }
    }

    /// <summary>
    /// Subscribed to the target's death event. A target that dies without a spell effect this round
    /// counts as a failure.
    /// </summary>
    public void CheckSpellCasted()
    {
        if(!_smiteCasted) Failure();
    }

    /// <summary>
    /// Called at the end of the target's death animation and by DestroyTarget after a failure. The
    /// state check stops rounds from starting once training has ended.
    /// </summary>
    public void NextRound()
    {
        if (cvv != TrainingState.Training) return;

        ResetChampion();
        // The old target must be told to destroy itself before InstantiateTarget replaces the
        // reference that GetTarget returns.
        GetTarget().ToSelfDestroy();
        _alliesSpawner.DestroyAllies();
        _targetSpawner.InstantiateTarget();
        _alliesSpawner.InstantiateAllies();
        // Reduces smite's remaining cooldown by its whole configured cooldown value.
        smite.SpellCaster.ReduceCasteableCooldown(smite, smite.CasteableData.coolDown);
        _counter.AddCounter();
        _resultData.rounds++;
        _smiteCasted = false;
    }
    
    private void Success()
    {
        OnTrainingMechanicSuccess?.Invoke();
        _combo++;
        _resultData.resultsGeneral.hits++;
        if (_combo > _resultData.resultsGeneral.maxCombo) _resultData.resultsGeneral.maxCombo = _combo;
        AudioManager.instance.PlayEffectUp(0);
        UpdateHUD();
    }

    private void Failure()
    {
        _combo = 0;
        _resultData.resultsGeneral.failures++;
        AudioManager.instance.PlayEffectUp(1);
        TriggerMistakeEvent();
        UpdateHUD();
        // For a living target, DestroyTarget makes it immune and starts the next round after a
        // second. If the failure came from its death, the death animation event starts the next
        // round instead.
        StartCoroutine(_targetSpawner.DestroyTarget());
    }

    #endregion
    
    #region Getters

    public SmiteMicrogameTarget GetTarget()
    {
        return _targetSpawner.GetTarget();
    }

    #endregion
}
