/*
 * Behavior Designer shared variable for a SpellCasterManager; a plain value converts implicitly
 * into a new wrapper, and an empty one prints "null".
 */
using System;
using BehaviorDesigner.Runtime;

[Serializable]
public class SharedSpellCasterManager : SharedVariable<SpellCasterManager>
{
    public static implicit operator SharedSpellCasterManager(SpellCasterManager value) { return new SharedSpellCasterManager { mValue = value }; }

    public override string ToString() => mValue == null ? "null" : mValue.ToString();
}
