/*
 * Holds a float as its four BitConverter bytes, each XORed with a one-byte mask chosen in the
 * constructor. The setter masks the bytes and the getter unmasks them to rebuild the float, so the
 * stored bytes never equal the plain ones.
 */
using System;

public class FloatSecure
{
    private byte _mask;
    private byte[] _value;

    public float Value
    {
        get
        {
            byte[] rawBytes = new byte[4];
            _value.CopyTo(rawBytes, 0);
            for (int it = 0; it < 4; ++it)
            {
                rawBytes[it] = (byte)(_value[it] ^ _mask);
            }
            return BitConverter.ToSingle(rawBytes, 0);
        }
        set
        {
            _value = BitConverter.GetBytes(value);
            for (int it = 0; it < 4; ++it)
            {
                _value[it] = (byte)(_value[it] ^ _mask);
            }
        }
    }

    public FloatSecure(float value = 0)
    {
        System.Random generator = new System.Random(DateTime.Now.Millisecond);
        _mask = (byte)generator.Next(0, 256);
        // Setting the low bit keeps the mask non-zero; for example 0x40 becomes 0x41, and 0x3F XOR
        // 0x41 gives 0x7E.
        _mask |= 1;
        Value = value;
    }

    public override string ToString()
    {
        return Value.ToString();
    }
}
