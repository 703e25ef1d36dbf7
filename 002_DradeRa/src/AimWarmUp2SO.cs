/*
 * Holds the settings of a fixed-difficulty aim drill and moves them to and from a flat
 * string-keyed dictionary. Serialize lets the base class write first, then the nested training and
 * player definitions, then its own values. Deserialize reads the same keys back into freshly built
 * nested definitions. All parts write into one dictionary with Add, so a key repeated across parts
 * throws.
 */
using System.Collections.Generic;
using UnityEngine;

public class AimWarmUp2SO : TrainingParentSO
{
    public StandardDefinition trainingDefinition;
    public Aim2PlayerDefinition playerDefinition;
    
    public float targetsPerSecond;
    public RangeValues targetSpeedRange = new RangeValues();
    public float targetsLifeSpan;
    
    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        trainingDefinition.Serialize(fs);
        playerDefinition.Serialize(fs);

        fs.Add("targetsPerSecond", targetsPerSecond);
        // The range is flattened into two keys for Min and Max, which Deserialize reassembles
        // through the two-argument RangeValues constructor.
        fs.Add("targetSpeedRangeMin", targetSpeedRange.Min);
        fs.Add("targetSpeedRangeMax", targetSpeedRange.Max);
        
        fs.Add("targetsLifeSpan", targetsLifeSpan);
    }
    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);

        trainingDefinition = new StandardDefinition();
        trainingDefinition.Deserialize(fs);
        
        playerDefinition = new Aim2PlayerDefinition();
        playerDefinition.Deserialize(fs);

        targetsPerSecond = FSConverter.ToFloat("targetsPerSecond", fs);
        targetSpeedRange = new RangeValues(
            FSConverter.ToFloat("targetSpeedRangeMin", fs), 
            FSConverter.ToFloat("targetSpeedRangeMax", fs)
            );
        targetsLifeSpan = FSConverter.ToFloat("targetsLifeSpan", fs);
    }
}
