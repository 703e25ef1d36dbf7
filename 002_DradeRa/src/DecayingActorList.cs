/*
 * Keeps actors in a list only for a limited time. Each Add starts a coroutine on the given
 * MonoBehaviour that removes the actor after its lifetime and raises OnExpired. A timer dictionary
 * lets re-adding restart the countdown instead of duplicating the entry, and lets Remove and Clear
 * stop pending timers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class DecayingActorList : List<Actor>
{
    private readonly MonoBehaviour _mono;
    private readonly float _defaultLifetime;

    // track timers so we can restart for already-present actors and clean on Remove/Clear
    private readonly Dictionary<Actor, Coroutine> _timers = new Dictionary<Actor, Coroutine>();

    public event System.Action<Actor> OnExpired;

    public DecayingActorList(MonoBehaviour mono, float lifetime = 2.5f)
    {
        _mono = mono;
        _defaultLifetime = lifetime;
    }
    
    /// <summary>
    /// Add, Remove and Clear hide the List methods rather than override them, so calls made through
    /// a List&lt;Actor&gt; reference skip the timers.
    /// </summary>
    public new void Add(Actor actor)
    {
        Add(actor, _defaultLifetime);
    }

    public void Add(Actor actor, float lifetimeSeconds)
    {
        if (actor == null) return;

        // For an actor already present, only the timer is restarted, so it appears once. Example:
        // added at t=0 and again at t=2 with a 2.5 s lifetime, it expires at t=4.5.
        if (_timers.TryGetValue(actor, out var running))
        {
            _mono.StopCoroutine(running);
        }
        else
        {
            base.Add(actor);   // call base to avoid recursion
        }

        _timers[actor] = _mono.StartCoroutine(RemoveLater(actor, lifetimeSeconds));
    }

    public void ResetLifetime(Actor actor)
    {
        Add(actor, _defaultLifetime);
    }

    public bool HasTimer(Actor actor)
    {
        return _timers.ContainsKey(actor);
    }

    public new bool Remove(Actor actor)
    {
        if (actor == null) return false;

        if (_timers.TryGetValue(actor, out var c))
        {
            _mono.StopCoroutine(c);
            _timers.Remove(actor);
        }
        return base.Remove(actor);
    }

    public new void Clear()
    {
        foreach (var kv in _timers)
        {
            if (kv.Value != null) _mono.StopCoroutine(kv.Value);
        }
        _timers.Clear();
        base.Clear();
    }

    private IEnumerator RemoveLater(Actor actor, float lifetime)
    {
        yield return new WaitForSeconds(lifetime);

        // Natural expiry cleans both the dictionary and the list before notifying, so OnExpired
        // handlers see the actor already gone.
        _timers.Remove(actor);
        base.Remove(actor); 
        OnExpired?.Invoke(actor);
    }
}
