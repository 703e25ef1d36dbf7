/*
 * Runs a timed reaction drill. Bubbles, each bound to one key action, wait on a rotating board,
 * then one at a time moves toward the centre, and the player must press that bubble's key while it
 * travels. Update reads input first and then advances timers and state, so a key press and its
 * effect land in the same frame. Hits, misses, combo and reaction times feed both the HUD and a
 * ResultComplexReactionData, which is handed to SetResults once the countdown runs out while a
 * bubble is waiting.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ComplexReactionManager : WarmupTrainingParent
{

    /// <summary>
    /// Each bubble is paired with the entry of _keyActions at the same index in Start, so this
    /// array may hold at most six bubbles.
    /// </summary>
    public ComplexBubble[] bubbles;
    private ComplexBubble _currentBubble;

    private int randomBubble;
    private KeyAction _currentKey;
    private KeyAction[] _keyActions;
    public Transform game;
    /// <summary>
    /// Seconds left in the drill. Update counts it down and ends the drill only from the Starting
    /// state.
    /// </summary>
    public float _countdownTimer;
    
    /// <summary>
    /// Seconds before the current bubble starts moving. It is re-rolled to between 0.5 and 1 times
    /// maxWaitingTime whenever a new bubble is chosen or a key is pressed too early.
    /// </summary>
    private float _waitingTimer;
    /// <summary>
    /// Time.time when the current bubble was launched. AverageReactionTime measures each hit from
    /// here.
    /// </summary>
    private float _bubbleStartMovingTime;
    private float _maxReactionTime;
    private int _comboCounter = 0;

    private ComplexReactionSO _levelSO;
    private ResultComplexReactionData _resultData = new ResultComplexReactionData();
    /// <summary>
    /// Reaction time of every hit in seconds, in order. It is the source for both the running
    /// average and the per-attempt millisecond list.
    /// </summary>
    private List<float> _secondsTimes = new List<float>();
    /// <summary>
    /// Start re-launches the series on any key, Starting means a bubble is waiting, Playing means
    /// it is moving, and End matches no case in Update, so the manager goes idle.
    /// </summary>
    private enum State{
        Start,
        Starting,
        Playing,
        Restarting,
        End,
    }
    private State state;
    

    protected override void Awake(){
         base.Awake();
        _levelSO = (ComplexReactionSO)TrainingConfig.GetCurrentTrainingData().levelSO;
        // For example, a level speed of 75 gives 157.5 / 75 = 2.1.
        _maxReactionTime = 157.5f / _levelSO.speed;
    }

    protected override void Start(){
        base.Start();

        _keyActions = new KeyAction[]{KeyAction.evtCastSpell1, KeyAction.evtCastSpell2, KeyAction.evtCastSpell3, KeyAction.evtCastSpell4, KeyAction.evtCastAvatarSpell1, KeyAction.evtCastAvatarSpell2};

        // The timer must exist before ToStartSerie, which starts it.
        _timer = gameObject.AddComponent<CountdownTimer>();
        
        for (int i = 0, count = bubbles.Length; i < count; i++)
        {
            string keyText = null;

            // Label shown on the bubble for its key action, as rendered by the key-map helper.
            keyText = KeyMapHelperUI.GetKeyAvailableActionUI(_keyActions[i],true,true);

            bubbles[i].SetParameter(_levelSO.speed, keyText, _keyActions[i]);  
        }

        
        ToStartSerie();   

        TrainingParent.OnTrainingStart?.Invoke();
    }

    protected override void InitializeResultData()
    {
        var trainingData = TrainingConfig.GetCurrentTrainingData();
        _resultData.trainingTitle = new TrainingTitle(trainingData.trainingTitle);
        _resultData.level = trainingData.level;

        _resultData.InitializeValues();
    }

    protected override void SetTrainingProperties(TrainingParentSO trainingParentSo)
    {
        _trainingDuration = _levelSO.trainingDefinition.trainingDuration;
    }

    protected override void SetSurvivalProperties(TrainingParentSO trainingParentSo)
    {
    }

    protected override void UpdateStartState()
    {
        
    }

    protected override void UpdateTrainingState()
    {

    }

    protected override void UpdateEndState()
    {
       
    }

    protected override void InitializeHUD()
    {
        _hudController.SetParameters(ScoreType.Hit | ScoreType.Error | ScoreType.Combo | ScoreType.MS);
        _hudController.UpdateParameter(ScoreType.Hit, _resultData.resultsGeneral.hits.ToString());
        _hudController.UpdateParameter(ScoreType.Error, _resultData.resultsGeneral.failures.ToString());
        _hudController.UpdateParameter(ScoreType.Combo, "x" + _comboCounter.ToString());
        _hudController.UpdateParameter(ScoreType.MS, _resultData.resultsGeneral.averageTime.ToString() + " ms");
        _hudController.SetTimer(_timer);
    }

    protected override void Update()
    {
        bool letterPress = false;

        // Input is ignored while a popup is open. Only the first switch depends on a key going
        // down; the second one runs every frame.
        if(PopupsManager.instance.currentPopup == null && Input.anyKeyDown)
        switch (state)
        {
            case State.Start:
                // Returning here skips the timer updates for this frame.
                ToStartSerie();
                return;

            case State.Starting:
                if(CheckKeys() == KeyAction.none)
                    break;

                // A listed key pressed while the bubble is still waiting counts as a premature
                // press and becomes a mistake. Presses are ignored once either timer has already
                // run out.
                if(_countdownTimer <= 0f || _waitingTimer <= 0f)
                    break;
                
                letterPress = true;
                Mistake();

                break;

            case State.Playing:
                if(CheckKeys() == KeyAction.none)
                    break;

                // Any of the six keys counts as an answer, so a wrong key is a mistake rather than
                // being ignored.
                if(InputManager.GetKeyDown(_currentKey)){
                    Successful();
                }else{
                    Mistake();
                }

                letterPress = true;

                break;
        }

        switch (state)
        {
            case State.Starting:
                _countdownTimer -= Time.deltaTime;

                if(_countdownTimer > 0f){
                    // The board spins only while a bubble waits, at angularSpeed degrees per
                    // second around its z axis.
                    game.transform.Rotate(0  ,0 , -_levelSO.angularSpeed * Time.deltaTime);

                    if(letterPress){
                        // A premature press restarts the wait with a fresh random delay, so the
                        // player cannot learn a fixed rhythm.
                        _waitingTimer = Random.Range(0.5f, 1f) * _levelSO.maxWaitingTime;
                    }else{
                        _waitingTimer -= Time.deltaTime;
                        if(_waitingTimer <= 0f){
                            // Launch time is stamped before the bubble moves, so the reaction time
                            // includes the whole travel.
                            _bubbleStartMovingTime = Time.time;
                            _currentBubble.BubbleToCenter(this.transform);
                            state = State.Playing;
                        }
                            
                    }

                }else{
                    _countdownTimer = 0f;
                    // Reached only in Starting. If the countdown expires during Playing, it is
                    // clamped to 0 there, and the next Starting frame drops it below zero and ends
                    // the drill.
                    TrainingEnd();
                }

            break;

            case State.Playing:
                _countdownTimer -= Time.deltaTime;

                if(letterPress){
                    _currentBubble.Stop();
                    // An answered bubble, hit or miss, is stopped and replaced at once, which puts
                    // the state back to Starting.
                    InitializeCurrentBubble();
                }else if(!_currentBubble._isMovingToCenter){
                    // The bubble stopped moving without an answer, so it counts as a miss and a
                    // new bubble is picked.
                    InitializeCurrentBubble();
                    Mistake();
                }
                    
                if(_countdownTimer < 0f) _countdownTimer = 0f;
            break;
        }
    }

    private void TrainingEnd()
    {
        _countdownTimer = 0f;
        _resultData.resultsTests.totalAttempts = _resultData.resultsGeneral.hits + _resultData.resultsGeneral.failures;
        // Each reaction time is truncated to whole milliseconds, for example 0.4567 s becomes 456.
        _resultData.resultsTests.miliseconds = _secondsTimes.ConvertAll(seconds => (int)(1000.0f * seconds)).ToArray();
        EndGame();
    }

    private void Mistake()
    {
        AudioManager.instance.PlayEffectUp(1);

        // A miss breaks the current combo but leaves maxCombo as it was.
        _comboCounter = 0;

        _resultData.resultsGeneral.failures++;
        _hudController.UpdateParameter(ScoreType.Error, _resultData.resultsGeneral.failures.ToString());
        _hudController.UpdateParameter(ScoreType.Combo, "x" + _comboCounter.ToString());
    }

    private void Successful()
    {
        AudioManager.instance.PlayEffectUp(0);

        _resultData.resultsGeneral.hits++;

        _hudController.UpdateParameter(ScoreType.Hit, _resultData.resultsGeneral.hits.ToString());
        AverageReactionTime();
        _comboCounter++;
        // The combo only ever grows by one per hit, so raising maxCombo by one whenever the combo
        // passes it keeps maxCombo equal to the longest run.
        if (_comboCounter > _resultData.resultsGeneral.maxCombo)
        {
            _resultData.resultsGeneral.maxCombo++;
        }

        _hudController.UpdateParameter(ScoreType.Combo, "x" + _comboCounter.ToString());

    }

    private void InitializeCurrentBubble()
    {
        // Random.Range with float bounds, so the delay is anywhere between half and all of
        // maxWaitingTime.
        _waitingTimer = Random.Range(0.5f,1f) * _levelSO.maxWaitingTime;
        

        // The integer overload excludes the upper bound, so every index from 0 to Length - 1 can
        // be chosen, including the bubble just used.
        _currentBubble = bubbles[Random.Range(0, bubbles.Length)];
        _currentKey = _currentBubble.GetKeyAction();
        state = State.Starting;
    }

    private void AverageReactionTime()
    {
        // Adds the latest hit and recomputes the mean over all hits. For example, 0.3 s and 0.5 s
        // give 0.8 / 2, which is 400 ms after truncation.
        _secondsTimes.Add(Time.time - _bubbleStartMovingTime);
        float totalSeconds = 0f;
        var size = _secondsTimes.Count;

        for (int index = 0; index < size; index++)
        {
            totalSeconds += _secondsTimes[index];
        }

        _resultData.resultsGeneral.averageTime = (int)(1000.0f * totalSeconds / size);
        _hudController.UpdateParameter(ScoreType.MS, _resultData.resultsGeneral.averageTime.ToString() + " ms");
    }

    public void BackToMain()
    {
        SceneManager.LoadScene("MainScene");
    }

    private KeyAction CheckKeys()
    {
        // Returns the first of the six actions pressed this frame in array order, or
        // KeyAction.none when none was pressed.
        for (int i = 0, count = _keyActions.Length; i < count; i++)
        {
            if(InputManager.GetKeyDown(_keyActions[i])){
                return _keyActions[i];
            }
        }
        return KeyAction.none;
    }

    private void ToStartSerie()
    {
        // Picks the first bubble and already sets Starting and a wait delay. The wait delay is
        // rolled again below.
        InitializeCurrentBubble();
        state = State.Starting;
        _timer.StartTimer(_trainingDuration);
        // Reaction times are cleared, but the hit and failure counters in _resultData are left as
        // they are.
        _secondsTimes.Clear();
        _comboCounter = 0 ;
        _countdownTimer = _levelSO.trainingDefinition.trainingDuration;

        
        _waitingTimer = Random.Range(0.5f,1f) * _levelSO.maxWaitingTime;
    }

    

    

    private void EndGame(){
        // Hiding the board stops its bubbles from being shown after the drill ends.
        game.gameObject.SetActive(false);
        state = State.End;
        SetResults(_resultData);
    }
}

[System.Serializable]
public class ResultComplexReactionData : ResultData
{
    public ResultsGeneral resultsGeneral = new ResultsGeneral();
    public ResultsTests resultsTests = new ResultsTests();
    
    /// <summary>
    /// Resets the four general counters and the attempt total. The millisecond list is filled in
    /// when the drill ends.
    /// </summary>
    public override void InitializeValues()
    {
        resultsGeneral.hits = 0;
        resultsGeneral.failures = 0;
        resultsGeneral.averageTime = 0;
        resultsGeneral.maxCombo = 0;
        resultsTests.totalAttempts = 0;
    }

    public override  void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);

        // Deserialize reads the same parts in the same order as they are written here.
        resultsGeneral.Serialize(fs);
        resultsTests.Serialize(fs);
    }

    public override  void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);

        resultsGeneral.Deserialize(fs);
        resultsTests.Deserialize(fs);
    }

    public override void CalculateScore()
    {
        // The score is the average reaction time in milliseconds, truncated to an int.
        score = (int)resultsGeneral.averageTime;  
    }

    public override StatisticsLists GetStatisticsList()
    {
        List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>> genericList = new List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>>();
        List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>> radarList =new List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>>();

        resultsGeneral.ToStatistics(ref genericList, ref radarList);
        // The test results add entries only to the generic list. The general results fill both
        // lists.
        resultsTests.ToStatistics(ref genericList);

        return new StatisticsLists(genericList, radarList);
    }
}
