/*
 * Gathers gold feedback, an integer distance limit and enemy chase/evade timings into one
 * definition. The nested definitions write into and read from the same dictionary as this class,
 * so their keys must not clash with "optimizationMaxDistance".
 */
using System.Collections.Generic;

public class AutoSpacingMicrogameDefinition : IFSSerializable
{
    public GoldFeedbackDefinition goldFeedbackDefinition;
    public int optimizationMaxDistance;
    public ChaseEvadeAIDefinition enemyAIDefinition;

    public virtual void Serialize(Dictionary<string, object> fs)
    {
        goldFeedbackDefinition.Serialize(fs);
        fs.Add("optimizationMaxDistance", optimizationMaxDistance);
        enemyAIDefinition.Serialize(fs);

    }
    
    public virtual void Deserialize(Dictionary<string, object> fs)
    {
        // Fresh nested instances are created before reading, so every nested value comes from the
        // dictionary.
        goldFeedbackDefinition = new GoldFeedbackDefinition();
        goldFeedbackDefinition.Deserialize(fs);

        optimizationMaxDistance = FSConverter.ToInt("optimizationMaxDistance", fs);
        enemyAIDefinition = new ChaseEvadeAIDefinition();
        enemyAIDefinition.Deserialize(fs);
    }
}
