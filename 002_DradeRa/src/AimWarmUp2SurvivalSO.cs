/*
 * Survival-mode counterpart of the aim drill settings, where the speed, spawn-rate and lifespan
 * values are FloatLogaritmic progressions rather than plain numbers. Serialize hands each
 * progression its key so that it writes its own entries. Deserialize rebuilds each one with the
 * constructor that reads that key back, so the key strings in the two methods must match pairwise.
 */
using System.Collections.Generic;

public class AimWarmUp2SurvivalSO : TrainingParentSO
{
    public SurvivalDefinition trainingDefinition;
    public Aim2PlayerDefinition playerDefinition;
    
    /// <summary>
    /// Minimum and maximum speed are kept as two separate progressions rather than one range.
    /// </summary>
    public FloatLogaritmic targetSpeedMin;
    public FloatLogaritmic targetSpeedMax;
    
    public FloatLogaritmic targetsPerSecond;
    public FloatLogaritmic targetsLifeSpan;
    
    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        trainingDefinition.Serialize(fs);
        playerDefinition.Serialize(fs);

        targetSpeedMin.Serialize("targetSpeedMin", fs);
        targetSpeedMax.Serialize("targetSpeedMax", fs);
        targetsPerSecond.Serialize("targetsPerSecond", fs);
        targetsLifeSpan.Serialize("targetsLifeSpan", fs);
    }
    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        
        trainingDefinition = new SurvivalDefinition();
        trainingDefinition.Deserialize(fs);
            
        playerDefinition = new Aim2PlayerDefinition();
        playerDefinition.Deserialize(fs);

        targetSpeedMin = new FloatLogaritmic("targetSpeedMin", fs);
        targetSpeedMax = new FloatLogaritmic("targetSpeedMax", fs);
        targetsPerSecond = new FloatLogaritmic("targetsPerSecond", fs);
        targetsLifeSpan = new FloatLogaritmic("targetsLifeSpan", fs);
    }
}
