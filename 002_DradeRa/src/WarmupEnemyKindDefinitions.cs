/*
 * Warm-up enemy settings, with one class per enemy kind in a plain and a progression flavour. Each
 * kind prefixes its keys with its own name, so several kinds can be written into one shared
 * dictionary without clashing. The plain classes keep every value as a number in the inherited
 * fields. The progression classes keep amount per spawn and size as numbers but turn spawn rate
 * and speed into FloatLogaritmic values, while reusing the plain flavour's key names for the
 * shared numbers.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The classic kind adds no fields of its own; it only fixes the key names for the four inherited
/// values.
/// </summary>
public class WarmupClassicEnemyDefinition : WarmupEnemyDefinition
{
    /// <summary>
    /// Writes all four inherited values itself under "classic" keys; on reading, the amount comes
    /// back as an int and the rest as floats.
    /// </summary>
    public override void Serialize(Dictionary <string, object> fs){
        fs.Add("classicAmountPerSpawn", enemyAmountPerSpawn);
        fs.Add("classicSpawnsPerSecond", enemySpawnsPerSecond);
        fs.Add("classicSize", size);
        fs.Add("classicSpeed", speed);
    }

    public override void Deserialize(Dictionary <string, object> fs){
        enemyAmountPerSpawn = FSConverter.ToInt("classicAmountPerSpawn", fs);
        enemySpawnsPerSecond = FSConverter.ToFloat("classicSpawnsPerSecond", fs);
        size = FSConverter.ToFloat("classicSize", fs);
        speed = FSConverter.ToFloat("classicSpeed", fs);
    }
}


public class WarmupSinoidalEnemyDefinition : WarmupEnemyDefinition
{
    public float radius;

    /// <summary>
    /// Same pattern as the classic kind with a "sinoidal" prefix, plus the radius.
    /// </summary>
    public override void Serialize(Dictionary <string, object> fs){
        fs.Add("sinoidalAmountPerSpawn", enemyAmountPerSpawn);
        fs.Add("sinoidalSpawnsPerSecond", enemySpawnsPerSecond);
        fs.Add("sinoidalSize", size);
        fs.Add("sinoidalSpeed", speed);
        fs.Add("sinoidalRadius", radius);
    }

    public override void Deserialize(Dictionary <string, object> fs){
        enemyAmountPerSpawn = FSConverter.ToInt("sinoidalAmountPerSpawn", fs);
        enemySpawnsPerSecond = FSConverter.ToFloat("sinoidalSpawnsPerSecond", fs);
        size = FSConverter.ToFloat("sinoidalSize", fs);
        speed = FSConverter.ToFloat("sinoidalSpeed", fs);
        radius = FSConverter.ToFloat("sinoidalRadius", fs);
    }
}


/// <summary>
/// The invis kind adds two timing values to the inherited four, each under an "invis" key.
/// </summary>
public class WarmupInvisEnemyDefinition : WarmupEnemyDefinition
{
    public float invisibleTime;
    public float visibleTime;

    /// <summary>
    /// The invisible and visible times are stored as two independent floats; nothing here links
    /// them.
    /// </summary>
    public override void Serialize(Dictionary <string, object> fs){
        fs.Add("invisAmountPerSpawn", enemyAmountPerSpawn);
        fs.Add("invisSpawnsPerSecond", enemySpawnsPerSecond);
        fs.Add("invisSize", size);
        fs.Add("invisSpeed", speed);
        fs.Add("invisInvisibleTime", invisibleTime);
        fs.Add("invisVisibleTime", visibleTime);
    }

    public override void Deserialize(Dictionary <string, object> fs){
        enemyAmountPerSpawn = FSConverter.ToInt("invisAmountPerSpawn", fs);
        enemySpawnsPerSecond = FSConverter.ToFloat("invisSpawnsPerSecond", fs);
        size = FSConverter.ToFloat("invisSize", fs);
        speed = FSConverter.ToFloat("invisSpeed", fs);
        invisibleTime = FSConverter.ToFloat("invisInvisibleTime", fs);
        visibleTime = FSConverter.ToFloat("invisVisibleTime", fs);
    }
}


public class WarmupRandomEnemyDefinition : WarmupEnemyDefinition
{
    public float radius;
    public float minMoveTime;
    public float maxMoveTime;

    /// <summary>
    /// The move-time bounds are stored as given; nothing here checks that the minimum is below the
    /// maximum.
    /// </summary>
    public override void Serialize(Dictionary <string, object> fs){
        fs.Add("randomAmountPerSpawn", enemyAmountPerSpawn);
        fs.Add("randomSpawnsPerSecond", enemySpawnsPerSecond);
        fs.Add("randomSize", size);
        fs.Add("randomSpeed", speed);
        fs.Add("randomRadius", radius);
        fs.Add("randomMinMoveTime", minMoveTime);
        fs.Add("randomMaxMoveTime", maxMoveTime);
    }

    public override void Deserialize(Dictionary <string, object> fs){
        enemyAmountPerSpawn = FSConverter.ToInt("randomAmountPerSpawn", fs);
        enemySpawnsPerSecond = FSConverter.ToFloat("randomSpawnsPerSecond", fs);
        size = FSConverter.ToFloat("randomSize", fs);
        speed = FSConverter.ToFloat("randomSpeed", fs);
        radius = FSConverter.ToFloat("randomRadius", fs);
        minMoveTime = FSConverter.ToFloat("randomMinMoveTime", fs);
        maxMoveTime = FSConverter.ToFloat("randomMaxMoveTime", fs);
    }
}

/// <summary>
/// Base for the progression flavour: it holds only amount per spawn and size, and each subclass
/// owns its rate and speed fields and every key name.
/// </summary>
public abstract class WarmupEnemyProgressionDefinition : IFSSerializable
{
    public int enemyAmountPerSpawn;
    public float size;

    public abstract void Serialize(Dictionary <string, object> fs);
    public abstract void Deserialize(Dictionary <string, object> fs);
}


public class WarmupClassicEnemyProgressionDefinition : WarmupEnemyProgressionDefinition
{
    public FloatLogaritmic classicSpawnsPerSecond;
    public FloatLogaritmic classicSpeed;

    /// <summary>
    /// Shares "classicAmountPerSpawn" and "classicSize" with the plain classic class, so both
    /// cannot be added to one dictionary, because Dictionary.Add would throw on the repeat.
    /// </summary>
    public override void Serialize(Dictionary <string, object> fs){
        fs.Add("classicAmountPerSpawn", enemyAmountPerSpawn);
        fs.Add("classicSize", size);
        // Both FloatLogaritmic fields must be assigned first; each writes itself under the given
        // key.
        classicSpawnsPerSecond.Serialize("classicSpawnsPerSecond", fs);
        classicSpeed.Serialize("classicSpeed", fs);
    }

    public override void Deserialize(Dictionary <string, object> fs){
        enemyAmountPerSpawn = FSConverter.ToInt("classicAmountPerSpawn", fs);
        size = FSConverter.ToFloat("classicSize", fs);
        // New FloatLogaritmic instances are built from the dictionary, replacing any earlier ones.
        classicSpawnsPerSecond = new FloatLogaritmic("classicSpawnsPerSecond", fs);
        classicSpeed = new FloatLogaritmic("classicSpeed", fs);
    }
}

public class WarmupSinoidalEnemyProgressionDefinition : WarmupEnemyProgressionDefinition
{
    public float radius;
    public FloatLogaritmic sinoidalSpawnsPerSecond;
    public FloatLogaritmic sinoidalSpeed;

    /// <summary>
    /// Plain numbers are added before the FloatLogaritmic values; the radius stays a single fixed
    /// float in this flavour.
    /// </summary>
    public override void Serialize(Dictionary <string, object> fs){
        fs.Add("sinoidalAmountPerSpawn", enemyAmountPerSpawn);
        fs.Add("sinoidalSize", size);
        fs.Add("sinoidalRadius", radius);
        sinoidalSpawnsPerSecond.Serialize("sinoidalSpawnsPerSecond", fs);
        sinoidalSpeed.Serialize("sinoidalSpeed", fs);
    }

    /// <summary>
    /// Every value is fetched by its prefixed key, so sinoidal data can sit in the same dictionary
    /// as other kinds' data.
    /// </summary>
    public override void Deserialize(Dictionary <string, object> fs){
        enemyAmountPerSpawn = FSConverter.ToInt("sinoidalAmountPerSpawn", fs);
        size = FSConverter.ToFloat("sinoidalSize", fs);
        radius = FSConverter.ToFloat("sinoidalRadius", fs);
        sinoidalSpawnsPerSecond = new FloatLogaritmic("sinoidalSpawnsPerSecond", fs);
        sinoidalSpeed = new FloatLogaritmic("sinoidalSpeed", fs);
    }
}


public class WarmupInvisEnemyProgressionDefinition : WarmupEnemyProgressionDefinition
{
    public float invisibleTime;
    public float visibleTime;
    public FloatLogaritmic invisSpawnsPerSecond;
    public FloatLogaritmic invisSpeed;

    /// <summary>
    /// Both visibility times stay fixed floats; only spawn rate and speed go through
    /// FloatLogaritmic.
    /// </summary>
    public override void Serialize(Dictionary <string, object> fs){
        fs.Add("invisAmountPerSpawn", enemyAmountPerSpawn);
        fs.Add("invisSize", size);
        fs.Add("invisInvisibleTime", invisibleTime);
        fs.Add("invisVisibleTime", visibleTime);
        invisSpawnsPerSecond.Serialize("invisSpawnsPerSecond", fs);
        invisSpeed.Serialize("invisSpeed", fs);
    }

    /// <summary>
    /// Reads the same keys the plain invis class writes for the shared numbers, so a plain invis
    /// dictionary also supplies these four fixed values.
    /// </summary>
    public override void Deserialize(Dictionary <string, object> fs){
        enemyAmountPerSpawn = FSConverter.ToInt("invisAmountPerSpawn", fs);
        size = FSConverter.ToFloat("invisSize", fs);
        invisibleTime = FSConverter.ToFloat("invisInvisibleTime", fs);
        visibleTime = FSConverter.ToFloat("invisVisibleTime", fs);
        invisSpawnsPerSecond = new FloatLogaritmic("invisSpawnsPerSecond", fs);
        invisSpeed = new FloatLogaritmic("invisSpeed", fs);
    }
}


public class WarmupRandomEnemyProgressionDefinition : WarmupEnemyProgressionDefinition
{
    public float radius;
    public float minMoveTime;
    public float maxMoveTime;
    public FloatLogaritmic randomSpawnsPerSecond;
    public FloatLogaritmic randomSpeed;

    /// <summary>
    /// Radius and both move-time bounds stay fixed floats, written under the same prefix the plain
    /// random class uses.
    /// </summary>
    public override void Serialize(Dictionary <string, object> fs){
        fs.Add("randomAmountPerSpawn", enemyAmountPerSpawn);
        fs.Add("randomSize", size);
        fs.Add("randomRadius", radius);
        fs.Add("randomMinMoveTime", minMoveTime);
        fs.Add("randomMaxMoveTime", maxMoveTime);
        randomSpawnsPerSecond.Serialize("randomSpawnsPerSecond", fs);
        randomSpeed.Serialize("randomSpeed", fs);
    }

    public override void Deserialize(Dictionary <string, object> fs){
        enemyAmountPerSpawn = FSConverter.ToInt("randomAmountPerSpawn", fs);
        size = FSConverter.ToFloat("randomSize", fs);
        radius = FSConverter.ToFloat("randomRadius", fs);
        minMoveTime = FSConverter.ToFloat("randomMinMoveTime", fs);
        maxMoveTime = FSConverter.ToFloat("randomMaxMoveTime", fs);
        // Read by key like the rest, so the order here need not match Serialize.
        randomSpawnsPerSecond = new FloatLogaritmic("randomSpawnsPerSecond", fs);
        randomSpeed = new FloatLogaritmic("randomSpeed", fs);
    }
}
