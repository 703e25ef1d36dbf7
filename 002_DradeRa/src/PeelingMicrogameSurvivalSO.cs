/*
 * Survival counterpart of the peeling asset. It uses a lives count instead of a duration, a
 * progression-based caster spawn definition and a progressive ally wander AI. Cooldowns, durations
 * and speeds are stored as FloatLogaritmic/IntLogaritmic, which the manager uses directly, while
 * gold and healing stay plain numbers. Those progression fields serialize themselves under their
 * key and are rebuilt through constructors that read the dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "PeelingMicrogameSurvival", menuName = "ScriptableObjects/RotationMicrogames/PeelingSurvival")]
public class PeelingMicrogameSurvivalSO : TrainingParentSO
{
    /// <summary>
    /// Passed to LivesTrainingEndHandler. The run ends when these lives are used up by mistakes.
    /// </summary>
    public SurvivalDefinition SurvivalDefinition = new SurvivalDefinition { lives = 3 };

    public ChasingCastersSpawnProgressionDefinition ChasingCastersSpawnDefinitions =
        new ChasingCastersSpawnProgressionDefinition()
        {
            spawnsPerSecond = 1,
            maxEntitiesAlive = 5,
            selectedChampionSpawnDefinitions = new List<BaseChasingCasterDefinition>()
        };

    public WanderInLaneAIProgressiveDefinition WanderInLaneAIDefinitions = new WanderInLaneAIProgressiveDefinition(3,
        new RangeValues(1, 7), new RangeValues(0.4f, 0.8f), new RangeValues(1, 3), 1, 0);

    public int GoldPerShield = 10;
    public int GoldPerBodyBlock = 5;
    public int GoldLostPerAllyHit = 30;
    public float PlayerHealPerSecond = 10;
    /// <summary>
    /// Assigning numeric literals here relies on implicit conversions into the progression types.
    /// </summary>
    public FloatLogaritmic ShieldCooldown = 3; 
    public FloatLogaritmic HealingDelay = 0;
    public FloatLogaritmic FlashCooldown = 10;
    /// <summary>
    /// These defaults (0 for shield duration and both speeds) differ from the timed asset's 5 and
    /// 300.
    /// </summary>
    public FloatLogaritmic ShieldDuration = 0;
    public IntLogaritmic PlayerSpeed = 0;
    public IntLogaritmic AllySpeed = 0;

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        SurvivalDefinition.Serialize(fs);
        ChasingCastersSpawnDefinitions.Serialize(fs);
        WanderInLaneAIDefinitions.Serialize(fs);
        // Keys match the timed asset's, so both assets share one naming scheme.
        fs.Add("goldPerShield", GoldPerShield);
        fs.Add("goldPerBodyBlock", GoldPerBodyBlock);
        fs.Add("goldLostPerAllyHit", GoldLostPerAllyHit);
        fs.Add("playerHealPerSecond", PlayerHealPerSecond);
        // Each progression writes its own entries under the given key instead of a single fs.Add.
        ShieldCooldown .Serialize("shieldCooldown", fs);
        HealingDelay .Serialize("healingDelay", fs);
        FlashCooldown .Serialize("flashCooldown", fs);
        ShieldDuration.Serialize("shieldDuration", fs);
        PlayerSpeed.Serialize("playerSpeed", fs);
        AllySpeed.Serialize("allySpeed", fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        SurvivalDefinition = new SurvivalDefinition();
        SurvivalDefinition.Deserialize(fs);
        ChasingCastersSpawnDefinitions = new ChasingCastersSpawnProgressionDefinition();
        ChasingCastersSpawnDefinitions.Deserialize(fs);
        WanderInLaneAIDefinitions = new WanderInLaneAIProgressiveDefinition();
        WanderInLaneAIDefinitions.Deserialize(fs);
        GoldPerShield = FSConverter.ToInt("goldPerShield", fs);
        GoldPerBodyBlock = FSConverter.ToInt("goldPerBodyBlock", fs);
        GoldLostPerAllyHit = FSConverter.ToInt("goldLostPerAllyHit", fs);
        PlayerHealPerSecond = FSConverter.ToFloat("playerHealPerSecond", fs);
        // Rebuilt through constructors that read the same keys Serialize used.
        ShieldCooldown = new FloatLogaritmic("shieldCooldown", fs);
        HealingDelay = new FloatLogaritmic("healingDelay", fs);
        FlashCooldown = new FloatLogaritmic ("flashCooldown", fs);
        ShieldDuration = new FloatLogaritmic ("shieldDuration", fs);
        PlayerSpeed = new IntLogaritmic("playerSpeed", fs);
        AllySpeed = new IntLogaritmic  ("allySpeed", fs);
    }
}
