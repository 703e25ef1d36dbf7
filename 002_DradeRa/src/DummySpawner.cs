/*
 * Spawns dummy actors on a ring around the spawner. Both SetProperties overloads run
 * SetPropertiesBase, which stores the lifetime and narrows the inner radius of the sibling
 * RandomPositionCircularArea, and then they set spawn rate and speed. SpawnEntity instantiates the
 * Dummy prefab facing the spawner and gives it a roaming AI with that speed and lifetime.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class DummySpawner : SpawnerBase
{
    public GameObject Dummy;
    [SerializeField]
    private ActorScriptableObject _defaultMinionActor;
    
    private IntLogaritmic _speed;

    public void SetProperties(DummyDefinition dummyDefinition)
    {
        SetPropertiesBase(dummyDefinition);

        _spawnsPerSecond = new FloatLogaritmic(dummyDefinition.dummiesPerSecond);
        _speed = new IntLogaritmic(dummyDefinition.dummySpeed);
    }
    
    public void SetProperties(DummyProgressionDefinition dummyDefinition)
    {
        SetPropertiesBase(dummyDefinition);

        _spawnsPerSecond = dummyDefinition.dummiesPerSecond;
        _speed = dummyDefinition.dummySpeed;
    }

    private void SetPropertiesBase(DummyDefinitionBase dummyDefinition)
    {
        _propertiesSet = true;
        
        _entityLifeTime = new FloatLogaritmic(dummyDefinition.dummyLifeSpan);
        
        RandomPositionCircularArea pos = gameObject.GetComponent<RandomPositionCircularArea>();
        RangeValues radii = pos.GetRadiusRange();
        // The percentage is clamped to 0..0.9; with 0.5 and a range magnitude of 10, Min rises by
        // 5 while Max stays the same.
        float radiusWithoutPercentage = radii.RangeMagnitude * Mathf.Clamp(dummyDefinition.spawnRadiusRestrictionPercentage, 0, 0.9f);
        radii = new RangeValues(radii.Min + radiusWithoutPercentage, radii.Max);
        pos.SetProperties(transform.position, radii);
        positions = pos;
    }

    public override void SpawnEntity()
    {
        GameObject creature = Dummy;
        Vector3 pos = positions.GetRandomPosition();
        Actor minionActor = Instantiate(creature, pos, Quaternion.identity).GetComponent<Actor>();
        minionActor.transform.LookAt(transform.position);
        // Listeners receive the actor before SetActor and InitActor run.
        OnSpawnEntity?.Invoke(minionActor);
        
        minionActor.SetActor(_defaultMinionActor.GetActorSO());
        // The counter rises after naming, so the first dummy is RoamingMinion_0.
        minionActor.InitActor($"RoamingMinion_{_totalEntitiesSpawned}");
        minionActor.gameObject.AddComponent<RoamingActorAI>()
            .SetParamaters(_speed.GetValue(), _entityLifeTime.GetValue(), this, null);

        _entities.Add(minionActor.gameObject);
        _totalEntitiesSpawned++;
    }
}
