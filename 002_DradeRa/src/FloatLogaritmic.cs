/*
 * Holds a float that can grow with the logarithm of a cycle count, and saves or loads its three
 * numbers in a string-keyed map under names built from a variable name. GetValue returns the plain
 * initial value while the scaling factor is 0, which both the value-only constructor and the
 * implicit conversion from float produce; otherwise it adds the scaled logarithm of the current
 * cycle.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class FloatLogaritmic : LogaritmicParameterBase<float>
{
    public FloatLogaritmic() :
        base((ICycleGenerator)null)
    {
    }
    public FloatLogaritmic(ICycleGenerator cycleGenerator = null) :
        base(cycleGenerator)
    {
    }
    public FloatLogaritmic(float value, ICycleGenerator cycleGenerator = null) :
        base(value, cycleGenerator)
    {
        // Forces a constant parameter, so GetValue returns the given value without reading the
        // cycle.
        scalingFactor = 0f;
    }
    public FloatLogaritmic(float value, float scalingFactor, float constantValue, ICycleGenerator cycleGenerator = null) :
        base(value, scalingFactor, constantValue, cycleGenerator)
    {
    }
    public FloatLogaritmic(FloatLogaritmic value) :
        base(value)
    {
    }
    public FloatLogaritmic(FloatLogaritmic value, ICycleGenerator cycleGenerator) :
        base(value, cycleGenerator)
    {
    }
    public FloatLogaritmic(string variableName, Dictionary<string, object> fs, ICycleGenerator cycleGenerator = null)
        : base(cycleGenerator)
    {
        Deserialize(variableName, fs);
    }
    public override float GetValue()
    {
        if (scalingFactor == 0)
        {
            return initialValue;
        }

        int cycle = GetCycle();
        // The +9 makes cycle 1 land on log10(10) = 1, so with constantValue 1 cycle 1 gives
        // exactly initialValue and cycle 91 gives initialValue + scalingFactor.
        return initialValue + scalingFactor * (Mathf.Log10(cycle + 9) - constantValue);
    }
    public static implicit operator FloatLogaritmic(float value)
    {
        return new FloatLogaritmic(value);
    }
    public override void Serialize(string variableName, Dictionary<string, object> fs)
    {
        // Dictionary.Add throws when a key already exists, so two parameters serialized under one
        // name into the same map fail.
        fs.Add($"{variableName}InitialValue", initialValue);
        fs.Add($"{variableName}ScalingFactor", scalingFactor);
        fs.Add($"{variableName}ConstantValue", constantValue);
    }

    public override void Deserialize(string variableName, Dictionary<string, object> fs)
    {
        initialValue = FSConverter.ToFloat($"{variableName}InitialValue", fs, 0f, true);
        scalingFactor = FSConverter.ToFloat($"{variableName}ScalingFactor", fs, 0f, true);
        constantValue = FSConverter.ToFloat($"{variableName}ConstantValue", fs, 0f, true);
    }
}
