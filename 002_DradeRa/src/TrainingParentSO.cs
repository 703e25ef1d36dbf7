/*
 * Base class for every training mode's settings, plus one mode, the aim map warm-up, in standard
 * and survival forms. TrainingParentSO owns the "level" entry: subclasses call base.Serialize
 * before adding their own entries and base.Deserialize before reading theirs, and the base also
 * keeps the dictionary it was read from. The warm-up classes store their numbers under literal
 * string keys, some of which differ from the field names.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Implements IFSSerializable over a flat string-to-object dictionary; the virtual methods handle
/// only the level, and overrides call them so "level" is written and read for every mode.
/// </summary>
[Serializable]
public class TrainingParentSO : IFSSerializable {
    public virtual void Serialize(Dictionary<string, object> fs) {
        fs.Add("level", level);
    }

    public virtual void Deserialize(Dictionary<string, object> fs) {
        // Stores a reference to the caller's dictionary, not a copy, so later changes to that
        // dictionary show through rawFirestoreData.
        rawFirestoreData = fs;
        level = FSConverter.ToInt("level", fs);
    }

    /// <summary>
    /// HideInInspector keeps Unity's inspector from showing the raw dictionary.
    /// </summary>
    [HideOnConsole]
    [HideInInspector]
    public Dictionary<string, object> rawFirestoreData;
    
    [HideOnConsole]
    public int level;
    
}

/// <summary>
/// Standard warm-up settings; lifetime is stored as "targetLifetime" and abilitySpeed as
/// "initialSpeed", so renaming either field leaves its key unchanged, while each other value's key
/// matches its field name.
/// </summary>
public class AimMapWarmUpSO : TrainingParentSO
{
    public StandardDefinition trainingDefinition;
    
    public float spawnAreaRadius;

    public float lifetime;

    public float abilitySpeed;
    public float clickTargetsPerSecond;
    public float abilityTargetsPerSecond;

    public float minigameObstacleSpeed;
    public float minigameObstaclePerSecond;
    public float minigameObstacleTimeframe;
    
    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        
        fs.Add("spawnAreaRadius", spawnAreaRadius);
        fs.Add("targetLifetime", lifetime);
        
        fs.Add("clickTargetsPerSecond", clickTargetsPerSecond);
        fs.Add("abilityTargetsPerSecond", abilityTargetsPerSecond);
        fs.Add("initialSpeed", abilitySpeed);
        
        fs.Add("minigameObstacleSpeed", minigameObstacleSpeed);
        fs.Add("minigameObstaclePerSecond", minigameObstaclePerSecond);
        fs.Add("minigameObstacleTimeframe", minigameObstacleTimeframe);
        
        // The training definition is written after this class's own entries; its position has no
        // effect on reading, since every value is keyed.
        trainingDefinition.Serialize(fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        
        spawnAreaRadius = FSConverter.ToFloat("spawnAreaRadius", fs);
        lifetime = FSConverter.ToFloat("targetLifetime", fs);
        clickTargetsPerSecond = FSConverter.ToFloat("clickTargetsPerSecond", fs);
        abilityTargetsPerSecond = FSConverter.ToFloat("abilityTargetsPerSecond", fs);
        abilitySpeed = FSConverter.ToFloat("initialSpeed", fs);
        minigameObstacleSpeed = FSConverter.ToFloat("minigameObstacleSpeed", fs);
        minigameObstaclePerSecond = FSConverter.ToFloat("minigameObstaclePerSecond", fs);
        minigameObstacleTimeframe = FSConverter.ToFloat("minigameObstacleTimeframe", fs);
        
        trainingDefinition = new StandardDefinition();
        trainingDefinition.Deserialize(fs);
    }
}

/// <summary>
/// Survival warm-up settings with every tuning value a FloatLogaritmic under a literal key; its
/// keys "targetsLifetime", "abilitySpeed" and "minigameObstaclesPerSecond" differ from the standard
/// class's "targetLifetime", "initialSpeed" and "minigameObstaclePerSecond", so the two forms do
/// not share those entries.
/// </summary>
public class AimMapWarmUpSurvivalSO : TrainingParentSO
{
    public SurvivalDefinition trainingDefinition;
    public FloatLogaritmic spawnAreaRadius;

    public FloatLogaritmic targetsLifetime;
    public FloatLogaritmic clickTargetsPerSecond;
    public FloatLogaritmic abilityTargetsPerSecond;

    public FloatLogaritmic abilitySpeed;

    public FloatLogaritmic minigameObstaclesPerSecond;
    public FloatLogaritmic minigameObstacleSpeed;
    public FloatLogaritmic minigameObstacleTimeframe;
    
    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        
        trainingDefinition.Serialize(fs);
        
        abilitySpeed.Serialize("abilitySpeed", fs);
        targetsLifetime.Serialize("targetsLifetime", fs);
        spawnAreaRadius.Serialize("spawnAreaRadius", fs);
        clickTargetsPerSecond.Serialize("clickTargetsPerSecond", fs);
        abilityTargetsPerSecond.Serialize("abilityTargetsPerSecond", fs);
        minigameObstaclesPerSecond.Serialize("minigameObstaclesPerSecond", fs);
        minigameObstacleSpeed.Serialize("minigameObstacleSpeed", fs);
        minigameObstacleTimeframe.Serialize("minigameObstacleTimeframe", fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        
        trainingDefinition = new SurvivalDefinition();
        trainingDefinition.Deserialize(fs);

        abilitySpeed = new FloatLogaritmic("abilitySpeed", fs);
        targetsLifetime = new FloatLogaritmic("targetsLifetime", fs);
        spawnAreaRadius = new FloatLogaritmic("spawnAreaRadius", fs);
        clickTargetsPerSecond = new FloatLogaritmic("clickTargetsPerSecond", fs);
        abilityTargetsPerSecond = new FloatLogaritmic("abilityTargetsPerSecond", fs);
        minigameObstaclesPerSecond = new FloatLogaritmic("minigameObstaclesPerSecond", fs);
        minigameObstacleSpeed = new FloatLogaritmic("minigameObstacleSpeed", fs);
        minigameObstacleTimeframe = new FloatLogaritmic("minigameObstacleTimeframe", fs);
    }
}
