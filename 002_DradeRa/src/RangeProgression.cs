/*
 * Shifts both ends of a range each cycle by the matching ends of progressionValue; if Min passes
 * Max, both collapse to Max. Example: 2..5 with a step of 2..1 at cycle 4 becomes 10..9, returned
 * as 9..9.
 */
using UnityEngine;

public class RangeProgression : ProgressionParameterBase<RangeValues>
{
    public RangeProgression(RangeValues value) : base(value) { }
    public RangeProgression(RangeValues value, RangeValues progressionValue, float progressionCycle, ICycleGenerator cycleGenerator = null) : base(value, progressionValue, progressionCycle, cycleGenerator) { }
    public RangeProgression(RangeProgression progressionParameter) : base(progressionParameter) { }
    
    public override RangeValues GetValue()
    {
        int cycle = GetCycle();

        if (cycle == 0)
            return initialValue;
        
        RangeValues value = new RangeValues(initialValue.Min + (cycle * progressionValue.Min), initialValue.Max + (cycle * progressionValue.Max));
        if (value.Min > value.Max)
            value = new RangeValues(value.Max, value.Max);

        return value;
    }
}
