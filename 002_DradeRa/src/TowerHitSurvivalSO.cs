/*
 * Survival tower-hit settings. championDamage stays a plain int stored under its field name, the
 * idle counter and minion wave switch to progression definitions, and a TowerProgressionDefinition
 * sits next to the plain TowerDefinition. Serialize writes everything into one dictionary after
 * the base "level" entry, so the two tower definitions must use different key names or
 * Dictionary.Add throws. Deserialize rebuilds each part with a new instance.
 */
using System.Collections.Generic;

[System.Serializable]
public class TowerHitSurvivalSO: TrainingParentSO
{
    public int championDamage;
    public SurvivalDefinition trainingDefinition;
    public IdleCounterProgressionDefinition idleCounterDefinition;
    public MinionWaveProgressionDefinition minionWaveDefinition;
    public TowerDefinition towerDefinition;
    public TowerProgressionDefinition towerProgressionDefinition;

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        fs.Add(nameof(championDamage), championDamage);
        trainingDefinition.Serialize(fs);
        idleCounterDefinition.Serialize(fs);
        minionWaveDefinition.Serialize(fs);
        towerDefinition.Serialize(fs);
        towerProgressionDefinition.Serialize(fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        championDamage = FSConverter.ToInt(nameof(championDamage), fs, 0, true);
        trainingDefinition = new SurvivalDefinition();
        trainingDefinition.Deserialize(fs);
        idleCounterDefinition = new IdleCounterProgressionDefinition();
        idleCounterDefinition.Deserialize(fs);
        minionWaveDefinition = new MinionWaveProgressionDefinition();
        minionWaveDefinition.Deserialize(fs);
        towerDefinition = new TowerDefinition();
        towerDefinition.Deserialize(fs);
        towerProgressionDefinition = new TowerProgressionDefinition();
        towerProgressionDefinition.Deserialize(fs);
    }
}
