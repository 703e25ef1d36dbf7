/*
 * Progression form of the warm-up ability settings. The four cooldowns and the maximum reaction
 * time are each a FloatLogaritmic that writes itself under the same key names the fixed form uses,
 * abilityCooldown0 to abilityCooldown3 and maxReactionTime, and that Deserialize rebuilds from
 * that name.
 */
using System.Collections.Generic;
using UnityEngine;

public class WarmUpAbilitiesProgressionDefinition : IFSSerializable
{
    public FloatLogaritmic abilityCooldown0;
    public FloatLogaritmic abilityCooldown1;
    public FloatLogaritmic abilityCooldown2;
    public FloatLogaritmic abilityCooldown3;

    public FloatLogaritmic maxReactionTime;

    /// <summary>
    /// All five fields must be assigned before this runs.
    /// </summary>
    public void Serialize(Dictionary<string, object> fs)
    {
        abilityCooldown0.Serialize("abilityCooldown0", fs);
        abilityCooldown1.Serialize("abilityCooldown1", fs);
        abilityCooldown2.Serialize("abilityCooldown2", fs);
        abilityCooldown3.Serialize("abilityCooldown3", fs);

        maxReactionTime.Serialize("maxReactionTime", fs);
    }

    public void Deserialize(Dictionary<string, object> fs)
    {
        abilityCooldown0 = new FloatLogaritmic("abilityCooldown0", fs);
        abilityCooldown1 = new FloatLogaritmic("abilityCooldown1", fs);
        abilityCooldown2 = new FloatLogaritmic("abilityCooldown2", fs);
        abilityCooldown3 = new FloatLogaritmic("abilityCooldown3", fs);

        maxReactionTime = new FloatLogaritmic("maxReactionTime", fs);
    }
}
