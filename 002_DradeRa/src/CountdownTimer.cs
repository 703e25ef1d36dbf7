/*
 * Counts whole seconds down from MaxSeconds to zero, polling every 0.1 s and reporting each poll.
 */
using System.Collections;
using UnityEngine;

public class CountdownTimer : TimerBase
{
    protected override IEnumerator TimerCoroutine()
    {
        var startTime = Time.time;
        var endTime = startTime + MaxSeconds;
        do
        {
            var time = endTime - Time.time;
            // Ceiling of time left, so 4.2 s left reads as 5 and only an elapsed end reads 0.
            Seconds = Mathf.CeilToInt(time);

            InvokeOnSecondsChange();

            if (Time.time >= endTime)
            {
                IsFinished = true;
                break;
            }
            yield return new WaitForSeconds(0.1f);
        }
        while (!IsFinished);

        Seconds = 0;
        InvokeOnFinishTimer();
    }
}
