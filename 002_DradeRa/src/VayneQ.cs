using UnityEngine;

// Vayne Q "Tumble": a dash during which she can neither attack nor flash.
public class VayneQ : AbilityDash
{
    public override void Execute(CastData castData)
    {
        base.Execute(castData);
        Owner.StatesLockout.AddLockedState(ActorStates.Attacking);
        // Flash has a plain flag, not a counter, so any restore here turns it back on whatever
        // else disabled it.
        Owner.StatesLockout.CanFlash = false;
    }

    // StatesLockout tracks the states with a counter; removing what was never added is harmless.
    public override void DashFinished()
    {
        Owner.StatesLockout.RemoveLockedState(ActorStates.Attacking);
        Owner.StatesLockout.CanFlash = true;
    }

    public override void CasteableInterrupt()
    {
        Owner.StatesLockout.RemoveLockedState(ActorStates.Attacking);
        Owner.StatesLockout.CanFlash = true;
    }
}
