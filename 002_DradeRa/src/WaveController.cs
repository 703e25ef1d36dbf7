/*
 * Drives two MinionSpawner instances, one per team, through timed minion waves on a lane.
 * SetProperties must run first: it reads the health and spawn-frequency progressions and gives
 * both spawners one lane path, which the enemy walks in reverse. StartWaves resets the counter and
 * starts the spawners. Each frame, dead waves are cleared, and then the run either finishes its
 * last wave or advances a timer that spawns the next one, raising OnWaveEnded on each counter
 * step.
 */
using System;
using System.Linq;
using UnityEngine;

public class WaveController : MonoBehaviour
{
    /// <summary>
    /// Serves as the path range given to LanePathUtils and, minus one, as the number of prefabs
    /// GetFirstTarget inspects.
    /// </summary>
    private const int MINION_SPAWN_INDEX = 4;

    public CounterController Counter { get; private set; } = new CounterController(int.MaxValue);

    public Delegates.VoidVoidDelegate OnWaveEnded;

    public MinionSpawner AllySpawner;
    public MinionSpawner EnemySpawner;

    [Header("Spawners")]
    public MinionController[] AllyMinionPrefabs;
    public MinionController[] EnemyMinionPrefabs;

    private IntProgression _minionHealthProgression;
    private FloatProgression _spawnFrequency;
    
    private int _allyLimit;
    
    private float _waveTimer;
    private bool _isUnderTower;
    private bool _isLeftField;
    private Lane _lane;
    private TowerController _towerController;

    public void SetProperties(MinionWaveBaseDefinition def, bool isLeftField, Lane lane, bool underTower = false, TowerController tower = null) {
        _isLeftField = isLeftField;
        _lane = lane;
        _isUnderTower = underTower;
        _towerController = tower;

        _allyLimit = def.friendsLimit;
        // Both supported types supply minionHealth and wavesFrequency; any other subclass throws
        // before the spawners are configured.
        if (def is MinionWaveDefinition minionWaveDefinition) {
            _minionHealthProgression = new IntProgression(minionWaveDefinition.minionHealth);
            _spawnFrequency = new FloatProgression(minionWaveDefinition.wavesFrequency);
        } else if ( def is MinionWaveProgressionDefinition minionWaveProgressionDefinition) {
            _minionHealthProgression = new IntProgression(minionWaveProgressionDefinition.minionHealth);
            _spawnFrequency = new FloatProgression(minionWaveProgressionDefinition.wavesFrequency);
        } else
            throw new System.ArgumentException(
            "Unsupported wave definition type: "
            + def.GetType().Name, nameof(def));
        
        InitializeSpawners(def);
    }

    public void StartWaves(int maxWaves = int.MaxValue)
    {
        _waveTimer = 0;
        Counter.Reset(maxWaves);
        AllySpawner.StartSpawner();
        EnemySpawner.StartSpawner();
    }

    public void Stop()
    {
        _waveTimer = 0;
        Counter.Reset(int.MaxValue);
        AllySpawner.ResetSpawner();
        EnemySpawner.ResetSpawner();
    }

    private void Update()
    {
        UpdateSpawners();
    }

    private void UpdateSpawners()
    {
        HandleDeadWaves();

        if (Counter.IsMaxValue()) return;
        // While the counter is one below its maximum, the timer is frozen and no waves spawn until
        // both teams are cleared.
        if (TryCompleteLastWave()) return;

        _waveTimer += Time.deltaTime;
        // Example: with a frequency of 30, a wave spawns on the first frame when the accumulated
        // delta time reaches 30 seconds.
        if (_waveTimer >= _spawnFrequency.GetValue())
            TryGenerateNextWave();
    }

