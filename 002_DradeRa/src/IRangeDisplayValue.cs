/// <summary>
/// Supplies a range value. OnRangeUpdated is a settable delegate property rather than an event, so
/// assigning it replaces any handler already stored.
/// </summary>
public interface IRangeDisplayValue 
{
    float GetRange();

    Delegates.VoidFloatDelegate OnRangeUpdated { get; set; }
}
