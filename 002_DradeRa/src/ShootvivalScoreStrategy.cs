/*
 * A ScriptableObject scoring strategy for Shootvival. It reads four result components from a
 * ModularResult, turns each killed-or-avoided pair into a rate, curves and weights each rate, and
 * sums them into a score through ScoreHelper.ToScore. Survival keys skip all of this and return
 * the training time. A missing component contributes zero counts rather than failing.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ShootvivalScoreStrategy", menuName = "Training/Score Strategies/Shootvival")]
public class ShootvivalScoreStrategy : DradeRa.ScoreStrategySO
{
    // Category weights sum to 100. Each category curves before weighting.
    private const float CASTERS_AVOIDED_WEIGHT = 45f;   // % of ranged champions that didn't hit you
    private const float CASTERS_AVOIDED_CURVE_EXPONENT = 1.75f;
    private const float MELEE_KILLED_WEIGHT = 30f;      // % of melee champions killed
    private const float MELEE_KILLED_CURVE_EXPONENT = 1.2f;
    private const float MINIONS_KILLED_WEIGHT = 15f;    // % of minions killed
    private const float MINIONS_KILLED_CURVE_EXPONENT = 1.2f;
    private const float ABILITY_ACCURACY_WEIGHT = 10f;  // % ability accuracy
    private const float ABILITY_ACCURACY_CURVE_EXPONENT = 1.8f;

    /// <summary>
    /// These names must match the component types read with GetComponent in CalculateScore.
    /// </summary>
    public override string[] RequiredResultComponents => new[]
    {
        "ResultsAim",
        "ResultsDodge",
        "ResultsEnemyChampions",
        "ResultsEnemyEntities"
    };

    public override int CalculateScore(ModularResult result)
    {
        // Survival mode scores on survival time.
        if (result.trainingTitle != null && EasingUtil.IsSurvival(result.trainingTitle.trainingKey))
            return result.trainingTime;

        ResultsAim aim = result.GetComponent<ResultsAim>();
        ResultsDodge dodge = result.GetComponent<ResultsDodge>();
        ResultsEnemyChampions champions = result.GetComponent<ResultsEnemyChampions>();
        ResultsEnemyEntities entities = result.GetComponent<ResultsEnemyEntities>();

        // Negative stored counts are clamped to 0, and an absent component yields 0 for all of its
        // fields.
        int hits = aim != null ? Mathf.Max(0, aim.abilityHits) : 0;
        int misses = aim != null ? Mathf.Max(0, aim.abilityMisses) : 0;
        int casterHits = dodge != null ? Mathf.Max(0, dodge.abilitiesReceived) : 0;
        int rangedKilled = champions != null ? Mathf.Max(0, champions.enemyRangedChampionsKilled) : 0;
        int rangedNotKilled = champions != null ? Mathf.Max(0, champions.enemyRangedChampionsNotKilled) : 0;
        int meleeKilled = champions != null ? Mathf.Max(0, champions.enemyMeleeChampionsKilled) : 0;
        int meleeNotKilled = champions != null ? Mathf.Max(0, champions.enemyMeleeChampionsNotKilled) : 0;
        int minionsKilled = entities != null ? Mathf.Max(0, entities.entitiesKilled) : 0;
        int minionsFailed = entities != null ? Mathf.Max(0, entities.entitiesFailed) : 0;

        int rangedTotal = rangedKilled + rangedNotKilled;
        // Casters avoided counts ranged champions that did not land a hit. For example, 4 killed
        // plus 6 not killed gives 10, and 3 abilities received makes this Rate(7, 10).
        float casterPercent = ScoreHelper.Rate(rangedTotal - casterHits, rangedTotal);
        float meleePercent = ScoreHelper.Rate(meleeKilled, meleeKilled + meleeNotKilled);
        float minionPercent = ScoreHelper.Rate(minionsKilled, minionsKilled + minionsFailed);
        float accuracyPercent = ScoreHelper.Rate(hits, hits + misses);

        // The four weights total 45 + 30 + 15 + 10 = 100. Each rate passes through its own
        // exponent before weighting, and caster avoidance carries the most weight.
        float points =
            ScoreHelper.CurvedPoints(casterPercent, CASTERS_AVOIDED_WEIGHT, CASTERS_AVOIDED_CURVE_EXPONENT) +
            ScoreHelper.CurvedPoints(meleePercent, MELEE_KILLED_WEIGHT, MELEE_KILLED_CURVE_EXPONENT) +
            ScoreHelper.CurvedPoints(minionPercent, MINIONS_KILLED_WEIGHT, MINIONS_KILLED_CURVE_EXPONENT) +
            ScoreHelper.CurvedPoints(accuracyPercent, ABILITY_ACCURACY_WEIGHT, ABILITY_ACCURACY_CURVE_EXPONENT);

        return ScoreHelper.ToScore(points);
    }
}
