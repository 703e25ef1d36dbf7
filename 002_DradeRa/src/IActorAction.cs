/// <summary>
/// A single parameterless action, run through Execute.
/// </summary>
public interface IActorAction
{
    void Execute();
}
