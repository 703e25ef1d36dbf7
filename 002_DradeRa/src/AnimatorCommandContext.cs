using UnityEngine;

/// <summary>
/// Small immutable payload the actor emits so commands can react to what the actor just did without any
/// of it being hard coded into the component. Extend this instead of adding parameters to every method.
/// </summary>
public readonly struct AttackAnimationContext
{
    /// <summary>
    /// Target is null and TargetDistance is 0 in the default value that non-attack events pass.
    /// </summary>
    public readonly Actor Target;
    public readonly float TargetDistance;

    public AttackAnimationContext(Actor target, float targetDistance)
    {
        Target = target;
        TargetDistance = targetDistance;
    }
}

/// <summary>
/// Immutable payload handed to every command when an animation event fires, like how far the attack is.
/// </summary>
public readonly struct AnimatorCommandContext
{
    public readonly Animator Animator;
    public readonly Actor Owner;
    public readonly AttackAnimationContext Attack;
    /// <summary>
    /// Key the event fired with, typically the cast of the ability whose OnCastStart is signalled, so
    /// one command can play a different animation per ability. Null on events that carry no key.
    /// </summary>
    public readonly string AnimationKey;

    /// <summary>
    /// The attack is passed with in to avoid copying, but it is still stored by value.
    /// </summary>
    public AnimatorCommandContext(Animator animator, Actor owner, in AttackAnimationContext attack,
                                  string animationKey)
    {
        Animator = animator;
        Owner = owner;
        Attack = attack;
        AnimationKey = animationKey;
    }
}
