/*
 * Shows, on a canvas element anchored to "HealthBarAnchor", the ability that an actor's AI caster
 * chooses to cast, and sets the box up once during Initialize.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class AbilityBoxUIElement : BaseUICanvasElement
{
    [FormerlySerializedAs("_abilitySlot")]
    [SerializeField]
    protected CasteableSlotUI _casteableSlot;

    private BaseAbility _ability;

    protected override string AnchorStringName => "HealthBarAnchor";

    public override void Initialize(Actor actor)
    {
        base.Initialize(actor);

        gameObject.name = "Ability_" + actor.GetKeyName() + "_Box";

        // The actor must have a component implementing IAICaster. The ability is read once here,
        // so a later change in the caster's choice does not update the slot.
        _ability = actor.GetComponent<IAICaster>().GetAbilityToCast();
        _casteableSlot.SetCasteable(_ability);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Removes the handlers from cug's events. The revive handler is removed only when cug is a
        // ChampionController.
        cug.OnSelfDestroy -= DestroyElement;
        cug.OnActorDead -= HideElement;

        if (cug is ChampionController championController)
            championController.OnChampionRevive -= ShowElement;
    }
}
