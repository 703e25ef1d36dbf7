/*
 * Waits MaxSeconds in one step, then fires the finish event; Seconds is never updated.
 */
using System.Collections;
using UnityEngine;

public class CountdownTimerFloat : TimerBaseFloat
{
    protected override IEnumerator TimerCoroutine()
    {
        yield return new WaitForSeconds(MaxSeconds);
        InvokeOnFinishTimer();
    }
}
