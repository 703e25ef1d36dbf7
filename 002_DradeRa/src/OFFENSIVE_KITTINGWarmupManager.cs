/*
 * Runs the warmup: a spawner keeps one red target at a time, spawning it each second, and the
 * player clicks it with the mapped keys. A kill goes through AddSuccess, which records the time
 * since spawn and removes the target. A target that fades out or touches the player orb is counted
 * through AddFailure and removed. The base class drives the states through cvv: start begins the
 * timer, training checks the end and input, and end shuts down and hands over results. Normal mode
 * ends on a countdown timer; survival ends on lives, with a chronometer.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class OFFENSIVE_KITTINGWarmupManager : WarmupTrainingParent, ITargetSolver
{
    [HideInInspector]
    public KeyAction[] keyMap;
    public PlayerSphereWarmupMovement PlayerOrb;
    private GameObject _enemy = null;
    public OFFENSIVE_KITTINGWarmupResultData _resultData = new OFFENSIVE_KITTINGWarmupResultData();

    //Spawner
    public BasicSpawner _spawner;

    private int _clickCount = 0;
    private int _timeAvg = 0;
    private int _totalTimeAvg = 0;
    private DateTime DTstart;
    private DateTime DTend;
    private bool isSurvival;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        // Read before base.Start, whose SetTrainingProperties or SetSurvivalProperties passes it
        // to the targets.
        isSurvival = EasingUtil.IsSurvival(TrainingConfig.GetCurrentTrainingData().trainingTitle.trainingKey);
        base.Start();

        // A maximum of one entity keeps _enemy as the only live target, which AddSuccess and the
        // failure check rely on.
        _spawner.SetSpawnMaxEntities(1);
        _spawner.SetSpawnFrequency(new SpawnFrequencySeconds(1));
        _spawner.OnSpawnEntity += (GameObject g) => TargetSpawned(g);
        _spawner.OnRemoveEntity += () => TargetRemoved();

        keyMap = GetKeyMap();

        // float.MaxValue keeps spawning until UpdateEndState calls StopSpawner.
        _spawner.StartSpawner(float.MaxValue);
    }

    protected override void SetTrainingProperties(TrainingParentSO trainingParentSo)
    {
        // The as cast yields null for any other SO type, so the training SO must be an
        // OffensiveKitingWarmUpSO.
        OffensiveKitingWarmUpSO warmup = (trainingParentSo as OffensiveKitingWarmUpSO);

        _trainingDuration = warmup.trainingDefinition.trainingDuration;
        
        _timer = gameObject.AddComponent<CountdownTimer>();
        // Plain SO values are wrapped in new FloatProgression objects here, while survival passes
        // the SO's own progressions.
        _spawner.SetEntityProperties(new OFFENSIVE_KITTINGRedSphereEntityProperties(this, new FloatProgression(warmup.targetMovementSpeed),
            warmup.initialTargetLife, new FloatProgression(warmup.targetLifeTime),PlayerOrb,isSurvival));

        TrainingEndHandler = new TimerTrainingEndHandler(_timer, this);
    }

    protected override void SetSurvivalProperties(TrainingParentSO trainingParentSo)
    {
        OffensiveKitingWarmUpSOSurvival warmup = (trainingParentSo as OffensiveKitingWarmUpSOSurvival);

        // int.MaxValue with a chronometer that counts up leaves lives as the only end condition.
        _trainingDuration = int.MaxValue;
        
        _timer = gameObject.AddComponent<ChronometerTimer>();
        TrainingEndHandler = new LivesTrainingEndHandler(warmup.trainingDefinition.lives, this);
        MistakeHandler = new MistakeHandler(this);
        // The response gets the lives end handler so that the HUD lives text can follow it.
        MistakeHandler.AddResponse(new LifeHudTextResponse(_hudController, (LivesTrainingEndHandler) TrainingEndHandler));
        _spawner.SetEntityProperties(new OFFENSIVE_KITTINGRedSphereEntityProperties(this, warmup.targetMovementSpeed, 
            warmup.initialTargetLife, warmup.targetLifeTime,PlayerOrb,isSurvival));
    }

    protected override void InitializeResultData()
    {
        var trainingConfigData = TrainingConfig.GetCurrentTrainingData();

        _resultData.trainingTitle = new TrainingTitle(trainingConfigData.trainingTitle);
        _resultData.level = trainingConfigData.level;

        _resultData.InitializeValues();
    }

    private KeyAction[] GetKeyMap()
    {
        List<KeyAction> initilizedKeys = new List<KeyAction>();
        var keyMap = InputManager.GetCurrentKeyMap();

        //Could be added to a inputList, different inputs for Realtime strategy games, default ones doesn't need anything for this
        initilizedKeys.Add(KeyAction.evtPlayerMoveClick);
        // Only these three actions trigger clicks in UpdateTrainingState.
        initilizedKeys.Add(KeyAction.evtPlayerSelectClick);
        initilizedKeys.Add(KeyAction.evtPlayerAttackMove);

        return initilizedKeys.ToArray();
    }

    protected override void InitializeHUD()
    {
        _hudController.SetParameters(ScoreType.Hit | ScoreType.Error | ScoreType.MS);
        // Before any hit this shows the average that InitializeValues set to 0.
        _hudController.UpdateParameter(ScoreType.MS, string.Format("{0} ms", _resultData.resultsGeneral.averageTime));
        _hudController.SetTimer(_timer);
    }

    protected override void UpdateStartState()
    {
        ProgressionTimer.StartProgression();
        _timer.StartTimer(_trainingDuration);
        OnTrainingStart?.Invoke();
        cvv = TrainingState.Training;
    }

    protected override void UpdateTrainingState()
    {
        // The end is checked first, so no failures or clicks count on the frame the training
        // finishes.
        if (TrainingEndHandler.CheckFinalTraining())
        {
            cvv = TrainingState.End;
            return;
        }

        // Failures are not counted while a popup is open.
        if (PopupsManager.instance.currentPopup == null && _enemy != null)
        {            
            if (_enemy.GetComponent<OFFENSIVE_KITTINGRedSphere>().alpha <= 0 || _enemy.GetComponent<OFFENSIVE_KITTINGRedSphere>().CollidesWithPlayer() )
            {
                AddFailure();                
                _spawner.RemoveEntity(_enemy);
                
            }
        }

        // Each key of the map clicks the target under the cursor.
        foreach (KeyAction key in keyMap)
        {
            if (!InputManager.GetKeyDown(key)) continue;
            Vector3 mouse = Camera.main.ScreenToWorldPoint(CursorController.instance.GetMousePosition());
            // A zero direction hits every 2D collider at the cursor point. Each pressed key gives
            // each red sphere there one click, so two keys pressed on the same frame give two
            // clicks.
            foreach (RaycastHit2D hit in Physics2D.RaycastAll(new Vector2(mouse.x, mouse.y), Vector2.zero))
                hit.transform.GetComponent<OFFENSIVE_KITTINGRedSphere>()?.OnClick(key);
        }
    }

    protected override void UpdateEndState()
    {
        // Setting the state to None and disabling this component stop further updates before the
        // spawner, the entities and the timer are shut down and the results are set.
        cvv = TrainingState.None;
        enabled = false;
        _spawner.StopSpawner();
        _spawner.ClearEntites();
        _timer.StopTimer();
        SetResults(_resultData);
    }

    private void TargetRemoved()
    {
    }

    private void TargetSpawned(GameObject g)
    {
        _enemy = g;
        // The spawn time starts the reaction timing that AddSuccess reads.
        DTstart = System.DateTime.Now;
    }

    public void AddSuccess(ETargetTypes targetType)
    {
        DTend = System.DateTime.Now;
        AudioManager.instance.PlayEffectUp(0);
        _clickCount++;
        // Running integer mean in milliseconds: kills at 400 and 701 ms give a total of 1101 over
        // 2, so the average is 550.
        _totalTimeAvg = _totalTimeAvg + Convert.ToInt32((DTend-DTstart).TotalMilliseconds);
        _timeAvg = _totalTimeAvg / _clickCount;
        _resultData.resultsGeneral.averageTime = _timeAvg;
        _resultData.resultsGeneral.hits++;
        _hudController.UpdateParameter(ScoreType.MS, string.Format("{0} ms", _resultData.resultsGeneral.averageTime));
        _hudController.UpdateParameter(ScoreType.Hit, _resultData.resultsGeneral.hits.ToString());
        // Removes the last spawned target, which with at most one entity is the one that was
        // clicked.
        _spawner.RemoveEntity(_enemy);
    }

    public void AddFailure()
    {
        _resultData.resultsGeneral.failures++;
        // Effect 1 plays for failures, while AddSuccess plays effect 0.
        AudioManager.instance.PlayEffectUp(1);
        _hudController.UpdateParameter(ScoreType.Error, _resultData.resultsGeneral.failures.ToString());
        TriggerMistakeEvent();
    }

    public void AddFailure(ETargetTypes target, EFailureType failureType)
    {
    }

    public void RemoveTargetFromList(BaseTarget target)
    {
        _spawner.RemoveEntity(target.iGameObject);
    }
}
