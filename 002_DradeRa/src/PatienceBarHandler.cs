/*
 * Tracks a patience value that each active frame moves toward full or toward empty at rates read
 * from FloatLogaritmic parameters, raising events for the value and for full, not-full and empty.
 * One of the two Initialize methods must run before SetActive(true), because Update reads both
 * rates. Update fires the edge events before moving the value, so they reflect the previous frame.
 * Emptying refills the bar at once.
 */
using UnityEngine;

public class PatienceBarHandler : MonoBehaviour
{
    public Delegates.VoidFloatDelegate OnPatienceValueChanged;
    public Delegates.VoidVoidDelegate OnPatienceBarEmptied;
    public Delegates.VoidVoidDelegate OnPatienceBarIsFull;
    public Delegates.VoidVoidDelegate OnPatienceBarIsNotFull;

    private bool _isActive;
    private bool _increasingValue = true; // When false, value should be decreasing
    private Coroutine _updateCoroutine;
    private float _patience;
    private float _maxPatience;
    private FloatLogaritmic _patienceRegeneration;
    private FloatLogaritmic _patienceDrain;
    /// <summary>
    /// Paired with _isNotFullTriggered so full and not-full each fire once per change instead of
    /// every frame.
    /// </summary>
    private bool _hasReachedMaxPatience;
    private bool _isNotFullTriggered;

    public void InitializeValues(PatienceDefinition patienceDefinition)
    {
        _patience = patienceDefinition.patienceMax;
        _maxPatience = patienceDefinition.patienceMax;
        // The float constructor makes constant rates, unlike the survival setup.
        _patienceDrain = new FloatLogaritmic(patienceDefinition.patienceDrainPerSecond);
        _patienceRegeneration = new FloatLogaritmic(patienceDefinition.patienceRegenerationPerSecond);
    }

    public void InitializeSurvivalValues(PatienceProgressionDefinition patienceDefinition)
    {
        _patience = patienceDefinition.patienceMax;
        _maxPatience = patienceDefinition.patienceMax;
        _patienceDrain = patienceDefinition.patienceDrainPerSecond;
        _patienceRegeneration = patienceDefinition.patienceRegenerationPerSecond;
    }

    void Update()
    {
        if (!_isActive)
            return;

        TriggerPatienceEvents();
        UpdatePatienceValue();
    }

    private void OnDestroy()
    {
        if (_updateCoroutine != null)
        {
            StopCoroutine(_updateCoroutine);
            _updateCoroutine = null;
        }
    }

    void TriggerPatienceEvents()
    {
        // Handle max patience events
        if (_patience >= _maxPatience && !_hasReachedMaxPatience)
        {
            OnPatienceBarIsFull?.Invoke();
            _hasReachedMaxPatience = true;
            _isNotFullTriggered = false;
        }
        else if (_patience < _maxPatience && !_isNotFullTriggered)
        {
            OnPatienceBarIsNotFull?.Invoke();
            _isNotFullTriggered = true;
            _hasReachedMaxPatience = false;
        }

        // Handle empty patience events
        if (_patience <= 0)
        {
            OnPatienceBarEmptied?.Invoke();
            // With max 0 the refill would leave patience at 0 and call this method again without
            // end, so it is skipped.
            if (_maxPatience != 0)
                SetPatienceMaxValue();
        }
    }

    void UpdatePatienceValue()
    {
        float target = _increasingValue ? _maxPatience : 0;
        float speed = _increasingValue ? _patienceRegeneration.GetValue() : _patienceDrain.GetValue();
        // MoveTowards never passes the target: a regeneration of 20 per second over a 0.1 second
        // frame adds 2, stopping at max.
        _patience = Mathf.MoveTowards(_patience, target, speed * Time.deltaTime);

        // Notify patience change
        OnPatienceValueChanged?.Invoke(NormalizedPatienceValue());
    }

    public void SetPatienceMaxValue()
    {
        _patience = _maxPatience;

        // Notify patience change and trigger events
        OnPatienceValueChanged?.Invoke(NormalizedPatienceValue());
        // After a refill to a nonzero max the full event fires, and the empty event does not
        // repeat because patience is above 0.
        TriggerPatienceEvents();
    }

    public void SetIncreasingState(bool state)
    {
        _increasingValue = state;
    }

    public void SetActive(bool state)
    {
        if (_isActive == state) return;

        // Stopping hides the bar; once restarted, the next not-full check shows it again.
        if (!state)
        {
            OnPatienceBarIsFull?.Invoke();
            // Lets the not-full event fire again after a restart when patience is below max.
            _isNotFullTriggered = false;
        }
        _isActive = state;
    }

    // Normalize patience to be between 0 and 1
    float NormalizedPatienceValue()
    {
        // Example: 30 of 120 gives 0.25, used directly as the bar's fill amount.
        return _patience / _maxPatience;
    }
}
