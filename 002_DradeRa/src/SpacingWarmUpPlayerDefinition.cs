/*
 * Serializable player setting for the spacing warm-up: a movement speed saved under
 * "movementSpeed" and read back with a default of 0.
 */
using System.Collections.Generic;

public class SpacingWarmUpPlayerDefinition :IFSSerializable
{
    public float movementSpeed;

    public void Serialize(Dictionary<string, object> fs)
    {
        fs.Add("movementSpeed", movementSpeed);
    }

    public void Deserialize(Dictionary<string, object> fs)
    {
        movementSpeed = FSConverter.ToFloat("movementSpeed", fs, 0f);
    }
}
