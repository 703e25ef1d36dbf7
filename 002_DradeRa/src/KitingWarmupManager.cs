/*
 * Runs one kiting warm-up round as a state machine driven by `cvv`: Start begins the timer and
 * switches to Training, Training polls for shots until the end handler reports the finish, and End
 * tears down targets and hands `_resultData` to `SetResults`. Setup happens through
 * `SetTrainingProperties` (timed mode) or `SetSurvivalProperties` (lives mode). Each configures
 * the spawner, the central player orb, the end handler and the mistake responses. `AddSuccess` for
 * a click target restarts the orb, spawns a new enemy through `KitingWarmupSpawner`, and stamps
 * the start time. `CheckForHits` then scores the player's attack as a hit or a failure, and
 * `AddHit` turns the elapsed time into a running average reaction time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class KitingWarmupManager : WarmupTrainingParent, ITargetSolver
    {

        public MousePrecisionHit mouseHit;
        
        /// <summary>
        /// Distance band passed to the spawner on each spawn. It is read through `GetValue` so the
        /// value can differ per call.
        /// </summary>
        private FloatLogaritmic _minDistance;
        private FloatLogaritmic _maxDistance;
        /// <summary>
        /// Lifetime handed to `PlayerOrb.RestartOrb` on every hit, miss, or enemy expiry.
        /// </summary>
        private FloatLogaritmic _centrarOrbLifeTime;

        public KitingWarmupCentralOrb PlayerOrb;
        public List<KitingWarmupTarget> Enemies;
        public KitingWarmupSpawner _spawner;

        /// <summary>
        /// Shared by the HUD updates, `AddHit`, and `AddFailure`, and handed to `SetResults` when
        /// the round ends.
        /// </summary>
        public KitingWarmupResultData _resultData = new KitingWarmupResultData();

        public GameObject attackRangeImage;

        /// <summary>
        /// Seconds passed to the red miss marker's `OnHit`.
        /// </summary>
        private float _afterHitDelay = 1.5f;

        private ScreenEdgeDamageFeedbackController _screenEdge;
        
        /// <summary>
        /// `_clickCount` counts hits only, and `_totalTimeAvg` sums their reaction times in
        /// milliseconds, so their quotient is the average shown on the HUD.
        /// </summary>
        private int _clickCount;
        private int _timeAvg;
        private int _totalTimeAvg;
        /// <summary>
        /// `DTstart` is set when a new enemy spawns in `AddSuccess`, and `DTend` when it is hit, so
        /// each reaction time spans spawn to kill.
        /// </summary>
        private DateTime DTstart;
        private DateTime DTend;

        /// <summary>
        /// Set by the attack-move key and cleared by the next shot, so a select click only counts
        /// as an attack after that key was pressed.
        /// </summary>
        private bool isAttacking;

        #region Initialization Methods

        protected override void InitializeResultData()
        {
            TrainingConfigData currentTrainingConfigData = TrainingConfig.GetCurrentTrainingData();
            _resultData.trainingTitle = new TrainingTitle(currentTrainingConfigData.trainingTitle);
            _resultData.level = currentTrainingConfigData.level;
            _resultData.InitializeValues();
        }

        protected override void Awake()
        {
            base.Awake();
            _screenEdge = FindObjectOfType<ScreenEdgeDamageFeedbackController>();
        }

        #endregion

        #region Update State Methods
        
        protected override void UpdateStartState()
        {
            // Starts the progression clock and the round timer before moving to Training, so the
            // end handler has a running timer to check.
            ProgressionTimer.StartProgression();
            _timer.StartTimer(_trainingDuration);
            OnTrainingStart?.Invoke();
            cvv = TrainingState.Training;
        }
        
        protected override void UpdateTrainingState()
        {
            if (TrainingEndHandler.CheckFinalTraining())
                cvv = TrainingState.End;

            // Shots are ignored while any popup is open.
            if(PopupsManager.instance.currentPopup == null)
                CheckForHits();
        }
        
        protected override void UpdateEndState()
        {
            DeleteAliveTargets();
            cvv = TrainingState.None;
            // Disabling the component stops further state updates after this final pass.
            enabled = false;
            Destroy(PlayerOrb.gameObject);
            DeleteAliveTargets();

            _timer.StopTimer();
            SetResults(_resultData);
        }
        
        #endregion

        protected override void InitializeHUD()
        {
            _hudController.SetParameters(ScoreType.Hit | ScoreType.Error | ScoreType.MS);
            _hudController.UpdateParameter(ScoreType.Hit, _resultData.resultsGeneral.hits.ToString());
            _hudController.UpdateParameter(ScoreType.Error, _resultData.resultsGeneral.failures.ToString());
            _hudController.UpdateParameter(ScoreType.MS,
                string.Format("{0} ms", _resultData.resultsGeneral.averageTime));
            _hudController.SetTimer(_timer);
        }

        protected override void SetTrainingProperties(TrainingParentSO trainingParentSo)
        {
            // The cast assumes the caller passes a `KitingWarmUpSO`. Its raw values are wrapped in
            // `FloatLogaritmic`, whereas survival mode reads `FloatLogaritmic` fields directly.
            KitingWarmUpSO kitingWarmUpSO = trainingParentSo as KitingWarmUpSO;
            _trainingDuration = kitingWarmUpSO.trainingDefinition.trainingDuration;

            _timer = gameObject.AddComponent<CountdownTimer>();
            _spawner.Initialize(this, new FloatLogaritmic(kitingWarmUpSO.speed),
                new FloatLogaritmic(kitingWarmUpSO.orbSize),
                new FloatLogaritmic(kitingWarmUpSO.warmUpClickSpawnDefinition.lifetime),
                KeyAction.evtPlayerSelectClick,
                KeyAction.evtPlayerAttackMove);

            _minDistance = new FloatLogaritmic(kitingWarmUpSO.minDistance);
            _maxDistance = new FloatLogaritmic(kitingWarmUpSO.maxDistance);
            _centrarOrbLifeTime = new FloatLogaritmic(kitingWarmUpSO.centralOrblifeTime);
            PlayerOrb.InitializeTarget(this, kitingWarmUpSO.centralOrblifeTime, KeyAction.evtPlayerMoveClick);

            // Timed mode ends on the countdown timer, and its only mistake feedback is the red
            // screen edge.
            TrainingEndHandler = new TimerTrainingEndHandler(_timer, this);

            MistakeHandler = new MistakeHandler(this);
            MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse(.04f));
        }

        protected override void SetSurvivalProperties(TrainingParentSO trainingParentSo)
        {
            KitingWarmUpSOSurvival kitingWarmUpSOSurvival = trainingParentSo as KitingWarmUpSOSurvival;
            // Survival has no time limit: a chronometer counts up, and the round ends when the
            // lives run out.
            _trainingDuration = int.MaxValue;

            _timer = gameObject.AddComponent<ChronometerTimer>();
            _spawner.Initialize(this, kitingWarmUpSOSurvival.speed, kitingWarmUpSOSurvival.orbSize,
                kitingWarmUpSOSurvival.warmUpClickSpawnDefinition.lifetime, KeyAction.evtPlayerSelectClick,
                KeyAction.evtPlayerAttackMove);

            _minDistance = kitingWarmUpSOSurvival.minDistance;
            _maxDistance = kitingWarmUpSOSurvival.maxDistance;
            _centrarOrbLifeTime = kitingWarmUpSOSurvival.centralOrblifeTime;
            PlayerOrb.InitializeTarget(this, kitingWarmUpSOSurvival.centralOrblifeTime.GetValue(), KeyAction.evtPlayerMoveClick);

            TrainingEndHandler = new LivesTrainingEndHandler(kitingWarmUpSOSurvival.trainingDefinition.lives, this);

            MistakeHandler = new MistakeHandler(this);
            // Survival adds a HUD response tied to the lives handler, so each mistake also updates
            // the lives display.
            MistakeHandler.AddResponse(new LifeHudTextResponse(_hudController, TrainingEndHandler as LivesTrainingEndHandler));
            MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse(.04f));
        }


        /// <summary>
        /// Records a miss: it bumps the failure count, plays the miss sound, refreshes the error
        /// HUD, flashes the screen edge, and raises the mistake event that drives the handler's
        /// responses.
        /// </summary>
        public void AddFailure()
        {
        
            _resultData.resultsGeneral.failures++;
            AudioManager.instance.PlayEffectUp(1);
            _hudController.UpdateParameter(ScoreType.Error, _resultData.resultsGeneral.failures.ToString());
            _screenEdge.Display();
            TriggerMistakeEvent();
        
            
        }

        public void AddHit()
        {

            DTend = DateTime.Now;

            _clickCount++;
            // Reaction time in whole milliseconds since the enemy spawned. Integer division
            // truncates the average; for example, hits of 310, 295 and 300 ms give 905 / 3 = 301
            // ms.
            _totalTimeAvg += Convert.ToInt32((DTend - DTstart).TotalMilliseconds);
            _timeAvg = _totalTimeAvg / _clickCount;
            _resultData.resultsGeneral.averageTime = _timeAvg;

            _resultData.resultsGeneral.hits++;
            _hudController.UpdateParameter(ScoreType.MS, string.Format("{0} ms", _resultData.resultsGeneral.averageTime));
            _hudController.UpdateParameter(ScoreType.Hit, _resultData.resultsGeneral.hits.ToString());

        }

        /// <summary>
        /// Calls `ToDestroy` on every tracked enemy and then empties the list, so no stale
        /// references remain for the next spawn.
        /// </summary>
        private void DeleteAliveTargets()
        {
            for (int i = 0; i < Enemies.Count; i++)
            {
                Enemies[i].ToDestroy();
            }

            Enemies.Clear();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            AudioManager.instance.StopMusic();
        }

        /// <summary>
        /// The attack-move key arms an attack and shows the range image. A select click while
        /// armed, or any attack key, then fires a shot at the cursor. Hitting an enemy scores a hit
        /// and clicking empty space scores a miss. Hitting the player-tagged orb with the move key
        /// forwards the click to it. Any other collider scores nothing.
        /// </summary>
        private void CheckForHits()
        {
            if (Input.anyKeyDown)
            {
                if (InputManager.GetKeyDown(KeyAction.evtPlayerAttackMove))
                {
                    isAttacking = true;
                    attackRangeImage.SetActive(true);
                    CursorController.instance.SetCursor(CursorSprite.MoveAttack);
                }

                if ((InputManager.GetKeyDown(KeyAction.evtPlayerSelectClick) && isAttacking == true) || InputManager.IsAnyAttackKeyDown())
                {
                    isAttacking = false;
                    
                    Vector3 mousePosition = Camera.main.ScreenToWorldPoint(CursorController.instance.GetMousePosition());

                    Vector3 positionHitscan = mousePosition;
                   
                    // A zero-direction 2D raycast acts as a point test: it returns whatever
                    // collider lies under the cursor's world position.
                    RaycastHit2D hit = Physics2D.Raycast(new Vector2(positionHitscan.x, positionHitscan.y), Vector2.zero);

                    // Converts pixel coordinates to 0–1 viewport coordinates for placing the miss
                    // marker. For example, x = 960 on a 1920-wide screen gives 0.5. z = 1 puts the
                    // marker one unit in front of the camera.
                    positionHitscan.x = Mathf.InverseLerp(0, Screen.width, CursorController.instance.GetMousePosition().x);
                    positionHitscan.y = Mathf.InverseLerp(0, Screen.height, CursorController.instance.GetMousePosition().y);
                    positionHitscan.z = 1f;

                    if (hit.collider != null)
                    {
                        if (hit.transform.gameObject.GetComponent<KitingWarmupTarget>())
                        {
                            KitingWarmupTarget warmUpClickTarget = hit.transform.gameObject.GetComponent<KitingWarmupTarget>();
                            if(warmUpClickTarget == null)
                                return;
                            // The range image is still active here only if the shot came through
                            // the attack-move path. Otherwise a direct attack key must be down for
                            // the hit to count.
                            if (attackRangeImage.activeSelf || InputManager.IsAnyAttackKeyDown())
                            {
                                // Clearing all enemies before counting the hit leaves the field
                                // empty until the orb's next success spawns a new one.
                                DeleteAliveTargets();
                                AddHit();
                                PlayerOrb.RestartOrb(_centrarOrbLifeTime.GetValue());
                                AudioManager.instance.PlayEffectUp(0);
                                warmUpClickTarget.SpawnGold(21, warmUpClickTarget.transform.position);
                            }

                        }
                        else if (hit.transform.gameObject.CompareTag("Player") && InputManager.GetKeyDown(KeyAction.evtPlayerMoveClick))
                        {
                            hit.transform.gameObject.GetComponent<BaseClickTarget>().OnClick((KeyAction.evtPlayerMoveClick));
                        }


                    }
                    else
                    {
                        // A miss on empty space leaves a red marker, resets the orb, clears the
                        // enemies and records a failure.
                        MousePrecisionHit newMouseHit = Instantiate(mouseHit,
                            Camera.main.ViewportToWorldPoint(positionHitscan), Quaternion.identity);
                        newMouseHit.SetColor(Color.red);
                        newMouseHit.OnHit(_afterHitDelay);
                        PlayerOrb.RestartOrb(_centrarOrbLifeTime.GetValue());
                        DeleteAliveTargets();
                        AddFailure();

                    }

                    // Every shot, hit or miss, disarms the attack and restores the default cursor.
                    attackRangeImage.SetActive(false);
                    CursorController.instance.SetCursor(CursorSprite.Default);

                }

            }
        }
        /// <summary>
        /// Called by an enemy that faded out. It only resets the orb, because that enemy already
        /// recorded its own failure.
        /// </summary>
        internal void EnemyDeath()
        {
            PlayerOrb.RestartOrb(_centrarOrbLifeTime.GetValue());
            
        }

        public void CentralOrbDeath()
        {
            DeleteAliveTargets();
            // Flips the orb's active state rather than always hiding it, after clearing the
            // enemies.
            PlayerOrb.gameObject.SetActive(!PlayerOrb.gameObject.activeSelf);
        }

        /// <summary>
        /// Only click-type successes drive the loop: restart the orb, spawn one enemy in the
        /// distance band, and start that enemy's reaction clock.
        /// </summary>
        public void AddSuccess(ETargetTypes targetType)
        {
            if (targetType == ETargetTypes.Click)
            {
                PlayerOrb.RestartOrb(_centrarOrbLifeTime.GetValue());
                _spawner.SpawnClickTargets(_minDistance.GetValue(), _maxDistance.GetValue());
                DTstart = System.DateTime.Now;
            }
        }

        /// <summary>
        /// Only click-type failures are counted; the failure type is not used.
        /// </summary>
        public void AddFailure(ETargetTypes targetType, EFailureType failureType)
        {
            if (targetType == ETargetTypes.Click)
            {
                AddFailure();
            }
        }

        public void RemoveTargetFromList(BaseTarget target)
        {
        }
    }
