/*
 * Holds four ability cooldowns and a maximum reaction time, storing each cooldown under its own
 * indexed key from abilityCooldown0 to abilityCooldown3.
 */
using System.Collections.Generic;
using UnityEngine;

public class WarmUpAbilitiesDefinition : IFSSerializable
{
    public float[] abilityCooldown;

    public float maxReactionTime;

    public void Serialize(Dictionary<string, object> fs)
    {
        // Indexes 0 to 3 directly, so the array needs at least four elements, and any elements
        // past the fourth are not written.
        fs.Add("abilityCooldown0", abilityCooldown[0]);
        fs.Add("abilityCooldown1", abilityCooldown[1]);
        fs.Add("abilityCooldown2", abilityCooldown[2]);
        fs.Add("abilityCooldown3", abilityCooldown[3]);
        fs.Add("maxReactionTime", maxReactionTime);
    }

    public void Deserialize(Dictionary<string, object> fs)
    {
        // Always builds a new four-element array.
        abilityCooldown = new float[4] { FSConverter.ToFloat("abilityCooldown0", fs, 0f, true), FSConverter.ToFloat("abilityCooldown1", fs, 0f, true), FSConverter.ToFloat("abilityCooldown2", fs, 0f, true), FSConverter.ToFloat("abilityCooldown3", fs, 0f, true) };
        maxReactionTime = FSConverter.ToFloat("maxReactionTime", fs, 0f, true);
    }
}
