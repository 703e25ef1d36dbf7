/*
 * Progression form of the minion wave settings: the base wave fields, plus health and wave
 * frequency held as progression objects, plus a progression count. Serialize flattens each
 * progression into three keys (initial value, progression value, cycle) next to the base keys.
 * Deserialize reads those triples back and builds new IntProgression and FloatProgression objects
 * from them.
 */
using System.Collections.Generic;
using UnityEngine;

public class MinionWaveProgressionDefinition : MinionWaveBaseDefinition
{
    public float minionProgressionCount;

    public IntProgression minionHealth;

    public FloatProgression wavesFrequency;


    /// <summary>
    /// minionHealth and wavesFrequency must be set before this runs, since their members are read
    /// directly.
    /// </summary>
    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        fs.Add("minionHealthInitial", minionHealth.initialValue);
        fs.Add("minionHealthProgressionValue", minionHealth.progressionValue);
        // The ...ProgressionTime keys hold progressionCycle, which Deserialize passes back as the
        // third constructor argument.
        fs.Add("minionHealthProgressionTime", minionHealth.progressionCycle);

        fs.Add("wavesFrequencyInitial", wavesFrequency.initialValue);
        fs.Add("wavesFrequencyProgressionValue", wavesFrequency.progressionValue);
        fs.Add("wavesFrequencyProgressionTime", wavesFrequency.progressionCycle);

        fs.Add("minionProgressionCount", minionProgressionCount);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        minionProgressionCount = FSConverter.ToFloat("minionProgressionCount", fs, 0f, true);

        minionHealth = new IntProgression(FSConverter.ToInt("minionHealthInitial", fs, 0, true), FSConverter.ToInt("minionHealthProgressionValue", fs, 0, true), FSConverter.ToFloat("minionHealthProgressionTime", fs, 0f, true));
        wavesFrequency = new FloatProgression(FSConverter.ToFloat("wavesFrequencyInitial", fs, 0f, true), FSConverter.ToFloat("wavesFrequencyProgressionValue", fs, 0f, true), FSConverter.ToFloat("wavesFrequencyProgressionTime", fs, 0f, true));


    }
}
