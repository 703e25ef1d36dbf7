/*
 * Runs a lane drill in which the player's champion must avoid enemy abilities while taking last
 * hits on minion waves. Properties come from a normal or a survival asset. Both set champion
 * damage, the idle limit and the wave spawners, and survival also sets a lives-based end and
 * mistake feedback. Each frame the state handlers move from start to training to end, and training
 * runs the idle check that kills an inactive champion and revives it after a countdown. Champion
 * events and the ally spawner's last-hit delegate feed OnActorLastHit and AddSkillHit, which
 * update the HUD and the shared result data read at the end.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static LanePathUtils;

public class DodgeLastHitManager : MobaTrainingParent
{
    /// <summary>
    /// Drives the inactivity timer: it is played with the idle seconds, paused while a popup is
    /// open, and when it reads zero the champion is killed.
    /// </summary>
    [SerializeField]
    private IdleCounter _idleCounter;

    private WaveController _waveController;
    /// <summary>
    /// Seconds of inactivity allowed, built from a single value in normal mode and from the three
    /// progression fields in survival.
    /// </summary>
    private FloatProgression _idleCounterSeconds;
    /// <summary>
    /// Spawn pose computed once in InitializeSpawners and reapplied by RepositionChampion at Start
    /// and at each training start.
    /// </summary>
    private Vector3 _championInitPosition;
    private Vector3 _championInitEuler;
    /// <summary>
    /// Percent of the champion's own attack damage kept at spawn, taken from championDamage of the
    /// loaded asset.
    /// </summary>
    private int attackDamagePercentage;
    private ResultDodgeLastHit _resultData = new ResultDodgeLastHit();
    protected override void Awake()
    {
        base.Awake();
        // The WaveController must sit on the same GameObject, because the property setters,
        // obstacle setup and state handlers all use it.
        _waveController=GetComponent<WaveController>();
    }
    protected override void Start()
    {
        base.Start();
        RepositionChampion();
    }

    protected override void InitializeResultData()
    {
        TrainingConfigData currentTrainingData = TrainingConfig.GetCurrentTrainingData();

        _resultData.trainingTitle = new TrainingTitle(currentTrainingData.trainingTitle);
        _resultData.level = currentTrainingData.level;
        _resultData.SaveChampionData(currentTrainingData.championSO);
        _resultData.InitializeValues();
    }
    #region Properties

    protected override void LoadTrainingProperties()
    {
        var args = TrainingConfig.GetCurrentTrainingData().args;
        // A chronometer counts up. UpdateStartState starts it with int.MaxValue, and
        // TrainingEndHandler decides when the drill ends.
        _timer = gameObject.AddComponent<ChronometerTimer>();
        base.LoadTrainingProperties();
    }

    protected override void SetTrainingProperties(TrainingParentSO trainingParentSo)
    {
        var dodgeLastHitSo = (DodgeLastHitSO)trainingParentSo;
        _trainingDuration = dodgeLastHitSo.trainingDefinition.trainingDuration;
        attackDamagePercentage = dodgeLastHitSo.championDamage;
        _idleCounterSeconds = new FloatProgression(dodgeLastHitSo.idleCounterDefinition.stopSeconds);
        // In normal mode the drill ends through the wave controller's counter, not through the
        // clock.
        TrainingEndHandler = new CounterTrainingEndHandler(_waveController.Counter, this);
        InitializeSpawners(dodgeLastHitSo.minionWaveDefinition);
    }

    protected override void SetSurvivalProperties(TrainingParentSO trainingParentSo)
    {
        var dodgeLastHitSo = (DodgeLastHitSurvivalSO)trainingParentSo;
        // Survival has no set duration and ends through the lives handler.
        _trainingDuration = int.MaxValue;
        attackDamagePercentage = dodgeLastHitSo.championDamage;
        _idleCounterSeconds = new FloatProgression(dodgeLastHitSo.idleCounterDefinition.stopSeconds.initialValue,
            dodgeLastHitSo.idleCounterDefinition.stopSeconds.progressionValue,
            dodgeLastHitSo.idleCounterDefinition.stopSeconds.progressionCycle);
        TrainingEndHandler = new LivesTrainingEndHandler(dodgeLastHitSo.trainingDefinition.lives, this);
        // In survival each mistake fans out to the life text, a red screen edge, a sound and the
        // player's health display.
        MistakeHandler = new MistakeHandler(this);
        MistakeHandler.AddResponse(new LifeHudTextResponse(_hudController, TrainingEndHandler as LivesTrainingEndHandler));
        MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse(0.64f));
        MistakeHandler.AddResponse(new AudioResponse(1));
        MistakeHandler.AddResponse(new PlayerHealthPointsResponse(TrainingEndHandler as LivesTrainingEndHandler));
        InitializeSpawners(dodgeLastHitSo.minionWaveDefinition);
    }

    private void InitializeSpawners(MinionWaveBaseDefinition waveDefinition)
    {
       
        // The second argument tells the controller whether the player is on the blue side.
        _waveController.SetProperties(waveDefinition,_side == MapSide.Blue , _lane, false, null);
        // Last hits reported by the ally spawner also go through OnActorLastHit, where any
        // attacker other than the champion counts as a mistake.
        _waveController.AllySpawner.VoidAttackResultDelegate = OnActorLastHit;
        var lanePath = GetPathCompleteTerrain(_lane);
        // The path is narrowed to the range around the lane centre, then reversed for red so its
        // indices run from the red end. The champion starts at lanePath[2].
        lanePath = GetPathRangeArroundCenter(lanePath, 10);
        if (_side == MapSide.Red)
            lanePath = lanePath.Reverse().ToArray();
        GetInitialPositionAndRotation(ref _championInitPosition,ref _championInitEuler,lanePath[2], _side ,_lane);

    }
    protected override void InitializeObstacles()
    {
        // Places one obstacle for the lane itself, then one 9 units behind each spawner (against
        // its forward vector), each facing along the lane for its own side.
        MobaMapObstaclesManager.InstantiateObstacle(_lane,MapSide.None);
        var allySpawnerPosFwd = _waveController.AllySpawner.transform.position - _waveController.AllySpawner.transform.forward * 9;
        var allyRotation = Quaternion.LookRotation(GetLaneDirection(_lane, _side));
        MobaMapObstaclesManager.InstantiateObstacle("Obstacle",allySpawnerPosFwd,allyRotation);
        var enemySpawnerPosFwd = _waveController.EnemySpawner.transform.position - _waveController.EnemySpawner.transform.forward * 9;
        var enemyRotation = Quaternion.LookRotation(GetLaneDirection(_lane, _side.Opposite()));
        MobaMapObstaclesManager.InstantiateObstacle("Obstacle",enemySpawnerPosFwd,enemyRotation);
    }
    #endregion


    #region HUD

    protected override void InitializeHUD()
    {

        // Only errors and dodges are shown, and both start at zero.
        _hudController.SetParameters(ScoreType.Error | ScoreType.Dodges);
        _hudController.SetTimer(_timer);
        _hudController.UpdateParameter(ScoreType.Dodges, "0");
        _hudController.UpdateParameter(ScoreType.Error, "0");
        _hudController.SetChampionPlayer();
    }

    #endregion

    #region Champion

    protected override void InstantiateChampion()
    {
        base.InstantiateChampion();
        // Scales base damage to the asset's percentage. For example, 60 damage with championDamage
        // 50 gives 60 * 50 / 100 = 30.
        _championPlayer.SetBaseAttackDamage(_championPlayer.GetAttackDamage() * attackDamagePercentage / 100);
        
        // Health restoration is added only outside survival mode.
        if(!EasingUtil.IsSurvival(TrainingConfig.GetCurrentTrainingData().trainingTitle.trainingKey))
            _championPlayer.gameObject.AddComponent<RestoreHealthModifier>();
        
        // All abilities are disabled, and the only change made afterwards is Flash's cooldown, set
        // to 15 seconds.
        _championPlayer.SpellCasterManager.DisableAllAbilities();
        _championPlayer.SpellCasterManager.GetSummonerSpell(SpellType.Flash).
            CasteableData.coolDown = 15f;
        
        // Last hits, death and incoming abilities each feed the scoring callbacks. Death and
        // incoming abilities count as mistakes.
        _championPlayer.ActorLastHitEvent += OnActorLastHit;
        _championPlayer.OnActorDead += TriggerMistakeEvent;
        _championPlayer.OnActorReceivedAbility += AddSkillHit;
    }

    private void RepositionChampion()
    {
        _championPlayer.RePosition(_championInitPosition, _championInitEuler);
        CameraController.ResetCameraPosition();
    }
    #endregion

    #region Update_States

    protected override void UpdateStartState()
    {
        ProgressionTimer.StartProgression();
        // The champion is moved and reset before input is enabled, so each run starts from the
        // same pose.
        RepositionChampion();
        _championPlayer.ResetChampion();
        EnableChampionInput();
        _waveController.StartWaves(_trainingDuration);
        // In normal mode the counter handler is rebuilt after StartWaves. Survival keeps the lives
        // handler created with its properties.
        if (!(TrainingEndHandler is LivesTrainingEndHandler))
            TrainingEndHandler = new CounterTrainingEndHandler(_waveController.Counter, this);
        _timer.StartTimer(int.MaxValue);
        _idleCounter.Play(_idleCounterSeconds);
        cvv = TrainingState.Training;
        OnTrainingStart?.Invoke();
    }

    protected override void UpdateTrainingState()
    {
        // The idle check runs only when no popup is open. When one is open the idle counter is
        // paused, and the flag passed says whether that popup is the settings one.
        if (PopupsManager.instance.currentPopup == null)
            UpdateIdleCheck();
        else
            _idleCounter.Pause(PopupsManager.instance.currentPopup is SettingsPopUp);

        // The end check runs every frame, whether or not a popup is open.
        if (TrainingEndHandler.CheckFinalTraining())
            cvv = TrainingState.End;
    }

    protected override void UpdateEndState()
    {
        cvv = TrainingState.None;
        // Disabling the component stops Unity from calling its Update, so the state handlers do
        // not run again.
        this.enabled = false;
        _championPlayer.ToIdle();
        DisableChampionInput();
        _idleCounter.Stop();
        _hudController.StopCountdown();
        _hudController.HideActorInfo();
        _waveController.Stop();
        allies.Clear();
        enemies.Clear();
        _timer.StopTimer();
        // Per-minion last-hit data is taken from the enemy spawner before SetResults receives the
        // result object.
        _resultData.resultsLasthit.lastHitMinionDatas = _waveController.EnemySpawner.GetDeadMinionsByAttack();
        SetResults(_resultData);
    }

    /// <summary>
    /// Uses the countdown text's visibility as a step marker. On the first dead frame it shows a
    /// 5-second countdown and stops the idle counter. On later frames it waits for the countdown to
    /// reach zero, then revives the champion, restarts the idle counter and hides the countdown. A
    /// living champion is killed when the idle counter reads exactly 0.
    /// </summary>
    private void UpdateIdleCheck()
    {
        if (_championPlayer.GetState() == ActorStates.Dead)
        {
            if (_hudController.countdownText.gameObject.activeSelf)
            {
                if (_hudController.GetCurrentCountdownSeconds() <= 0)
                {
                    _championPlayer.Revive();
                    _idleCounter.Play(_idleCounterSeconds);
                    _hudController.StopCountdown();
                }
            }
            else
            {
                _hudController.ShowCountdown(5);
                _idleCounter.Stop();
            }
        }
        else if (_idleCounter.GetSeconds() == 0f)
            _championPlayer.ToDie();
    }

    #endregion


    #region Callbacks

    /// <summary>
    /// Increments the dodge count and mirrors it on the HUD.
    /// </summary>
    private void AddDodgedSkill()
    {
        _resultData.resultsDodge.abilitiesDodged++;
        _hudController.UpdateParameter(ScoreType.Dodges,
            _resultData.resultsDodge.abilitiesDodged.ToString());
    }
    
    /// <summary>
    /// Each received ability counts as one mistake and one error on the HUD. The effect list is not
    /// read.
    /// </summary>
    private void AddSkillHit(List<IEffect> effect)
    {
        TriggerMistakeEvent();
        _resultData.resultsDodge.abilitiesReceived++;
        _hudController.UpdateParameter(ScoreType.Error,
            _resultData.resultsDodge.abilitiesReceived.ToString());
    }
    
    /// <summary>
    /// A last hit is a success only when the attacker key name matches the player's champion. Any
    /// other last hit, including one by an ally minion, is a mistake.
    /// </summary>
    private void OnActorLastHit(AttackResult attackResult)
    {
        if (attackResult.attackerName == _championPlayer.GetKeyName())
            OnTrainingMechanicSuccess?.Invoke();
        else
            TriggerMistakeEvent();
    }
    #endregion
}
