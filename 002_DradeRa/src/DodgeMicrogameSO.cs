/*
 * Holds the settings for the standard dodge microgame: the run definition, chasing caster spawns,
 * a movement restriction and a flash cooldown, written into one string-keyed dictionary after the
 * base "level" entry and read back from it. Its fields and Serialize match AimDodgeSO, so both
 * produce the same entries.
 */
using System.Collections.Generic;

public class DodgeMicrogameSO : TrainingParentSO
{
    public StandardDefinition trainingDefinition;
    public ChasingCastersSpawnDefinition ChasingCastersSpawnDefinitions;
    public MovementRestrictionDefinition movementRestriction;
    public float flashCooldown;

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        trainingDefinition.Serialize(fs);
        ChasingCastersSpawnDefinitions.Serialize(fs);
        movementRestriction.Serialize(fs);
        fs.Add(nameof(flashCooldown), flashCooldown);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        trainingDefinition = new StandardDefinition();
        trainingDefinition.Deserialize(fs);
        ChasingCastersSpawnDefinitions = new ChasingCastersSpawnDefinition();
        
        ChasingCastersSpawnDefinitions.Deserialize(fs);
        movementRestriction = new MovementRestrictionDefinition();
        movementRestriction.Deserialize(fs);
        // flashCooldown is the only value this class stores itself, under its field name.
        flashCooldown = FSConverter.ToFloat(nameof(flashCooldown), fs, 0f, true);
    }
}
