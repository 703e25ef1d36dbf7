/*
 * Integer parameter that grows linearly, adding progressionValue to initialValue for each
 * completed cycle, so 3 with a step of 2 at cycle 4 gives 11.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class IntProgression : ProgressionParameterBase<int>
{
    public IntProgression(int value) : base(value) { }
    public IntProgression(int value, int progressionValue, float progressionCycle, ICycleGenerator cycleGenerator = null) : base(value, progressionValue, progressionCycle, cycleGenerator) { }
    public IntProgression(IntProgression value) : base(value) { }

    public override int GetValue()
    {
        int cycle = GetCycle();

        if (cycle == 0)
            return initialValue;
        
        return initialValue + (progressionValue * cycle);
    }
}
