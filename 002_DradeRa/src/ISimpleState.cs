/// <summary>
/// A state with enter, per-update and exit hooks.
/// </summary>
public interface ISimpleState 
{
    void OnEnter();
    void OnUpdate();
    void OnExit();
}
