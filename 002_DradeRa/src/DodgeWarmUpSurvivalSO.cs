/*
 * Survival form of the dodge settings: a SurvivalDefinition replaces the standard one, and the two
 * values become FloatLogaritmic objects that write themselves under the given names. Deserialize
 * rebuilds each object from the same dictionary, starting with the base class.
 */
using System.Collections.Generic;
using UnityEngine;


public class DodgeWarmUpSurvivalSO : TrainingParentSO
{
    public SurvivalDefinition trainingDefinition;

    public FloatLogaritmic targetLifeTime;
    public FloatLogaritmic spawnsPerSecond;


    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);

        trainingDefinition.Serialize(fs);

        targetLifeTime.Serialize("targetLifeTime", fs);
        spawnsPerSecond.Serialize("spawnsPerSecond", fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);

        trainingDefinition = new SurvivalDefinition();
        trainingDefinition.Deserialize(fs);

        targetLifeTime = new FloatLogaritmic("targetLifeTime", fs, null);
        spawnsPerSecond = new FloatLogaritmic("spawnsPerSecond", fs, null);
    }

}
