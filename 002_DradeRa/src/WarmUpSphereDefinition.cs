/*
 * Warm-up sphere settings in two flavours that share a base storing size and transparency. The
 * plain subclass adds fixed speeds, while the progression subclass keeps its speeds as
 * FloatLogaritmic values that write themselves to, and are built from, the same dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

public class WU0SphereBaseDefinition : IFSSerializable
{
    public float transparency;
    public float size;

    public virtual void Serialize(Dictionary<string, object> fs)
    {
        fs.Add("size", size);
        // The transparency field is stored under "itemTransparency", so readers of the dictionary
        // must use that key.
        fs.Add("itemTransparency", transparency);
    }

    public virtual void Deserialize(Dictionary<string, object> fs)
    {
        size = FSConverter.ToFloat("size", fs);
        transparency = FSConverter.ToFloat("itemTransparency", fs);
    }
}

public class WU0SphereDefinition : WU0SphereBaseDefinition
{
    public float speed;
    public float angularSpeed;

    public override void Serialize(Dictionary<string, object> fs)
    {
        // Base keys are added first; since Dictionary.Add throws on a repeated key, subclass keys
        // must differ from them.
        base.Serialize(fs);

        fs.Add("speed", speed);
        fs.Add("angularSpeed", angularSpeed);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);

        speed = FSConverter.ToFloat("speed", fs);
        angularSpeed = FSConverter.ToFloat("angularSpeed", fs);
    }
}


public class WU0SphereProgressionDefinition : WU0SphereBaseDefinition
{
    public FloatLogaritmic speed;
    public FloatLogaritmic angularSpeed;

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);

        speed.Serialize("speed", fs);
        angularSpeed.Serialize("angularSpeed", fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);

        speed = new FloatLogaritmic("speed", fs);
        angularSpeed = new FloatLogaritmic("angularSpeed", fs);
    }
}
