/*
 * Spawns chasing minions using the spawn timing, entity list and counters that come from
 * SpawnerBase. SetProperties must run first: it stores the speed and lives progressions and caches
 * the position provider. After that, each SpawnEntity call starts a coroutine that can show a
 * portal effect for two seconds, creates a minion at a random position and turns it to face the
 * spawner. The coroutine then gives the minion a ChasingAttackAI aimed at the player champion and
 * records it in the spawner's entity list.
 */
using UnityEngine;

public class ChasingMinionSpawner : SpawnerBase
{
    [SerializeField]
    private GameObject _chasingMinionPrefab;
    [SerializeField]
    private GameObject _portalParticlesPrefab;
    [SerializeField]
    private ActorScriptableObject _defaultMinionActorDefinition;

    private ResultsEnemyEntities _resultsEnemyEntities;
    private IntLogaritmic _movementSpeed;
    private IntLogaritmic _lives;

    public void SetProperties
    (FloatLogaritmic spawnsPerSecond, int movementSpeed,
        int lives, ResultsEnemyEntities resultsEnemyEntities)
    {
        // Plain integers are wrapped in IntLogaritmic, so both overloads store the same field
        // types.
        SetProperties(spawnsPerSecond, new IntLogaritmic(movementSpeed), new IntLogaritmic(lives), resultsEnemyEntities);
    }

    public void SetProperties
        (FloatLogaritmic spawnsPerSecond, IntLogaritmic movementSpeed,
            IntLogaritmic lives, ResultsEnemyEntities resultsEnemyEntities)
    {
        _propertiesSet = true;
        _spawnsPerSecond = spawnsPerSecond;
        _movementSpeed = movementSpeed;
        _lives = lives;
        _resultsEnemyEntities = resultsEnemyEntities;
        // Needs a SpawnPositionsAwayFromPlayer on the same GameObject, because every spawn takes
        // its position from it.
        positions = GetComponent<SpawnPositionsAwayFromPlayer>();
    }

    public override void SpawnEntity()
    {
        if (!enabled) return;
        StartCoroutine(SpawnEntityCoroutine());
    }

    private System.Collections.IEnumerator SpawnEntityCoroutine()
    {
        Vector3 position = positions.GetRandomPosition();
        GameObject portalParticlesGO = null;

        if (_portalParticlesPrefab)
        {
            portalParticlesGO = Instantiate(_portalParticlesPrefab, transform);
            portalParticlesGO.transform.position = position;

            yield return new WaitForSeconds(2);
        }

        // Checked again after the two-second wait because the spawner may have been disabled in
        // the meantime; the portal effect below is still removed in that case.
        if (enabled)
        {
            Actor minion = Instantiate
                    (_chasingMinionPrefab, position, Quaternion.identity, transform)
                .GetComponent<Actor>();

            // Turns the minion horizontally toward the spawner: a spawner at (0,0,0) and a spawn
            // point at (5,1,0) give the forward vector (-5,0,0).
            Vector3 minionForward = transform.position - position;
            minionForward.y = 0;
            minion.transform.forward = minionForward;

            minion.RePosition(position, new Vector3());

            minion.SetActor(_defaultMinionActorDefinition.GetActorSO());
            // The running total makes each name unique: ChasingMinion_0, ChasingMinion_1 and so
            // on.
            minion.InitActor($"ChasingMinion_{_totalEntitiesSpawned}", true);
            // The speed is read from the progression at spawn time, so later minions can get a
            // different value.
            minion.SetBaseMovementSpeed(_movementSpeed.GetValue());

            minion.gameObject.AddComponent<ChasingAttackAI>()
                .Initialize(MobaTrainingParent.GetChampionPlayer(), _lives, this);

            _entities.Add(minion.gameObject);
            _totalEntitiesSpawned++;
        }

        if (portalParticlesGO)
        {
            Destroy(portalParticlesGO);
        }
    }
}
