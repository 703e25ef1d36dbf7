/*
 * Runs a machine of named states on a MonoBehaviour. Subclasses fill states and globalTransitions
 * in InitStates and start the machine with ChangeState. Each frame Update tests the global
 * transitions, then the current state's own transitions, then updates the state. It does nothing
 * while a ChampionController has input disabled or the actor is dead. ChangeState switches
 * immediately, or after a delay through a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class SimpleFiniteStateMachine : MonoBehaviour
{
    protected List<SimpleState> states = new List<SimpleState>();
    public List<Transition> globalTransitions = new List<Transition>();

    public Delegates.VoidTDelegate<string> OnEnteredState;
    public Delegates.VoidTDelegate<string> OnExitState;

    protected SimpleState _currentState;

    protected Actor _controller;

    public Actor Controller
    {
        get
        {
            return _controller;
        }
    }

    /// <summary>
    /// True while a delayed change is pending. It blocks the current state's own transitions, but
    /// not the global ones.
    /// </summary>
    bool waitingToChangeState = false;
    protected abstract void InitStates();
    
    protected virtual void Update()
    {
        ChampionController castedController = _controller as ChampionController;
        if (castedController != null && !castedController.IsInputEnabled())
        {
            return;
        }
        
        if(_controller != null && _controller.GetState() == ActorStates.Dead)
        {
            return;
        }

        if (_currentState != null)
        {
            CheckGlobalTransitions();
        }

        if (!waitingToChangeState)
        {
            _currentState?.CheckTransitions();
        }

        _currentState?.OnUpdateState();
    }
    public void ChangeState(string newState, float waitTime = 0)
    {
        if (waitTime <= 0)
        {
            SetState(newState);
            return;
        }
        StartCoroutine(WaitBeforeChangeState(newState, waitTime));
    }
    private void SetState(string newState)
    {

        if (_currentState != null)
        {
            _currentState?.OnExitState();
            // Exit listeners get the old state's name. Global transitions that lead into the old
            // state are reset before the field is overwritten, because ResetGlobalTransitions
            // reads _currentState.
            OnExitState?.Invoke(_currentState?.StateName);
            ResetGlobalTransitions();
        }
        _currentState = states.Find(x => x.StateName == newState);
        // An unknown name leaves _currentState null, so Update then does nothing until a
        // ChangeState with a valid name.
        if (_currentState == null)
        {
            Debug.LogWarning("State named " + newState + " couldn't be found");
            return;
        }
        // The new state's conditions are reset before the state's own enter logic runs, and only
        // then do listeners hear the new name.
        _currentState?.CallConditionsEnter();
        _currentState?.OnEnterState();
        OnEnteredState?.Invoke(_currentState?.StateName);
    }

    IEnumerator WaitBeforeChangeState(string newState, float waitTime)
    {
        waitingToChangeState = true;
        yield return new WaitForSeconds(waitTime);
        waitingToChangeState = false;
        SetState(newState);
    }

    private void CheckGlobalTransitions()
    {
        foreach (Transition transition in globalTransitions)
        {
            // Skips transitions into the state that is already active, so a global transition
            // never re-enters its own target.
            if (transition.GetNextState() != _currentState.StateName)
            {
                transition.TryChangeState(this);
            }
        }
    }

    private void ResetGlobalTransitions()
    {
        foreach (Transition transition in globalTransitions)
        {
            if (transition.GetNextState() == _currentState.StateName)
            {
                transition.CallConditionOnEnter();
            }
        }
    }

    protected void OnDrawGizmos()
    {
        if(_currentState != null)
        {
            GUIStyle style = new GUIStyle();
            style.normal.textColor = Color.white;
            style.alignment = TextAnchor.MiddleCenter;
            style.fontStyle = FontStyle.Bold;

            Vector3 labelPosition = transform.position + Vector3.up * 2.0f;
        }


    }

}
