/*
 * Stores two FloatProgression values and converts them to and from a flat string-keyed dictionary.
 * Each progression becomes three entries: its initial value, its progression value and its cycle.
 * Serialize and Deserialize use the same six keys, so a dictionary written by one can be read back
 * by the other.
 */
using System.Collections.Generic;

public class AbilitiesTurretProgressionDefinition : IFSSerializable
{
    public FloatProgression timeBetweenAbilities;
    public FloatProgression skillShotOffsetAttack;

    public void Serialize(Dictionary<string, object> fs)
    {
        fs.Add("timeBetweenAbilitiesInitial", timeBetweenAbilities.initialValue);
        fs.Add("timeBetweenAbilitiesValue", timeBetweenAbilities.progressionValue);
        fs.Add("timeBetweenAbilitiesCycle", timeBetweenAbilities.progressionCycle);

        // These keys start with "skillshot" in lower case, while the field is named
        // skillShotOffsetAttack. The matching keys in Deserialize must be changed together with
        // these.
        fs.Add("skillshotOffsetAttackInitial", skillShotOffsetAttack.initialValue);
        fs.Add("skillshotOffsetAttackValue", skillShotOffsetAttack.progressionValue);
        fs.Add("skillshotOffsetAttackCycle", skillShotOffsetAttack.progressionCycle);
    }

    public void Deserialize(Dictionary<string, object> fs)
    {
        timeBetweenAbilities = new FloatProgression(
            FSConverter.ToFloat("timeBetweenAbilitiesInitial", fs),
            FSConverter.ToFloat("timeBetweenAbilitiesValue", fs),
            FSConverter.ToFloat("timeBetweenAbilitiesCycle", fs),
            null);

        skillShotOffsetAttack = new FloatProgression(
            FSConverter.ToFloat("skillshotOffsetAttackInitial", fs),
            FSConverter.ToFloat("skillshotOffsetAttackValue", fs),
            FSConverter.ToFloat("skillshotOffsetAttackCycle", fs),
            null);

    }
}
