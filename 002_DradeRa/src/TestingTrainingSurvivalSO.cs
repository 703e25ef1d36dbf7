/*
 * Camera settings for a testing survival scene. Both serialization overrides only call the base
 * class, so the five camera floats are never written to or read from the dictionary.
 */
using System.Collections.Generic;

public class TestingTrainingSurvivalSO : TrainingParentSO
{
    public float CameraAngle = 56;

    public float MaxCameraHeight = 29;
    public float MinCameraHeight = 18;
    public float MaxCameraOffset = -20;
    public float MinCameraOffset = -12;
    
    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
    }
}
