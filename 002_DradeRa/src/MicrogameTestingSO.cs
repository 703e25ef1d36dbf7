/*
 * Settings object for a testing scene whose constructor fills in a fixed starting setup: level 1,
 * player stats tied to a new ChampionSO, and a roam-target spawn definition. Serialize and
 * Deserialize only defer to the base class, so none of the fields declared here are put into or
 * taken from the dictionary.
 */
using System.Collections.Generic;

public class MicrogameTestingSO : TrainingParentSO
{
    public StandardDefinition trainingDefinition = new StandardDefinition()
    {
        trainingDuration = 0
    };
    public float CameraAngle = 56;

    public float MaxCameraHeight = 29;
    public float MinCameraHeight = 18;
    public float MaxCameraOffset = -20;
    public float MinCameraOffset = -12;

    public float CooldownQ = -1;
    public float CooldownW = -1;
    public float CooldownE = -1;
    public float CooldownR = -1;
    public float CooldownFlash = -1;
    public float VisionRange = -1;

    /// <summary>
    /// All field initializers run before this body, wherever the fields are declared, so
    /// playerStats and RoamTargetsDefinition, declared below, can be filled in here.
    /// </summary>
    public MicrogameTestingSO()
    {
        level = 1;
        
        playerStats = new ChampionStatsDefinition();
        playerStats.SetChampionSO(new ChampionSO());
        playerStats.health = -1;
        playerStats.speed = -1;
        playerStats.attackSpeed = -1;
        playerStats.attackDamage = -1;
        
        RoamTargetsDefinition = new RoamTargetSpawnDefinition()
        {
            minionsLifeSpan = 100,
            spawnRadiusRestrictionPercentage = 0,
            dummySpeedRange = new RangeValues(200, 300),

            minionsPerSecond = 0.25f,
        };
    }

    public ChampionStatsDefinition playerStats;
    public RoamTargetSpawnDefinition RoamTargetsDefinition;

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        
    }
}
