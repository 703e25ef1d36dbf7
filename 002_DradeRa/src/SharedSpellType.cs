/*
 * Shared variable for a SpellType; a plain value converts implicitly, and ToString forwards to the
 * held value.
 */
using System;
using BehaviorDesigner.Runtime;

[Serializable]
public class SharedSpellType : SharedVariable<SpellType>
{
    public static implicit operator SharedSpellType(SpellType value) { return new SharedSpellType { mValue = value }; }

    public override string ToString() => mValue.ToString();
}
