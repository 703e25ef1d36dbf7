/*
 * Runs the spacing warm-up, where the player must keep their sphere between a minimum and maximum
 * distance from a moving enemy. SetTrainingProperties sets up a timed run with a countdown timer.
 * SetSurvivalProperties sets up a lives-based run with a chronometer. Each one configures the
 * enemy, the player, the end handler and the mistake responses. Start places the enemy at a random
 * angle on the middle of the ring. The start state waits for the countdown and then enables the
 * circles, input and enemy movement. The training state counts a failure each time the player
 * leaves the ring and adds up time spent inside it. The end state stores the results and stops the
 * timer.
 */
using UnityEngine;
using UnityEngine.Serialization;

[RequireComponent(typeof(DisplayResultsTrainingHandle))]
public class SpacingWarmUpManager : WarmupTrainingParent
{
    /// <summary>
    /// These are angles in degrees. They are passed to the integer Random.Range overload, so
    /// results are whole degrees with the maximum excluded.
    /// </summary>
    private const int RED_MINOR_ANGLE = 160;
    private const int RED_MAX_ANGLE = 300;
    private const int BLUE_MINOR_ANGLE = -20;
    private const int BLUE_MAX_ANGLE = 125;
    [SerializeField]
    private PlayerSphereWarmupMovement _player;
    //We use this to color the player when he is on failure position
    [SerializeField,FormerlySerializedAs("_playerSprite")]
    private SpriteRenderer _playerSpriteRenderer;
    [SerializeField]
    private SpacingWarmUpEnemyMovement _spacingWarmUpEnemy;
    [SerializeField]
    private SpacingWarmUpEnemyCircles _enemyCircles;
    /// <summary>
    /// Starting as failed means the first in-range frame switches to success without counting a
    /// mistake. Only an in-to-out transition counts one.
    /// </summary>
    private bool _isPlayerOnFailure = true;
    private MapSide _side;
    private ResultsSpacingWarmup _resultData = new ResultsSpacingWarmup();

    protected override void Awake()
    {
        base.Awake();
        TrainingConfigData trainingConfigData = TrainingConfig.GetCurrentTrainingData();
        this._side = trainingConfigData.GetSide();
    }

    protected override void Start()
    {
        base.Start();
        RepositionEnemy();
    }

