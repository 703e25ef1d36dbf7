/*
 * Defines the survival kiting asset. It replaces the stats definition with individual fields,
 * mostly logarithmic wrappers, plus survival training, ranged caster progression and movement
 * restriction parts. Serialize writes the base, the training part and plain ints directly, then
 * asks each wrapper to write itself under a given key. Deserialize rebuilds each wrapper through a
 * constructor that takes the same key, so the key strings in the two methods must match pair by
 * pair.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "KitingDodgeSurvivalSO", menuName = "Scriptable Objects/KitingDodgeSurvivalSO")]
[System.Serializable]

public class KitingDodgeSurvivalSO : TrainingParentSO
{
    public SurvivalDefinition trainingDefinition;

    /// <summary>
    /// Stored as a plain int under "enemiesCount", not as a progression value.
    /// </summary>
    public int enemiesCount;

    /// <summary>
    /// Player health stays a plain int, while player speed, damage and attack speed are logarithmic
    /// wrappers.
    /// </summary>
    public int playerHealth;
    public IntLogaritmic playerSpeed;
    public IntLogaritmic playerAttackDamage;
    public FloatLogaritmic playerAttackSpeed;
    public IntLogaritmic meleeHealth;
    public IntLogaritmic meleeSpeed;
    public IntLogaritmic meleeAttackDamage;
    public FloatLogaritmic meleeAttackSpeed;
    public RangedCasterProgressionDefinition rangedCasterDefinition;
    public MovementRestrictionDefinition movementRestriction;

    /// <summary>
    /// Every wrapper and nested definition must be non-null here. Each key string passed, for
    /// example "meleeSpeed", must also be used when the matching wrapper is constructed in
    /// Deserialize.
    /// </summary>
    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        trainingDefinition.Serialize(fs);
        fs.Add("enemiesCount", enemiesCount);

        fs.Add("playerHealth", playerHealth);
        playerSpeed.Serialize("playerSpeed", fs);
        playerAttackDamage.Serialize("playerAttackDamage", fs);
        playerAttackSpeed.Serialize("playerAttackSpeed", fs);


        meleeHealth.Serialize("meleeHealth", fs);
        meleeSpeed.Serialize("meleeSpeed", fs);
        meleeAttackDamage.Serialize("meleeAttackDamage", fs);
        meleeAttackSpeed.Serialize("meleeAttackSpeed", fs);
        rangedCasterDefinition.Serialize(fs);
        movementRestriction.Serialize(fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        trainingDefinition = new SurvivalDefinition();
        trainingDefinition.Deserialize(fs);
        enemiesCount = FSConverter.ToInt("enemiesCount", fs, 0, true);

        playerHealth = FSConverter.ToInt("playerHealth", fs, 0, true);
        // Each wrapper is rebuilt from the dictionary under the same key it was written with, so
        // renaming a key on only one side breaks the load.
        playerSpeed = new IntLogaritmic("playerSpeed", fs);
        playerAttackDamage = new IntLogaritmic("playerAttackDamage", fs);
        playerAttackSpeed = new FloatLogaritmic("playerAttackSpeed", fs);


        meleeHealth = new IntLogaritmic("meleeHealth", fs);
        meleeSpeed = new IntLogaritmic("meleeSpeed", fs);
        meleeAttackDamage = new IntLogaritmic("meleeAttackDamage", fs);
        meleeAttackSpeed = new FloatLogaritmic("meleeAttackSpeed", fs);


        // The progression variant of the ranged caster settings is created new and reads its own
        // keys from fs.
        rangedCasterDefinition = new RangedCasterProgressionDefinition();
        rangedCasterDefinition.Deserialize(fs);

        movementRestriction = new MovementRestrictionDefinition();
        movementRestriction.Deserialize(fs);
    }
}
