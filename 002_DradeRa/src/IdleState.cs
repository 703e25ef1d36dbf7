/// <summary>
/// Simple state that does nothing.
/// 
/// Controller remains idle.
/// Used as a resting state between active states or as a fallback.
/// </summary>
public class IdleState : SimpleState
{
    /// <summary>
    /// Controller reference (currently unused).
    /// </summary>
    private ChampionController _controller;

    /// <summary>
    /// Creates a new IdleState.
    ///
    /// <param name="finiteStateMachine">State machine managing this state.</param>
    /// </summary>
    public IdleState(SimpleFiniteStateMachine finiteStateMachine)
        :base("Idle")
    {
        this.finiteStateMachine = finiteStateMachine;
    }

    #region Implementation of IState

    /// <summary>
    /// Called when entering idle state. Ensures controller is in idle status.
    /// </summary>
    public override void OnEnter()
    {
        // The reset happens only on entry; nothing here keeps the controller idle if another
        // caller moves it later.
        finiteStateMachine.Controller.ToIdle();
    }

    #endregion
}
