/*
 * Tracks one casteable's cooldown with a private clock. Setting a cooldown records the end time
 * and resets the clock to the current time, Update advances the clock each frame, and reductions
 * push the clock forward so the end arrives sooner. SetCasteable must run before the parameterless
 * SetOnCooldown, which reads the length from the casteable.
 */
using UnityEngine;

public class CasteableCooldownHandler : MonoBehaviour, ICasteableComponent
{
    public event Delegates.VoidVoidDelegate OnAbilityOnCooldown;
    public event Delegates.VoidVoidDelegate OnAbilityReducedCooldown;

    private BaseCasteable _casteable;
    
    private float _lastCastTime = 0;
    private float _nextAvailableTime = 0;
    private float _currentCooldown = 0;
    
    public void SetCasteable(BaseCasteable casteable)
    {
        _casteable = casteable;
    }

    private void Update()
    {
        _currentCooldown += Time.deltaTime;
    }

    public void SetOnCooldown()
    {
        _lastCastTime = Time.time;
        _nextAvailableTime = _lastCastTime + _casteable.GetCooldown();
        _currentCooldown = _lastCastTime;
        OnAbilityOnCooldown?.Invoke();
    }

    public void SetOnCooldown(float cooldown)
    {
        _lastCastTime = Time.time;
        _nextAvailableTime = _lastCastTime + cooldown;
        _currentCooldown = _lastCastTime;
        OnAbilityOnCooldown?.Invoke();
    }

    public float GetRemainingCooldown()
    {
        // For example, set at time 10 with an 8-second cooldown, the end is 18 and the clock 10;
        // three seconds later 5 remain, and ReduceCooldown(2) leaves 3. Once past the end this
        // returns -1 rather than 0.
        float remainingCooldown = _nextAvailableTime - _currentCooldown;
        if (remainingCooldown < 0)
        {
            return -1;
        }

        return remainingCooldown;
    }

    public bool IsOnCooldown()
    {
        return _currentCooldown < _nextAvailableTime;
    }

    public void ReduceCooldown(float secondsReduced)
    {
        if (!IsOnCooldown())
        {
            return;
        }
        _currentCooldown += secondsReduced;
        OnAbilityReducedCooldown?.Invoke();
    }
}
