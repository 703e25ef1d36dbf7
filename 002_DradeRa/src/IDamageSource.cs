/*
 * Holds a mutable list of effects and applies damage from an owner Actor to a target Actor.
 */
using System.Collections.Generic;

public interface IDamageSource
{
    List<IEffect> Effects { get; }
    void ApplyDamageSource(Actor owner, Actor target);
}
