/*
 * Spawn settings for plain casters: a spawn rate, a cap on living entities, and a list of
 * ChasingCasterDefinition entries nested under "selectedChampions". Each caster adds one entry
 * keyed by its display name or champion key, so two casters that produce the same key make
 * Dictionary.Add throw.
 */
using System.Collections.Generic;
using System.Linq;

public class ChasingCastersSpawnDefinition : BaseChasingCastersSpawnDefinition
{
    public float spawnsPerSecond;
    public int maxEntitiesAlive;

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);

        var championsDefinitionDictionary = new Dictionary<string, object>();
        foreach (var item in this.selectedChampionSpawnDefinitions)
        {
            item.Serialize(championsDefinitionDictionary);
        }

        fs.Add("selectedChampions", championsDefinitionDictionary);
        fs.Add("spawnsPerSecond", spawnsPerSecond);
        fs.Add("maxEntitiesAlive", maxEntitiesAlive);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        // Without a "selectedChampions" key the list stays empty. Each nested entry is read back
        // as a ChasingCasterDefinition whatever its key says, and the cast throws if a value is
        // not a string-keyed dictionary.
        if (fs.Keys.Contains("selectedChampions"))
        {
            foreach (var item in (Dictionary<string, object>)fs["selectedChampions"])
            { 
                var championData = (Dictionary<string, object>)item.Value;
                var casterDefinition = new ChasingCasterDefinition();
                casterDefinition.Deserialize(championData);

                selectedChampionSpawnDefinitions.Add(casterDefinition);
            }
        }
        spawnsPerSecond = FSConverter.ToFloat("spawnsPerSecond", fs);
        maxEntitiesAlive = FSConverter.ToInt("maxEntitiesAlive", fs);
    }
    /// <summary>
    /// Needs the list to exist, which Deserialize or an assignment provides. The new caster has
    /// only its champion key set and is also returned to the caller.
    /// </summary>
    public override BaseChasingCasterDefinition AddChampion(ChampionKey championKey)
    {
        var casterDefinition = new ChasingCasterDefinition();
        casterDefinition.SetChampionKey(championKey);
        selectedChampionSpawnDefinitions.Add(casterDefinition);

        return casterDefinition;
    }
}
