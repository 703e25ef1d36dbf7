/// <summary>
/// A spawned cast object: it is initialized, given its caster and pawn data, and raises hit or miss
/// events.
/// </summary>
public interface ICasteablePawn
{
    event Delegates.VoidVoidDelegate OnPawnHitEvent;
    event Delegates.VoidVoidDelegate OnPawnMissedEvent;
    void Initialize();
    void SetPawnData(BaseCasteable baseCasteable, CasteablePawnData casteablePawnData);
}
