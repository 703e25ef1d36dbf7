/*
 * Standard tower-hit microgame settings: a plain championDamage number plus training, idle
 * counter, minion wave and tower definitions. After the base "level" entry, Serialize adds
 * championDamage under its field name and lets each definition add its own entries; Deserialize
 * reads championDamage, then fills a fresh instance of every definition from the same dictionary.
 * Its keys match AimDodgeTowerHitSO without the chasing casters.
 */
using System.Collections.Generic;

[System.Serializable]
public class TowerHitMicrogameSO: TrainingParentSO
{
    public int championDamage;
    public StandardDefinition trainingDefinition;
    public IdleCounterDefinition idleCounterDefinition;
    public MinionWaveDefinition minionWaveDefinition;
    public TowerDefinition towerDefinition;

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        fs.Add(nameof(championDamage), championDamage);
        trainingDefinition.Serialize(fs);
        idleCounterDefinition.Serialize(fs);
        minionWaveDefinition.Serialize(fs);
        towerDefinition.Serialize(fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        championDamage = FSConverter.ToInt(nameof(championDamage), fs, 0, true);
        trainingDefinition = new StandardDefinition();
        trainingDefinition.Deserialize(fs);
        idleCounterDefinition = new IdleCounterDefinition();
        idleCounterDefinition.Deserialize(fs);
        minionWaveDefinition = new MinionWaveDefinition();
        minionWaveDefinition.Deserialize(fs);
        towerDefinition = new TowerDefinition();
        towerDefinition.Deserialize(fs);
    }
}
