/*
 * Spawns waves of dodge-training enemies from a prefab on a repeating timer. SetParameters must
 * run first to supply the prefab, target solver, player transform, per-wave count, rate and speed.
 * Play then starts a single coroutine that spawns a wave immediately and again after every
 * interval. Stop ends that coroutine so that Play can start a new one.
 */
using System.Collections;
using UnityEngine;

public class DodgeCooldownSpawner : MonoBehaviour
{
    public int enemyCount = 0;
    private int _enemiesNumberPerSpawn;
    private FloatLogaritmic _speed;
    private FloatLogaritmic _spawnsPerSecond;
    private GameObject _enemyPrefab;
    private Transform _playerTransform;
    private Coroutine _coroutine;
    private ITargetSolver _targetSolver;

    public void Play()
    {
        if (_coroutine == null)
        {
            // Play is ignored while a wave coroutine is running, so enemyCount only resets when a
            // new run starts.
            enemyCount = 0;
            _coroutine = StartCoroutine(SpawnWave_CRT());
        }
    }

    public void Stop()
    {
        if (_coroutine != null)
        {
            StopCoroutine(_coroutine);
            _coroutine = null;
        }
    }

    void Spawn()
    {
        for (int i = 0; i < _enemiesNumberPerSpawn; i++)
        {
            GameObject enemy = Instantiate(_enemyPrefab);
            DodgeCooldownBasicEnemy treinamento = enemy.GetComponent<DodgeCooldownBasicEnemy>();
            // Each enemy receives the player's local position and the speed value taken at the
            // moment of its wave.
            treinamento.Initialize(_targetSolver, _playerTransform.localPosition, _speed.GetValue());
            enemyCount++;
        }
    }

    public void SetParameters(ITargetSolver targetSolver, Transform playerTransform, GameObject enemyPrefab, WarmupEnemyDefinition enemyDefinition)
    {
        _targetSolver = targetSolver;
        _playerTransform = playerTransform;
        _enemyPrefab = enemyPrefab;
        _spawnsPerSecond = new FloatLogaritmic(enemyDefinition.enemySpawnsPerSecond);
        _enemiesNumberPerSpawn = enemyDefinition.enemyAmountPerSpawn;
        _speed = new FloatLogaritmic(enemyDefinition.speed);
    }

    public void SetParameters(ITargetSolver targetSolver, Transform playerTransform, GameObject enemyPrefab, int amountPerSpawn, FloatLogaritmic spawnsPerSecond, FloatLogaritmic speed)
    {
        _targetSolver = targetSolver;
        _playerTransform = playerTransform;
        _enemyPrefab = enemyPrefab;
        _spawnsPerSecond = spawnsPerSecond;
        _enemiesNumberPerSpawn = amountPerSpawn;
        _speed = speed;
    }

    public IEnumerator SpawnWave_CRT()
    {
        while (true)
        {
            Spawn();
            // The wait is the reciprocal of the rate: 2 spawns per second waits 0.5 s between
            // waves.
            yield return new WaitForSeconds((1 / _spawnsPerSecond.GetValue()));
        }
    }

}
