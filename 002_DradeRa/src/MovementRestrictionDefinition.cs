/*
 * Reads and writes one integer, the movement restriction range, under a single key.
 */
using System.Collections.Generic;
using UnityEngine;

public class MovementRestrictionDefinition : IFSSerializable
{
    private const int DEFAULT_MOVEMENT_RESTRICTION_RANGE = 800;

    public int movementRestrictionRange;

    public virtual void Serialize(Dictionary<string, object> fs)
    {
        fs.Add("movementRestrictionRange", movementRestrictionRange);
    }

    public virtual void Deserialize(Dictionary<string, object> fs)
    {
        // Passes 800 in the argument position where the other readers in this code pass 0.
        movementRestrictionRange = FSConverter.ToInt("movementRestrictionRange", fs, DEFAULT_MOVEMENT_RESTRICTION_RANGE, true);
    }
}
