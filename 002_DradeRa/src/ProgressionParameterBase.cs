/*
 * Base for parameters that step once per fixed span of progression. GetCycle divides the
 * generator's progression by progressionCycle and truncates. A progressionCycle of zero gives
 * cycle 0, which the single-value constructor relies on because it sets no generator.
 */
using UnityEngine;

public abstract class ProgressionParameterBase<T>
{
    public readonly T initialValue;
    public readonly T progressionValue;
    public readonly float progressionCycle;
    
    private readonly ICycleGenerator _cycleGenerator;
    
    public abstract T GetValue();

    public ProgressionParameterBase(T value)
    {
        initialValue = value;
    }
    
    public ProgressionParameterBase(T value, T progressionValue, float progressionCycle, ICycleGenerator cycleGenerator = null)
    {
        initialValue = value;
        this.progressionValue = progressionValue;
        this.progressionCycle = progressionCycle;

        _cycleGenerator = cycleGenerator ?? new ProgressionTimerGenerator();
    }

    public ProgressionParameterBase(ProgressionParameterBase<T> value)
    {
        initialValue = value.initialValue;
        progressionValue = value.progressionValue;
        progressionCycle = value.progressionCycle;
        // Shares the source's generator instance.
        _cycleGenerator = value._cycleGenerator;
    }

    public static System.Type GetType()
    {
        return typeof(T);
    }

    public sealed override string ToString()
    {
        return GetValue().ToString();
    }

    protected int GetCycle()
    {
        // Example: 25 seconds of progression with a 10-second cycle gives cycle 2.
        return progressionCycle == 0 ? 0 : (int)(_cycleGenerator.GetProgression() / progressionCycle);
    }
}
