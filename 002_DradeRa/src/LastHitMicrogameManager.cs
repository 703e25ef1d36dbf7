/*
 * Runs the last-hit minion training. The champion stands in a lane while minion waves spawn. Each
 * killing blow the champion lands counts as a success, while a last hit credited to another
 * attacker or the champion's death raises a mistake. Setup reads training or survival settings,
 * sets up the wave controller and the champion's start spot, and buffs the champion. The state
 * updates then go from start through training to end, and the end collects results from the enemy
 * spawner. When the idle counter reaches zero the champion dies, and a countdown later revives it.
 */
using System;
using UnityEngine;
using System.Linq;

public class LastHitMicrogameManager : MobaTrainingParent
{

    /// <summary>
    /// This is the range passed to GetPathRangeArroundCenter for the champion's stretch of lane;
    /// element 1 of that stretch becomes the start position.
    /// </summary>
    const int PLAYER_SPAWN_INDEX = 4;

    protected ResultLastHitMicrogame _resultData = new ResultLastHitMicrogame();


    protected WaveController _waveController;
    IdleCounter _idleCounter;

    protected Vector3 _championInitPosition;
    protected Vector3 _championInitEuler;

    /// <summary>
    /// Counts the champion's last hits for the HUD. It is reset in LoadTrainingProperties.
    /// </summary>
    protected int minionsKilled;

    protected IntLogaritmic _extraAttackDamage;
    protected FloatLogaritmic _extraAttackSpeedPercentage;


    protected FloatProgression _idleCounterSeconds;

    protected override void Awake()
    {
        base.Awake();
        // WaveController must sit on the same GameObject, since SetTrainingProperties and
        // InitializeSpawners use _waveController directly.
        _waveController = GetComponent<WaveController>();
        _idleCounter = FindObjectOfType<IdleCounter>();
    }

    protected override void Start()
    {
        base.Start();
        RepositionChampion();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        AudioManager.instance.StopMusic();
    }

    protected override void LoadTrainingProperties()
    {
        // The mode is given a counting-up chronometer; UpdateStartState starts it with
        // int.MaxValue as its limit.
        _timer = gameObject.AddComponent<ChronometerTimer>();
        minionsKilled = 0;
        base.LoadTrainingProperties();
    }

    protected override void SetTrainingProperties(TrainingParentSO trainingParentSo)
    {
        // Training mode wraps the raw definition values in IntLogaritmic/FloatLogaritmic and ends
        // through a handler bound to the wave counter. A non-LastHitMicrogameSO asset makes
        // lastHitData null, so the next line throws.
        var lastHitData = trainingParentSo as LastHitMicrogameSO;
        _extraAttackDamage = new IntLogaritmic(lastHitData.championExtraDamage);
        _extraAttackSpeedPercentage = new FloatLogaritmic(lastHitData.playerExtraAttackSpeedPercentage);
        _trainingDuration = lastHitData.trainingDefinition.trainingDuration;
        TrainingEndHandler = new CounterTrainingEndHandler(_waveController.Counter, this);
        _idleCounterSeconds = new FloatProgression(lastHitData.idleCounterDefinition.stopSeconds);
        InitializeSpawners(lastHitData.minionWaveDefinition);
    }

