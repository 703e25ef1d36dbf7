/// <summary>
/// Base for buffs, UNIQUE by default, that can rewrite a damage value and its target through
/// ModifyDamage's ref parameters.
/// </summary>
public abstract class DamageBuff : Buff
{
    public override BuffApplicationType ApplicationType => BuffApplicationType.UNIQUE;
    public abstract void ModifyDamage(ref Actor targetActor, ref float damage);
}
