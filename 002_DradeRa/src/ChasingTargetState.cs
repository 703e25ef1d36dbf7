using System.Collections;
using UnityEngine;

/// <summary>
/// State that moves a champion towards a target actor.
/// 
/// Continuously updates the walk destination to the target's position.
/// </summary>
public class ChasingTargetState : SimpleState
{
    /// <summary>
    /// Half a second between destination refreshes, so the path is recomputed at most twice a
    /// second while the target keeps moving.
    /// </summary>
    private const float MOVE_UPDATE_TIME = 0.5f;

    #region Fields

    /// <summary>
    /// The actor this state is chasing (player, enemy, etc).
    /// </summary>
    private Actor _target;

    /// <summary>
    /// Active coroutine that continuously updates destination.
    /// </summary>
    private Coroutine _moveCoroutine;

    #endregion

    /// <summary>
    /// Creates a new ChasingTargetState.
    ///
    /// <param name="finiteStateMachine">State machine managing this state.</param>
    /// <param name="target">The actor to chase.</param>
    /// <param name="newStateName">Custom state name (default: "Chasing").</param>
    /// </summary>
    public ChasingTargetState(SimpleFiniteStateMachine finiteStateMachine, Actor target, string newStateName = "Chasing") : base(newStateName)
    {
        this.finiteStateMachine = finiteStateMachine;
        _target = target;
    }

    #region Implementation of SimpleState

    /// <summary>
    /// Called when entering this state. Starts chase coroutine.
    /// </summary>
    public override void OnEnter()
    {
        // With no target no coroutine is started, and OnExit then finds nothing to stop.
        if (_target == null)
        {
            return;
        }

        // The coroutine runs on the state machine's MonoBehaviour, so it keeps running until
        // OnExit stops it or that object is disabled or destroyed.
        _moveCoroutine = finiteStateMachine.StartCoroutine(Move());
    }

    /// <summary>
    /// Called when exiting this state. Stops chase coroutine.
    /// </summary>
    public override void OnExit()
    {
        if (_moveCoroutine != null)
        {
            // Stopping here matters because Move loops forever; a chase left running would keep
            // overriding the next state's walk commands.
            finiteStateMachine.StopCoroutine(_moveCoroutine);
            _moveCoroutine = null;
        }
    }

    #endregion

    /// <summary>
    /// Coroutine that continuously updates destination to follow target.
    ///
    /// Runs every 0.5 seconds.
    ///
    /// <returns>IEnumerator for coroutine execution.</returns>
    /// </summary>
    private IEnumerator Move()
    {
        while (true)
        {
            // Reads the target's transform each tick, so a destroyed target throws here unless a
            // transition leaves this state first.
            finiteStateMachine.Controller.ToWalk(_target.transform.position);

            yield return new WaitForSeconds(MOVE_UPDATE_TIME);
        }
    }
}
