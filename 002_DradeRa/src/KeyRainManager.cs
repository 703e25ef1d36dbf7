/*
 * Runs the key-rain warm-up: it sets up timed or survival mode from a level asset, drives the
 * spawner and turns key presses into hits or mistakes on the oldest live sphere. The setup methods
 * pick the timer and end handler, compute the precision reference line and initialize the spawner,
 * and UpdateStartState starts the timer and spawning. While training runs, UpdateTrainingState
 * checks for the end and then for presses. Spheres report back through AddSuccess, AddFailure and
 * RemoveTargetFromList. UpdateEndState averages precision, stops spawning, publishes results and
 * destroys the remaining spheres.
 */
using System.Collections.Generic;
using UnityEngine;

public class KeyRainManager : WarmupTrainingParent, ITargetSolver
{
	public KeyCoordinationSpawner _spawner;
	[Space(10)] public Transform collectionSpace;

	private ResultWU0Data _resultData = new ResultWU0Data();
    /// <summary>
    /// Live spheres in spawn order; only the first receives key presses and is used for hit
    /// accuracy.
    /// </summary>
    private List<BaseTarget> targetsAlive = new List<BaseTarget>();
    /// <summary>
    /// Actions checked on each press in this order; the first one pressed this frame is sent to the
    /// oldest sphere.
    /// </summary>
    private KeyAction[] _keyMap;
	private float linesDistance;
	private int combo;
	private float basePrecision;

	/// <summary>
	/// Raised with the accuracy of each hit, from 1 to 100.
	/// </summary>
	public Delegates.VoidIntDelegate OnWu0MechanicSuccess;
	public Delegates.VoidVoidDelegate OnMissedSphere;
	public Delegates.VoidVoidDelegate OnHitNothing;
    protected override void OnDestroy()
    {
        base.OnDestroy();
        AudioManager.instance.StopMusic();
    }
    protected override void Awake()
	{
        base.Awake();
        SphereQuad.deleteSpheres = false;
        _keyMap = GetKeyMap();
	}

    private KeyAction[] GetKeyMap()
    {
		return new List<KeyAction>()
		{
			KeyAction.evtPlayerMoveClick,
			KeyAction.evtPlayerSelectClick,
			KeyAction.evtCastSpell1,
			KeyAction.evtCastSpell2,
			KeyAction.evtCastSpell3,
			KeyAction.evtCastSpell4,
			KeyAction.evtUseItem1,
			KeyAction.evtUseItem2,
			KeyAction.evtUseItem3,
			KeyAction.evtUseVisionItem,
			KeyAction.evtCastAvatarSpell1,
			KeyAction.evtCastAvatarSpell2,
			KeyAction.evtPlayerStopPosition,
			KeyAction.evtPlayerAttackMove,
			KeyAction.evtCameraSnap,
			KeyAction.evtHoldShowScoreBoard,
			KeyAction.evtSelectSelf,
			KeyAction.evtSelectAlly1,
			KeyAction.evtSelectAlly2,
			KeyAction.evtSelectAlly3,
			KeyAction.evtSelectAlly4            
        }.ToArray();
    }

    protected override void Start()
    {
        base.Start();
    }
    protected override void InitializeHUD()
    {
        _hudController.SetParameters(ScoreType.Hit | ScoreType.Error | ScoreType.Combo);
            _hudController.UpdateParameter(ScoreType.Hit, _resultData.resultsGeneral.hits.ToString());
        _hudController.UpdateParameter(ScoreType.Error, _resultData.resultsGeneral.failures.ToString());
        _hudController.UpdateParameter(ScoreType.Combo, string.Format("x{0}",combo));
        _hudController.SetTimer(_timer);
    }

