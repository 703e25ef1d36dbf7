/*
 * Serializable player progression setting: a FloatLogaritmic movement speed that saves and
 * restores itself under the "movementSpeed" key.
 */
using System.Collections.Generic;

public class SpacingWarmUpPlayerProgressionDefinition : IFSSerializable
{
    public FloatLogaritmic movementSpeed;

    public void Serialize(Dictionary<string, object> fs)
    {
        movementSpeed.Serialize("movementSpeed", fs);
    }

    public void Deserialize(Dictionary<string, object> fs)
    {
        movementSpeed = new FloatLogaritmic("movementSpeed", fs);
    }
}
