/*
 * Settings for the basic aim drill: target lifetime, spawn radius, speed and spawn rate, plus a
 * StandardDefinition. Both methods run the base class first. The four floats travel under keys
 * equal to their field names, and the nested definition shares the same dictionary.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class AimWarmUpSO : TrainingParentSO
{
    public StandardDefinition trainingDefinition;
    
    public float targetLifeTime;
    public float spawnRadius;
    public float targetSpeed;
    public float targetsPerSecond;

    public override void Serialize( Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        
        fs.Add("targetsPerSecond", targetsPerSecond);
        fs.Add("targetLifeTime", targetLifeTime);
        fs.Add("targetSpeed", targetSpeed);
        fs.Add("spawnRadius", spawnRadius);
        
        trainingDefinition.Serialize(fs);
    }

    public override void Deserialize( Dictionary<string, object> fs)
    {
        base.Deserialize(fs);

        targetsPerSecond = FSConverter.ToFloat("targetsPerSecond", fs);
        targetLifeTime = FSConverter.ToFloat("targetLifeTime", fs);
        targetSpeed = FSConverter.ToFloat("targetSpeed", fs);
        spawnRadius = FSConverter.ToFloat("spawnRadius", fs);
        
        // A new definition is created before reading, so any previously assigned instance is
        // replaced rather than updated.
        trainingDefinition = new StandardDefinition();
        trainingDefinition.Deserialize(fs);
    }
}
