/*
 * Counts whole elapsed seconds up from zero, polling every 0.1 s and reporting each poll; it
 * finishes at MaxSeconds, or early when StopTimer ends it.
 */
using System.Collections;
using UnityEngine;

public class ChronometerTimer : TimerBase
{
    protected override IEnumerator TimerCoroutine()
    {
        var startTime = Time.time;
        var endTime = startTime + MaxSeconds;
        do
        {
            var time = Time.time - startTime;
            // Floor of elapsed time, so 2.95 s reads as 2.
            Seconds = Mathf.FloorToInt(time);

            InvokeOnSecondsChange();

            if (Time.time >= endTime)
            {
                IsFinished = true;
                break;
            }
            yield return new WaitForSeconds(0.1f);
        }
        while (!IsFinished);

        Seconds = MaxSeconds;
        InvokeOnFinishTimer();
    }

    public override void StopTimer()
    {
        base.StopTimer();

        // Marks the timer finished so a later OnEnable does not restart it.
        IsFinished = true;

        // Listeners get the last polled Seconds here, not MaxSeconds.
        InvokeOnFinishTimer();
    }
}
