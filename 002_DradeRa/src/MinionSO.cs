/*
 * Minion data extending ActorSO with a per-wave count and a wave frequency, both stored as ints
 * under their field names after the base entries.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

[Serializable]
public class MinionSO : ActorSO
{
    public int numberByWave;
    public int waveFrequency;

    public MinionSO() {}

    public MinionSO(ActorSO actorSo) : base(actorSo) {}
    
    public MinionSO Clone()
    {
        // Passing this to the ActorSO constructor handles the inherited part, and the initializer
        // then sets the two fields declared here.
        return new MinionSO(this)
        {
            numberByWave = numberByWave,
            waveFrequency = waveFrequency,
        };
    }

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        
        fs.Add("numberByWave", numberByWave);
        fs.Add("waveFrequency", waveFrequency);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        numberByWave = FSConverter.ToInt("numberByWave", fs);
        waveFrequency = FSConverter.ToInt("waveFrequency", fs);
    }
}