    protected override void SetTrainingProperties(TrainingParentSO trainingParentSo)
    {
        KeyRainWarmUpSO keyRainWarmUpSO = trainingParentSo as KeyRainWarmUpSO;
        _trainingDuration = keyRainWarmUpSO.trainingDefinition.trainingDuration;
        _timer = gameObject.AddComponent<CountdownTimer>();
        TrainingEndHandler = new TimerTrainingEndHandler(_timer,this);
        MistakeHandler = new MistakeHandler(this);
        MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse(0.04f));
        linesDistance = keyRainWarmUpSO.linesDistance;
        // Reference line for accuracy: the collection area's y plus half the line distance; for
        // example, y -3 with distance 2 gives -2.
        basePrecision = collectionSpace.position.y + keyRainWarmUpSO.linesDistance * 0.5f;
        _spawner.Initialize(this, keyRainWarmUpSO);
    }
    protected override void SetSurvivalProperties(TrainingParentSO trainingParentSo)
    {
        KeyRainWarmUpSurvivalSO warmUpSurvivalSO = trainingParentSo as KeyRainWarmUpSurvivalSO;
        // Survival has no time limit; ending is left to LivesTrainingEndHandler with the level's
        // lives, and a chronometer replaces the countdown.
        _trainingDuration = int.MaxValue;
        _timer = gameObject.AddComponent<ChronometerTimer>();

        TrainingEndHandler = new LivesTrainingEndHandler(warmUpSurvivalSO.trainingDefinition.lives, this);
        MistakeHandler = new MistakeHandler(this);
        MistakeHandler.AddResponse(new LifeHudTextResponse(_hudController, (LivesTrainingEndHandler)TrainingEndHandler));
        MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse(0.04f));
        linesDistance = warmUpSurvivalSO.linesDistance;
        basePrecision = collectionSpace.position.y + warmUpSurvivalSO.linesDistance * 0.5f;
        _spawner.Initialize(this, warmUpSurvivalSO);
    }

    protected override void InitializeResultData()
    {
        TrainingConfigData trainingData = TrainingConfig.GetCurrentTrainingData();
        _resultData.trainingTitle = new TrainingTitle(trainingData.trainingTitle);
        _resultData.level = trainingData.level;
        _resultData.InitializeValues();
    }

    protected override void UpdateStartState()
    {
        ProgressionTimer.StartProgression();
        cvv = TrainingState.Training;
        _resultData.level = TrainingConfig.GetCurrentTrainingData().levelSO.level;
        combo = 0;
        OnTrainingStart?.Invoke();
        _timer.StartTimer(_trainingDuration);
        // The duration becomes the spawner's loop guard, so spawning continues while it stays
        // above 2.
        _spawner.SpawnFigures(_trainingDuration);
    }

    protected override void UpdateTrainingState()
    {
        if (TrainingEndHandler.CheckFinalTraining())
        {
            cvv = TrainingState.End;
            return;
        }
        if (PopupsManager.instance.currentPopup == null)
        {
            CheckForHits();
        }
    }

    void CheckForHits()
    {
        // Only frames with a fresh key press and with no popup or held system-menu key are scored;
        // a paused game, at time scale 0, is skipped too.
        if (PopupsManager.instance.currentPopup || InputManager.GetKey(KeyAction.evtSysMenu) || !Input.anyKeyDown)
            return;
        if (Time.timeScale == 0f)
            return;
        // A press with no sphere on screen counts as a mistake.
        if(targetsAlive.Count <= 0)
        {
            MissedTarget();
            OnHitNothing?.Invoke();
            return;
        }
        foreach (var keyAction in _keyMap)
        {
            if (InputManager.GetKeyDown(keyAction))
            {
                (targetsAlive[0] as BaseClickTarget).OnClick(keyAction);
                return;
            }
        }
    }

    public void SetNumberKeys(int value)
    {
        _resultData.keys = value;
    }

    public void MissedTarget()
    {
        MissedHit();
        TriggerMistakeEvent();
    }
    public void MissedSphere()
    {
        MissedHit();
        TriggerMistakeEvent();
        OnMissedSphere?.Invoke();
    }
    public void MissedHit()
    {
        AudioManager.instance.PlayEffectUp(1);
        _resultData.resultsGeneral.failures++;
        // Any miss resets the combo to 0, which the HUD shows as x0.
        combo = 0;
        _hudController.UpdateParameter(ScoreType.Error, _resultData.resultsGeneral.failures.ToString());
        _hudController.UpdateParameter(ScoreType.Combo, string.Format("x{0}",combo));
    }

    public void AddSphere(SphereQuad sphereQuad)
    {
        targetsAlive.Add(sphereQuad);
    }

    public void AddSuccess(ETargetTypes targetType)
    {
        AudioManager.instance.PlayEffectUp(0);
        _resultData.resultsGeneral.hits++;
        _hudController.UpdateParameter(ScoreType.Hit, _resultData.resultsGeneral.hits.ToString());
        combo++;
        if (_resultData.resultsGeneral.maxCombo < combo)
            _resultData.resultsGeneral.maxCombo = combo;
        _hudController.UpdateParameter(ScoreType.Combo, string.Format("x{0}", combo));

        // Accuracy falls linearly with distance from the reference line. A distance of 0.5 with
        // line distance 2 gives 0.5*200/2 = 50, so the score is 100 - 50 = 50. A sphere on the
        // line scores 100, and half the line distance or more scores 1.
        float hitAccuracy = Mathf.Abs(targetsAlive[0].transform.position.y - basePrecision) * 200f / linesDistance;
        hitAccuracy = hitAccuracy < 100 ? 100 - hitAccuracy : 1;
        // Summed for each hit here and divided by the hit count in UpdateEndState.
        _resultData.resultsGeneral.precision += (int) hitAccuracy;

        OnWu0MechanicSuccess?.Invoke((int)hitAccuracy);
        OnTrainingMechanicSuccess?.Invoke();
    }

    public void AddFailure(ETargetTypes targetType, EFailureType failureType)
    {
        MissedSphere();
    }

    protected override void UpdateEndState()
	{
		cvv = TrainingState.None;
		enabled = false;
        if (_resultData.resultsGeneral.hits != 0)
        {
            // Turns the summed precision into an average per hit; with no hits it is set to 0
            // rather than divided.
            _resultData.resultsGeneral.precision /= _resultData.resultsGeneral.hits;
        }
        else
        {
            _resultData.resultsGeneral.precision = 0;
        }
        // Spawning stops before the remaining spheres are destroyed, so no new sphere appears
        // after the list is cleared.
        _spawner.StopSpawnFigures();
        SetResults(_resultData);
        ClearEntities();
        _timer.StopTimer();
    }

    public void RemoveTargetFromList(BaseTarget target)
    {
        targetsAlive.Remove(target);
    }

    private void ClearEntities()
    {
        foreach (BaseTarget target in targetsAlive)
        {
            target.ToDestroy();
        }
        targetsAlive.Clear();
    }
}
