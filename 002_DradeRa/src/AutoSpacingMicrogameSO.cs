/*
 * Auto-spacing microgame settings: the base data, three definitions and two integer ranges are
 * flattened into one shared dictionary and read back from it by key.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AutoSpacingMicrogameSO : TrainingParentSO
{
    [Header("Training Parameters")]
    public StandardDefinition trainingDefinition;
    public PlayerAndEnemyStatsDefinition statsDefinition;
    public AutoSpacingMicrogameDefinition autoSpacingDefinition;
    public int closeToEnemyAttackRangeDistance;
    public int enemyAttackRange;

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);

        statsDefinition.Serialize(fs);
        trainingDefinition.Serialize(fs);
        autoSpacingDefinition.Serialize(fs);
        // The field is stored under a key that differs from its name, and Deserialize reads that
        // same key; Dictionary.Add throws if an earlier writer already used either key.
        fs.Add("closeToEnemyRangeDistance", closeToEnemyAttackRangeDistance);
        fs.Add("enemyAttackRange", enemyAttackRange);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);

        // The read order differs from the write order, which is harmless because every value is
        // fetched by its key.
        trainingDefinition = new StandardDefinition();
        trainingDefinition.Deserialize(fs);

        statsDefinition = new PlayerAndEnemyStatsDefinition();
        statsDefinition.Deserialize(fs);
        
        autoSpacingDefinition = new AutoSpacingMicrogameDefinition();
        autoSpacingDefinition.Deserialize(fs);

        closeToEnemyAttackRangeDistance = FSConverter.ToInt("closeToEnemyRangeDistance", fs);
        enemyAttackRange = FSConverter.ToInt("enemyAttackRange", fs);
    }
}
