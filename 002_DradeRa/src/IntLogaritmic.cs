/*
 * Integer parameter that grows with the logarithm of a cycle count taken from the base class's
 * generator. A scaling factor of zero makes it a constant, which the single-int constructor and
 * the implicit conversion from int rely on. Serialize and Deserialize keep the three fields under
 * the variable name plus a suffix.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class IntLogaritmic : LogaritmicParameterBase<int>
{
    public IntLogaritmic() : base() { }
    public IntLogaritmic(ICycleGenerator cycleGenerator = null) : base(cycleGenerator) { }

    public IntLogaritmic(int value, ICycleGenerator cycleGenerator = null) : base(value, cycleGenerator)
    {
        scalingFactor = 0;
    }

    public IntLogaritmic(int value, float scalingFactor, float constantValue, ICycleGenerator cycleGenerator = null) : base(value, scalingFactor, constantValue, cycleGenerator) { }
    public IntLogaritmic(IntLogaritmic value) : base(value) { }
    public IntLogaritmic(IntLogaritmic value, ICycleGenerator cycleGenerator) : base(value, cycleGenerator) { }
    /// <summary>
    /// Reads its fields from fs right after the base constructor sets the generator.
    /// </summary>
    public IntLogaritmic(string variableName, Dictionary<string, object> fs, ICycleGenerator cycleGenerator = null) : base(cycleGenerator)
    {
        Deserialize(variableName, fs);
    }

    public override int GetValue()
    {
        if ( scalingFactor == 0)
            return initialValue;

        int cycle = GetCycle();

        // Example: with initial 10, scaling 5 and constant 1, cycle 1 gives log10(10)=1 and a
        // result of 10, while cycle 91 gives log10(100)=2 and a result of 15.
        return Mathf.RoundToInt(initialValue + (scalingFactor * (Mathf.Log10(cycle + 9) - constantValue)));
    }

    //====================================
    //========= IMPLICIT METHODS =========

    public static implicit operator IntLogaritmic(int value) => new IntLogaritmic(value);

    public override void Serialize(string variableName, Dictionary<string, object> fs)
    {
        // Dictionary.Add throws if this variable name was already serialized into fs.
        fs.Add(variableName + "InitialValue", initialValue);
        fs.Add(variableName + "ScalingFactor", scalingFactor);
        fs.Add(variableName + "ConstantValue", constantValue);
    }

    public override void Deserialize(string variableName, Dictionary<string, object> fs)
    {
        initialValue = FSConverter.ToInt(variableName + "InitialValue", fs, 0, true);
        scalingFactor = FSConverter.ToFloat(variableName + "ScalingFactor", fs, 0, true);
        constantValue = FSConverter.ToFloat(variableName + "ConstantValue", fs, 0, true);
    }
}
