/*
 * Base holder for a list of caster definitions; subclasses supply the serialized form and the
 * concrete caster type.
 */
using System.Collections.Generic;

public class BaseChasingCastersSpawnDefinition : IFSSerializable
{
    public List<BaseChasingCasterDefinition> selectedChampionSpawnDefinitions;

    public virtual void Serialize(Dictionary<string, object> fs)
    {
    }
    
    public virtual void Deserialize(Dictionary<string, object> fs)
    {
        // The list is created here, so subclasses call this before adding entries. Until then, or
        // until it is assigned, the list is null.
        this.selectedChampionSpawnDefinitions = new List<BaseChasingCasterDefinition>();
    }

    public virtual BaseChasingCasterDefinition AddChampion(ChampionKey championKey)
    {
        // Returns null here; subclasses create and add their own caster type.
        return null;
    }

    public virtual void RemoveChampion(int indexToRemove)
    {
        selectedChampionSpawnDefinitions.RemoveAt(indexToRemove);
    }
}
