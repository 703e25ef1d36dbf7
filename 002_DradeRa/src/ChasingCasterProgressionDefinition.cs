/*
 * Caster whose stats are each a FloatLogaritmic or IntLogaritmic object. The overridden properties
 * return those same objects, so changes made through a property change this definition. Each
 * object writes itself into championValues under its name and is rebuilt from that name on
 * Deserialize. The base then nests, or reads, the champion key and skillshot type.
 */
using System.Collections.Generic;

public class ChasingCasterProgressionDefinition : BaseChasingCasterDefinition
{
    /// <summary>
    /// Initialized here so the properties and Serialize have objects to use even before Deserialize
    /// runs.
    /// </summary>
    public FloatLogaritmic spawnWeight = new FloatLogaritmic();
    public FloatLogaritmic skillshotOffsetArea = new FloatLogaritmic();
    public IntLogaritmic movementSpeed = new IntLogaritmic();
    public FloatLogaritmic attackRangeMin = new FloatLogaritmic();
    public FloatLogaritmic attackRangeMax = new FloatLogaritmic();

    [HideOnConsole]
    public override FloatLogaritmic SpawnWeight
    {
        get
        {
            return this.spawnWeight;
        }
    }
    [HideOnConsole]
    public override FloatLogaritmic SkillshotOffsetArea
    {
        get
        {
            return this.skillshotOffsetArea;
        }
    }
    [HideOnConsole]
    public override IntLogaritmic MovementSpeed
    {
        get
        {
            return this.movementSpeed;
        }
    }
    [HideOnConsole]
    public override FloatLogaritmic AttackRangeMin
    {
        get
        {
            return this.attackRangeMin;
        }
    }
    [HideOnConsole]
    public override FloatLogaritmic AttackRangeMax
    {
        get
        {
            return this.attackRangeMax;
        }
    }

    public override void Serialize(Dictionary<string, object> fs)
    {
        // Emptied first so that repeated calls do not hit duplicate-key errors from
        // Dictionary.Add.
        championValues.Clear();
        this.spawnWeight.Serialize("spawnWeight", championValues);
        this.skillshotOffsetArea.Serialize("skillshotOffsetArea", championValues);
        this.movementSpeed.Serialize("movementSpeed", championValues);
        this.attackRangeMin.Serialize("attackRangeMin", championValues);
        this.attackRangeMax.Serialize("attackRangeMax", championValues);

        base.Serialize(fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        // The read order differs from the write order, which does no harm because each value is
        // looked up by its key.
        spawnWeight = new FloatLogaritmic("spawnWeight", fs);
        movementSpeed = new IntLogaritmic("movementSpeed", fs);
        skillshotOffsetArea = new FloatLogaritmic("skillshotOffsetArea", fs);
        attackRangeMin = new FloatLogaritmic("attackRangeMin", fs);
        attackRangeMax = new FloatLogaritmic("attackRangeMax", fs);

        base.Deserialize(fs);
    }
}
