/*
 * Behavior Designer shared variable for a BaseSummonerSpell; a plain value converts implicitly
 * into a new wrapper, and an empty one prints "null".
 */
using System;
using BehaviorDesigner.Runtime;

[Serializable]
public class SharedSummonerSpell : SharedVariable<BaseSummonerSpell>
{
    public static implicit operator SharedSummonerSpell(BaseSummonerSpell value) { return new SharedSummonerSpell { mValue = value }; }

    public override string ToString() => mValue == null ? "null" : mValue.ToString();
}
