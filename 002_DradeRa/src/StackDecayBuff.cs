/*
 * Stacking buff whose stacks fall off one at a time. Once elapsed time reaches the buff duration
 * one stack drops, then another after each decay interval, and the buff removes itself at zero
 * stacks. A negative duration turns decay off, and the timer display then shows that duration.
 */
using UnityEngine;

public class StackDecayBuff : Buff
{
    private const float DEFAULT_DECAY_INTERVAL = 1f;
    private const int DEFAULT_MAX_STACKS = 4;


    [Header("Stack decay")]
    [Tooltip("Seconds between the fall off of two consecutive stacks, once the window ran out.")]
    [SerializeField] private float _decayInterval = DEFAULT_DECAY_INTERVAL;
    [SerializeField] private int _maxStacks = DEFAULT_MAX_STACKS;

    private float _timeToNextDecay;

    public override int MaxStacks => _maxStacks;

    public override BuffApplicationType ApplicationType => BuffApplicationType.STACKEABLE;
    public override float TimerDuration => buffDuration < 0 ? buffDuration : _timeToNextDecay;

    public override void OnApply(Actor actor, string source)
    {
        // Each apply restores the first wait to the full buff duration, instead of the shorter
        // decay interval.
        _timeToNextDecay = buffDuration;
        base.OnApply(actor, source);
    }

    public override void Tick(float deltaTime)
    {
        if (buffDuration < 0)
            return;

        elapsedTime += deltaTime;

        if (elapsedTime < _timeToNextDecay)
            return;

        // Checked after decrementing so the last stack removes the whole buff rather than leaving
        // it at zero.
        SetStacks(_stacks - 1);

        if (_stacks <= 0)
        {
            owner.BuffManager.RemoveBuff(BuffKey);
            return;
        }

        _timeToNextDecay = _decayInterval;
        RestartTimer();
    }
}
