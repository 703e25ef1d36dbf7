/*
 * Holds the actor states and movement states that are currently locked, plus two flags for spell
 * casting and flash, for callers to query before a change. Adding an already locked state or
 * removing an unlocked one does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class StatesLockout
{
    /// <summary>
    /// Each list acts as a set: the Contains guards in the add methods keep duplicates out, so a
    /// single remove fully unlocks a state.
    /// </summary>
    private List<ActorStates> _lockedStates = new();
    private List<ActorMovementStates> _lockedMovementStates = new();

    public bool CanCastOtherSpells = true;
    public bool CanFlash = true;

    public bool IsStateLocked(ActorStates stateToAttemptChange) {
        return _lockedStates.Contains(stateToAttemptChange);
    }

    public bool IsMovementStateLocked(ActorMovementStates stateToAttemptChange)
    {
        return _lockedMovementStates.Contains(stateToAttemptChange);
    }

    public void AddLockedState(ActorStates state) {
        if (_lockedStates.Contains(state))
            return;
        
        _lockedStates.Add(state);
    }

    public void AddLockedMovementState(ActorMovementStates state) {
        if (_lockedMovementStates.Contains(state))
            return;
        
        _lockedMovementStates.Add(state);
    }

    public void RemoveLockedState(ActorStates state) {
        if (!_lockedStates.Contains(state))
            return;
        
        _lockedStates.Remove(state);
    }

    public void RemoveLockedMovementState(ActorMovementStates state) {
        if (!_lockedMovementStates.Contains(state))
            return;
        
        _lockedMovementStates.Remove(state);
    }
}
