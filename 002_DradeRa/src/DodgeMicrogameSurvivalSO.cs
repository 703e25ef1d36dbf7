/*
 * Survival settings for the dodge microgame: a SurvivalDefinition, chasing caster progression, a
 * movement restriction and a FloatLogaritmic flash cooldown. Serialize adds each to the dictionary
 * after the base "level" entry. Deserialize creates new instances and reads them back, the
 * cooldown through FloatLogaritmic's (name, dictionary) constructor. The movement restriction
 * keeps the same plain type as the standard mode.
 */
using System.Collections.Generic;

public class DodgeMicrogameSurvivalSO : TrainingParentSO
{
    public SurvivalDefinition trainingDefinition;
    public ChasingCastersSpawnProgressionDefinition ChasingCastersSpawnDefinitions;
    public MovementRestrictionDefinition movementRestriction;
    public FloatLogaritmic flashCooldown;

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        trainingDefinition.Serialize(fs);
        ChasingCastersSpawnDefinitions.Serialize(fs);
        movementRestriction.Serialize(fs);
        flashCooldown.Serialize(nameof(flashCooldown), fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        trainingDefinition = new SurvivalDefinition();
        trainingDefinition.Deserialize(fs);
        ChasingCastersSpawnDefinitions = new ChasingCastersSpawnProgressionDefinition();
        ChasingCastersSpawnDefinitions.Deserialize(fs);
        movementRestriction = new MovementRestrictionDefinition();
        movementRestriction.Deserialize(fs);
        flashCooldown = new FloatLogaritmic(nameof(flashCooldown), fs);
    }
}
