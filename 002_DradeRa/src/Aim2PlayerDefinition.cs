/*
 * Holds player size, projectile size and speed, and per-ability cooldowns, flattened into a
 * dictionary with one numbered key per cooldown.
 */
using System.Collections.Generic;

public class Aim2PlayerDefinition : IFSSerializable
{
    public float sizePlayer;
    public float[] abilityCooldown;
    public float speedProjectile;
    public float sizeProjectile;

    public void Serialize(Dictionary<string, object> fs)
    {
        fs.Add("sizePlayer", sizePlayer);
        fs.Add("sizeProjectile", sizeProjectile);
        fs.Add("speedProjectile", speedProjectile);

        // Writes one key per array element, abilityCooldown0, abilityCooldown1 and so on, so the
        // array must be non-null here.
        for (int i = 0; i < abilityCooldown.Length; i++)
        {
            fs.Add(string.Format("abilityCooldown{0}", i), abilityCooldown[i]);
        }
    }

    public void Deserialize(Dictionary<string, object> fs)
    {
        sizePlayer = FSConverter.ToFloat("sizePlayer", fs);
        sizeProjectile = FSConverter.ToFloat("sizeProjectile", fs);
        speedProjectile = FSConverter.ToFloat("speedProjectile", fs);
        // Always allocates four slots and reads keys 0 to 3. A round trip matches only when the
        // array held four entries when it was serialized.
        abilityCooldown = new float[4];

        for (int i = 0; i < abilityCooldown.Length; i++)
        {
            abilityCooldown[i] = FSConverter.ToFloat(string.Format("abilityCooldown{0}", i), fs);
        }
    }
}
