/// <summary>
/// Predicate on an actor: Evaluate returns whether the condition holds for owner.
/// </summary>
public interface IActorCondition
{
    bool Evaluate(Actor owner);
}
