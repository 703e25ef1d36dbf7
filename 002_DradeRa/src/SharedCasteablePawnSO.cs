/*
 * Behavior Designer shared variable for a CasteablePawnSO; a plain value converts implicitly into
 * a new wrapper, and an empty one prints "null".
 */
using System;
using BehaviorDesigner.Runtime;

[Serializable]
public class SharedCasteablePawnSO : SharedVariable<CasteablePawnSO>
{
    public static implicit operator SharedCasteablePawnSO(CasteablePawnSO value) { return new SharedCasteablePawnSO { mValue = value }; }

    public override string ToString() => mValue == null ? "null" : mValue.ToString();
}
