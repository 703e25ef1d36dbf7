/*
 * Asset listing summoner spell prefabs. Initialize indexes them by the spellType of each prefab's
 * data asset.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObjects/Summoners Factory configuration")]
public class SummonerSpellFactoryConfiguration : ScriptableObject
{
    [SerializeField] private BaseSummonerSpell[] _summonersPrefabs;

    private Dictionary<SpellType, BaseSummonerSpell> SummonerByType;



    public void Initialize()
    {
        SummonerByType = new Dictionary<SpellType, BaseSummonerSpell>();

        foreach (var _summonersPrefab in _summonersPrefabs)
            SummonerByType.Add(_summonersPrefab.SpellDataSo.spellType, _summonersPrefab);
    }

    public BaseSummonerSpell GetSpellBySpellType(SpellType type)
    {
        // An unknown type is logged, and the out value is null.
        if (!SummonerByType.TryGetValue(type, out BaseSummonerSpell spell))
            Debug.Log($"Spell {type} does not exist");

        return spell;
    }
}
