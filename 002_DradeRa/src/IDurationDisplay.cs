/// <summary>
/// Source for a duration display: the duration value, the target Actor and an event raised when it
/// stops.
/// </summary>
public interface IDurationDisplay
{
    FloatLogaritmic GetDuration();
    event Delegates.VoidVoidDelegate OnStopped;

    Actor GetTargetActor();
}
