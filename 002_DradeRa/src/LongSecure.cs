/*
 * Stores a long as eight bytes, each XORed with the same one-byte mask, and reverses that in the
 * getter. It follows the same steps as FloatSecure, with BitConverter.ToInt64 in place of
 * ToSingle.
 */
using System;

public class LongSecure
{
    private byte _mask;
    private byte[] _value;

    public long Value
    {
        get
        {
            byte[] rawBytes = new byte[8];
            _value.CopyTo(rawBytes, 0);
            for (int it = 0; it < 8; ++it)
            {
                rawBytes[it] = (byte)(_value[it] ^ _mask);
            }
            return BitConverter.ToInt64(rawBytes, 0);
        }
        set
        {
            _value = BitConverter.GetBytes(value);
            for (int it = 0; it < 8; ++it)
            {
                _value[it] = (byte)(_value[it] ^ _mask);
            }
        }
    }

    public LongSecure(long value = 0)
    {
        // The seed is the current millisecond, so only 1000 seeds exist, and instances created
        // within the same millisecond get the same mask.
        System.Random generator = new System.Random(DateTime.Now.Millisecond);
        _mask = (byte)generator.Next(0, 256);
        _mask |= 1;
        Value = value;
    }

    public override string ToString()
    {
        return Value.ToString();
    }
}
