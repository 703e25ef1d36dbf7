/*
 * Concrete caster with plain numeric stats. The logarithmic-typed properties wrap these numbers in
 * a new FloatLogaritmic or IntLogaritmic on every read, so changing a returned object does not
 * change this definition. Serialize fills championValues and then lets the base nest them together
 * with the champion key and skillshot type. Deserialize reads that same nested dictionary.
 */
using System.Collections.Generic;

public class ChasingCasterDefinition : BaseChasingCasterDefinition
{
    public float spawnWeight;
    public float skillshotOffsetArea;
    public int movementSpeed;
    public RangeValues attackRange;

    [HideOnConsole]
    public override FloatLogaritmic SpawnWeight
    {
        get
        {
            return new FloatLogaritmic(spawnWeight);
        }
    }
    [HideOnConsole]
    public override FloatLogaritmic SkillshotOffsetArea
    {
        get
        {
            return new FloatLogaritmic(skillshotOffsetArea);
        }
    }
    [HideOnConsole]
    public override IntLogaritmic MovementSpeed
    {
        get
        {
            return new IntLogaritmic(movementSpeed);
        }
    }
    [HideOnConsole]
    public override FloatLogaritmic AttackRangeMin
    {
        get
        {
            return new FloatLogaritmic(attackRange.Min);
        }
    }
    [HideOnConsole]
    public override FloatLogaritmic AttackRangeMax
    {
        get
        {
            return new FloatLogaritmic(attackRange.Max);
        }
    }

    public override void Serialize(Dictionary<string, object> fs)
    {
        // Clears values left from an earlier call, because Dictionary.Add throws on keys that are
        // already present.
        championValues.Clear();
        championValues.Add("movementSpeed", movementSpeed);
        championValues.Add("spawnWeight", spawnWeight);
        championValues.Add("skillshotOffsetArea", skillshotOffsetArea);
        // The range is stored as two separate keys, and Deserialize rebuilds a RangeValues from
        // them.
        championValues.Add("attackRangeMin", attackRange.Min);
        championValues.Add("attackRangeMax", attackRange.Max);

        base.Serialize(fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        movementSpeed = FSConverter.ToInt("movementSpeed", fs);
        spawnWeight = FSConverter.ToFloat("spawnWeight", fs);
        skillshotOffsetArea = FSConverter.ToFloat("skillshotOffsetArea", fs);
        attackRange = new RangeValues(
            FSConverter.ToFloat("attackRangeMin", fs),
            FSConverter.ToFloat("attackRangeMax", fs)
        );

        // The base reads championKey and skillshotToUse from this same nested dictionary.
        base.Deserialize(fs);
    }
}
