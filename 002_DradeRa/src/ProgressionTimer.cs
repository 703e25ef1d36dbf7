/*
 * Static clock of the seconds since StartProgression; it reports 0 before that call and after
 * Reset.
 */
using UnityEngine;

public static class ProgressionTimer
{
    private static float _startTime = 0;

    public static void Reset()
    {
        _startTime = 0;
    }
    
    public static void StartProgression()
    {
        _startTime = Time.time;
    }

    public static float CurrentTime()
    {
        if (_startTime <= 0) return 0;

        return (Time.time - _startTime);
    }
}
