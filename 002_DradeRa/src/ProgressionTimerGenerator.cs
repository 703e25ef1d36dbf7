/*
 * Cycle generator whose progression is ProgressionTimer's elapsed seconds.
 */
using UnityEngine;

public class ProgressionTimerGenerator : ICycleGenerator
{
    public float GetProgression()
    {
        return ProgressionTimer.CurrentTime();
    }
}
