/*
 * Adds a movement speed modifier whose operation and amount come from the inspector. It is
 * registered under this instance, so removal clears only this buff's modifiers.
 */
using UnityEngine;

public class MovementSpeedBuff : Buff
{
    private const float DEFAULT_BONUS_MOVEMENT_SPEED = 60f;

    [Header("Movement speed")]
    [Tooltip("Flat adds League units of speed, the percent operations take a fraction (0.2 = 20%)")]
    [SerializeField] private StatOperation _operation;
    /// <summary>
    /// The default of 60 fits a flat operation. Read as a percent fraction, 60 would mean 6000%, so
    /// percent setups need a value such as 0.2.
    /// </summary>
    [SerializeField] private float _bonusMovementSpeed = DEFAULT_BONUS_MOVEMENT_SPEED;

    public override BuffApplicationType ApplicationType => BuffApplicationType.UNIQUE;

    public override void OnApply(Actor actor, string source)
    {
        base.OnApply(actor, source);
        actor.Stats.SetModifier(this, ActorStat.MovementSpeed, _operation, _bonusMovementSpeed);
    }

    public override void OnRemove(Actor actor)
    {
        base.OnRemove(actor);
        actor.Stats.RemoveModifiersFrom(this);
    }
}
