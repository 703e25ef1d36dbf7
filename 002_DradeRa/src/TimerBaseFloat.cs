/*
 * Base for float-second timers that run one derived coroutine and raise OnFinishTimer; disabling
 * stops it for good, since nothing restarts it on enable.
 */
using System.Collections;
using UnityEngine;

public abstract class TimerBaseFloat : MonoBehaviour
{
    public bool destroyOnFinished;
    public float Seconds { get; protected set; }

    public float MaxSeconds { get; protected set; }

    public bool IsStarted { get; protected set; }

    public bool IsFinished { get; protected set; }

    public event Delegates.VoidVoidDelegate OnFinishTimer;

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    public void StartTimer(float maxSeconds, bool destroyOnFinished = false)
    {
        this.destroyOnFinished = destroyOnFinished;
        if (IsStarted)
        {
            // Restarting cancels the running wait before a new one begins.
            StopAllCoroutines();
        }

        IsStarted = true;
        IsFinished = false;

        MaxSeconds = maxSeconds;

        StartCoroutine(TimerCoroutine());
    }

    protected abstract IEnumerator TimerCoroutine();

    protected void InvokeOnFinishTimer()
    {
        if (OnFinishTimer != null)
        {
            OnFinishTimer();
        }
        if (destroyOnFinished)
        {
            // Removes only this component, not its GameObject.
            Destroy(this);
        }
    }

    public virtual void StopTimer()
    {
        // IsFinished stays false and no finish event fires.
        StopAllCoroutines();
    }
}
