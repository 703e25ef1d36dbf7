/// <summary>
/// A dash that, after the base dash starts, blocks attacking and flashing; DashFinished and
/// CasteableInterrupt both lift the same two locks without calling their base versions.
/// </summary>
public class EkkoE : AbilityDash
{
   public override void Execute(CastData castData)
   {
      base.Execute(castData);

      Owner.StatesLockout.AddLockedState(ActorStates.Attacking);
      Owner.StatesLockout.CanFlash = false;
   }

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
