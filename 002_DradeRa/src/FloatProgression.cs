/// <summary>
/// Holds a float that grows linearly with the cycle count: GetValue returns the initial value plus
/// progressionValue for each cycle, so 5 with a step of 2 gives 11 at cycle 3, and cycle 0 returns
/// the initial value.
/// </summary>
public class FloatProgression : ProgressionParameterBase<float>
{
    public FloatProgression(float value) :
        base(value)
    {
    }
    public FloatProgression(float value, float progressionValue, float progressionCycle, ICycleGenerator cycleGenerator = null) :
        base(value, progressionValue, progressionCycle, cycleGenerator)
    {
    }
    public FloatProgression(FloatProgression value) :
        base(value)
    {
    }
    public override float GetValue()
    {
        int cycle = GetCycle();
        if (cycle == 0)
        {
            return initialValue;
        }

        return initialValue + progressionValue * cycle;
    }
}
