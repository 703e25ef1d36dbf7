/*
 * Behavior Designer shared variable for a CasterAimHandler; a plain value converts implicitly into
 * a new wrapper, and an empty one prints "null".
 */
using System;
using BehaviorDesigner.Runtime;

[Serializable]
public class SharedCasterAimHandler : SharedVariable<CasterAimHandler>
{
    public static implicit operator SharedCasterAimHandler(CasterAimHandler value) { return new SharedCasterAimHandler { mValue = value }; }

    public override string ToString() => mValue is null ? "null" : mValue.ToString();
}
