/*
 * Two settings classes for the spacing aim drill: SpacingAimSO holds fixed values, and
 * SpacingAimSurvivalSO holds distances, cooldown and dummy cap as logarithmic progressions. Each
 * writes the base class entries, then its nested training, spawn, AI and gold definitions, then
 * its own values into one dictionary. Deserialize rebuilds each nested definition fresh before
 * reading. The reading order differs from the writing order, which does no harm because entries
 * are looked up by key.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpacingAimSO : TrainingParentSO
{
    public StandardDefinition trainingDefinition;
    
    public RoamTargetSpawnDefinition roamTargetSpawnDefinition;
    public SpacingAIDefinition spacingAIDefinition;

    /// <summary>
    /// These initializer values hold only until Deserialize, which replaces the object with a plain
    /// new GoldFeedbackDefinition filled from the dictionary.
    /// </summary>
    public GoldFeedbackDefinition goldFeedbackDefinition = new GoldFeedbackDefinition()
    {
        goldOnMistake = -50,
        goldOnSuccess = 10,
    };

    public int maxDummiesAlive;

    public float dummyHealthLossImmunityDistance = 300;
    public float walkableDistance = 500;

    public int goldWonOnKilledDummy = 50;
    public float enemyAbilityCooldown = 1.5f;
    
    public float showOutterRangeThreshold = 0;

    /// <summary>
    /// Dictionary.Add throws on a repeated key, so no key written here may also be written by the
    /// base class or by a nested definition.
    /// </summary>
    public override void Serialize( Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        
        trainingDefinition.Serialize(fs);
        roamTargetSpawnDefinition.Serialize(fs);
        spacingAIDefinition.Serialize(fs);
        goldFeedbackDefinition.Serialize(fs);
        // Plain fields come after the nested definitions and use their field names as keys.
        fs.Add("maxDummiesAlive", maxDummiesAlive);
        fs.Add("dummyHealthLossImmunityDistance", dummyHealthLossImmunityDistance);
        fs.Add("walkableDistance", walkableDistance);
        fs.Add("showOutterRangeThreshold", showOutterRangeThreshold);
        fs.Add("goldWonOnKilledDummy", goldWonOnKilledDummy);
        fs.Add("enemyAbilityCooldown", enemyAbilityCooldown);
    }

    public override void Deserialize( Dictionary<string, object> fs)
    {
        base.Deserialize(fs);

        trainingDefinition = new StandardDefinition();
        trainingDefinition.Deserialize(fs);
        
        goldFeedbackDefinition = new GoldFeedbackDefinition();
        goldFeedbackDefinition.Deserialize(fs);
        
        roamTargetSpawnDefinition = new RoamTargetSpawnDefinition();
        roamTargetSpawnDefinition.Deserialize(fs);
        
        spacingAIDefinition = new SpacingAIDefinition();
        spacingAIDefinition.Deserialize(fs);
        
        maxDummiesAlive = FSConverter.ToInt("maxDummiesAlive", fs, 0);
        dummyHealthLossImmunityDistance = FSConverter.ToInt("dummyHealthLossImmunityDistance", fs, 0);
        walkableDistance = FSConverter.ToInt("walkableDistance", fs, 0);
        showOutterRangeThreshold = FSConverter.ToInt("showOutterRangeThreshold", fs, 0);
        goldWonOnKilledDummy = FSConverter.ToInt("goldWonOnKilledDummy", fs, 0);
        enemyAbilityCooldown = FSConverter.ToFloat("enemyAbilityCooldown", fs, 0);
    }
}

/// <summary>
/// In this survival variant, values that change with progress are held as IntLogaritmic or
/// FloatLogaritmic and are serialized under their field name as the key.
/// </summary>
public class SpacingAimSurvivalSO : TrainingParentSO
{
    public SurvivalDefinition trainingDefinition;

    public RoamTargetSpawnProgressionDefinition roamTargetSpawnDefinition;
    /// <summary>
    /// Its Serialize and Deserialize write and read keys such as skillshotOffsetArea and timeToCast
    /// in the same dictionary.
    /// </summary>
    public SpacingAIProgressionDefinition spacingAIProgressionDefinition;

    public GoldFeedbackDefinition goldFeedbackDefinition = new GoldFeedbackDefinition()
    {
        goldOnMistake = -50,
        goldOnSuccess = 10,
    };

    /// <summary>
    /// This field has no initializer, unlike the progressions below.
    /// </summary>
    public IntLogaritmic maxDummiesAlive;

    public FloatLogaritmic
        dummyHealthLossImmunityDistance = new FloatLogaritmic(100, -0.1f, 1f); //the dummy will not lose life if player attacks him beyond this distance

    public FloatLogaritmic
        walkableDistance = new FloatLogaritmic(500, -0.1f, 1f);

    /// <summary>
    /// This is the only plain number in the class; it is written with Add and read back with ToInt.
    /// </summary>
    public int goldWonOnKilledDummy = 50;
    public FloatLogaritmic enemyAbilityCooldown = new FloatLogaritmic(1.5f, -0.1f, 1f);
    
    /// <summary>
    /// It starts from 0 and takes the same trailing arguments as the other FloatLogaritmic fields
    /// in this class.
    /// </summary>
    public FloatLogaritmic showOutterRangeThreshold = new FloatLogaritmic(0, -0.1f, 1f);

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        
        trainingDefinition.Serialize(fs);
        roamTargetSpawnDefinition.Serialize(fs);
        spacingAIProgressionDefinition.Serialize(fs);
        goldFeedbackDefinition.Serialize(fs);
        maxDummiesAlive.Serialize("maxDummiesAlive", fs);
        dummyHealthLossImmunityDistance.Serialize("dummyHealthLossImmunityDistance", fs);
        walkableDistance.Serialize("walkableDistance", fs);
        showOutterRangeThreshold.Serialize("showOutterRangeThreshold", fs);
        enemyAbilityCooldown.Serialize("enemyAbilityCooldown", fs);
        fs.Add("goldWonOnKilledDummy", goldWonOnKilledDummy);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        
        // It is read first although written last, which works because the dictionary is looked up
        // by key and position does not matter.
        goldWonOnKilledDummy = FSConverter.ToInt("goldWonOnKilledDummy", fs, 0);

        trainingDefinition = new SurvivalDefinition();
        trainingDefinition.Deserialize(fs);
        
        roamTargetSpawnDefinition = new RoamTargetSpawnProgressionDefinition();
        roamTargetSpawnDefinition.Deserialize(fs);
        
        goldFeedbackDefinition = new GoldFeedbackDefinition();
        goldFeedbackDefinition.Deserialize(fs);

        spacingAIProgressionDefinition = new SpacingAIProgressionDefinition();
        spacingAIProgressionDefinition.Deserialize(fs);

        // Each progression is built by its key-reading constructor, using the same key that was
        // passed to its Serialize call.
        maxDummiesAlive = new IntLogaritmic("maxDummiesAlive", fs);
        dummyHealthLossImmunityDistance = new FloatLogaritmic("dummyHealthLossImmunityDistance", fs);
        walkableDistance = new FloatLogaritmic("walkableDistance", fs);
        showOutterRangeThreshold = new FloatLogaritmic("showOutterRangeThreshold", fs);
        enemyAbilityCooldown = new FloatLogaritmic("enemyAbilityCooldown", fs);
    }
}
