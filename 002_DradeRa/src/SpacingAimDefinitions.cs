/*
 * Three AI parameter sets for spacing drills, each able to write itself into and read itself from
 * a flat string-keyed dictionary. SpacingTopAIDefinition keeps fixed numbers and ranges.
 * SpacingTopProgressionAIDefinition and SpacingAIProgressionDefinition hold most values as
 * logarithmic or range progressions that serialize under a key. In every class Deserialize
 * replaces each field with a freshly built object read from the keys its Serialize wrote, so the
 * field initializer defaults last only until the object is deserialized.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpacingTopAIDefinition : IFSSerializable
{
    /// <summary>
    /// This value is serialized under the key distanceToCastAbility, without the Percentage suffix,
    /// and Deserialize reads that same key, so a rename must change both places.
    /// </summary>
    public int distanceToCastAbilityPercentage = 180;
    public float enemyAbilityCooldown = 4f;
    public int enemyMovementSpeed = 360;
    public float skillshotOffsetArea = 0.1f;
    public int defendingAreaRange = 100;
    /// <summary>
    /// Default ranges give the lower bound first and the upper bound second, for example 0.85 to
    /// 1.25 for movementIntervals.
    /// </summary>
    public RangeValues movementIntervals = new RangeValues(0.85f, 1.25f);
    public RangeValues transitionTimeToStartChasing = new RangeValues(0.5f, 1.5f);
    public RangeValues timeToRetreatingFromShortChasing = new RangeValues(2.5f, 3.5f);
    public RangeValues timeToCastFromLongChasing = new RangeValues(4, 6);
    public RangeValues maxShortChasesInARow = new RangeValues(2, 3);
    public int shortChaseChance = 50;

    public virtual void Serialize( Dictionary<string, object> fs)
    {
        // Dictionary.Add throws if a key already exists, so these keys must not clash with those
        // written by any other part serializing into the same dictionary.
        fs.Add("distanceToCastAbility", distanceToCastAbilityPercentage);
        fs.Add("enemyAbilityCooldown", enemyAbilityCooldown);
        fs.Add("defendingAreaRange", defendingAreaRange);
        fs.Add("enemyMovementSpeed", enemyMovementSpeed);
        fs.Add("skillshotOffsetArea", skillshotOffsetArea);
        fs.Add("shortChaseChance", shortChaseChance);

        // Each range writes its own entries derived from the given key, so that key is the only
        // link to the matching Deserialize call below.
        movementIntervals.Serialize("movementIntervals", fs);
        transitionTimeToStartChasing.Serialize("transitionTimeToStartChasing", fs);
        timeToRetreatingFromShortChasing.Serialize("timeToRetreatingFromShortChasing", fs);
        timeToCastFromLongChasing.Serialize("timeToCastFromLongChasing", fs);
        maxShortChasesInARow.Serialize("maxShortChasesInARow", fs);
    }

    public virtual void Deserialize( Dictionary<string, object> fs)
    {
        distanceToCastAbilityPercentage = FSConverter.ToInt("distanceToCastAbility", fs, 0);
        enemyAbilityCooldown = FSConverter.ToFloat("enemyAbilityCooldown", fs, 0);
        defendingAreaRange = FSConverter.ToInt("defendingAreaRange", fs, 0);
        enemyMovementSpeed = FSConverter.ToInt("enemyMovementSpeed", fs, 0);
        skillshotOffsetArea = FSConverter.ToFloat("skillshotOffsetArea", fs, 0);
        shortChaseChance = FSConverter.ToInt("shortChaseChance", fs, 0);
        
        // A new RangeValues is created before each read, so the values from the field initializers
        // are discarded rather than kept as fallbacks.
        movementIntervals = new RangeValues();
        movementIntervals.Deserialize("movementIntervals", fs);
        transitionTimeToStartChasing = new RangeValues();
        transitionTimeToStartChasing.Deserialize("transitionTimeToStartChasing", fs);
        timeToRetreatingFromShortChasing = new RangeValues();
        timeToRetreatingFromShortChasing.Deserialize("timeToRetreatingFromShortChasing", fs);
        timeToCastFromLongChasing = new RangeValues();
        timeToCastFromLongChasing.Deserialize("timeToCastFromLongChasing", fs);
        maxShortChasesInARow = new RangeValues();
        maxShortChasesInARow.Deserialize("maxShortChasesInARow", fs);
    }
}

public class SpacingTopProgressionAIDefinition : IFSSerializable
{
    public IntLogaritmic distanceToCastAbility = new IntLogaritmic(180, 0.5f, 0);
    public FloatLogaritmic enemyAbilityCooldown = new FloatLogaritmic(6, -0.5f, 0);
    public IntLogaritmic enemyMovementSpeed = new IntLogaritmic(360, 10, 1);
    public FloatLogaritmic skillshotOffsetArea = new FloatLogaritmic(0.1f);

    public int defendingAreaRange = 100;
    /// <summary>
    /// These progressions start from a default pair only, and Deserialize later replaces them with
    /// versions read from the dictionary.
    /// </summary>
    public RangeValuesProgression movementIntervals = new RangeValuesProgression(0.85f, 1.25f);
    public RangeValuesProgression transitionTimeToStartChasing = new RangeValuesProgression(0.5f, 1.5f);
    public RangeValuesProgression timeToRetreatingFromShortChasing = new RangeValuesProgression(2, 3);
    public RangeValuesProgression timeToCastFromLongChasing = new RangeValuesProgression(4, 6);
    public RangeValuesProgression maxShortChasesInARow = new RangeValuesProgression(2, 3);
    /// <summary>
    /// Assigning an int literal here relies on an implicit conversion from int to IntLogaritmic.
    /// </summary>
    public IntLogaritmic shortChaseChance = 50;

    public virtual void Serialize( Dictionary<string, object> fs)
    {
        distanceToCastAbility.Serialize("distanceToCastAbility", fs);
        enemyAbilityCooldown.Serialize("enemyAbilityCooldown", fs);
        enemyMovementSpeed.Serialize("enemyMovementSpeed", fs);
        skillshotOffsetArea.Serialize("skillshotOffsetArea", fs);
        
        // Unlike its neighbours, defendingAreaRange is a plain int and goes straight into the
        // dictionary.
        fs.Add("defendingAreaRange", defendingAreaRange);
        
        movementIntervals.Serialize("movementIntervals", fs);
        transitionTimeToStartChasing.Serialize("transitionTimeToStartChasing", fs);
        timeToRetreatingFromShortChasing.Serialize("timeToRetreatingFromShortChasing", fs);
        // The range for timeToCastFromLongChasing is stored under the key
        // timeToRetreatingFromLongChasing, and Deserialize reads it back under that same key, so
        // the value round-trips despite the name mismatch.
        timeToCastFromLongChasing.Serialize("timeToRetreatingFromLongChasing", fs);
        maxShortChasesInARow.Serialize("maxShortChasesInARow", fs);
        shortChaseChance.Serialize("shortChaseChance", fs);
    }

    public virtual void Deserialize( Dictionary<string, object> fs)
    {
        // Each progression is rebuilt by its key-reading constructor, which must pair with the
        // Serialize call that uses the same key.
        distanceToCastAbility = new IntLogaritmic("distanceToCastAbility", fs);
        enemyAbilityCooldown = new FloatLogaritmic("enemyAbilityCooldown", fs);
        enemyMovementSpeed = new IntLogaritmic("enemyMovementSpeed", fs);
        skillshotOffsetArea = new FloatLogaritmic("skillshotOffsetArea", fs);
        
        // It is read back as an int, matching the int written in Serialize.
        defendingAreaRange = FSConverter.ToInt("defendingAreaRange", fs, 0);
        movementIntervals = new RangeValuesProgression("movementIntervals", fs);
        transitionTimeToStartChasing = new RangeValuesProgression("transitionTimeToStartChasing", fs);
        timeToRetreatingFromShortChasing = new RangeValuesProgression("timeToRetreatingFromShortChasing", fs);
        timeToCastFromLongChasing = new RangeValuesProgression("timeToRetreatingFromLongChasing", fs);
        maxShortChasesInARow = new RangeValuesProgression("maxShortChasesInARow", fs);
        shortChaseChance = new IntLogaritmic("shortChaseChance", fs);
    }
}

public class SpacingAIProgressionDefinition : IFSSerializable
{
    public float minDistanceToPlayer = 250;
    public RangeValues enemiesAttackRange = new RangeValues(80, 100);
    /// <summary>
    /// timeToCast is a progression, while enemiesAttackRange above is a plain RangeValues written
    /// as two separate keys.
    /// </summary>
    public RangeValuesProgression timeToCast = new RangeValuesProgression(0.5f, 1f);
    public IntLogaritmic rangedSpeed = new IntLogaritmic(360, 0, 0);
    public FloatLogaritmic skillshotOffsetArea = new FloatLogaritmic(0.1f, 0, 0);

    public RangeValuesProgression movementIntervals = new RangeValuesProgression(0.85f, 1.25f);
    public RangeValuesProgression timeToStartChasing = new RangeValuesProgression(0.5f, 1.5f);
    public RangeValuesProgression maxFakeOutsInARow = new RangeValuesProgression(2, 3);
    public RangeValuesProgression timeToRetreating = new RangeValuesProgression(3f, 4f);
    public RangeValuesProgression timeToRetreatingAfterCast = new RangeValuesProgression(0.3f, 0.5f);
    public IntLogaritmic ChanceForFakeOut = new IntLogaritmic(25);

    /// <summary>
    /// Unlike the other two classes, these methods are not virtual, so a subclass cannot override
    /// them.
    /// </summary>
    public void Serialize(Dictionary<string, object> fs)
    {
        fs.Add("minDistanceToPlayer", minDistanceToPlayer);
        // The attack range is flattened into two keys with min and max prefixes, and Deserialize
        // rebuilds it with the two-argument RangeValues constructor.
        fs.Add("minEnemiesAttackRange", enemiesAttackRange.Min);
        fs.Add("maxEnemiesAttackRange", enemiesAttackRange.Max);

        timeToCast.Serialize("timeToCast", fs);

        rangedSpeed.Serialize("rangedSpeed", fs);
        skillshotOffsetArea.Serialize("skillshotOffsetArea", fs);
        movementIntervals.Serialize("movementIntervals", fs);
        timeToStartChasing.Serialize("timeToStartChasing", fs);
        maxFakeOutsInARow.Serialize("maxFakeOutsInARow", fs);
        timeToRetreating.Serialize("timeToRetreating", fs);
        timeToRetreatingAfterCast.Serialize("timeToRetreatingAfterCast", fs);
        ChanceForFakeOut.Serialize("ChanceForFakeOut", fs);
    }

    public void Deserialize( Dictionary<string, object> fs)
    {
        minDistanceToPlayer = FSConverter.ToFloat("minDistanceToPlayer", fs, 0);
        enemiesAttackRange = new RangeValues(FSConverter.ToFloat("minEnemiesAttackRange", fs, 0), FSConverter.ToFloat("maxEnemiesAttackRange", fs, 0));
        
        timeToCast = new RangeValuesProgression("timeToCast", fs);
        rangedSpeed = new IntLogaritmic("rangedSpeed", fs);
        skillshotOffsetArea = new FloatLogaritmic("skillshotOffsetArea", fs);
        movementIntervals = new RangeValuesProgression("movementIntervals", fs);
        timeToStartChasing = new RangeValuesProgression("timeToStartChasing", fs);
        maxFakeOutsInARow = new RangeValuesProgression("maxFakeOutsInARow", fs);
        timeToRetreating = new RangeValuesProgression("timeToRetreating", fs);
        timeToRetreatingAfterCast = new RangeValuesProgression("timeToRetreatingAfterCast", fs);
        // ChanceForFakeOut keeps its capitalised key, so the string must match exactly when it is
        // read.
        ChanceForFakeOut = new IntLogaritmic("ChanceForFakeOut", fs);
    }
}
