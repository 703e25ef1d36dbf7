/*
 * Sets up a last-hit microgame around one allied defender tower. There are two setup paths: a
 * timed training and a survival mode that counts lives and reacts to mistakes. Both paths place
 * the tower, start the minion spawners and build a tower stat progression. During play, the
 * tower's attack stats are re-read whenever the wave counter rises, and a dead champion is revived
 * after a countdown that grows with each death.
 */
using System.Linq;
using UnityEngine;

public class TowerHitMicrogameManager : LastHitMicrogameManager
{
    TowerSOProgression _towerProgression;
    private TowerController _towerController;
    /// <summary>
    /// Seconds shown on the revive countdown. It grows by 5 per death up to 15 and is reset when
    /// the start state updates.
    /// </summary>
    private int _countdownDeadValue;
    /// <summary>
    /// The wave counter value the tower stats were last applied for.
    /// </summary>
    private int _waveId;

    /// <summary>
    /// The SO is cast with 'as', so a mismatched type yields null and the first field access
    /// throws. This path's progression is built from a single tower SO.
    /// </summary>
    protected override void SetTrainingProperties(TrainingParentSO trainingParentSo)
    {
        TowerHitMicrogameSO trainingSO = trainingParentSo as TowerHitMicrogameSO;

        _extraAttackDamage = new IntLogaritmic(trainingSO.championDamage);
        _extraAttackSpeedPercentage = 0f;
        _trainingDuration = trainingSO.trainingDefinition.trainingDuration;
        TrainingEndHandler = new CounterTrainingEndHandler(_waveController.Counter, this);
        _idleCounterSeconds = new FloatProgression(trainingSO.idleCounterDefinition.stopSeconds);

        // The tower must exist before InitializeSpawners, which hands _towerController to the wave
        // controller.
        InstantiateLastTowerOfLane(trainingSO.towerDefinition.GetTowerSO());
        InitializeSpawners(trainingSO.minionWaveDefinition);
        _towerProgression = new TowerSOProgression(trainingSO.towerDefinition.GetTowerSO());
    }

    protected override void SetSurvivalProperties(TrainingParentSO trainingParentSo)
    {
        TowerHitSurvivalSO trainingSO = trainingParentSo as TowerHitSurvivalSO;
        _extraAttackDamage = new IntLogaritmic(trainingSO.championDamage);
        // With the duration at int.MaxValue, the run ends through the lives handler instead of the
        // timer.
        _trainingDuration = int.MaxValue;
        TrainingEndHandler = new LivesTrainingEndHandler(trainingSO.trainingDefinition.lives, this);
        MistakeHandler = new MistakeHandler(this);
        MistakeHandler.AddResponse(new LifeHudTextResponse(_hudController, TrainingEndHandler as LivesTrainingEndHandler));
        MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse());
        MistakeHandler.AddResponse(new AudioResponse(1));
        MistakeHandler.AddResponse(new PlayerHealthPointsResponse(TrainingEndHandler as LivesTrainingEndHandler));

        InstantiateLastTowerOfLane(trainingSO.towerDefinition.GetTowerSO());
        InitializeSpawners(trainingSO.minionWaveDefinition);
        // Built from both the base and the progression tower SOs, plus the wave counter, so stats
        // can change as waves advance.
        _towerProgression = new TowerSOProgression(
            trainingSO.towerDefinition.GetTowerSO(), trainingSO.towerProgressionDefinition.GetTowerSO(),
            trainingSO.minionWaveDefinition.minionProgressionCount, _waveController.Counter);
    }

    protected override void InitializeSpawners(MinionWaveBaseDefinition waveDefinition)
    {
        _waveController.SetProperties(waveDefinition, _side == MapSide.Blue, _lane, true, _towerController);
        // The spawner's last hits and the tower's last hits both go to OnActorLastHit.
        _waveController.AllySpawner.VoidAttackResultDelegate = OnActorLastHit;

        Vector3[] path = LanePathUtils.GetPathCompleteTerrain(_lane);
        path = LanePathUtils.GetPathRangeArroundCenter(path, 10);
        if (_side == MapSide.Red)
        {
            // Reversing makes path[2] the third point counted from the opposite end of the lane.
            path = path.Reverse().ToArray();
        }

        LanePathUtils.GetInitialPositionAndRotation(ref _championInitPosition, ref _championInitEuler, path[2], _side, _lane);
    }

    private void InstantiateLastTowerOfLane(TowerSO towerSO)
    {
        var towerManager = GetComponent<MobaMapTowersManager>();
        _towerController = towerManager.InstantiateDefenderLane(true, _side == MapSide.Blue, _lane, 2);
        // The tower manager component is removed once it has placed the tower.
        Destroy(towerManager);

        _towerController.InitTower("TowerDefender_Friends", towerSO, true);
        _towerController.SetHealth(towerSO.health);
        _towerController.ActorLastHitEvent += OnActorLastHit;
    }

    protected override void UpdateStartState()
    {
        base.UpdateStartState();

        _countdownDeadValue = 0;
        _waveId = 0;
        // Applies the stats once at start, so the tower has values before the first wave.
        UpdateTowerStats();
    }

    protected override void UpdateTrainingState()
    {
        base.UpdateTrainingState();

        // Runs only for progressions with a cycle, and only when the counter rises. Example:
        // counter 3 to 4 sets _waveId to 4 and updates the stats once.
        if (_towerProgression.progressionCycle > 0 && _waveId < _waveController.Counter.Value)
        {
            _waveId = _waveController.Counter.Value;
            UpdateTowerStats();
        }
    }

    private void UpdateTowerStats()
    {
        TowerSO stats = _towerProgression.GetValue();
        _towerController.SetBaseAttackDamage(stats.attackDamage);
        _towerController.SetBaseAttackSpeed(stats.attackSpeed);
    }

    /// <summary>
    /// Replaces the base idle check with revive handling. While the champion is dead, a visible
    /// countdown that reaches 0 revives them. Otherwise a new countdown is shown: 5 s, then 10 s,
    /// then 15 s for every later death.
    /// </summary>
    protected override void UpdateIdleCheck()
    {
        if (MobaTrainingParent._championPlayer.GetState() == ActorStates.Dead)
        {
            if (_hudController.countdownText.gameObject.activeSelf)
            {
                if (_hudController.GetCurrentCountdownSeconds() == 0)
                {
                    MobaTrainingParent._championPlayer.Revive();
                    _hudController.StopCountdown();
                }
            }
            else
            {
                if (_countdownDeadValue < 15)
                {
                    _countdownDeadValue += 5;
                }

                _hudController.ShowCountdown(_countdownDeadValue, 1);
            }
        }
    }
}
