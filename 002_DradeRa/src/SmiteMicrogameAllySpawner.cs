/*
 * Places allied ranged champions for the smite microgame, one for each child of the spawn-point
 * transform. Each ally is a different random champion and gets a SmiteMicrogameAlly that attacks
 * the manager's target. InitializeSpawner stores the ranges and the manager and then spawns at
 * once, and DestroyAllies removes every ally.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SmiteMicrogameAllySpawner : MonoBehaviour
{
    private SmiteMicrogameManager _manager;
    
    private RangeValues _allyAttackSpeed;
    private RangeValues _allyAttackDamage;

    [SerializeField]
    private Transform _alliesSpawnPoints;
    
    private List<ChampionController> _allies = new();
    
    public void InitializeSpawner(RangeValues speed, RangeValues damage, SmiteMicrogameManager manager)
    {
        _allyAttackSpeed = speed;
        _allyAttackDamage = damage;
        _manager = manager;
        
        InstantiateAllies();
    }
    
    public void InstantiateAllies()
    {
        List<string> rng = GetRandomChampions(_alliesSpawnPoints.childCount);

        for (int i = 0; i < _alliesSpawnPoints.childCount; i++)
        {
            var ally = ChampionFactory.CreateAlly(ChampionManager.GetChampion(rng[i]),
                _alliesSpawnPoints.GetChild(i));

            // Initialize runs right after AddComponent, so the ally's target is set before its
            // Start builds the states.
            ally.gameObject.AddComponent<SmiteMicrogameAlly>().Initialize
                (_manager.GetTarget(), _allyAttackSpeed, new IntLogaritmic((int)_allyAttackDamage.GetValueInRange()));
            
            _allies.Add(ally);
        }
    }

    public List<string> GetRandomChampions(int spawnPoints)
    {
        string[] playableChamps = ChampionManager.GetPlayableRangedChampions()
            .Select(x => x.keyName).ToArray();
        
        //generate a list of random indexes
        List<int> rngs = new List<int>();
        List<string> champsRng = new List<string>();
        for (int i=0; i < spawnPoints; i++)
        {
            int championIndex;
            // Draws again until an unused index comes up, so no champion appears twice.
            do
            {
                championIndex = Random.Range(0, playableChamps.Length);
            } while (rngs.Contains(championIndex));
            
            rngs.Add(championIndex);
            
            // rngs[i] is the index just added, because each pass adds exactly one index.
            champsRng.Add(playableChamps[rngs[i]]);
        }
        
        return champsRng;
    }

    public void DestroyAllies()
    {
        foreach (var ally in _allies)
        {
            Destroy(ally.gameObject);
        }

        _allies.Clear();
        // Both lists are cleared, so neither keeps a destroyed ally.
        MobaTrainingParent.allies.Clear();
    }
}
