/*
 * Player settings in which attack range and wind-up percentage are fixed floats, while movement
 * and attack speed are logarithmic objects. The key names match those of the plain player
 * definition.
 */
using System.Collections.Generic;

public class KitingWarmUpPlayerProgressionDefinition : IFSSerializable
{
    public float attackRange;
    public float windUpPercentage;
    public FloatLogaritmic movementSpeed;
    public FloatLogaritmic attackSpeed;

    public void Serialize(Dictionary<string, object> fs)
    {
        fs.Add("attackRange", attackRange);
        fs.Add("windUpPercentage", windUpPercentage);
        movementSpeed.Serialize("movementSpeed", fs);
        attackSpeed.Serialize("attackSpeed", fs);
    }

    public void Deserialize(Dictionary<string, object> fs)
    {
        attackRange = FSConverter.ToFloat("attackRange", fs);
        windUpPercentage = FSConverter.ToFloat("windUpPercentage", fs);
        movementSpeed = new FloatLogaritmic("movementSpeed", fs);
        attackSpeed = new FloatLogaritmic("attackSpeed", fs);
    }
}
