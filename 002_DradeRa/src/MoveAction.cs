/*
 * Actor command built from an owner and a destination point.
 */
using UnityEngine;

public class MoveAction : BaseActorAction
{
    public MoveAction(Actor owner, Vector3 destination) : base(owner)
    {
    }

    public override void Execute()
    {
    }
}
