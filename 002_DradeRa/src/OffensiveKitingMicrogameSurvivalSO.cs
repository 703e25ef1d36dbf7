/*
 * Holds the survival-mode settings for the kiting drill: a survival definition plus logarithmic
 * wrappers for player attack speed, damage, speed, enemy health and speed, and tower range. Each
 * wrapper writes itself under its own key in Serialize and is rebuilt from that same key in
 * Deserialize, so the keys in both methods must stay identical.
 */
using System.Collections.Generic;

public class OffensiveKitingMicrogameSurvivalSO : TrainingParentSO
{
    public SurvivalDefinition trainingDefinition;
    public FloatLogaritmic playerAttackSpeed;
    public IntLogaritmic playerAttackDamage;
    public IntLogaritmic playerSpeed;
    public IntLogaritmic enemyHealth;
    public IntLogaritmic enemySpeed;
    public IntLogaritmic towerRange;

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);

        trainingDefinition.Serialize(fs);
        playerAttackSpeed.Serialize("playerAttackSpeed", fs);
        playerAttackDamage.Serialize("playerAttackDamage", fs);
        playerSpeed.Serialize("playerSpeed", fs);
        enemyHealth.Serialize("enemyHealth", fs);
        enemySpeed.Serialize("enemySpeed", fs);
        towerRange.Serialize("towerRange", fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);

        trainingDefinition = new SurvivalDefinition();
        trainingDefinition.Deserialize(fs);

        playerAttackSpeed = new FloatLogaritmic("playerAttackSpeed", fs);
        playerAttackDamage = new IntLogaritmic("playerAttackDamage", fs);
        playerSpeed = new IntLogaritmic("playerSpeed", fs);
        enemyHealth = new IntLogaritmic("enemyHealth", fs);
        enemySpeed = new IntLogaritmic("enemySpeed", fs);
        // In this survival config the "towerRange" key holds a wrapper, while the standard config
        // stores a plain int under the same key.
        towerRange = new IntLogaritmic("towerRange", fs);
    }
}
