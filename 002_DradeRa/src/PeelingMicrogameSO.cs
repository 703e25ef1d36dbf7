/*
 * Asset for the timed peeling drill. It holds the training length, caster spawn rules, ally wander
 * behavior, gold rewards and player/ally tuning as plain numbers, which the manager wraps in
 * progression types. Serialize writes everything into one flat dictionary under fixed keys, and
 * Deserialize reads the same keys back after rebuilding the nested definitions.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "PeelingMicrogame", menuName = "ScriptableObjects/RotationMicrogames/Peeling")]
public class PeelingMicrogameSO : TrainingParentSO
{
    /// <summary>
    /// Read by the manager as _trainingDuration and passed to both the countdown timer and the
    /// spawner.
    /// </summary>
    public StandardDefinition TrainingDefinition = new StandardDefinition
    {
        trainingDuration = 60
    };

    public ChasingCastersSpawnDefinition ChasingCastersSpawnDefinitions = new ChasingCastersSpawnDefinition()
    {
        spawnsPerSecond = 1,
        maxEntitiesAlive = 5,
        selectedChampionSpawnDefinitions = new List<BaseChasingCasterDefinition>()
    };

    public WanderInLaneAIDefinition WanderInLaneAIDefinition =
        new WanderInLaneAIDefinition(3, new RangeValues(1, 7), new RangeValues(0.4f, 0.8f), new RangeValues(1, 3), 1,
            0);

    /// <summary>
    /// These three gold values pay per shield, pay per body block, and are deducted per ally hit
    /// (which is also recorded as gold lost).
    /// </summary>
    public int GoldPerShield = 10;
    public int GoldPerBodyBlock = 5;
    public int GoldLostPerAllyHit = 30;
    public float PlayerHealPerSecond = 10;
    public float ShieldCooldown = 3;
    public float HealingDelay = 0;
    public float FlashCooldown = 10;
    public float ShieldDuration = 5;
    /// <summary>
    /// Wrapped in IntLogaritmic by the manager and applied through MoveSpeedOverTimeModifier.
    /// </summary>
    public int PlayerSpeed= 300;
    public int AllySpeed = 300;

    public override void Serialize(Dictionary<string, object> fs)
    {
        // The base class and nested definitions write into the same dictionary. Dictionary.Add
        // throws on a duplicate key, so these key names must not clash with theirs.
        base.Serialize(fs);
        TrainingDefinition.Serialize(fs);
        ChasingCastersSpawnDefinitions.Serialize(fs);
        WanderInLaneAIDefinition.Serialize(fs);
        fs.Add("goldPerShield", GoldPerShield);
        fs.Add("goldPerBodyBlock", GoldPerBodyBlock);
        fs.Add("goldLostPerAllyHit", GoldLostPerAllyHit);
        fs.Add("playerHealPerSecond", PlayerHealPerSecond);
        fs.Add("shieldCooldown", ShieldCooldown);
        fs.Add("healingDelay", HealingDelay);
        fs.Add("flashCooldown", FlashCooldown);
        fs.Add("shieldDuration", ShieldDuration);
        fs.Add("playerSpeed", PlayerSpeed);
        fs.Add("allySpeed", AllySpeed);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        // Each nested definition is replaced with a freshly constructed instance before reading,
        // so inspector defaults from the field initializers do not carry over.
        TrainingDefinition = new StandardDefinition();
        TrainingDefinition.Deserialize(fs);
        ChasingCastersSpawnDefinitions = new ChasingCastersSpawnDefinition();
        ChasingCastersSpawnDefinitions.Deserialize(fs);
        WanderInLaneAIDefinition = new WanderInLaneAIDefinition();
        WanderInLaneAIDefinition.Deserialize(fs);
        GoldPerShield = FSConverter.ToInt("goldPerShield", fs);
        GoldPerBodyBlock = FSConverter.ToInt("goldPerBodyBlock", fs);
        GoldLostPerAllyHit = FSConverter.ToInt("goldLostPerAllyHit", fs);
        PlayerHealPerSecond = FSConverter.ToFloat("playerHealPerSecond", fs);
        ShieldCooldown = FSConverter.ToFloat("shieldCooldown", fs);
        HealingDelay = FSConverter.ToFloat("healingDelay", fs);
        FlashCooldown = FSConverter.ToFloat("flashCooldown", fs);
        ShieldDuration = FSConverter.ToFloat("shieldDuration", fs);
        AllySpeed = FSConverter.ToInt("allySpeed", fs);
        // Values are read by key, so their order here need not match Serialize.
        PlayerSpeed = FSConverter.ToInt("playerSpeed", fs);
    }
}
