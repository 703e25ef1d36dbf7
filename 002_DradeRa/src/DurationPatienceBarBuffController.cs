/*
 * Shows a countdown bar on this object's patience bar for the latest buff of one chosen type that
 * any registered buff manager adds. The bar hides when that buff expires or when the bar drains.
 * Only one buff is tracked at a time, and a newer matching buff takes over the expiry
 * subscription. Manager and buff subscriptions follow the enabled state: OnEnable adds them again
 * and OnDisable drops them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DurationPatienceBarBuffController : MonoBehaviour
{
    private PatienceBarHandler _handler;

    private FloatLogaritmic _duration;

    private Buff _trackedBuff;

    private Type _buffTypeToTrack;

    private readonly List<BuffManager> _buffManagers = new();

    private void Awake()
    {
        _handler = GetComponent<PatienceBarHandler>();
        _handler.SetIncreasingState(false);

        // Hiding on empty is wired once here and lasts for the component's lifetime, whatever the
        // enabled state.
        _handler.OnPatienceBarEmptied += HideBar;
    }

    private void OnEnable()
    {
        foreach (var manager in _buffManagers)
        {
            // Removing before adding keeps one subscription per manager, even though
            // AddBuffManager may already have subscribed it.
            manager.OnBuffAdded -= OnBuffAdded;
            manager.OnBuffAdded += OnBuffAdded;
        }

        if (_trackedBuff != null)
        {
            _trackedBuff.OnBuffExpired -= HandleBuffExpired;
            _trackedBuff.OnBuffExpired += HandleBuffExpired;
        }
    }

    private void OnDisable()
    {
        foreach (var manager in _buffManagers)
        {
            manager.OnBuffAdded -= OnBuffAdded;
        }

        if (_trackedBuff != null)
        {
            _trackedBuff.OnBuffExpired -= HandleBuffExpired;
        }
    }

    public void Initialize(FloatLogaritmic duration, Type buffType = null)
    {
        _duration = duration;
        // Passing null keeps the type set earlier, so a later Initialize can change only the
        // duration.
        _buffTypeToTrack = buffType ?? _buffTypeToTrack;

        if (_buffTypeToTrack == null)
        {
            // If still null, the script will be disabled until a buff type is set
            enabled = false;
        }
    }

    public void AddBuffManager(BuffManager manager)
    {
        // Null and already registered managers are ignored, so no manager's event calls
        // OnBuffAdded twice.
        if (manager == null || _buffManagers.Contains(manager))
        {
            return;
        }

        _buffManagers.Add(manager);
        manager.OnBuffAdded += OnBuffAdded;
    }

    public void ShowBar()
    {
        _handler.SetActive(true);

        _handler.InitializeValues(new PatienceDefinition()
        {
            patienceMax = _duration.GetValue(),
            patienceRegenerationPerSecond = 0f,
            patienceDrainPerSecond = 1f,
        });
    }

    private void HideBar()
    {
        _handler.SetActive(false);
    }

    private void OnBuffAdded(Buff buff)
    {
        // IsInstanceOfType also accepts subclasses of the tracked type.
        if (!_buffTypeToTrack.IsInstanceOfType(buff))
        {
            return;
        }

        // Unregister the event handler of the last displayed patience bar
        if (_trackedBuff != null)
        {
            _trackedBuff.OnBuffExpired -= HandleBuffExpired;
        }

        _trackedBuff = buff;
        _trackedBuff.OnBuffExpired += HandleBuffExpired;

        // The bar restarts only when it is hidden. A matching buff added while the bar is showing
        // replaces the tracked buff but keeps the running countdown.
        if (!_handler.gameObject.activeSelf)
        {
            ShowBar();
        }
    }

    private void HandleBuffExpired()
    {
        HideBar();

        if (_trackedBuff != null)
        {
            _trackedBuff.OnBuffExpired -= HandleBuffExpired;
        }
        // Cleared so that OnEnable does not subscribe to an expired buff again.
        _trackedBuff = null;
    }
}
