using System.Collections;
using UnityEngine;

/// <summary>
/// State that handles actor death and cleanup.
/// 
/// Waits for optional delay, then triggers actor self-destruction and
/// notifies spawner.
/// </summary>
public class DieState : SimpleState
{
    #region Fields

    /// <summary>
    /// Delay before self-destroying after death state begins.
    /// Allows death animations/effects to play.
    /// </summary>
    private float _suicideDelay;

    /// <summary>
    /// Reference to the spawner that created this actor.
    /// Notified when actor dies for cleanup.
    /// </summary>
    protected SpawnerBase _spawner;

    #endregion

    /// <summary>
    /// Creates a new DieState.
    ///
    /// <param name="finiteStateMachine">State machine managing this state.</param>
    /// <param name="spawner">Spawner that created this actor.</param>
    /// <param name="suicideDelay">Delay before self-destroy in seconds (default: 0).</param>
    /// </summary>
    public DieState(SimpleFiniteStateMachine finiteStateMachine, SpawnerBase spawner, float suicideDelay = 0) : base("ToDie")
    {
        this.finiteStateMachine = finiteStateMachine;
        _spawner = spawner;
        _suicideDelay = suicideDelay;
    }

    #region Implementation of SimpleState

    /// <summary>
    /// Called when entering death state. Starts suicide coroutine.
    /// </summary>
    public override void OnEnter()
    {
        // The coroutine handle is not kept and there is no OnExit, so leaving this state does not
        // cancel the pending destroy.
        finiteStateMachine.StartCoroutine(Suicide());
    }

    #endregion

    /// <summary>
    /// Coroutine that waits, then destroys the actor and notifies spawner.
    ///
    /// <returns>IEnumerator for coroutine execution.</returns>
    /// </summary>
    private IEnumerator Suicide()
    {
        // A delay of zero still waits at least one frame before destroying.
        yield return new WaitForSeconds(_suicideDelay);

        // The spawner is notified after the destroy request, so OnEntitySuicided must not expect
        // to drive the destruction itself.
        finiteStateMachine.Controller.ToSelfDestroy();

        if (_spawner != null)
        {
            _spawner.OnEntitySuicided(finiteStateMachine.gameObject);
        }
    }
}