    protected override void SetSurvivalProperties(TrainingParentSO trainingParentSo)
    {
        // Survival mode uses the asset's progression objects directly and has no duration limit.
        // It ends when lives run out, and each mistake triggers lives text, a red screen edge and
        // audio.
        var lastHitData = trainingParentSo as LastHitSurvivalSO;
        _extraAttackDamage = lastHitData.championExtraDamage;
        _extraAttackSpeedPercentage = lastHitData.playerExtraAttackSpeedPercentage;
        _trainingDuration = int.MaxValue;
        TrainingEndHandler = new LivesTrainingEndHandler(lastHitData.trainingDefinition.lives, this);
        _idleCounterSeconds = lastHitData.idleCounterDefinition.stopSeconds;
        MistakeHandler = new MistakeHandler(this);
        // This cast holds because TrainingEndHandler was set to a LivesTrainingEndHandler a few
        // lines above.
        MistakeHandler.AddResponse(new LifeHudTextResponse(_hudController, (LivesTrainingEndHandler)TrainingEndHandler));
        MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse(.64f));
        MistakeHandler.AddResponse(new AudioResponse(1));
        InitializeSpawners(lastHitData.minionWaveDefinition);
    }

    protected override void InstantiateChampion()
    {
        base.InstantiateChampion();
        // In survival, the modifiers grow attack speed and damage over time from the current base
        // values, and both receive the 5f argument. In training the bonus is applied once: damage
        // gains a flat amount and speed gains a percentage, so speed 1.0 with 25 becomes 1.0 + 1.0
        // × 25 × 0.01 = 1.25.
        if (_isSurvival)
        {
            _championPlayer.gameObject.AddComponent<AttackSpeedAdditiveOverTimeModifier>().SetParameters(_championPlayer.GetAttackSpeed(), _extraAttackSpeedPercentage, 5f);
            _championPlayer.gameObject.AddComponent<AttackDamageAdditiveOverTimeModifier>().SetParameters(_championPlayer.GetAttackDamage(), _extraAttackDamage, 5f);
        }
        else
        {
            _championPlayer.SetBaseAttackDamage(_championPlayer.GetAttackDamage() + _extraAttackDamage.GetValue());
            _championPlayer.SetBaseAttackSpeed(_championPlayer.GetAttackSpeed() + _championPlayer.GetAttackSpeed() * _extraAttackSpeedPercentage.GetValue() * .01f);
        }
        // Even while immune, the champion can still be killed by ToDie in UpdateIdleCheck, and
        // OnActorDead turns that death into a mistake.
        _championPlayer.SetImmune(true);
        _championPlayer.SpellCasterManager.DisableAllAbilities();

        _championPlayer.ActorLastHitEvent += OnActorLastHit;
        _championPlayer.OnActorDead += TriggerMistakeEvent;
    }

    protected override void InitializeResultData()
    {
        var trainingConfig = TrainingConfig.GetCurrentTrainingData();
        _resultData.trainingTitle = new TrainingTitle(trainingConfig.trainingTitle);
        _resultData.level = trainingConfig.level;
        _resultData.SaveChampionData(trainingConfig.championSO);
        _resultData.InitializeValues();
    }

    protected virtual void InitializeSpawners(MinionWaveBaseDefinition waveDefinition)
    {
        // Last hits made by the ally spawner's minions also reach OnActorLastHit. Their attacker
        // name differs from the champion's, so they count as mistakes.
        _waveController.SetProperties(waveDefinition, _side == MapSide.Blue, _lane, false);
        _waveController.AllySpawner.VoidAttackResultDelegate += OnActorLastHit;

        var completePath = LanePathUtils.GetPathCompleteTerrain(_lane);
        var path = LanePathUtils.GetPathRangeArroundCenter(completePath, PLAYER_SPAWN_INDEX);
        // Reversing the stretch for red makes path[1] the second point counted from the other end.
        if (_side == MapSide.Red)
        {
            path = path.Reverse().ToArray();
        }
        LanePathUtils.GetInitialPositionAndRotation(ref _championInitPosition, ref _championInitEuler, path[1], _side, _lane);
    }

    protected override void InitializeEnvironment()
    {
        base.InitializeEnvironment();
        MicrogameEnvironmentSetter.Instance.DisableBushes();
    }

    protected override void InitializeObstacles()
    {
        MobaMapObstaclesManager.InstantiateObstacle(_lane, MapSide.None, "");


        var completePath = LanePathUtils.GetPathCompleteTerrain(_lane);
        // Takes a stretch of 7 around the lane centre and puts an obstacle at each end. A null
        // stretch skips both end obstacles, but the lane obstacle above is already placed by then.
        var path = LanePathUtils.GetPathRangeArroundCenter(completePath, 7);
        if (path == null)
        {
            return;
        }

        Vector3 blueInitPos = path[0];
        Vector3 redInitPos = path[path.Length - 1];
        // The blue-end obstacle faces the opposite side's lane direction and the red-end obstacle
        // faces this side's. When the side is Blue and the lane is not Mid, a 90° yaw is appended
        // to both.
        Quaternion redRot = Quaternion.LookRotation(LanePathUtils.GetLaneDirection(_lane, EnumExtensions.Opposite(_side)));
        Quaternion blueRot = Quaternion.LookRotation(LanePathUtils.GetLaneDirection(_lane, _side));
        Quaternion mapRot = Quaternion.Euler(0, 90, 0);
        Quaternion topLaneRot = _side == MapSide.Blue && _lane != Lane.Mid ? mapRot : Quaternion.identity;
        Quaternion blueCombinedRot = redRot * topLaneRot;
        Quaternion redCombinedRot = blueRot * topLaneRot;
        MobaMapObstaclesManager.InstantiateObstacle("Obstacle", blueInitPos, blueCombinedRot, null);
        MobaMapObstaclesManager.InstantiateObstacle("Obstacle", redInitPos, redCombinedRot, null);
    }

    protected override void InitializeHUD()
    {
        _hudController.SetParameters(ScoreType.MinionsKilled | ScoreType.Rounds);
        _hudController.SetTimer(_timer);
        _hudController.SetChampionPlayer();
        // The Rounds entry shows the current wave over the total: "1/10" in training and "1/∞" in
        // survival.
        _hudController.UpdateParameter(ScoreType.Rounds, 1 + "/" + (_isSurvival ? "∞" : _trainingDuration.ToString()));
        if (!_isSurvival)
        {
            _hudController.RemoveParameters(ScoreType.Timer);
        }
        // Counter.Value + 1 shows the next wave once a wave ends: Value 2 displays "3/10".
        _waveController.OnWaveEnded += () => _hudController.UpdateParameter(ScoreType.Rounds, (_waveController.Counter.Value + 1) + "/" + (_isSurvival ? "∞" : _trainingDuration.ToString()));
    }

    protected override void UpdateStartState()
    {
        ProgressionTimer.StartProgression();
        RepositionChampion();
        _championPlayer.ResetChampion();
        EnableChampionInput();
        _waveController.StartWaves(_trainingDuration);
        // A lives handler from survival is kept. Otherwise the counter handler is rebuilt on the
        // wave counter right after StartWaves.
        if (!(TrainingEndHandler is LivesTrainingEndHandler))
        {
            TrainingEndHandler = new CounterTrainingEndHandler(_waveController.Counter, this);
        }
        _idleCounter.Play(_idleCounterSeconds);
        _timer.StartTimer(int.MaxValue);
        cvv = TrainingState.Training;
        OnTrainingStart?.Invoke();
    }


    protected override void UpdateTrainingState()
    {
        // The end check runs before anything else, so the frame that ends training does no idle
        // handling.
        if (TrainingEndHandler.CheckFinalTraining())
        {
            cvv = TrainingState.End;
            return;
        }

        // While a popup is open, idle deaths and revives are paused.
        if (PopupsManager.instance.currentPopup == null)
        {
            UpdateIdleCheck();
        }
    }

    protected override void UpdateEndState()
    {
        cvv = TrainingState.None;
        enabled = false;
        _championPlayer.ToIdle();
        DisableChampionInput();
        _hudController.StopCountdown();
        _hudController.HideActorInfo();
        _waveController.Stop();
        allies.Clear();
        enemies.Clear();
        _timer.StopTimer();
        // The results are read again here so that kills after the last OnActorLastHit call are
        // included.
        _resultData.resultsLasthit.lastHitMinionDatas = _waveController.EnemySpawner.GetDeadMinionsByAttack();
        SetResults(_resultData);
    }

    protected virtual void UpdateIdleCheck()
    {
        // When the champion is dead, the first pass shows a 5-second countdown, and a later pass
        // revives it once the countdown reads 0 and restarts the idle counter. When it is alive,
        // it dies as soon as the idle counter reads 0.
        if (_championPlayer.GetState() == ActorStates.Dead)
        {
            if (_hudController.countdownText.gameObject.activeSelf)
            {
                if (_hudController.GetCurrentCountdownSeconds() == 0)
                {
                    _championPlayer.Revive();

                    _idleCounter.Play(_idleCounterSeconds);
                    _hudController.StopCountdown();
                    return;
                }
            }
            else
            {
                _hudController.ShowCountdown(5);
                return;
            }
        }
        else
        {
            if (_idleCounter.GetSeconds() == 0)
            {
                _championPlayer.ToDie();
            }
        }

    }

    protected void RepositionChampion()
    {
        _championPlayer.RePosition(_championInitPosition, _championInitEuler);
        CameraController.ResetCameraPosition();
    }

    protected void OnActorLastHit(AttackResult attackResult)
    {
        // Attribution works by comparing the attacker name with the champion's key name; any other
        // name, including an ally minion's, raises a mistake.
        if (attackResult.attackerName == _championPlayer.GetKeyName())
        {
            OnTrainingMechanicSuccess?.Invoke();
            _resultData.resultsLasthit.lastHitMinionDatas = _waveController.EnemySpawner.GetDeadMinionsByAttack();
            minionsKilled++;
            _hudController.UpdateParameter(ScoreType.MinionsKilled, minionsKilled.ToString());
        }
        else
        {
            TriggerMistakeEvent();
        }
    }
}
