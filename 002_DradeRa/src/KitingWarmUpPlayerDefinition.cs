/*
 * Four float settings for the player: attack range, wind-up percentage, movement speed and attack
 * speed. Each is stored under a key matching its field name.
 */
using System.Collections.Generic;

public class KitingWarmUpPlayerDefinition : IFSSerializable
{
    public float attackRange;
    public float windUpPercentage;
    public float movementSpeed;
    public float attackSpeed;

    public void Serialize(Dictionary<string, object> fs)
    {
        fs.Add("attackRange", attackRange);
        fs.Add("windUpPercentage", windUpPercentage);
        fs.Add("movementSpeed", movementSpeed);
        fs.Add("attackSpeed", attackSpeed);
    }

    public void Deserialize(Dictionary<string, object> fs)
    {
        attackRange = FSConverter.ToFloat("attackRange", fs);
        windUpPercentage = FSConverter.ToFloat("windUpPercentage", fs);
        movementSpeed = FSConverter.ToFloat("movementSpeed", fs);
        attackSpeed = FSConverter.ToFloat("attackSpeed", fs);
    }
}
