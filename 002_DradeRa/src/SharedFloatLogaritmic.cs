/*
 * Behavior Designer shared variable for a FloatLogaritmic; a plain value converts implicitly into
 * a new wrapper, and an empty one prints "null".
 */
using System;
using BehaviorDesigner.Runtime;

[Serializable]
public class SharedFloatLogaritmic : SharedVariable<FloatLogaritmic>
{
    public static implicit operator SharedFloatLogaritmic(FloatLogaritmic value) { return new SharedFloatLogaritmic { mValue = value }; }

    public override string ToString() => mValue is null ? "null" : mValue.ToString();
}
