/*
 * An Inspector-editable min/max pair that can draw a random value between its bounds and write
 * itself to a keyed dictionary.
 */
using UnityEngine;

[System.Serializable]
public struct RangeValues
{
    [SerializeField]
    private float _min;
    [SerializeField]
    private float _max;

    public float Min { get => _min; }
    public float Max { get => _max; }
    public float RangeMagnitude { get => _max - _min; }

    public RangeValues(float min, float max)
    {
        if (min > max)
        {
            // A reversed range is only logged. The values are still stored as given, so
            // RangeMagnitude comes out negative.
            Debug.LogError(">>>Trying to initialize a range value with MIN value bigger than MAX.");
        }

        _min = min;
        _max = max;
    }

    public RangeValues(RangeValues rangeValues) : this(rangeValues._min, rangeValues._max)
    { }

    public float GetValueInRange()
    {
        // When CompareFloats reports the bounds equal, min is returned with no random draw.
        return EasingUtil.CompareFloats(_min, _max) ? _min : Random.Range(_min, _max);
    }

    public void Serialize(string prefix, System.Collections.Generic.Dictionary<string, object> fs)
    {
        // Dictionary.Add throws if prefix+"Min" or prefix+"Max" is already present, so each range
        // needs its own prefix.
        fs.Add(prefix + "Min", _min);
        fs.Add(prefix + "Max", _max);
    }

    public void Deserialize(string prefix, System.Collections.Generic.Dictionary<string, object> fs)
    {
        // 0f is passed to FSConverter as the fallback for each key.
        _min = FSConverter.ToFloat(prefix + "Min", fs, 0f);
        _max = FSConverter.ToFloat(prefix + "Max", fs, 0f);
    }
}
