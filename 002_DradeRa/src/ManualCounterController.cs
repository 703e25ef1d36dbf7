/*
 * Holds a float value that callers set directly and returns it unchanged as the progression, with
 * MaxValue fixed at float.MaxValue.
 */
using UnityEngine;

public class ManualCounterController : ICycleGenerator
{
    public float Value { get; private set; }

    public float MaxValue { get; private set; }

    public ManualCounterController(float value = 0)
    {
        MaxValue = float.MaxValue;
        Value = value;
    }

    public void SetValue(float value)
    {
        Value = value;
    }

    public float GetProgression()
    {
        return Value;
    }

}
