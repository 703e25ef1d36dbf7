/*
 * A min/max range whose bounds are FloatLogaritmic values. GetValue takes a RangeValues snapshot
 * of both bounds as they currently are. Plain RangeValues convert to this type implicitly through
 * the constructor chain. Serialize and Deserialize use the same nested layout, so one can read
 * back what the other writes.
 */
using UnityEngine;

[System.Serializable]
public class RangeValuesProgression : LogaritmicParameterBase<RangeValues>
{
    private FloatLogaritmic _min;
    private FloatLogaritmic _max;

    public FloatLogaritmic Min { get => _min; }
    public FloatLogaritmic Max { get => _max; }
    public float RangeMagnitude { get => _max.GetValue() - _min.GetValue(); }

    public RangeValuesProgression(FloatLogaritmic min, FloatLogaritmic max) : base()
    {
        // A reversed range is only logged, and the bounds are kept as passed.
        if (min.GetValue() > max.GetValue())
        {
            Debug.LogError(">>>Trying to initialize a range value with MIN value bigger than MAX.");
        }

        _min = min;
        _max = max;
    }

    public RangeValuesProgression(string prefix, System.Collections.Generic.Dictionary<string, object> fs) : base()
    {
        Deserialize(prefix, fs);
    }

    /// <summary>
    /// Passes the source's _min and _max objects on as they are, instead of building new ones.
    /// </summary>
    public RangeValuesProgression(RangeValuesProgression rangeValues) : this(rangeValues._min, rangeValues._max)
    { }

    public RangeValuesProgression(RangeValues rangeValues) :
        this(new FloatLogaritmic(rangeValues.Min), new FloatLogaritmic(rangeValues.Max))
    { }

    /// <summary>
    /// Goes through RangeValues, so a reversed pair is logged there and again by the
    /// FloatLogaritmic constructor.
    /// </summary>
    public RangeValuesProgression(float min, float max) : this(new RangeValues(min, max)) { }

    public float GetValueInRange()
    {
        // Like RangeValues.GetValueInRange, this reads both bounds at call time and returns min
        // when they compare equal.
        return EasingUtil.CompareFloats(_min.GetValue(), _max.GetValue()) ? _min.GetValue() : Random.Range(_min.GetValue(), _max.GetValue());
    }

    public override RangeValues GetValue()
    {
        return new RangeValues(_min.GetValue(), _max.GetValue());
    }

    public override void Serialize(string prefix, System.Collections.Generic.Dictionary<string, object> fs)
    {
        // Both bounds go into a fresh sub-dictionary stored under prefix+"RangeValuesProgression".
        // Inside it the keys are still prefixed, for example prefix+"Min".
        var logSerializationData = new System.Collections.Generic.Dictionary<string, object>();
        _min.Serialize(prefix + "Min", logSerializationData);
        _max.Serialize(prefix + "Max", logSerializationData);
        fs.Add(prefix + "RangeValuesProgression", logSerializationData);
    }

    public override void Deserialize(string prefix, System.Collections.Generic.Dictionary<string, object> fs)
    {
        // Reads the sub-dictionary written by Serialize and builds new bounds from it, replacing
        // the current ones.
        var logSerializationData = FSConverter.ToDictionary(prefix + "RangeValuesProgression", fs);
        _min = new(prefix + "Min", logSerializationData);
        _max = new(prefix + "Max", logSerializationData);
    }

    public static implicit operator RangeValuesProgression(RangeValues range) => new RangeValuesProgression(range);
}
