/*
 * Keeps the buffs active on one owner actor, ticks them each frame, and on each apply chooses
 * between spawning a new instance and reusing the existing one, based on the prefab's
 * ApplicationType. Every public apply path funnels into the private ApplyBuff, which refuses dead
 * owners. New instances are created as children of the owner, added to the list, given their
 * source, applied, and then announced through OnBuffAdded. Removal runs the other way: take the
 * buff out of the list, call OnRemove, call DestroyBuff, then raise OnBuffRemoved. SetOwner must
 * be called before any apply, because applying reads the owner.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BuffManager
{
    /// <summary>
    /// Vertical offset, in world units, added to a new buff instance's position after it is spawned
    /// on the owner.
    /// </summary>
    private const float DEFAULT_BUFF_HEIGHT = 1.75f;

    public event Delegates.VoidBuffDelegate OnBuffAdded;
    public event Delegates.VoidBuffDelegate OnBuffRemoved;

    private List<Buff> _activeBuffs = new ();
    private Actor _owner;

    public IReadOnlyList<Buff> ActiveBuffs => _activeBuffs;

    #region LifeCycle

    public void Update()
    {
        UpdateBuffs();
    }

    private void UpdateBuffs()
    {
        // Every active buff receives this frame's Time.deltaTime, in list order.
        for (int i = 0; i < _activeBuffs.Count; i++)
            _activeBuffs[i].Tick(Time.deltaTime);
    }

    #endregion

    #region Buffs Management

    /// <summary>
    /// Applies a new instance of the buff as a child of the transform.
    /// </summary>
    public Buff ApplyBuff(Buff buffPrefab, Actor source)
    {
        // The source string becomes the actor's Keyname from its data asset, and the actor itself
        // is kept as the source actor.
        return ApplyBuff(buffPrefab, source.ActorDataSo.Keyname, source);
    }

    /// <summary>
    /// Applies a new instance of the buff as a child of the transform.
    /// </summary>
    public Buff ApplyBuff(Buff buffPrefab, string source)
    {
        // No source actor is known on this path, so SetSourceActor receives null.
        return ApplyBuff(buffPrefab, source, null);
    }

    private Buff ApplyBuff(Buff buffPrefab, string source, Actor sourceActor)
    {
        //If the owner is dead, the buff's lifetime is already terminated.
        if (_owner.GetState() == ActorStates.Dead) return null;

        // The first application of a key always creates an instance, whatever the ApplicationType.
        if (!HasBuff(buffPrefab.BuffKey))
            return ApplyNewBuff(buffPrefab, source, sourceActor);


        switch (buffPrefab.ApplicationType)
        {
            // STACKEABLE_INSTANCE adds a further independent instance with the same key. GetBuff
            // and RemoveBuff then act on whichever of them comes first in the list.
            case BuffApplicationType.STACKEABLE_INSTANCE:
                return ApplyNewBuff(buffPrefab, source, sourceActor);
            case BuffApplicationType.STACKEABLE:
                // STACKEABLE re-runs OnApply on the existing instance instead of creating a new
                // one.
                return ApplyBuffStack(buffPrefab, source, sourceActor);
            //To eliminate accidental stacking, unique means unique rather than a deep comparison.
            case BuffApplicationType.UNIQUE:
                return ReApplyBuff(GetBuff(buffPrefab.BuffKey), buffPrefab, source, sourceActor);
        }

        // Any other ApplicationType leaves the existing instance untouched and returns it.
        return GetBuff(buffPrefab.BuffKey);
    }

    /// <summary>
    /// Undoes and redoes the application on the instance already in the list, so it stays listed
    /// and OnBuffAdded does not fire again.
    /// </summary>
    private Buff ReApplyBuff(Buff buffAlreadyApplied, Buff newBuff, string source, Actor sourceActor)
    {
        //Removes the current values applied.
        buffAlreadyApplied.OnRemove(_owner);


        buffAlreadyApplied.SetSourceActor(sourceActor);
        //Applies the new values.
        buffAlreadyApplied.OnApply(_owner, source);
        return buffAlreadyApplied;
    }

    private Buff ApplyNewBuff(Buff buffPrefab, string source, Actor sourceActor)
    {
        //Instantiate and values from prefab.
        Buff buffInstance = UnityEngine.Object.Instantiate(buffPrefab, _owner.transform);
        // Sets the prefab's rotation as a world rotation. The FixedRotation component added below
        // captures it in Start and reapplies it every frame, so the buff does not turn with its
        // owner.
        buffInstance.transform.rotation = buffPrefab.transform.rotation;
        buffInstance.transform.position += new Vector3(0, DEFAULT_BUFF_HEIGHT, 0);
        buffInstance.gameObject.AddComponent<FixedRotation>();

        // The buff is added to the list before its OnApply runs, so HasBuff and GetBuff already
        // find it during that call.
        ApplyToActiveBuffs(buffInstance, source, sourceActor);
        return buffInstance;
    }

    private Buff ApplyBuffStack(Buff buffPrefab, string source, Actor sourceActor)
    {
        Buff buff = GetBuff(buffPrefab.BuffKey);
        buff.SetSourceActor(sourceActor);
        buff.OnApply(_owner, source);
        return buff;
    }

    public Buff ApplyBuff(string buffKey, string source)
    {
        // Resolves the prefab by key through BuffFactory and applies it with no source actor.
        Buff buffInstance = BuffFactory.GetBuffPrefab(buffKey);
        return ApplyBuff(buffInstance, source);
    }

    private void ApplyToActiveBuffs(Buff buff, string source, Actor sourceActor)
    {
        _activeBuffs.Add(buff);

        buff.SetSourceActor(sourceActor);
        buff.OnApply(_owner, source);
        OnBuffAdded?.Invoke(buff);
    }

    public void RemoveBuff(string buffKey)
    {
        Buff buff = GetBuff(buffKey);
        if (buff == null) return;

        // Only the first buff with this key is removed, and an unknown key returns silently.
        // Handlers of OnBuffRemoved receive the buff after DestroyBuff was called on it.
        _activeBuffs.Remove(buff);
        buff.OnRemove(_owner);
        buff.DestroyBuff();
        OnBuffRemoved?.Invoke(buff);
    }

    public void RemoveAllBuffs()
    {
        // Each buff gets OnRemove, DestroyBuff and the event in turn. The list is then emptied in
        // one step, since it cannot change while foreach enumerates it.
        foreach (var buff in _activeBuffs)
        {
            buff.OnRemove(_owner);
            buff.DestroyBuff();
            OnBuffRemoved?.Invoke(buff);
        }

        _activeBuffs.Clear();
    }

    public bool HasBuff(string buffKey)
    {
        // Linear scan comparing BuffKey by string equality.
        for (int i = 0; i < _activeBuffs.Count; i++)
            if (_activeBuffs[i].BuffKey == buffKey)
                return true;

        return false;
    }

    public Buff GetBuff(string buffKey)
    {
        for (int i = 0; i < _activeBuffs.Count; i++)
            if (_activeBuffs[i].BuffKey == buffKey)
                return _activeBuffs[i];

        return null;
    }

    #endregion

    #region Getters & Setters

    public void SetOwner(Actor owner)
    {
        _owner = owner;
    }

    #endregion
}
