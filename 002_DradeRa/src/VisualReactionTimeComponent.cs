/*
 * Runs the visual variant of the reaction test. Enemy images slide from their starting spots
 * toward the centre, and only an enemy shown with the first sprite is a target, to be answered
 * with an avatar spell key. A decoy that reaches the centre waits there just over half a second
 * and resets, and after a random pause another enemy starts. Launching a target restarts the
 * manager's timer through the startCounter flags. Any key press made while no popup is open ends
 * the round.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class VisualReactionTimeComponent : ReactionTimeComponent
{
    private const int MAX_ENEMY_COUNT = 4;
    /// <summary>
    /// Movement per second in the images' local units; Update scales it by the frame time.
    /// </summary>
    private const float _SPEED = 2500.0f;
    private const float _WAIT_TIME_CENTER_MAX = 0.5f;

    public enum State { Waiting, Run, Stop }

    readonly Vector3 _vectorZero = new Vector3(0.0f, 0.0f, 0.0f);

    private float _waitTime;
    private float _waitTimeCenter;
    private float _waitTimeMax;
    private int _randomEnemy;
    private int _randomColor;
    private int _counterEnemies;
    private Vector3[] _startingEnemiesPosition;
    public Sprite normalColor; //Intro enemy color
    public Sprite[] enemySprites; //Enemy Image
    public Image[] enemiesImages; // Enemy Image
    private KeyAction[] _keyMap;

    private State _state;

    public void Awake()
    {
        _keyMap = new KeyAction[2] { KeyAction.evtCastAvatarSpell1, KeyAction.evtCastAvatarSpell2 };
        int enemyImagesCount = enemiesImages.Length;
        _startingEnemiesPosition = new Vector3[enemyImagesCount];
        for (int i = 0; i < enemyImagesCount; ++i)
        {
            _startingEnemiesPosition[i] = enemiesImages[i].transform.localPosition;
        }
        _waitTimeMax = UnityEngine.Random.Range(2.0f, 3.0f);
    }

    public void Update()
    {
        if (_state == State.Run)
        {
            float step = _SPEED * Time.deltaTime;
            // MoveTowards stops exactly at the target, so the centre equality check in Waiting can
            // become true.
            enemiesImages[_randomEnemy].transform.localPosition = Vector3.MoveTowards(enemiesImages[_randomEnemy].transform.localPosition, _vectorZero, step);
        }
    }

    private void ResetEnemy()
    {
        enemiesImages[_randomEnemy].transform.localPosition = _startingEnemiesPosition[_randomEnemy];
        // Waiting checks for this neutral sprite to know the enemy is idle and that the pause
        // before the next run can be timed.
        enemiesImages[_randomEnemy].sprite = normalColor;
        _waitTime = 0.0f;
    }

    public void StartRun()
    {
        // After four decoys in a row, the next enemy is always the target.
        if (_counterEnemies == MAX_ENEMY_COUNT)
        {
            Debug.Log(">>> Force brown enemy"); // A llegado a cuatro enemigos seguidos. El 5 tiene que ser marron
            _randomColor = 0;
        }
        else
        {
            // The int range gives 0 to 3, so a target (0) comes up one time in four, and 1, 2 or 3
            // collapse to the decoy sprite index 1.
            _randomColor = UnityEngine.Random.Range(0, 4);
            if (_randomColor > 0)
            {
                _randomColor = 1;
            }
        }

        _randomEnemy = Random.Range(0, enemiesImages.Length);
        _waitTimeMax = UnityEngine.Random.Range(0.5f, 2.5f);
        enemiesImages[_randomEnemy].sprite = enemySprites[_randomColor];
        _state = State.Run;
    }

    public override string StartTraining(ResultData resultData)
    {
        resultData.trainingTitle = new TrainingTitle(TrainingKey.VISUAL_REACTION);
        return "TRAINING.REACTION_TIME.SPHERE_COLOR";
    }

    public override WaitingData Waiting()
    {
        WaitingData waitingData = new();

        if (InputManager.GetKeysDown(true).Count > 0
            && PopupsManager.instance.currentPopup == null)
        {
            waitingData.roundHasEnded = true;

            _counterEnemies = 0;
            _state = State.Stop;

            if (_randomColor == 0)
            {

                foreach (var key in _keyMap)
                {
                    if (InputManager.GetKeyDown(key))
                    {
                        waitingData.isSuccessful = true;
                        waitingData.changeSprite = true;
                    }
                }

                if (!waitingData.isSuccessful)
                {
                    waitingData.topLocalizationKey = "TRAINING.REACTION_TIME.WRONG_KEY";
                }
            }
            else
            {
                // Pressing while a decoy is shown fails with the wrong-color message, whatever the
                // key.
                waitingData.topLocalizationKey = "TRAINING.REACTION_TIME.WRONG_COLOR";
            }

            ResetEnemy();
        }
        else if (_randomColor > 0) //Green or Red ball
        {
            // A decoy that reached the centre adds to the streak only after waiting there longer
            // than 0.5 s.
            if (enemiesImages[_randomEnemy].transform.localPosition == _vectorZero)
            {
                _waitTimeCenter += Time.deltaTime;
                if (_waitTimeCenter > _WAIT_TIME_CENTER_MAX)
                {
                    _counterEnemies++;
                    _waitTimeCenter = 0.0f;
                    ResetEnemy();
                    _state = State.Stop;
                }
            }
            else if (InputManager.GetKeysDown(true).Count > 0 && PopupsManager.instance.currentPopup == null)
            {
                waitingData.isSuccessful = false;
                waitingData.roundHasEnded = true;
                _counterEnemies = 0;
                ResetEnemy();
                _state = State.Stop;
            }
            else if (enemiesImages[_randomEnemy].sprite == normalColor)
            {
                // Once the previous enemy is back to its idle look, the random pause runs out
                // before the next enemy is launched.
                _waitTime += Time.deltaTime;
                if (_waitTime > _waitTimeMax)
                {
                    StartRun();
                    // Launching a target tells the manager to restart its clock, so the reaction
                    // time runs from the target's appearance rather than from the first decoy.
                    waitingData.startCounter = (_randomColor == 0);
                }
            }
        }
        return waitingData;
    }

    public override ChangeData SetChange()
    {
        StartRun();
        // For a decoy the clock is not restarted here; Waiting restarts it later when it launches
        // a target.
        return new ChangeData
        {
            changeSprite = false,
            startCounter = (_randomColor == 0),
            topLocalizationKey = "TRAINING.REACTION_TIME.SPHERE_COLOR"
        };
    }

    public override void Initialize()
    {
    }
}
