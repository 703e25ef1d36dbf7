/*
 * Changes an actor's health by one point per interval, either healing or draining, and pauses
 * after damage. Its own Update bypasses the base tick and _updateFrequency, and Apply turns
 * elapsed time into whole steps. Taking damage deactivates it and starts a coroutine that
 * reactivates it after a fixed or progression-based delay. Toggle, Enable and Disable switch a
 * separate flag that freezes both ticking and the damage pause.
 */
using System.Collections;
using UnityEngine;

public class HealthOverTimeModifier : Modifier
{
    // ---- runtime ----
    [Header("Runtime")]
    private int _signHealth = 1;
    private float _elapsedTime;
    /// <summary>
    /// Infinity means no steps, because elapsed time never reaches it; nothing is applied until
    /// SetParameters gives a positive rate.
    /// </summary>
    private float _secondsPerHeal = float.PositiveInfinity;
    private bool _enabled = true;

    // regen delay after taking damage
    private Coroutine _regenRoutine;
    private FloatLogaritmic _timeToWait;
    private float _fixedWaitSeconds;

    // --- Toggle controls for other scripts ---
    public void Toggle()
    {
        if (_enabled) Disable();
        else Enable();
    }

    public void Disable()
    {
        _enabled = false;
    }

    public void Enable()
    {
        _enabled = true;
    }

    // --- lifecycle ---
    protected void Start()
    {
        // Subscribed in Start, so _controller, found in the base Awake, is already set; OnDestroy
        // unsubscribes.
        _controller.OnActorTookDamage += HealthDipped;
    }

    protected void OnDestroy()
    {
        if (_controller != null)
            _controller.OnActorTookDamage -= HealthDipped;

        if (_regenRoutine != null)
        {
            StopCoroutine(_regenRoutine);
            _regenRoutine = null;
        }
    }

    protected override void Update()
    {
        if (!_enabled) return;
        if (!_isActive) return;

        _elapsedTime += Time.deltaTime;
        if (_elapsedTime < _secondsPerHeal) return;

        Apply();
    }

    protected override void Apply()
    {
        int currentHealth = _controller.GetHealth();
        if (currentHealth <= 0) return;

        int max = _controller.GetMaxHealth();

        // Only whole steps count, and the remainder is kept. Example: 4 per second gives 0.25 s
        // steps, so 0.6 s elapsed yields 2 steps, +2 health, leaving 0.1 s.
        int healCycles = Mathf.FloorToInt(_elapsedTime / _secondsPerHeal);
        if (healCycles <= 0) return;

        int newHealth = currentHealth + _signHealth * healCycles;
        // Clamped to 0..max; draining down to 0 calls ToSelfDestroy instead of setting zero
        // health.
        newHealth = Mathf.Clamp(newHealth, 0, max);

        if (newHealth > 0)
            _controller.SetHealth(newHealth);
        else
            _controller.ToSelfDestroy();

        _elapsedTime -= healCycles * _secondsPerHeal;
    }

    protected override void CheckScaling()
    {
    }

    //Called from classes inheriting HealthOverTimeModifierAbstractSO
    public void SetParameters(float healPerSecond, bool addHealth, float waitForSeconds = 0f)
    {
        _signHealth = addHealth ? 1 : -1;
        // A rate of 0 or below gives infinity, which disables steps.
        _secondsPerHeal = healPerSecond > 0f ? (1f / healPerSecond) : float.PositiveInfinity;
        _elapsedTime = 0f;
        _timeToWait = null;
        _fixedWaitSeconds = Mathf.Max(0f, waitForSeconds);
    }

    public void SetParameters(float healPerSecond, bool addHealth, FloatLogaritmic waitForSeconds)
    {
        _signHealth = addHealth ? 1 : -1;
        _secondsPerHeal = healPerSecond > 0f ? (1f / healPerSecond) : float.PositiveInfinity;
        _elapsedTime = 0f;
        _timeToWait = waitForSeconds;   
        _fixedWaitSeconds = 0f;
    }

    private void HealthDipped(Actor actor)
    {
        if (!_enabled) return;

        // Each hit restarts the pause, so a stream of damage keeps regeneration off until the
        // delay passes without a hit.
        _isActive = false;
        _elapsedTime = 0f;

        if (_regenRoutine != null)
        {
            StopCoroutine(_regenRoutine);
            _regenRoutine = null;
        }

        _regenRoutine = StartCoroutine(WaitToStartRegen());
    }

    private IEnumerator WaitToStartRegen()
    {
        // A progression delay is read when the pause starts, so its current value applies; a delay
        // of 0 reactivates right away.
        float delay = _timeToWait != null ? _timeToWait.GetValue() : _fixedWaitSeconds;
        if (delay > 0f) yield return new WaitForSeconds(delay);

        _isActive = true;
        _regenRoutine = null;
    }
}
