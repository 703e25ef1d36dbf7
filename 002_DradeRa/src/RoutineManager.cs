/// <summary>
/// Base for owners that react when one of their routine items completes.
/// </summary>
public abstract class RoutineManager
{
    public abstract void OnRoutineItemCompleted(ResultData item);
}
