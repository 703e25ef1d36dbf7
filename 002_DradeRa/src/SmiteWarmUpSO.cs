/*
 * Holds a smite training's settings, with inline defaults for every field, and copies them through
 * one flat string-keyed dictionary shared with the base class. Serialize writes the definition,
 * the allyAttackSpeed range and eight plain numbers. Deserialize replaces each of them from the
 * dictionary, so the inline defaults apply only to instances that are never deserialized.
 */
using System.Collections.Generic;
using UnityEngine;


public class SmiteWarmUpSO : TrainingParentSO
{
    /// <summary>
    /// The object created here, with trainingDuration 5, is discarded by Deserialize, which builds
    /// a plain StandardDefinition and fills it from the dictionary.
    /// </summary>
    public StandardDefinition trainingDefinition = new StandardDefinition() { trainingDuration = 5};
    public int surroundingEntitiesCount = 5;
    public float surroundingRadius = 2.5f;
    public int enemyHealth = 10000;
    public int smiteDamage = 600;
    public float projectileSize = 0.3f;
    public float projectileSpeed = 10f;
    public int allyDamageMin = 100;
    public int allyDamageMax = 260;
    public RangeValues allyAttackSpeed = new RangeValues(1.2f, 2.1f);



    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);

        trainingDefinition.Serialize(fs);

        // RangeValues writes its own entries under the allyAttackSpeed name, and Deserialize reads
        // them back with the same name.
        allyAttackSpeed.Serialize("allyAttackSpeed",fs);

        fs.Add("surroundingEntitiesCount", surroundingEntitiesCount);

        fs.Add("surroundingRadius", surroundingRadius);

        fs.Add("enemyHealth", enemyHealth);

        fs.Add("smiteDamage", smiteDamage);

        fs.Add("projectileSize", projectileSize);

        fs.Add("projectileSpeed", projectileSpeed);

        fs.Add("allyDamageMin", allyDamageMin);

        fs.Add("allyDamageMax", allyDamageMax);

    
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        

        trainingDefinition = new StandardDefinition();

        trainingDefinition.Deserialize(fs);

        allyAttackSpeed = new RangeValues();

        allyAttackSpeed.Deserialize("allyAttackSpeed",fs);

        surroundingEntitiesCount = FSConverter.ToInt("surroundingEntitiesCount", fs, 0);

        surroundingRadius = FSConverter.ToFloat("surroundingRadius", fs, 0f);

        enemyHealth = FSConverter.ToInt("enemyHealth", fs, 0);

        smiteDamage = FSConverter.ToInt("smiteDamage", fs, 0);


        projectileSize =  FSConverter.ToFloat("projectileSize", fs, 0f);

        projectileSpeed = FSConverter.ToFloat("projectileSpeed", fs, 0f);

        allyDamageMin = FSConverter.ToInt("allyDamageMin", fs, 0);

        allyDamageMax = FSConverter.ToInt("allyDamageMax", fs, 0);
    }
}
