/*
 * Follows the same single-definition wrapper pattern, holding a ChasingCasterProgressionDefinition
 * instead. Serialization and display names are forwarded to the held object. SetChampion replaces
 * it with a new progression definition for the given champion and logs the key each time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class SingleChasingCasterLogaritmicDefinition : IFSSerializable
{
    private ChasingCasterProgressionDefinition _selectedChampionSpawnDefinitions;

    public SingleChasingCasterLogaritmicDefinition()
    {
        _selectedChampionSpawnDefinitions = new ChasingCasterProgressionDefinition();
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

    /// <summary>
    /// Exposes the held object only through the base type, since this wrapper has no concrete-typed
    /// getter.
    /// </summary>
    public BaseChasingCasterDefinition GetChampion()
    {
        return _selectedChampionSpawnDefinitions;
    }

    public BaseChasingCasterDefinition SetChampion(ChampionKey championKey)
    {
        Debug.Log("Set champion: " + championKey.ToString());
        ChasingCasterProgressionDefinition def = new ChasingCasterProgressionDefinition();
        def.SetChampionKey(championKey);
        // The replacement got only its champion key, so any display name set earlier stays on the
        // old object.
        _selectedChampionSpawnDefinitions = def;
        return def;
    }
}
