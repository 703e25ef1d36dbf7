/*
 * Runs the smite warm-up: a target ringed by allies, whose projectiles damage it, waits for the
 * smite key while the cursor is over it. On frames with no popup, key presses are matched to the
 * smite slot and checked with a 2D raycast at the cursor. Every outcome goes through NextRound,
 * which advances the counter, asks the end handler and rebuilds the allies. Training ends on the
 * round counter and survival on lives. In survival the logarithmic settings are built with the
 * counter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(DisplayResultsTrainingHandle))]
public class SmiteWarmUpManager : WarmupTrainingParent, ITargetSolver
{
    #region DataDefinition

    private ResultSmiteWarmUpData _resultData = new ();
    [SerializeField] private SmiteWarmUpSpawner _allySpawner;
    [SerializeField] private SmiteWarmUpTarget _target;
    /// <summary>
    /// Starts with Int32.MaxValue as its maximum. Training mode resets it with the training
    /// duration, and it holds finished rounds.
    /// </summary>
    private CounterController _counter = new(Int32.MaxValue);
    private ConfigurationItemSpells _configurationItemSpells;
    private SummonerSpellsInfoText _spellsText;
    /// <summary>
    /// The two summoner spell keys. CheckForHits acts only on the one matching the target's
    /// interaction key.
    /// </summary>
    private KeyAction[] _keyMap;

    private IntLogaritmic _smiteDamage;
    
    #endregion
    
    #region Methods

    protected override void Awake()
    {
        base.Awake();
        _keyMap = GetKeyMap();
        _configurationItemSpells = FindObjectOfType<ConfigurationItemSpells>();
        _spellsText = FindObjectOfType<SummonerSpellsInfoText>();
    }

    protected override void Start()
    {
        base.Start();
        // Keeps the target's interaction key in step when spell slots are swapped. It is
        // unsubscribed in OnDestroy.
        SpellSlotsHandler.OnSpellSlotSwaped += SetInteractKeySmite;
        _target.OnSucces += OnSuccess;
        _target.OnFailure += OnFailure;
        // First ring of allies. NextRound replaces it after every round.
        _allySpawner.SpawnEntities();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        SpellSlotsHandler.OnSpellSlotSwaped -= SetInteractKeySmite;
    }

    private KeyAction[] GetKeyMap()
    {
        var actions = new List<KeyAction>
        {
            KeyAction.evtCastAvatarSpell1, KeyAction.evtCastAvatarSpell2
        }.ToArray();
        
        return actions;
    }

    #region Initialization
    protected override void SetTrainingProperties(TrainingParentSO trainingParentSo)
    {
        // Training mode wraps each asset value in a new logarithmic object without the counter.
        var castedSO = trainingParentSo as SmiteWarmUpSO;
        
        _allySpawner.SetParameters(new IntLogaritmic(castedSO.surroundingEntitiesCount), castedSO.surroundingRadius, 
            _target, castedSO.projectileSize, new FloatLogaritmic(castedSO.projectileSpeed), 
            castedSO.allyAttackSpeed, new IntLogaritmic(castedSO.allyDamageMin), 
            new IntLogaritmic(castedSO.allyDamageMax));
        _target.SetParameters(new IntLogaritmic(castedSO.smiteDamage), new IntLogaritmic(castedSO.enemyHealth));
        _target.InitializeTarget(this, float.MaxValue, SpellSlotsHandler.GetSpellKey(SpellType.Smite));
        _counter.Reset(castedSO.trainingDefinition.trainingDuration);
        MistakeHandler = new MistakeHandler(this);
        MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse(.64f));
        _timer = gameObject.AddComponent<ChronometerTimer>();
        TrainingEndHandler = new CounterTrainingEndHandler(_counter, this);
        // A separate smite damage value, used for the spell info text.
        _smiteDamage = (IntLogaritmic)castedSO.smiteDamage;
    }
    
    /// <summary>
    /// Survival builds every logarithmic value with _counter, tying them to the current round.
    /// </summary>
    protected override void SetSurvivalProperties(TrainingParentSO trainingParentSo)
    {
        var castedSO = trainingParentSo as SmiteWarmUpSurvivalSO;
        
        _allySpawner.SetParameters(new IntLogaritmic(castedSO.surroundingEntitiesCount, _counter), castedSO.surroundingRadius, 
            _target, castedSO.projectileSize, new FloatLogaritmic(castedSO.projectileSpeed, _counter), 
            castedSO.allyAttackSpeed, new IntLogaritmic(castedSO.allyDamageMin, _counter), 
            new IntLogaritmic(castedSO.allyDamageMax, _counter));
        _target.SetParameters(new IntLogaritmic(castedSO.smiteDamage, _counter), new IntLogaritmic(castedSO.enemyHealth, _counter));
        _target.InitializeTarget(this, float.MaxValue, SpellSlotsHandler.GetSpellKey(SpellType.Smite));
        _timer = gameObject.AddComponent<ChronometerTimer>();
        TrainingEndHandler = new LivesTrainingEndHandler(castedSO.trainingDefinition.lives, this);
        _smiteDamage = castedSO.smiteDamage;
        MistakeHandler = new MistakeHandler(this);
        MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse(.64f));
        // Casts TrainingEndHandler, so it must follow the assignment of the
        // LivesTrainingEndHandler above.
        MistakeHandler.AddResponse(new LifeHudTextResponse(_hudController, (LivesTrainingEndHandler)TrainingEndHandler));
    }

    public void SetInteractKeySmite()
    {
        _target.SetInteractKey(SpellSlotsHandler.GetSpellKey(SpellType.Smite));
    }

    #endregion

    #region StateMachineUpdate
    protected override void UpdateStartState()
    {
        ProgressionTimer.StartProgression();
        OnTrainingStart?.Invoke();
        cvv = TrainingState.Training;
        _timer.StartTimer(int.MaxValue);
        _spellsText.SetSpellInfo(SpellType.Smite, _smiteDamage.GetValue().ToString());
    }

    protected override void UpdateTrainingState()
    {
        // Input is ignored while a popup is open.
        if (PopupsManager.instance.currentPopup == null)
        {
            CheckForHits();
        }
    }
    
    protected override void UpdateEndState()
    {
        cvv = TrainingState.None;
        enabled = false;
        // The stored rounds come from the counter. NextRound leaves it at its value from before
        // the round that ended training.
        _resultData.rounds = _counter.Value;
        SetResults(_resultData);
        _timer.StopTimer();
    }
    #endregion
    
    /// <summary>
    /// The counter is incremented first, so the end handler sees the finished round. When training
    /// is over, the increment is undone, so rounds saved in UpdateEndState leave that round out.
    /// </summary>
    public void NextRound()
    {
        _counter.AddCounter();
        if (TrainingEndHandler.CheckFinalTraining())
        {
            cvv = TrainingState.End;
            _allySpawner.DestroyEntities();
            _counter.SubtractCounter();
            return;
        }

        var lostTime = _target.GetLostTimeSmite();
        _resultData.resultsSmite.AddSmiteLostTime(lostTime);
        _hudController.UpdateParameter(ScoreType.Rounds, GetCurrentRoundHUDString());
        // Clamping keeps a negative lost time off the HUD. The raw value is still stored above.
        _hudController.UpdateParameter(ScoreType.MS, $"{Mathf.Clamp(lostTime, 0, Mathf.Infinity)} ms");
        _allySpawner.DestroyEntities();
        _allySpawner.SpawnEntities();
        _target.ResetTarget();
        _spellsText.SetSpellInfo(SpellType.Smite, _smiteDamage.GetValue().ToString());
    }
    
    public void OnFailure()
    {
        _resultData.resultsGeneral.failures++;
        AudioManager.instance.PlayEffectUp(1);
        _hudController.UpdateParameter(ScoreType.Error, _resultData.resultsGeneral.failures.ToString());
        TriggerMistakeEvent();
        // In survival this decrement cancels NextRound's increment. A failed round then leaves the
        // counter, the round display and the counter-based settings unchanged.
        if (_isSurvival) _counter.SubtractCounter();
        NextRound();
    }

    public void OnSuccess()
    {
        _resultData.resultsGeneral.hits++;
        AudioManager.instance.PlayEffectUp(0);
        _hudController.UpdateParameter(ScoreType.Hit, _resultData.resultsGeneral.hits.ToString());
        
        NextRound();
    }
    
    public void AddSuccess(ETargetTypes targetType)
    {
    }

    public void AddFailure(ETargetTypes targetType, EFailureType failureType)
    {
    }

    /// <summary>
    /// Runs only on frames with a key press.
    /// </summary>
    private void CheckForHits()
    {
        if (!Input.anyKeyDown)
        {
            return;
        }

        for (int i = 0; i < _keyMap.Length; i++)
        {
            // Only the spell key matching the target's interaction key counts, and the other key
            // is ignored.
            if (InputManager.GetKeyDown(_keyMap[i]) && _keyMap[i] == _target.GetInteractionKey())
            {
                var point    = CursorController.instance.GetMousePosition();
                var position = Camera.main.ScreenToWorldPoint(point);
                // A zero direction makes the raycast a point test at the cursor's world position.
                var hit      = Physics2D.Raycast(new Vector2(position.x, position.y), Vector2.zero);

                if (hit.collider && hit.transform.gameObject.TryGetComponent(out SmiteWarmUpTarget _))
               {
                   _target.OnClick(_keyMap[i]);
               }
               else
               {
                   // Pressing the smite key with the cursor off the target counts as a failure and
                   // ends the round.
                   OnFailure();
               }
            }
        }
    }
    
    public void RemoveTargetFromList(BaseTarget target)
    {
    }
    
    #region HUD

    protected override void InitializeHUD()
    {
        _configurationItemSpells.SetSpellIcons();
        
        _hudController.SetParameters(ScoreType.Hit | ScoreType.Error | ScoreType.MS | ScoreType.Rounds);
        _hudController.UpdateParameter(ScoreType.MS, "0 ms");
        _hudController.UpdateParameter(ScoreType.Rounds, GetCurrentRoundHUDString());
        _hudController.RemoveParameters(ScoreType.Timer);
    }

    protected override void InitializeResultData()
    {
        var trainingData = TrainingConfig.GetCurrentTrainingData();
        _resultData.trainingTitle = new TrainingTitle(trainingData.trainingTitle);
        _resultData.level = trainingData.level;
        _resultData.score = _timer.Seconds;
        _resultData.InitializeValues();
    }

    private string GetCurrentRoundHUDString()
    {
        // Shows the round as one-based. Example: a counter of 2 shows 3/10 in training or 3/∞ in
        // survival.
        return (_counter.Value + 1) + "/" + (_isSurvival ? "∞" : _counter.MaxValue.ToString());
    }
    
    #endregion

    #endregion
}
