/*
 * Same shape as the plain spawn settings, but the rate and the cap are FloatLogaritmic and
 * IntLogaritmic objects that serialize themselves under their names. Each nested caster is a
 * ChasingCasterProgressionDefinition.
 */
using System.Collections.Generic;
using System.Linq;

public class ChasingCastersSpawnProgressionDefinition : BaseChasingCastersSpawnDefinition
{
    public FloatLogaritmic spawnsPerSecond;
    public IntLogaritmic maxEntitiesAlive;

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);

        var championsDefinitionDictionary = new Dictionary<string, object>();
        foreach (var item in this.selectedChampionSpawnDefinitions)
        {
            item.Serialize(championsDefinitionDictionary);
        }

        // All casters share one nested dictionary, so each one must produce a distinct "enemy"
        // key.
        fs.Add("selectedChampions", championsDefinitionDictionary);
        spawnsPerSecond.Serialize("spawnsPerSecond", fs);
        maxEntitiesAlive.Serialize("maxEntitiesAlive", fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        // Entries are rebuilt as progression casters in the dictionary's enumeration order. A
        // missing "selectedChampions" key leaves the list empty.
        if (fs.Keys.Contains("selectedChampions"))
        {
            foreach (var item in (Dictionary<string, object>)fs["selectedChampions"])
            {
                var championData = (Dictionary<string, object>)item.Value;
                var casterDefinition = new ChasingCasterProgressionDefinition();
                casterDefinition.Deserialize(championData);

                selectedChampionSpawnDefinitions.Add(casterDefinition);
            }
        }
        spawnsPerSecond = new FloatLogaritmic("spawnsPerSecond", fs);
        maxEntitiesAlive = new IntLogaritmic("maxEntitiesAlive", fs);
    }
    
    public override BaseChasingCasterDefinition AddChampion(ChampionKey championKey)
    {
        // The new caster gets fresh logarithmic objects for each stat and has only its champion
        // key set. It is added to the list and also returned for further editing.
        var casterDefinition = new ChasingCasterProgressionDefinition()
        {
            spawnWeight = new FloatLogaritmic(),
            movementSpeed = new IntLogaritmic(),
            attackRangeMax = new FloatLogaritmic(),
            attackRangeMin = new FloatLogaritmic(),
            skillshotOffsetArea = new FloatLogaritmic()
        };

        casterDefinition.SetChampionKey(championKey); 
        selectedChampionSpawnDefinitions.Add(casterDefinition);

        return casterDefinition;
    }
}