    protected override void SetTrainingProperties(TrainingParentSO trainingParentSo)
    {
        SpacingWarmUpSO trainingSO = trainingParentSo as SpacingWarmUpSO;

        // In the timed mode, the training length comes from the training definition.
        this._trainingDuration = trainingSO.trainingDefinition.trainingDuration;
        //Passing the transform of the player so that way the  entity properties can calculate with his X/Y axis the angle and position of the circles
        var entityProperties = new EnemySphereSpacingWarmUpEntityProperties(new FloatLogaritmic(trainingSO.enemyDefinition.enemyVelocity),
            new FloatLogaritmic(trainingSO.enemyDefinition.timeToChangeDirection),
            new FloatLogaritmic(trainingSO.enemyDefinition.minDistanceFromPlayer),
            new FloatLogaritmic(trainingSO.enemyDefinition.maxDistanceFromPlayer),
            trainingSO.enemyDefinition.distancePercentageToShowCircles,
            this._player.transform);
        // Hands the distances, speed and interval to the enemy GameObject along with the player's
        // transform.
        entityProperties.SetEntityProperties(this._spacingWarmUpEnemy.gameObject);

        this._player.Initialize(new FloatLogaritmic(trainingSO.playerDefinition.movementSpeed));
        // Input stays off until UpdateStartState sees the countdown reach zero.
        this._player.DisableInput();

        this._timer = this.gameObject.AddComponent<CountdownTimer>();
        this.TrainingEndHandler = new TimerTrainingEndHandler(this._timer, this);
        this.MistakeHandler = new MistakeHandler(this);
        this.MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse());
        this.MistakeHandler.AddResponse(new AudioResponse(1));
    }

    protected override void SetSurvivalProperties(TrainingParentSO trainingParentSo)
    {
        SpacingWarmUpSurvivalSO trainingSO = trainingParentSo as SpacingWarmUpSurvivalSO;

        // int.MaxValue keeps the timer from ever ending a survival run, so only the lives handler
        // can end it.
        this._trainingDuration = int.MaxValue;
        //Passing the transform of the player so that way the  entity properties can calculate with his X/Y axis the angle and position of the circles
        var entityProperties = new EnemySphereSpacingWarmUpEntityProperties(
            trainingSO.enemyDefinition.enemyVelocity,
            trainingSO.enemyDefinition.intervalTime,
            trainingSO.enemyDefinition.minDistanceFromPlayer,
            trainingSO.enemyDefinition.maxDistanceFromPlayer,
            trainingSO.enemyDefinition.distancePercentageToShowCircles,
            this._player.transform);
        entityProperties.SetEntityProperties(this._spacingWarmUpEnemy.gameObject);

        this._player.Initialize(new FloatLogaritmic(trainingSO.playerDefinition.movementSpeed));
        this._player.DisableInput();

        this._timer = this.gameObject.AddComponent<ChronometerTimer>();
        this.TrainingEndHandler = new LivesTrainingEndHandler(trainingSO.trainingDefinition.lives, this);
        this.MistakeHandler = new MistakeHandler(this);
        // The cast holds because TrainingEndHandler was set to a LivesTrainingEndHandler just
        // above.
        this.MistakeHandler.AddResponse(new LifeHudTextResponse(this._hudController,(LivesTrainingEndHandler) this.TrainingEndHandler));
        this.MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse());
        this.MistakeHandler.AddResponse(new AudioResponse(1));
    }

    protected override void UpdateStartState()
    {
        _hudController.ShowCountdown(3, 1.5f, false);
        ProgressionTimer.StartProgression();
        this._timer.StartTimer(_trainingDuration);
        // Once the countdown reaches zero, this block switches the state to Training, so it runs
        // only once.
        if (this._hudController.GetCurrentCountdownSeconds() <= 0)
        {
            this._enemyCircles.SetEnabled();
            this._hudController.StopCountdown();
            this._player.EnableInput();
            this._spacingWarmUpEnemy.EnableMovement();
            this.cvv = TrainingState.Training;
            OnTrainingStart?.Invoke();
        }
    }

    protected override void UpdateTrainingState()
    {
        // The state is flagged End, but the distance and success time still update this frame.
        if (this.TrainingEndHandler.CheckFinalTraining())
        {
            this.cvv = TrainingState.End;
        }

        CheckDistanceEnemyFromPlayer();
        UpdateSuccessTimer();
    }

    protected override void UpdateEndState()
    {
        this.cvv = TrainingState.None;
        // Disabling the component stops later Update calls. The results are recorded before the
        // timer stops.
        this.enabled = false;
        SetResults(this._resultData);
        this._player.enabled = false;
        this._timer.StopTimer();
    }

    private void RepositionEnemy()
    {
        float randomAngleDegree = GetAngleBasedOnSide();
        float randomAngleRadian = randomAngleDegree * Mathf.Deg2Rad;
        Vector2 directionToFaceEnemy = new Vector2(Mathf.Cos(randomAngleRadian), Mathf.Sin(randomAngleRadian));
        // The enemy is placed at the midpoint of the ring so the run starts in range. With min 2
        // and max 5, that is 3.5 units from the player.
        Vector2 position = new Vector2(_player.transform.position.x, _player.transform.position.y) + (directionToFaceEnemy*((_enemyCircles.GetMinDistanceFromPlayer() + _enemyCircles.GetMaxDistanceFromPlayer()) / 2));
        Vector3 newEnemyPosition = new Vector3(position.x, position.y, 0);
        this._spacingWarmUpEnemy.transform.position = newEnemyPosition;
    }

    //Calculate the angles from what side the player is at, for red we give angle from 160 to 300, for blue we give angle from -20 to 125
    private float GetAngleBasedOnSide()
    {
        if (this._side == MapSide.Red)
        {
            return Random.Range(RED_MINOR_ANGLE, RED_MAX_ANGLE);
        }
        return Random.Range(BLUE_MINOR_ANGLE, BLUE_MAX_ANGLE);
    }

    private bool IsPlayerInValidRange()
    {
        // Vector2.Distance ignores z. Distances exactly equal to the minimum or maximum count as
        // valid.
        float distanceToEnemy = Vector2.Distance(this._spacingWarmUpEnemy.transform.position,this._player.transform.position);
        if(distanceToEnemy < _enemyCircles.GetMinDistanceFromPlayer() || distanceToEnemy > _enemyCircles.GetMaxDistanceFromPlayer())
        {
            return false;
        }
        return true;
    }

    private void SetPlayerOnFailure()
    {
        this._isPlayerOnFailure = true;
        this._playerSpriteRenderer.color = Color.red;
        AddFailure();
    }

    private void SetPlayerOnSuccess()
    {
        this._isPlayerOnFailure = false;
        this._playerSpriteRenderer.color = Color.white;
    }

    /// <summary>
    /// Acts only on changes of state, so staying out of range for many frames counts as a single
    /// failure.
    /// </summary>
    public void CheckDistanceEnemyFromPlayer()
    {
        if (!IsPlayerInValidRange())
        {
            if (!_isPlayerOnFailure)
            {
                SetPlayerOnFailure();
            }
        }
        else
        {
            if (_isPlayerOnFailure)
            {
                SetPlayerOnSuccess();
            }
        }
    }

    private void UpdateSuccessTimer()
    {
        if(!_isPlayerOnFailure)
        {
            // Time is added per frame using Time.deltaTime, so it follows the time scale, and the
            // HUD shows it with two decimals.
            _resultData.spacingResults.successTime += Time.deltaTime;
            _hudController.UpdateParameter(ScoreType.MS, _resultData.spacingResults.successTime.ToString("F2"));
        }
    }

    public void AddFailure()
    {
        this._resultData.spacingResults.failures++;
        _hudController.UpdateParameter(ScoreType.Error, _resultData.spacingResults.failures.ToString());
        TriggerMistakeEvent();
    }

    protected override void InitializeHUD()
    {
        _hudController.SetParameters(ScoreType.Error | ScoreType.MS);
        _hudController.SetTimer(_timer);
    }

    protected override void InitializeResultData()
    {
        var trainingConfigData = TrainingConfig.GetCurrentTrainingData();

        _resultData.trainingTitle = new TrainingTitle(trainingConfigData.trainingTitle);
        _resultData.level = trainingConfigData.level;
        // Zeroing the values here makes them non-negative, so SpacingResults will serialize them.
        _resultData.InitializeValues();
    }

    public override void ResumeTraining()
    {
        base.ResumeTraining();
        // Input is re-enabled only after the countdown and during training, so resuming during the
        // countdown leaves the player still.
        Time.timeScale = 1;
        if (this._hudController.GetCurrentCountdownSeconds() <= 0 && cvv == TrainingState.Training)
        {
            this._player.EnableInput();
        }
    }
}
