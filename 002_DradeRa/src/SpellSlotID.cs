/// <summary>
/// The two summoner spell slots.
/// </summary>
public enum SpellSlotID
{
    SpellSlotD,
    SpellSlotF
}
