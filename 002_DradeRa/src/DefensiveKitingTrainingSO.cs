/*
 * Holds the level settings for the kiting drill in two forms. DefensiveKitingSO stores one fixed
 * number per setting, and DefensiveKitingSurvivalSO stores a progression for each setting. Both
 * write their values into a shared dictionary after the base class and the training definition,
 * and read them back under the same key names. DefensiveKitingManager picks one form per mode and
 * passes its values to the spawners and to the champion's modifiers.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DefensiveKitingSO : TrainingParentSO
{
    public StandardDefinition trainingDefinition;
    public int minionSpeed;
    public float minionsPerSecond;
    public int minionLives;
    public int maxMinionsAlive;
    public int meleeChampionSpeed;
    public float meleeChampionsPerSecond;
    public int meleeChampionLives;
    public int maxMeleeChampionsAlive;
    public float playerAttackSpeed;
    public float flashCooldown;
    public float ghostCooldown;

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        // The definition writes into the same dictionary, and Dictionary.Add throws on a duplicate
        // key, so no key here may repeat one written by the base class or the definition.
        trainingDefinition.Serialize(fs);
        // Each key must match the one read in Deserialize, or the value will not round-trip.
        fs.Add("minionSpeed", minionSpeed);
        fs.Add("minionsPerSecond", minionsPerSecond);
        fs.Add("minionLives", minionLives);
        fs.Add("maxMinionsAlive", maxMinionsAlive);
        
        fs.Add("meleeChampionSpeed", meleeChampionSpeed);
        fs.Add("meleeChampionsPerSecond", meleeChampionsPerSecond);
        fs.Add("meleeChampionLives", meleeChampionLives);
        fs.Add("maxMeleeChampionsAlive", maxMeleeChampionsAlive);
        
        fs.Add("playerAttackSpeed", playerAttackSpeed);
        fs.Add("flashCooldown", flashCooldown);
        fs.Add("ghostCooldown", ghostCooldown);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        // A fresh definition is created before reading, so stale values from an earlier load
        // cannot remain.
        trainingDefinition = new StandardDefinition();
        trainingDefinition.Deserialize(fs);
        minionSpeed = FSConverter.ToInt("minionSpeed", fs);
        minionsPerSecond = FSConverter.ToFloat("minionsPerSecond", fs);
        minionLives = FSConverter.ToInt("minionLives", fs);
        maxMinionsAlive = FSConverter.ToInt("maxMinionsAlive", fs);
        
        meleeChampionSpeed = FSConverter.ToInt("meleeChampionSpeed", fs);
        meleeChampionsPerSecond = FSConverter.ToFloat("meleeChampionsPerSecond", fs);
        meleeChampionLives = FSConverter.ToInt("meleeChampionLives", fs);
        maxMeleeChampionsAlive = FSConverter.ToInt("maxMeleeChampionsAlive", fs);
        
        playerAttackSpeed = FSConverter.ToFloat("playerAttackSpeed", fs);
        flashCooldown = FSConverter.ToFloat("flashCooldown", fs);
        ghostCooldown = FSConverter.ToFloat("ghostCooldown", fs);
    }
}

[System.Serializable]
public class DefensiveKitingSurvivalSO : TrainingParentSO
{
    public SurvivalDefinition trainingDefinition;
    public IntLogaritmic minionSpeed;
    public FloatLogaritmic minionsPerSecond;
    public IntLogaritmic minionLives;
    public IntLogaritmic maxMinionsAlive;
    public IntLogaritmic meleeChampionSpeed;
    public FloatLogaritmic meleeChampionsPerSecond;
    public IntLogaritmic meleeChampionLives;
    public IntLogaritmic maxMeleeChampionsAlive;
    public FloatLogaritmic playerAttackSpeed;
    public FloatLogaritmic flashCooldown;
    public FloatLogaritmic ghostCooldown;

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        trainingDefinition.Serialize(fs);
        // Each progression writes its own entries under the given name, and the constructor with
        // the same name in Deserialize reads them back.
        minionSpeed.Serialize("minionSpeed", fs);
        minionsPerSecond.Serialize("minionsPerSecond", fs);
        minionLives.Serialize("minionLives", fs);
        maxMinionsAlive.Serialize("maxMinionsAlive", fs);
        
        meleeChampionSpeed.Serialize("meleeChampionSpeed", fs);
        meleeChampionsPerSecond.Serialize("meleeChampionsPerSecond", fs);
        meleeChampionLives.Serialize("meleeChampionLives", fs);
        maxMeleeChampionsAlive.Serialize("maxMeleeChampionsAlive", fs);
        
        playerAttackSpeed.Serialize("playerAttackSpeed", fs);
        flashCooldown.Serialize("flashCooldown", fs);
        ghostCooldown.Serialize("ghostCooldown", fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        trainingDefinition = new SurvivalDefinition();
        trainingDefinition.Deserialize(fs);
        // Every progression is rebuilt from the dictionary rather than updated in place.
        minionSpeed = new IntLogaritmic("minionSpeed", fs);
        minionsPerSecond = new FloatLogaritmic("minionsPerSecond", fs);
        minionLives = new IntLogaritmic("minionLives", fs);
        maxMinionsAlive = new IntLogaritmic("maxMinionsAlive", fs);
        
        meleeChampionSpeed = new IntLogaritmic("meleeChampionSpeed", fs);
        meleeChampionsPerSecond = new FloatLogaritmic("meleeChampionsPerSecond", fs);
        meleeChampionLives = new IntLogaritmic("meleeChampionLives", fs);
        maxMeleeChampionsAlive = new IntLogaritmic("maxMeleeChampionsAlive", fs);
        
        playerAttackSpeed = new FloatLogaritmic("playerAttackSpeed", fs);
        flashCooldown = new FloatLogaritmic("flashCooldown", fs);
        ghostCooldown = new FloatLogaritmic("ghostCooldown", fs);
    }
}
