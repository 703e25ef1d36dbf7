/*
 * Settings for a survival warm-up training, kept as logaritmic, range and plain float values with
 * built-in defaults. Serialize writes every setting into one flat dictionary after the base and
 * definition keys. Deserialize rebuilds each object from those same keys.
 */
using System.Collections.Generic;

public class SmiteWarmUpSurvivalSO : TrainingParentSO
{
    public SurvivalDefinition trainingDefinition = new SurvivalDefinition()
    {
        lives = 3
    };

    public IntLogaritmic surroundingEntitiesCount = new IntLogaritmic(5);
    public float surroundingRadius = 2.5f;

    public IntLogaritmic enemyHealth = new IntLogaritmic(500);

    public IntLogaritmic smiteDamage = new IntLogaritmic(30);

    public float projectileSize = .3f;
    public FloatLogaritmic projectileSpeed = new FloatLogaritmic(10f);

    public IntLogaritmic allyDamageMin = new IntLogaritmic(20);
    public IntLogaritmic allyDamageMax = new IntLogaritmic(50);
    public RangeValues allyAttackSpeed = new RangeValues(1.2f, 2.1f);

    /// <summary>
    /// All entries share one dictionary, so every key, including those that the base and the
    /// definition write, must be unique or Dictionary.Add throws.
    /// </summary>
    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        trainingDefinition.Serialize(fs);

        allyAttackSpeed.Serialize("allyAttackSpeed", fs);

        allyDamageMin.Serialize("allyDamageMin", fs);
        allyDamageMax.Serialize("allyDamageMax", fs);
        surroundingEntitiesCount.Serialize("surroundingEntitiesCount", fs);
        fs.Add("surroundingRadius", surroundingRadius);
        enemyHealth.Serialize("enemyHealth", fs);
        smiteDamage.Serialize("smiteDamage", fs);
        fs.Add("projectileSize", projectileSize);
        projectileSpeed.Serialize("projectileSpeed", fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        // Every object is rebuilt from the dictionary, so field defaults such as lives = 3 are
        // replaced by the stored values.
        trainingDefinition = new SurvivalDefinition();
        trainingDefinition.Deserialize(fs);

        allyAttackSpeed = new RangeValues();
        allyAttackSpeed.Deserialize("allyAttackSpeed", fs);

        allyDamageMin = new IntLogaritmic("allyDamageMin", fs);
        allyDamageMax = new IntLogaritmic("allyDamageMax", fs);
        surroundingEntitiesCount = new IntLogaritmic("surroundingEntitiesCount", fs);
        // Plain floats are read with a default of 0.
        surroundingRadius = FSConverter.ToFloat("surroundingRadius", fs, 0, true);
        enemyHealth = new IntLogaritmic("enemyHealth", fs);
        smiteDamage = new IntLogaritmic("smiteDamage", fs);
        projectileSize = FSConverter.ToFloat("projectileSize", fs, 0, true);
        projectileSpeed = new FloatLogaritmic("projectileSpeed", fs);

    }
}
