using UnityEngine;

/// <summary>
/// A warm-up spawner for enemy champions.
/// </summary>
public class ChasingCastersSpawner : SpawnerBase
{
    private Delegates.VoidVoidDelegate OnHitCallback;
    private Delegates.VoidVoidDelegate OnMissCallback;
    private Delegates.VoidVoidDelegate OnSelfDestroy;
    private BaseChasingCastersSpawnDefinition _aiParamaters;

    /// <summary>
    /// Define the championController to which the spawner will target with skillshots
    /// </summary>
    private ChampionController _targetController;

    /// <summary>
    /// Set spawner properties wich define a callback between the spawner and the spawnded entities. Shared by the public overloads.
    /// </summary>
    /// <param name="resultsDodge">A <see cref="ResultsDodge"/> object to control score and results data.</param>
    /// <param name="resultsEnemyChampions">A <see cref="ResultsEnemyChampions"/> object to control score and results data.</param>
    /// <param name="onHitCallback">An event <see cref="Delegates.VoidVoidDelegate"/></param>
    /// <param name="onMissCallback">An event <see cref="Delegates.VoidVoidDelegate"/></param>
    /// <param name="onSelfDestroy">An event <see cref="Delegates.VoidVoidDelegate"/></param>
    /// <param name="targetChampionController">A <see cref="ChampionController"/> object that defines the target of the spawner.</param>
    private void SetProperties(ResultsDodge resultsDodge = null, ResultsEnemyChampions resultsEnemyChampions = null, Delegates.VoidVoidDelegate onHitCallback = null, Delegates.VoidVoidDelegate onMissCallback = null, Delegates.VoidVoidDelegate onSelfDestroy = null, ChampionController targetChampionController = null)
    {
        // Stores the raw argument, overwriting the player fallback the training overload chose,
        // though InitializeChampion fills a null target again later.
        _targetController = targetChampionController;
        _propertiesSet = true;
        this.positions = this.GetComponent<ISpawnPositions>();

        if (resultsDodge != null)
        {
            // Handlers are added with +=, so calling SetProperties again on the same spawner
            // stacks duplicate counters.
            this.OnHitCallback += delegate { resultsDodge.abilitiesReceived++; };
            // A dodge counts only while the player is alive, so abilities that pass a dead
            // champion are not scored.
            this.OnMissCallback += delegate { if (MobaTrainingParent.GetChampionPlayer().GetState() != ActorStates.Dead) resultsDodge.abilitiesDodged++; };
        }
        if (resultsEnemyChampions != null)
        {
            this.OnSelfDestroy += delegate { resultsEnemyChampions.enemyRangedChampionsNotKilled++; };
        }
        // The caller's callbacks run after the results counters, so handlers that read the counts
        // see the updated values.
        this.OnHitCallback += onHitCallback;
        this.OnMissCallback += onMissCallback;
        this.OnSelfDestroy += onSelfDestroy;
    }

    /// <summary>
    /// Set spawner properties wich define a callback between the spawner and the spawnded entities, as well as the parameters definition.
    /// </summary>
    /// <param name="aiParamaters">A <see cref="ChasingCastersSpawnDefinition"/> that defines the behavior of the entities.</param>
    /// <param name="resultsDodge">A <see cref="ResultsDodge"/> object to control score and results data.</param>
    /// <param name="resultsEnemyChampions">A <see cref="ResultsEnemyChampions"/> object to control score and results data.</param>
    /// <param name="onHitCallback">An event <see cref="Delegates.VoidVoidDelegate"/></param>
    /// <param name="onMissCallback">An event <see cref="Delegates.VoidVoidDelegate"/></param>
    /// <param name="onSelfDestroy">An event <see cref="Delegates.VoidVoidDelegate"/></param>
    /// <param name="targetChampionController">A <see cref="ChampionController"/> object that defines the target of the spawner.</param>
    public void SetProperties(ChasingCastersSpawnDefinition aiParamaters, ResultsDodge resultsDodge = null, ResultsEnemyChampions resultsEnemyChampions = null, Delegates.VoidVoidDelegate onHitCallback = null, Delegates.VoidVoidDelegate onMissCallback = null, Delegates.VoidVoidDelegate onSelfDestroy = null, ChampionController targetChampionController = null)
    {
        _targetController = targetChampionController == null ? MobaTrainingParent.GetChampionPlayer() : targetChampionController;
        this._aiParamaters = aiParamaters;
        // Training wraps the plain value, while survival uses the definition's FloatLogaritmic
        // directly so it can progress over time.
        this._spawnsPerSecond = new FloatLogaritmic(aiParamaters.spawnsPerSecond);
        this._trainingType = SpawnerBase.TrainingType.TRAINING;
        SetProperties(resultsDodge, resultsEnemyChampions, onHitCallback, onMissCallback, onSelfDestroy, targetChampionController);
    }

