using System;

/// <summary>
/// Keeps the value XORed with a per-instance mask, so the field holds a different bit pattern from
/// the value.
/// </summary>
public class IntSecure
{
    private int _mask;
    private int _value;

    public int Value
    {
        get
        {
            return _value ^ _mask;
        }

        set
        {
            _value = value ^ _mask;
        }
    }

    public IntSecure(int value = 0)
    {
        System.Random generator = new System.Random(DateTime.Now.Millisecond);
        _mask = generator.Next(int.MinValue, int.MaxValue);
        // Forcing the low bit keeps the mask non-zero, so the stored bits always differ from the
        // value.
        _mask |= 1;
        Value = value;
    }

    public override string ToString()
    {
        return Value.ToString();
    }
}
