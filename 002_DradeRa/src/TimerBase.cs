/*
 * Base for whole-second timers that run a derived coroutine and notify listeners through
 * OnSecondsChange and OnFinishTimer. Disabling the component stops the coroutine, and re-enabling
 * a timer that is started but not finished starts a fresh one.
 */
using System.Collections;
using UnityEngine;

public abstract class TimerBase : MonoBehaviour
{
    public int Seconds { get; protected set; }

    public int MaxSeconds { get; protected set; }

    public bool IsStarted { get; protected set; }

    public bool IsFinished { get; protected set; }

    public event Delegates.VoidIntDelegate OnSecondsChange;
    public event Delegates.VoidVoidDelegate OnFinishTimer;

    private void OnEnable()
    {
        // The new coroutine reads Time.time again, so the derived timers measure from the moment
        // of re-enabling.
        if (IsStarted && !IsFinished)
        {
            StartCoroutine(TimerCoroutine());
        }
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    public void StartTimer(int maxSeconds)
    {
        if (maxSeconds < 1)
        {
            Debug.LogError(">>> Timer: invalid max seconds.");
            return;
        }

        if (IsStarted)
        {
            StopAllCoroutines();
        }

        IsStarted = true;
        IsFinished = false;

        MaxSeconds = maxSeconds;

        // StartCoroutine runs up to the first yield, so Seconds is already set when listeners hear
        // the start value, which they receive twice.
        StartCoroutine(TimerCoroutine());
        InvokeOnSecondsChange();
    }

    protected abstract IEnumerator TimerCoroutine();

    protected void InvokeOnSecondsChange()
    {
        if (OnSecondsChange != null)
        {
            OnSecondsChange(Seconds);
        }
    }

    protected void InvokeOnFinishTimer()
    {
        // Listeners get the final Seconds before the finish event.
        if (OnSecondsChange != null)
        {
            OnSecondsChange(Seconds);
        }

        if (OnFinishTimer != null)
        {
            OnFinishTimer();
        }
    }

    public virtual void StopTimer()
    {
        // Does not mark the timer finished, so a later disable and enable restarts it.
        StopAllCoroutines();
    }
}
