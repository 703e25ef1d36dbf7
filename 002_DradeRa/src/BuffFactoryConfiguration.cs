/*
 * Asset holding the list of buff prefabs, which Initialize indexes by BuffKey so that lookups
 * become dictionary reads.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObjects/Buff Factory configuration")]
public class BuffFactoryConfiguration : ScriptableObject
{
    [SerializeField] private Buff[] _buffsPrefabs;

    private Dictionary<string, Buff> BuffsByKey;



    public void Initialize()
    {
        BuffsByKey = new Dictionary<string, Buff>();

        foreach (var buffPrefab in _buffsPrefabs)
            BuffsByKey.Add(buffPrefab.BuffKey, buffPrefab);
    }

    public Buff GetBuffPrefabByBuffKey(string key)
    {
        // An unknown key is logged, and the out value is null.
        if (!BuffsByKey.TryGetValue(key, out Buff buff))
            Debug.Log($"Buff with {key} does not exist");

        return buff;
    }
}
