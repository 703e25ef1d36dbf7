/*
 * Behavior Designer action that fires the ability's smart-cast input once on start, aimed from the
 * caster's position to the aim handler's destination, and then stays Running until the spell
 * caster reports that casting has finished. OnStart resets the flag, subscribes to the caster's
 * finish event and sends the input, FinishedCasting sets the flag from that event, and OnUpdate
 * turns the flag into Success.
 */
using BehaviorDesigner.Runtime.Tasks;

[TaskName("Cast Ability")]
[TaskCategory("JalteLio/Combat")]
public class CastAbility : Action
{
    [Tooltip("Champion Controller")]
    public SharedChampionController SelfController;
    [Tooltip("Aim Handler")]
    public SharedCasterAimHandler AimHandler;
    [Tooltip("Ability to cast")]
    public SharedBaseAbility Ability;

    private bool _finishedCasting;
    private SpellCasterManager _spellCaster;
    public override void OnStart()
    {
        _finishedCasting = false;
        SelfController.Value.ToStopMovement(false);
        // Unsubscribe from the caster saved by the previous start before replacing it, because the
        // controller's caster may have changed since then.
        if (_spellCaster != null) _spellCaster.OnFinishedCasting -= FinishedCasting;
        _spellCaster = SelfController.Value.SpellCasterManager;
        // Channeling handlers are given the key-released smart cast, and every other handler the
        // key-pressed one, with the same CastData.
        if (Ability.Value.CasteableInputHandler is ChannelingCastInputHandler)
        {
            Ability.Value.CasteableInputHandler.OnKeyReleasedSmartCast(new CastData(_spellCaster.transform.position, AimHandler.Value.GetAbilityDestination()));
        }
        else
        {
            Ability.Value.CasteableInputHandler.OnKeyPressedSmartCast(new CastData(_spellCaster.transform.position, AimHandler.Value.GetAbilityDestination()));

        }
        // The task stays Running until the spell caster raises OnFinishedCasting. The handler of
        // the previous start is removed above, so only one is added.
        _spellCaster.OnFinishedCasting += FinishedCasting;

    }
    void FinishedCasting()
    {
        _finishedCasting = true;
    }
    public override TaskStatus OnUpdate()
    {
        // Success comes on the first update after the event sets the flag, not in the same call as
        // the event.
        if(_finishedCasting)
        return TaskStatus.Success;
        return TaskStatus.Running;
    }
}
