/*
 * Runs a click drill in which spawned targets lose health over time and must be clicked once their
 * health is below a threshold. Normal mode uses a countdown timer with a timer-based end, and
 * survival uses a chronometer with a lives handler. Start hooks each spawned target's success and
 * failure callbacks. While training with no popup open, CheckForHits sends attack-key clicks to
 * the target under the cursor. Each outcome removes the target from the spawner and updates the
 * hit or failure count in the result data, which SetResults receives at the end.
 */
using UnityEngine;

[RequireComponent(typeof(DisplayResultsTrainingHandle))]
public class LastHitWarmUpManager : WarmupTrainingParent,ITargetSolver
{
    /// <summary>
    /// Configured with a count limit, spawn rate and entity properties by the property setters.
    /// </summary>
    [SerializeField]
    private BasicSpawner _targetSpawner;
    private ResultLastHitWarmUpData _resultData = new ResultLastHitWarmUpData();


    protected override void Start()
    {
        base.Start();
        // Handlers are attached to each spawned object, so every target reports back to onSuccess
        // and onFailure here.
        _targetSpawner.OnSpawnEntity += (g) =>
        {
            g.GetComponent<LastHitWarmUpTarget>().onSucces +=onSuccess;
            g.GetComponent<LastHitWarmUpTarget>().onFailure +=onFailure;
        };
        // Started with float.MaxValue, and UpdateEndState stops it.
        _targetSpawner.StartSpawner(float.MaxValue);
    }

