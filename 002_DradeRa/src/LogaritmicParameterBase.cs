/*
 * Holds the three serialized values that a subclass's GetValue combines, plus the generator that
 * supplies the cycle. Every constructor falls back to a ProgressionTimerGenerator, so by default
 * the cycle is the whole seconds since ProgressionTimer started. The copy constructor takes the
 * values but not the source's generator.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public abstract class LogaritmicParameterBase<T>
{
    [SerializeField]
    public T initialValue;
    [SerializeField]
    public float scalingFactor;
    [SerializeField]
    public float constantValue;

    private ICycleGenerator _cycleGenerator;

    public abstract T GetValue();
    public abstract void Serialize(string variableName, Dictionary<string, object> fs);
    public abstract void Deserialize(string variableName, Dictionary<string, object> fs);

    public LogaritmicParameterBase(ICycleGenerator cycleGenerator = null)
    {
        _cycleGenerator = cycleGenerator ?? new ProgressionTimerGenerator();
    }
    
    public LogaritmicParameterBase(T value, ICycleGenerator cycleGenerator = null)
    {
        initialValue = value;
        
        _cycleGenerator = cycleGenerator ?? new ProgressionTimerGenerator();
    }

    public LogaritmicParameterBase(T value, float scalingFactor, float constantValue, ICycleGenerator cycleGenerator = null)
    {
        initialValue = value;
        this.scalingFactor = scalingFactor;
        this.constantValue = constantValue;
        
        _cycleGenerator = cycleGenerator ?? new ProgressionTimerGenerator();
    }

    public LogaritmicParameterBase(LogaritmicParameterBase<T> value, ICycleGenerator cycleGenerator = null)
    {
        initialValue = value.initialValue;
        scalingFactor = value.scalingFactor;
        constantValue = value.constantValue;

        _cycleGenerator = cycleGenerator ?? new ProgressionTimerGenerator();
    }

    /// <summary>
    /// Returns typeof(T), not the runtime class of the instance.
    /// </summary>
    public Type GetType()
    {
        return typeof(T);
    }

    /// <summary>
    /// The text follows GetValue, so it can change as the cycle advances.
    /// </summary>
    public sealed override string ToString()
    {
        return GetValue().ToString();
    }

    public void SetCycle(ICycleGenerator cycleGenerator)
    {
        // The new generator affects every later GetValue call.
        _cycleGenerator = cycleGenerator;
    }

    protected int GetCycle()
    {
        // Truncates the progression, so 7.9 seconds gives cycle 7.
        return (int)_cycleGenerator.GetProgression();
    }
}
