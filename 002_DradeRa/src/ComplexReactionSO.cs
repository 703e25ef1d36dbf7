/*
 * Settings for the complex-reaction drill, made of three floats and a StandardDefinition. They are
 * written to and read from the shared dictionary after the base class's entries, with each float
 * stored under its own field name.
 */
using System.Collections.Generic;

public class ComplexReactionSO : TrainingParentSO
{
    public StandardDefinition trainingDefinition;
    public float angularSpeed;
    public float speed;
    public float maxWaitingTime;
    
    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        
        fs.Add("speed", speed);
        fs.Add("angularSpeed", angularSpeed);
        fs.Add("maxWaitingTime", maxWaitingTime);
        trainingDefinition.Serialize(fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);

        speed = FSConverter.ToFloat("speed", fs);
        angularSpeed = FSConverter.ToFloat("angularSpeed", fs);
        maxWaitingTime = FSConverter.ToFloat("maxWaitingTime", fs);
        // It is replaced by a fresh instance, so no earlier state survives a reload.
        trainingDefinition = new StandardDefinition();
        trainingDefinition.Deserialize(fs);
    }
}
