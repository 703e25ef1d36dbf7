/// <summary>
/// Kinds of animation events, covering movement, attacks, spell stages, death and a none state.
/// </summary>
public enum AnimationEventType
{
    MovementIdle,
    MovementWalking,
    MovementDashing,
    AttackStarted,
    AttackCancelled,
    SpellCast,
    SpellChannel,
    Death,
    StateNone,
    SpellCastStage,
}