    /// <summary>
    /// Set spawner properties wich define a callback between the spawner and the spawnded entities, as well as the parameters for a game that uses progression (ex: Survival mode).
    /// </summary>
    /// <param name="aiParamaters">A <see cref="ChasingCastersSpawnProgressionDefinition"/> that defines the behavior of the entities.</param>
    /// <param name="resultsDodge">A <see cref="ResultsDodge"/> object to control score and results data.</param>
    /// <param name="resultsEnemyChampions">A <see cref="ResultsEnemyChampions"/> object to control score and results data.</param>
    /// <param name="onHitCallback">An event <see cref="Delegates.VoidVoidDelegate"/></param>
    /// <param name="onMissCallback">An event <see cref="Delegates.VoidVoidDelegate"/></param>
    /// <param name="onSelfDestroy">An event <see cref="Delegates.VoidVoidDelegate"/></param>
    /// <param name="targetChampionController">A <see cref="ChampionController"/> object that defines the target of the spawner.</param>
    public void SetProperties(ChasingCastersSpawnProgressionDefinition aiParamaters, ResultsDodge resultsDodge = null, ResultsEnemyChampions resultsEnemyChampions = null, Delegates.VoidVoidDelegate onHitCallback = null, Delegates.VoidVoidDelegate onMissCallback = null, Delegates.VoidVoidDelegate onSelfDestroy = null, ChampionController targetChampionController = null)
    {
        this._aiParamaters = aiParamaters;
        this._spawnsPerSecond = aiParamaters.spawnsPerSecond;
        this._trainingType = SpawnerBase.TrainingType.SURVIVAL;
        SetProperties(resultsDodge, resultsEnemyChampions, onHitCallback, onMissCallback, onSelfDestroy, targetChampionController);
    }

    /// <summary>
    /// Defines the behavior for spawning entities
    /// </summary>
    public override void SpawnEntity()
    {
        // Does nothing when disabled or when no champion definitions are selected, which also
        // keeps the weighted pick away from an empty list.
        if (!this.enabled || _aiParamaters.selectedChampionSpawnDefinitions.Count == 0) return;

        Vector3 spawnPosition = positions.GetRandomPosition();
        int index = GetRandomChampionIndex();
        BaseChasingCasterDefinition championDefinition = _aiParamaters.selectedChampionSpawnDefinitions[index];

        // Champion data is looked up by the key's string form, so the same key also drives the AI
        // choice below.
        ChampionController caster = ChampionFactory.CreateEnemy(ChampionManager.GetAiChampion(championDefinition.GetChampionKey().ToString()), this.transform);

        // Casters face the spawner's center. Y is zeroed so they turn only in the horizontal
        // plane.
        Vector3 baseLookAtVector = this.transform.position - spawnPosition;
        baseLookAtVector.y = 0;

        caster.transform.forward = baseLookAtVector;
        caster.RePosition(spawnPosition, new Vector3());
        // Low fixed health for spawned casters.
        caster.SetMaxHealth(10);

        CastAndDieAI championAI = null;
        // Xerath gets its own aggro AI, and every other champion gets the generic cast-and-die
        // behavior.
        if (championDefinition.GetChampionKey().ToString() == "Xerath")
        {
            championAI = caster.gameObject.AddComponent<XerathAggroAI>();
        }
        else
        {
            championAI = caster.gameObject.AddComponent<CastAndDieAI>();
        }
        InitializeChampion(championAI, championDefinition);
        this._entities.Add(caster.gameObject);
        this._totalEntitiesSpawned++;
    }

    /// <summary>
    /// Weighted random pick. Weights of zero or less count as zero, so those entries are chosen
    /// only by the fallback.
    /// </summary>
    int GetRandomChampionIndex()
    {
        float sum = 0;
        float random;
        foreach (BaseChasingCasterDefinition d in _aiParamaters.selectedChampionSpawnDefinitions)
        {
            sum += (d.SpawnWeight.GetValue() > 0) ? d.SpawnWeight.GetValue() : 0;
        }
        // Example: weights 1, 3 give a sum of 4. A roll of 2.5 falls past the first subtraction
        // (remaining 3), and after the second (remaining 0) index 1 is returned.
        random = Random.Range(0, sum);

        for (int i = 0; i < _aiParamaters.selectedChampionSpawnDefinitions.Count; i++)
        {
            BaseChasingCasterDefinition d = _aiParamaters.selectedChampionSpawnDefinitions[i];
            sum -= (d.SpawnWeight.GetValue() > 0) ? d.SpawnWeight.GetValue() : 0;
            if (random >= sum)
            {
                return i;
            }
        }

        // Reached when every weight is zero, for example, and then falls back to the first entry.
        return 0;
    }

    /// <summary>
    /// Defines the parameters of the entity based on the <see cref="BaseChasingCasterDefinition"/>
    /// </summary>
    /// <param name="championAI">The <see cref="CastAndDieAI"/> class the defines the champion behavior.</param>
    /// <param name="championDefinition">The <see cref="BaseChasingCasterDefinition"/> that contains the entity properties.</param>
    private void InitializeChampion(CastAndDieAI championAI, BaseChasingCasterDefinition championDefinition)
    {
        if (_targetController == null)
        {
            _targetController = MobaTrainingParent.GetChampionPlayer();
        }

        // The definition may be either the training or the progression subtype. Any other subtype
        // leaves the AI uninitialized.
        ChasingCasterDefinition casterDefinition = championDefinition as ChasingCasterDefinition;
        if (casterDefinition != null)
        {
            championAI.Initialize(casterDefinition, championDefinition.skillshotToUse, this, this.OnHitCallback, this.OnMissCallback, this.OnSelfDestroy, _targetController);
            return;
        }
        ChasingCasterProgressionDefinition casterProgressionDefinition = championDefinition as ChasingCasterProgressionDefinition;
        if (casterProgressionDefinition != null)
        {
            championAI.Initialize(casterProgressionDefinition, championDefinition.skillshotToUse, this, this.OnHitCallback, this.OnMissCallback, this.OnSelfDestroy, _targetController);
            return;
        }
    }
}
