/// <summary>
/// An effect that has a category and is applied from an owner Actor to a target Actor.
/// </summary>
public interface IEffect
{
    EffectCategory Category { get; }
    void ApplyEffect(Actor owner, Actor target);
}
