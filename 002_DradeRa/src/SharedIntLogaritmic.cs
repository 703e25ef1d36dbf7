/*
 * Behavior Designer shared variable for an IntLogaritmic; a plain value converts implicitly into a
 * new wrapper, and an empty one prints "null".
 */
using System;
using BehaviorDesigner.Runtime;

[Serializable]
public class SharedIntLogaritmic : SharedVariable<IntLogaritmic>
{
    public static implicit operator SharedIntLogaritmic(IntLogaritmic value) { return new SharedIntLogaritmic { mValue = value }; }

    public override string ToString() => mValue is null ? "null" : mValue.ToString();
}
