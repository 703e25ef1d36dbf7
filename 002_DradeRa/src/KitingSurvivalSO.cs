/*
 * Survival settings for the kiting microgame. In place of a stats definition it keeps five
 * separate Logaritmic values, for player attack speed, attack damage and speed and for enemy
 * health and speed. Each is written and read under its own field name through nameof, after the
 * base "level" entry and the SurvivalDefinition. Renaming any of these fields changes its key, so
 * values stored under the old name would no longer be looked up.
 */
using System.Collections.Generic;
using UnityEngine;

public class KitingSurvivalSO : TrainingParentSO
{
    public SurvivalDefinition trainingDefinition;

    public FloatLogaritmic playerAttackSpeed;
    public IntLogaritmic playerAttackDamage;
    public IntLogaritmic playerSpeed;
    public IntLogaritmic enemyHealth;
    public IntLogaritmic enemySpeed;
    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        trainingDefinition.Serialize(fs);
        playerAttackSpeed.Serialize(nameof(playerAttackSpeed), fs);
        playerAttackDamage.Serialize(nameof(playerAttackDamage), fs);
        playerSpeed.Serialize(nameof(playerSpeed), fs);
        enemyHealth.Serialize(nameof(enemyHealth), fs);
        enemySpeed.Serialize(nameof(enemySpeed), fs);

    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        trainingDefinition = new SurvivalDefinition();
        trainingDefinition.Deserialize(fs);
        playerAttackSpeed = new FloatLogaritmic(nameof(playerAttackSpeed), fs);
        playerAttackDamage = new IntLogaritmic(nameof(playerAttackDamage), fs);
        playerSpeed = new IntLogaritmic(nameof(playerSpeed), fs);
        enemyHealth = new IntLogaritmic(nameof(enemyHealth), fs);
        enemySpeed = new IntLogaritmic(nameof(enemySpeed), fs);
    }
}
