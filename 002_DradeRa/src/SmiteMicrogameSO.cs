/*
 * Settings for the standard smite microgame, with field initializers as defaults: trainingDuration
 * 5, ally attack speed range 0.5 to 1, ally damage range 50 to 60, enemy threshold 600 against max
 * health 3000, and smite cooldown 5. Serialize stores each range as two entries, Min and Max, and
 * Deserialize replaces every field with what the dictionary holds.
 */
using System.Collections.Generic;
using UnityEngine;

public class SmiteMicrogameSO : TrainingParentSO
{
    public StandardDefinition trainingDefinition = new StandardDefinition
    {
        trainingDuration = 5,
    };

    public RangeValues allyAttackSpeedRange = new RangeValues(0.5f, 1f);
    public RangeValues allyAttackDamageRange = new RangeValues(50, 60);

    public int enemyThreshold = 600;
    public int enemyMaxHealth = 3000;

    public float smiteCooldown = 5;

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        trainingDefinition.Serialize(fs);
        
        // The speed range is stored under the literal prefix "allyAttackTimerRange", not its field
        // name, giving the keys "allyAttackTimerRangeMin" and "allyAttackTimerRangeMax"; renaming
        // the field leaves these keys unchanged, unlike the nameof keys below.
        fs.Add("allyAttackTimerRange"+"Min", allyAttackSpeedRange.Min);
        fs.Add("allyAttackTimerRange"+"Max", allyAttackSpeedRange.Max);
        fs.Add(nameof(allyAttackDamageRange)+"Min", allyAttackDamageRange.Min);
        fs.Add(nameof(allyAttackDamageRange)+"Max", allyAttackDamageRange.Max);
        fs.Add(nameof(enemyThreshold), enemyThreshold);
        fs.Add(nameof(enemyMaxHealth), enemyMaxHealth);
        fs.Add(nameof(smiteCooldown), smiteCooldown);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);

        // A fresh StandardDefinition replaces the initialized one, so the trainingDuration of 5
        // set above does not carry over.
        trainingDefinition = new StandardDefinition();
        trainingDefinition.Deserialize(fs);
        
        allyAttackSpeedRange = new RangeValues(FSConverter.ToFloat("allyAttackTimerRange" + "Min", fs, 0f, true), FSConverter.ToFloat("allyAttackTimerRange" + "Max", fs, 0f, true));
        
        allyAttackDamageRange = new RangeValues(FSConverter.ToFloat(nameof(allyAttackDamageRange)+"Min", fs, 0f, true), FSConverter.ToFloat(nameof(allyAttackDamageRange)+"Max", fs, 0f, true));
        
        enemyThreshold = FSConverter.ToInt(nameof(enemyThreshold), fs, 0, true);
        enemyMaxHealth = FSConverter.ToInt(nameof(enemyMaxHealth), fs, 0, true);
        smiteCooldown = FSConverter.ToFloat(nameof(smiteCooldown), fs, 0f, true);
    }
}
