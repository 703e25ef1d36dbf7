/*
 * Holds survival-mode settings for the auto-spacing microgame: a SurvivalDefinition, an
 * AutoSpacingMicrogameDefinition and eight player and enemy stats, each an IntLogaritmic or
 * FloatLogaritmic. Serialize adds the base "level" entry, then has every part write into the
 * shared dictionary, the Logaritmic values under their field names through nameof. Deserialize
 * rebuilds each part from the same keys.
 */
using System.Collections.Generic;

public class AutoSpacingMicrogameSurvivalSO : TrainingParentSO
{
    public SurvivalDefinition trainingDefinition;
    public AutoSpacingMicrogameDefinition autoSpacingDefinition;

    public FloatLogaritmic playerAttackSpeed;

    public IntLogaritmic playerAttackDamage;
    public IntLogaritmic playerSpeed;
    public IntLogaritmic enemyHealth;
    public IntLogaritmic enemySpeed;
    public IntLogaritmic enemyDamage;
    public FloatLogaritmic enemyAttackSpeed;
    public IntLogaritmic enemyAttackRange;

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        trainingDefinition.Serialize(fs);
        autoSpacingDefinition.Serialize(fs);
        playerAttackSpeed.Serialize(nameof(playerAttackSpeed), fs);
        playerAttackDamage.Serialize(nameof(playerAttackDamage), fs);
        playerSpeed.Serialize(nameof(playerSpeed), fs);
        enemyHealth.Serialize(nameof(enemyHealth), fs);
        enemySpeed.Serialize(nameof(enemySpeed), fs);
        enemyDamage.Serialize(nameof(enemyDamage), fs);
        enemyAttackSpeed.Serialize(nameof(enemyAttackSpeed), fs);
        enemyAttackRange.Serialize(nameof(enemyAttackRange), fs);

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
        // The spacing definition is read between the stats rather than where Serialize writes it;
        // each part reads its own keys, so its position does not change what is loaded.
        autoSpacingDefinition = new AutoSpacingMicrogameDefinition();
        autoSpacingDefinition.Deserialize(fs);
        enemyDamage = new IntLogaritmic(nameof(enemyDamage), fs);
        enemyAttackSpeed = new FloatLogaritmic(nameof(enemyAttackSpeed), fs);
        enemyAttackRange = new IntLogaritmic(nameof(enemyAttackRange), fs);
    }
}