    private void HandleDeadWaves()
    {
        var allyWaves = AllySpawner.waves;
        var enemyWaves = EnemySpawner.waves;

        // Safety check in case one or both lists are null
        if (allyWaves == null || enemyWaves == null)
            return;

        // If one team has no waves left, destroy her enemies.
        if (!allyWaves.Any())
        {
            EnemySpawner.DestroyAllMinions();
            // Putting the timer at the frequency makes the next frame spawn a wave at once, unless
            // the counter checks stop it first.
            _waveTimer = _spawnFrequency.GetValue();
            return;
        }

        if (!enemyWaves.Any())
        {
            AllySpawner.DestroyAllMinions();
            _waveTimer = _spawnFrequency.GetValue();
            return;
        }
        
        // Only the first fully dead wave, in ally-then-enemy order, is handled per frame, and its
        // waveId is destroyed on both sides together.
        var deadWave = allyWaves
            .Concat(enemyWaves)
            .FirstOrDefault(w => w.deadMinions == w.minionsInWave);
        
        if (deadWave != null)
        {
            AllySpawner.DestroyWave(deadWave.waveId);
            EnemySpawner.DestroyWave(deadWave.waveId);
        }
    }

    private bool TryCompleteLastWave()
    {
        if (Counter.Value == Counter.MaxValue - 1)
        {
            // The final increment waits for both teams to be empty, but true is returned either
            // way, so UpdateSpawners spawns nothing meanwhile.
            if (!AllySpawner.waves.Any() && !EnemySpawner.waves.Any())
            {
                Counter.AddCounter();
                OnWaveEnded?.Invoke();
            }
            return true;
        }
        return false;
    }

    private void TryGenerateNextWave()
    {
        Counter.AddCounter();
        OnWaveEnded?.Invoke();
        _waveTimer = 0;

        bool waveIsEmpty = (AllySpawner.GetLivingMinions() + EnemySpawner.GetLivingMinions()) == 0;

        // Example: with a limit of 2, five allies against two enemies skip the ally wave; enemies
        // always spawn.
        if (MobaTrainingParent.allies.Count - MobaTrainingParent.enemies.Count <= _allyLimit)
            AllySpawner.GenerateWave(Counter.Value, waveIsEmpty);

        EnemySpawner.GenerateWave(Counter.Value, waveIsEmpty);
    }

    private void InitializeSpawners(MinionWaveBaseDefinition def)
    {
        var (allyTarget, allyTargetsPerWave) = GetFirstTarget(AllyMinionPrefabs, EnemyMinionPrefabs);
        var (enemyTarget, enemyTargetsPerWave) = GetFirstTarget(EnemyMinionPrefabs, AllyMinionPrefabs);
        
        var path = LanePathUtils.GetPathCompleteTerrain(_lane);
        // Under a tower the path is oriented by field side before being cut around the tower;
        // otherwise it is cut around the lane center and then oriented.
        if (_isUnderTower)
        {
            if (!_isLeftField)
                path = path.Reverse().ToArray();
            path = LanePathUtils.GetPathRangeArroundPosition(path, _towerController.transform.position, MINION_SPAWN_INDEX);
        }
        else
        {
            path = LanePathUtils.GetPathRangeArroundCenter(path, MINION_SPAWN_INDEX);
            if (!_isLeftField)
                path = path.Reverse().ToArray();
        }

        AllySpawner.SetParameters(
            AllyMinionPrefabs, path, 2, false, 
            _minionHealthProgression, allyTarget, allyTargetsPerWave);

        EnemySpawner.SetParameters(
            EnemyMinionPrefabs, path.Reverse().ToArray(), 2, true,
            _minionHealthProgression, enemyTarget, enemyTargetsPerWave);

        EnemySpawner.SetVisualTime(def.enemyVisualTimeTotal, def.enemyVisualTimeOn);
    }

    private (string targetName, int perWave) GetFirstTarget(MinionController[] sourcePrefabs, MinionController[] opposingPrefabs)
    {
        // Checks the first three prefabs and returns the first spawning more than one per wave,
        // with the first opposing prefab name that is not null; otherwise it returns an empty name
        // and 0.
        foreach (var prefab in sourcePrefabs.Take(MINION_SPAWN_INDEX - 1))
        {
            var minionSo = prefab.GetMinionSO();
            if (minionSo.numberByWave > 1)
            {
                var targetName = opposingPrefabs.FirstOrDefault(p => p.name != null)?.name ?? string.Empty;
                return (targetName, minionSo.numberByWave);
            }
        }
        return (string.Empty, 0);
    }
}
