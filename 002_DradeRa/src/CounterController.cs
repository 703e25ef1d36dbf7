/*
 * Bounded integer counter: Value moves by one between 0 and MaxValue and ignores steps past either
 * end. Reset sets a new cap and sets Value back to zero.
 */
using UnityEngine;


public class CounterController : ICycleGenerator
{
    public int Value { get; private set; }
    public int MaxValue { get; private set; }

    public CounterController(int maxValue = int.MaxValue)
    {
        Reset(maxValue);
    }

    public void Reset(int maxValue = int.MaxValue)
    {
        MaxValue = maxValue;
        Value = 0;
    }

    public void AddCounter()
    {
        if (Value < MaxValue)
        {
            Value++;
        }
    }

    public void SubtractCounter()
    {
        if (Value > 0)
        {
            Value--;
        }
    }

    public bool IsMaxValue()
    {
        return Value == MaxValue;
    }

    /// <summary>
    /// Returns the raw count, not a fraction: Value 3 with MaxValue 5 returns 3, not 0.6.
    /// </summary>
    public float GetProgression()
    {
        return Value;
    }
}
