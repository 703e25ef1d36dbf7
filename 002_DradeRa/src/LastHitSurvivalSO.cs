/*
 * Survival last-hit settings: the two bonuses from the standard mode become an IntLogaritmic and a
 * FloatLogaritmic, and the idle counter and minion wave use progression definitions. Serialize
 * writes the base "level" entry, the two bonuses under their field names, then each definition.
 * Deserialize rebuilds the bonuses through their (name, dictionary) constructors before creating
 * and filling fresh definitions.
 */
using System.Collections.Generic;
using UnityEngine;

public class LastHitSurvivalSO : TrainingParentSO
{
    public IntLogaritmic championExtraDamage;
    public FloatLogaritmic playerExtraAttackSpeedPercentage;
    public SurvivalDefinition trainingDefinition;
    public IdleCounterProgressionDefinition idleCounterDefinition;
    public MinionWaveProgressionDefinition minionWaveDefinition;

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        championExtraDamage.Serialize(nameof(championExtraDamage), fs);
        playerExtraAttackSpeedPercentage.Serialize(nameof(playerExtraAttackSpeedPercentage), fs);
        trainingDefinition.Serialize(fs);
        idleCounterDefinition.Serialize(fs);
        minionWaveDefinition.Serialize(fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        // The key passed here must match the one given to Serialize, which nameof keeps in step.
        championExtraDamage = new IntLogaritmic(nameof(championExtraDamage), fs);
        playerExtraAttackSpeedPercentage = new FloatLogaritmic(nameof(playerExtraAttackSpeedPercentage), fs);
        trainingDefinition = new SurvivalDefinition();
        trainingDefinition.Deserialize(fs);
        idleCounterDefinition = new IdleCounterProgressionDefinition();
        idleCounterDefinition.Deserialize(fs);
        minionWaveDefinition = new MinionWaveProgressionDefinition();
        minionWaveDefinition.Deserialize(fs);
    }
}
