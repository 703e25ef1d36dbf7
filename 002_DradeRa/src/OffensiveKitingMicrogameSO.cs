/*
 * Holds the standard-mode settings for the kiting drill: training definition, player and enemy
 * stats, and tower range. Serialize writes them into a shared string-keyed dictionary, and
 * Deserialize builds new definition objects before filling them from it.
 */
using System.Collections.Generic;

public class OffensiveKitingMicrogameSO : TrainingParentSO
{
    public StandardDefinition trainingDefinition;
    public PlayerAndEnemyStatsDefinition statsDefinition;
    public int towerRange;

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        
        trainingDefinition.Serialize(fs);
        statsDefinition.Serialize(fs);
        // Dictionary.Add throws if "towerRange" is already present, so no other writer into fs may
        // use that key.
        fs.Add("towerRange", towerRange);
        
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        
        trainingDefinition = new StandardDefinition();
        trainingDefinition.Deserialize(fs);

        statsDefinition = new PlayerAndEnemyStatsDefinition();
        statsDefinition.Deserialize(fs);
        
        towerRange =FSConverter.ToInt("towerRange", fs);
    }
}
