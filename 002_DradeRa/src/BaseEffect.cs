/*
 * Component base for effects: each one reports a category and applies itself from an owner to a
 * target.
 */
using UnityEngine;

public abstract class BaseEffect : MonoBehaviour, IEffect
{
    public abstract EffectCategory Category { get; }

    public abstract void ApplyEffect(Actor owner, Actor target);
}
