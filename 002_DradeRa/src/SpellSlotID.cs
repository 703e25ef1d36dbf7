/// <summary>
/// The two summoner spell slots, then the four ability slots.
/// </summary>
public enum SpellSlotID
{
    SpellSlotD,
    SpellSlotF,
    Spell1,
    Spell2,
    Spell3,
    Spell4
}
