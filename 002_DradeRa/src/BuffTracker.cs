/*
 * Component that listens to the OnBuffAdded events of a set of BuffManagers and re-raises each one
 * as its own OnBuffAdded, carrying the buff's owner. Managers are added directly or through an
 * actor's BuffManager, and null or already tracked entries are logged and skipped. OnEnable
 * resubscribes the whole list and OnDisable unsubscribes it, so the relay follows the component's
 * enabled state. Subclasses override BuffAdded to react to particular buff types.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuffTracker : MonoBehaviour
{
    /// <summary>
    /// Membership in this list is what OnEnable resubscribes and what the add and remove methods
    /// check for duplicates.
    /// </summary>
    protected List<BuffManager> BuffsToTrack = new();
    public event Delegates.VoidActorDelegate OnBuffAdded;

    private void OnEnable()
    {
        foreach (var buffManager in BuffsToTrack)
        {
            // Removing before adding leaves one subscription per manager, since TrackBuffManager
            // subscribes even before the component is enabled.
            buffManager.OnBuffAdded -= BuffAdded;
            buffManager.OnBuffAdded += BuffAdded;
        }
    }

    private void OnDisable()
    {
        foreach (var buffManager in BuffsToTrack)
            buffManager.OnBuffAdded -= BuffAdded;
    }

    /// <summary>
    /// None of the Initialize overloads clear the list first, so each call only adds managers that
    /// are not yet tracked.
    /// </summary>
    public void Initialize(List<BuffManager> buffsToTrack)
    {
        foreach (var buffManager in buffsToTrack)
            AddBuffManagerToTracker(buffManager);
    }

    public void Initialize(List<Actor> actorsToTrack)
    {
        foreach (var actor in actorsToTrack)
            AddActorToTracker(actor);
    }

    public void Initialize(BuffManager[] buffsToTrack)
    {
        foreach (var buffManager in buffsToTrack)
            AddBuffManagerToTracker(buffManager);
    }

    public void Initialize(Actor[] actorsToTrack)
    {
        foreach (var actor in actorsToTrack)
            AddActorToTracker(actor);
    }

    public void AddActorToTracker(Actor actor)
    {
        // The actor is checked first because reading BuffManager on a null actor would throw.
        if (actor == null || actor.BuffManager == null)
        {
            Debug.LogWarning($">>>BuffTracker: Either Actor or BuffManager is null");
            return;
        }

        if (BuffsToTrack.Contains(actor.BuffManager))
        {
            Debug.LogWarning($">>>BuffTracker: Actor is already tracked");
            return;
        }

        TrackBuffManager(actor.BuffManager);
    }

    public void RemoveActorFromTracker(Actor actor)
    {
        if (actor == null || actor.BuffManager == null)
        {
            Debug.LogWarning($">>>BuffTracker: Either Actor or BuffManager is null");
            return;
        }

        if (!BuffsToTrack.Contains(actor.BuffManager))
        {
            Debug.LogWarning($">>>BuffTracker: Actor is not being tracked");
            return;
        }

        UntrackBuffManager(actor.BuffManager);
    }

    public void AddBuffManagerToTracker(BuffManager buffManager)
    {
        if (buffManager == null)
        {
            Debug.LogWarning($">>>BuffTracker:BuffManager is null");
            return;
        }

        if (BuffsToTrack.Contains(buffManager))
        {
            Debug.LogWarning($">>>BuffTracker: buffManager is already tracked");
            return;
        }

        TrackBuffManager(buffManager);
    }

    public void RemoveBuffManagerFromTracker(BuffManager buffManager)
    {
        if (buffManager == null)
        {
            Debug.LogWarning($">>>BuffTracker:BuffManager is null");
            return;
        }

        if (!BuffsToTrack.Contains(buffManager))
        {
            Debug.LogWarning($">>>BuffTracker: BuffManager is not being tracked");
            return;
        }

        UntrackBuffManager(buffManager);
    }

    /// <summary>
    /// Does no checks of its own; callers reject nulls and duplicates before calling it.
    /// </summary>
    protected void TrackBuffManager(BuffManager buffManager)
    {
        BuffsToTrack.Add(buffManager);
        buffManager.OnBuffAdded += BuffAdded;
    }

    protected void UntrackBuffManager(BuffManager buffManager)
    {
        BuffsToTrack.Remove(buffManager);
        buffManager.OnBuffAdded -= BuffAdded;
    }

    protected virtual void BuffAdded(Buff buff)
    {
        // Passes on the buff's owner rather than the buff, so listeners learn which actor gained a
        // buff.
        OnBuffAdded?.Invoke(buff.Owner);
    }
}
