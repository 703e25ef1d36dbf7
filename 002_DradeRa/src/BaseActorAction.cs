/*
 * Base for actor commands that keep their owner and run through Execute; AttackAction is built
 * from an owner and a target.
 */
using UnityEngine;

public abstract class BaseActorAction : IActorAction
{
    protected Actor _owner;

    protected BaseActorAction(Actor owner)
    {
        _owner = owner;
    }
    
    public abstract void Execute();
}

public class AttackAction : BaseActorAction
{
    public AttackAction(Actor owner, Actor targetToAttack) : base(owner)
    {
    }

    public override void Execute()
    {
    }
}