    protected override void SetTrainingProperties(TrainingParentSO trainingParentSo)
    {

        LastHitWarmUpSO lastHitWarmUpSo = (LastHitWarmUpSO)trainingParentSo;
        _trainingDuration = lastHitWarmUpSo.trainingDefinition.trainingDuration;
        _targetSpawner.SetSpawnMaxEntities(lastHitWarmUpSo.lastHitWarmUpMinionSpawnerDefinition.maxSpheres);
        // Normal mode uses a countdown timer, which the TimerTrainingEndHandler below watches.
        _timer = gameObject.AddComponent<CountdownTimer>();
        _targetSpawner.SetSpawnFrequency(new SpawnFrequencyTargetsPerSecond(lastHitWarmUpSo.lastHitWarmUpMinionSpawnerDefinition.targetsPerSecond));
        // The decay bounds and threshold are each wrapped in FloatLogaritmic here, while survival
        // passes its definition values directly.
        _targetSpawner.SetEntityProperties(new LastHitWarmUpEntityProperties(new FloatLogaritmic(lastHitWarmUpSo.lastHitWarmUpMinionDefinition.minHealthDecay), new FloatLogaritmic(lastHitWarmUpSo.lastHitWarmUpMinionDefinition.maxHealthDecay),new FloatLogaritmic(lastHitWarmUpSo.lastHitWarmUpMinionDefinition.thresHold)));
        TrainingEndHandler = new TimerTrainingEndHandler(_timer,this);
        MistakeHandler = new MistakeHandler(this);
        MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse(0.04f));

    }
    protected override void SetSurvivalProperties(TrainingParentSO trainingParentSo)
    {
        LastHitWarmUpSurvivalSO lastHitWarmUpSo = (LastHitWarmUpSurvivalSO)trainingParentSo;
        _trainingDuration = int.MaxValue;
        _targetSpawner.SetSpawnMaxEntities(lastHitWarmUpSo.lastHitWarmUpMinionSpawnerDefinition.maxSpheres);
        _timer = gameObject.AddComponent<ChronometerTimer>();
        // Survival reads the rate once, through GetValue, at setup.
        _targetSpawner.SetSpawnFrequency(new SpawnFrequencyTargetsPerSecond(lastHitWarmUpSo.lastHitWarmUpMinionSpawnerDefinition.targetsPerSecond.GetValue()));
        _targetSpawner.SetEntityProperties(new LastHitWarmUpEntityProperties(lastHitWarmUpSo.lastHitWarmUpMinionDefinition.minHealthDecay,lastHitWarmUpSo.lastHitWarmUpMinionDefinition.maxHealthDecay,lastHitWarmUpSo.lastHitWarmUpMinionDefinition.lifeThresHold));
        TrainingEndHandler = new LivesTrainingEndHandler(lastHitWarmUpSo.trainingDefinition.lives,this);
        MistakeHandler = new MistakeHandler(this);
        MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse(0.04f));
        MistakeHandler.AddResponse(new LifeHudTextResponse(_hudController, (LivesTrainingEndHandler)TrainingEndHandler));
    }

    protected override void UpdateStartState()
    {
        ProgressionTimer.StartProgression();
        // Normal mode starts the countdown at _trainingDuration, and survival passes int.MaxValue.
        _timer.StartTimer( _trainingDuration);
        TrainingParent.OnTrainingStart?.Invoke();
        cvv=TrainingParent.TrainingState.Training;
    }

    protected override void UpdateTrainingState()
    {
        // The end check comes first, so no click is handled on the frame training ends. Clicks are
        // also ignored while any popup is open.
        if(TrainingEndHandler.CheckFinalTraining()){
            cvv = TrainingParent.TrainingState.End;
        }else if(PopupsManager.instance.currentPopup==null){
            CheckForHits();
        }
    }
    protected override void UpdateEndState(){
        cvv=TrainingState.None;
        this.enabled=false;
        // The spawner is stopped and its entities cleared before results are set.
        _targetSpawner.StopSpawner();
        _targetSpawner.ClearEntites();
        SetResults(_resultData);
        _timer.StopTimer();

    }

    /// <summary>
    /// Called when a target drains to zero or is clicked too early. It removes the target and
    /// records a Disappear failure.
    /// </summary>
    public void onFailure(LastHitWarmUpTarget target){
        _targetSpawner.RemoveEntity(target.gameObject);
        AddFailure(ETargetTypes.Minion,EFailureType.Disappear);
    }
    /// <summary>
    /// Called for a click below the threshold. It removes the target and records a hit.
    /// </summary>
    public void onSuccess(LastHitWarmUpTarget target){
        _targetSpawner.RemoveEntity(target.gameObject);

        AddSuccess(ETargetTypes.Minion);
    }


    #region CallBacks
    public void AddSuccess(ETargetTypes targetType)
    {
        _resultData.resultsGeneral.hits++;
        // Effect 0 plays for hits and effect 1 for failures.
        AudioManager.instance.PlayEffectUp(0);
        _hudController.UpdateParameter(ScoreType.Hit, _resultData.resultsGeneral.hits.ToString());
    }


    public void AddFailure(ETargetTypes targetType, EFailureType failureType)
    {
        _resultData.resultsGeneral.failures++;
        // Failures also go through the mistake handler, which adds the red screen edge and, in
        // survival, the life text.
        TriggerMistakeEvent();
        AudioManager.instance.PlayEffectUp(1);
        _hudController.UpdateParameter(ScoreType.Error, _resultData.resultsGeneral.failures.ToString());
    }



    public void RemoveTargetFromList(BaseTarget target)
    {
        _targetSpawner.RemoveEntity(target.iGameObject);
    }
    #endregion
    /// <summary>
    /// Converts the mouse position to world space and casts a zero-length 2D ray, which hits the
    /// collider containing that point. The BaseClickTarget on the hit object then gets the click.
    /// </summary>
    private void CheckForHits()
    {
        if (!InputManager.IsAnyAttackKeyDown()) return;


        Vector3 cursorPosition = CameraController.MainCamera.ScreenToWorldPoint(CursorController.instance.GetMousePosition());
        RaycastHit2D hit2D = Physics2D.Raycast(new Vector2(cursorPosition.x, cursorPosition.y), Vector2.zero);

        if (hit2D.collider != null)
            hit2D.transform.gameObject.GetComponent<BaseClickTarget>().OnClick();
    }

    protected override void InitializeHUD()
    {
        // The HUD shows hits and errors, seeded from the result data.
        _hudController.SetParameters(ScoreType.Hit | ScoreType.Error );
        _hudController.UpdateParameter(ScoreType.Hit, _resultData.resultsGeneral.hits.ToString());
        _hudController.UpdateParameter(ScoreType.Error, _resultData.resultsGeneral.failures.ToString());
        _hudController.SetTimer(_timer);
    }
    protected override void InitializeResultData()
    {

        TrainingConfigData currentTrainingData = TrainingConfig.GetCurrentTrainingData();
        _resultData.trainingTitle = new TrainingTitle(currentTrainingData.trainingTitle);
        _resultData.level = currentTrainingData.level;
        _resultData.InitializeValues();
    }
}
