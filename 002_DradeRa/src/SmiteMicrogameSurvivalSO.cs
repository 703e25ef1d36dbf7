/*
 * Survival settings for the smite microgame, matching SmiteMicrogameSO except that lives starts at
 * 3 in the SurvivalDefinition and the enemy threshold, max health and smite cooldown are
 * Logaritmic values built from 600, 3000 and 5. The ally ranges use the same Min and Max keys as
 * the standard mode, including the "allyAttackTimerRange" prefix for the speed range. Deserialize
 * discards every initializer, replacing each field with an instance read from the dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

public class SmiteMicrogameSurvivalSO : TrainingParentSO
{
    public SurvivalDefinition trainingDefinition = new SurvivalDefinition
    {
        lives = 3,
    };

    public RangeValues allyAttackSpeedRange = new RangeValues(0.5f, 1f);
    public RangeValues allyAttackDamageRange = new RangeValues(50, 60);

    public IntLogaritmic enemyThreshold = new IntLogaritmic(600);
    public IntLogaritmic enemyMaxHealth = new IntLogaritmic(3000);

    public FloatLogaritmic smiteCooldown = new FloatLogaritmic(5);

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        trainingDefinition.Serialize(fs);
        
        fs.Add("allyAttackTimerRange"+"Min", allyAttackSpeedRange.Min);
        fs.Add("allyAttackTimerRange"+"Max", allyAttackSpeedRange.Max);
        fs.Add(nameof(allyAttackDamageRange)+"Min", allyAttackDamageRange.Min);
        fs.Add(nameof(allyAttackDamageRange)+"Max", allyAttackDamageRange.Max);
        enemyThreshold.Serialize(nameof(enemyThreshold), fs);
        enemyMaxHealth.Serialize(nameof(enemyMaxHealth), fs);
        smiteCooldown.Serialize(nameof(smiteCooldown), fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);

        trainingDefinition = new SurvivalDefinition();
        trainingDefinition.Deserialize(fs);
        
        allyAttackSpeedRange = new RangeValues(FSConverter.ToFloat("allyAttackTimerRange" + "Min", fs, 0f, true), FSConverter.ToFloat("allyAttackTimerRange" + "Max", fs, 0f, true));
        
        allyAttackDamageRange = new RangeValues(FSConverter.ToFloat(nameof(allyAttackDamageRange)+"Min", fs, 0f, true), FSConverter.ToFloat(nameof(allyAttackDamageRange)+"Max", fs, 0f, true));
        
        // Each Logaritmic value is rebuilt from the dictionary under the same nameof key that
        // Serialize passed it.
        enemyThreshold = new IntLogaritmic(nameof(enemyThreshold), fs);
        enemyMaxHealth = new IntLogaritmic(nameof(enemyMaxHealth), fs);
        smiteCooldown = new FloatLogaritmic(nameof(smiteCooldown), fs);
    }
}
