/*
 * Spawns enemy champions that chase the player. SetProperties stores the spawn rate, movement
 * speed and lives, and fetches the position helper. Each SpawnEntity call then places one randomly
 * chosen champion at a random point, turns it toward the spawner, sets its speed and attaches a
 * ChasingAttackAI aimed at the player champion. SetProperties must run first, because SpawnEntity
 * uses the position helper it assigns.
 */
using System;
using UnityEngine;

public class ChasingChampionSpawner : SpawnerBase
{
    private IntLogaritmic _movementSpeed;
    private IntLogaritmic _lives;
    [SerializeField] private string[] _roamingChampionsKeyName;
    private ResultsEnemyChampions _resultsEnemyChampions;
    public void SetProperties(FloatLogaritmic spawnsPerSecond, int movementSpeed, int lives, ResultsEnemyChampions resultsEnemyChampions)
    {
        // Plain ints are wrapped in IntLogaritmic so both overloads share one body.
        SetProperties(spawnsPerSecond, new IntLogaritmic(movementSpeed), new IntLogaritmic(lives), resultsEnemyChampions);
    }

    public void SetProperties(FloatLogaritmic spawnsPerSecond, IntLogaritmic movementSpeed, IntLogaritmic lives, ResultsEnemyChampions resultsEnemyChampions)
    {
        _propertiesSet = true;
        _spawnsPerSecond = spawnsPerSecond;
        _movementSpeed = movementSpeed;
        _lives = lives;
        _resultsEnemyChampions = resultsEnemyChampions;
        positions = GetComponent<SpawnPositionsAwayFromPlayer>();
    }

    public override void SpawnEntity()
    {
        if (!enabled) return;

        Vector3 position = positions.GetRandomPosition();

        int index = UnityEngine.Random.Range(0, _roamingChampionsKeyName.Length);
        ChampionController newChampion = ChampionFactory.CreateEnemy(ChampionManager.GetAiChampion(_roamingChampionsKeyName[index]), transform);
        Vector3 direction = transform.position - position;
        // Zeroing y keeps the champion facing level even when the spawner and the spawn point
        // differ in height.
        direction.y = 0;
        newChampion.transform.forward = direction;
        newChampion.RePosition(position, Vector3.zero);
        newChampion.SetBaseMovementSpeed(_movementSpeed.GetValue());

        var chaseEnemy = newChampion.gameObject.AddComponent<ChasingAttackAI>();
        chaseEnemy.Initialize(MobaTrainingParent.GetChampionPlayer(), _lives, this);

        _entities.Add(newChampion.gameObject);
        _totalEntitiesSpawned++;
    }
}
