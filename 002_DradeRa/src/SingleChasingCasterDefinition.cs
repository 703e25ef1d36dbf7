/*
 * Wraps one ChasingCasterDefinition and forwards serialization and display-name calls to it. The
 * constructor creates a default definition, and Deserialize fills that current instance in place.
 * SetChampion swaps in a new definition keyed to the given champion and returns it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class SingleChasingCasterDefinition : IFSSerializable
{
    private ChasingCasterDefinition _selectedChampionSpawnDefinitions;

    public SingleChasingCasterDefinition()
    {
        _selectedChampionSpawnDefinitions = new ChasingCasterDefinition();
    }

    public virtual void Serialize(Dictionary<string, object> fs)
    {
        _selectedChampionSpawnDefinitions.Serialize(fs);
    }

    public virtual void Deserialize(Dictionary<string, object> fs)
    {
        _selectedChampionSpawnDefinitions.Deserialize(fs);
    }

    public void SetFieldName(string name)
    {
        _selectedChampionSpawnDefinitions.SetDisplayName(name);
    }

    public BaseChasingCasterDefinition GetChampion()
    {
        return _selectedChampionSpawnDefinitions;
    }

    /// <summary>
    /// Returns the same object as GetChampion, typed as the concrete ChasingCasterDefinition.
    /// </summary>
    public ChasingCasterDefinition GetChampionDefinition()
    {
        return _selectedChampionSpawnDefinitions;
    }

    public BaseChasingCasterDefinition SetChampion(ChampionKey championKey)
    {
        // The new definition gets only the champion key here, so a name set earlier with
        // SetFieldName stays on the replaced object.
        ChasingCasterDefinition def = new ChasingCasterDefinition();
        def.SetChampionKey(championKey);
        _selectedChampionSpawnDefinitions = def;
        return def;
    }
}
