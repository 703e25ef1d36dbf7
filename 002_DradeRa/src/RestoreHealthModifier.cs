/*
 * Heals the actor every half second by an amount that grows with missing health and with a lower
 * health percentage, skipping at zero or full health. Enable and Disable switch the tick on and
 * off.
 */
using UnityEngine;

public class RestoreHealthModifier : Modifier
{
    private const float SCALE_FACTOR = 7.5f;
    private const float UPDATE_FREQUENCY = 0.5f;
    
    protected override void Awake()
    {
        base.Awake();
        _updateFrequency = UPDATE_FREQUENCY;

    }

    public void Enable()
    {
        _isActive = true;
    }

    public void Disable()
    {
        _isActive = false;
    }

    protected override void Apply()
    {
        if (_controller.GetHealth() <= 0 || _controller.GetHealth() >= _controller.GetMaxHealth())
        {
            return;
        }

        float maxHealth = _controller.GetMaxHealth();
        float currentHealth = _controller.GetHealth();

        float deltaHealth = maxHealth - currentHealth;

        float currentHealthPercent = currentHealth / maxHealth;
        // Example: max 100 and current 50 give ln(51) * 7.5 ≈ 29.5, which divided by 0.5 heals
        // about 59.
        float logNaperian = Mathf.Log(deltaHealth + 1) * SCALE_FACTOR;
        logNaperian /= currentHealthPercent;
        
        _controller.AddHealth(logNaperian);

    }

    protected override void CheckScaling()
    {
    }
}
