/// <summary>
/// A state with enter, update and exit hooks.
/// </summary>
public interface IState 
{
    void OnEnterState();
    void UpdateState();
    void OnExitState();
}
