/*
 * Standard kiting microgame settings, a StandardDefinition and player and enemy stats, both
 * flattened into the dictionary after the base "level" entry; Deserialize reads them in the
 * opposite order to Serialize, which makes no difference because each part looks up its own keys.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class KitingMicrogameSO : TrainingParentSO
{
    public StandardDefinition trainingDefinition;
    public PlayerAndEnemyStatsDefinition playerAndEnemyStatsDefinition;

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        playerAndEnemyStatsDefinition.Serialize(fs);
        trainingDefinition.Serialize(fs);

    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        trainingDefinition = new StandardDefinition();
        trainingDefinition.Deserialize(fs);
        playerAndEnemyStatsDefinition = new PlayerAndEnemyStatsDefinition();
        playerAndEnemyStatsDefinition.Deserialize(fs);

    }
}
