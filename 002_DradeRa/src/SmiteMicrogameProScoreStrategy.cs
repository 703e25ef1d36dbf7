/*
 * A ScriptableObject scoring strategy for the smite microgame. With no ResultsSmitePro it returns
 * 0, and survival keys return the smites-hit count. Otherwise each of three rounds with a positive
 * reaction time, stored in seconds, earns securePoints plus speedPoints scaled by a
 * piecewise-linear reaction sub-score. The average over all three rounds, minus a penalty per
 * stolen smite, is rounded and clamped to 0–100.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SmiteMircogameProScoreStrategy", menuName = "Training/Score Strategies/SmiteMicrogamePro")]
public class SmiteMicrogameProScoreStrategy : DradeRa.ScoreStrategySO
{
    [Header("Round Points")]
    [Tooltip("Points awarded per round for securing the smite.")]
    [SerializeField] private float securePoints = 60f;
    [Tooltip("Extra points per round for reaction speed, scaled by the reaction sub-score.")]
    [SerializeField] private float speedPoints = 40f;

    [Tooltip("Flat penalty on the final score for each smite stolen by the enemy jungler.")]
    [SerializeField] private float penaltyPerSteal = 10f;

    [Header("Reaction Time Anchors")]
    [Tooltip("Reactions at or below this time (ms) get the full speed points.")]
    [SerializeField] private float eliteReactionMs = 170f;
    [Tooltip("Typical peak human reaction time (ms).")]
    [SerializeField] private float goodReactionMs = 220f;
    [Tooltip("Reaction sub-score (0-100) at the good anchor.")]
    [SerializeField] private float goodSubScore = 85f;
    [Tooltip("Median human reaction time (ms).")]
    [SerializeField] private float medianReactionMs = 273f;
    [Tooltip("Reaction sub-score (0-100) at the median anchor.")]
    [SerializeField] private float medianSubScore = 50f;
    [Tooltip("Reactions at or above this time (ms) get no speed points.")]
    [SerializeField] private float slowReactionMs = 380f;

    public override string[] RequiredResultComponents => new[] { "ResultsSmitePro" };

    public override int CalculateScore(ModularResult result)
    {
        var smitePro = result.GetComponent<ResultsSmitePro>();
        if (smitePro == null) return 0;

        // Survival mode: pure smites counter.
        if (result.trainingTitle != null && EasingUtil.IsSurvival(result.trainingTitle.trainingKey))
            return Mathf.Max(0, smitePro.smitesHit);

        float[] reactions = { smitePro.reactionTime1, smitePro.reactionTime2, smitePro.reactionTime3 };
        float roundsTotal = 0f;
        foreach (float reaction in reactions)
        {
            if (reaction <= 0f) continue; // round failed or unplayed
            // The reaction is converted from seconds to milliseconds. For example, 0.2 s gives 200
            // ms and a sub-score of 91, so the round earns 60 + 40 × 0.91 = 96.4.
            roundsTotal += securePoints + speedPoints * ReactionSubScore(reaction * 1000f) / 100f;
        }

        // The divisor is always 3, so a failed round counts as zero. For example, 96.4 + 96.4 + 0
        // over 3 is 64.27, and one steal takes it to 54.27, which rounds to 54.
        float points = roundsTotal / reactions.Length - penaltyPerSteal * Mathf.Max(0, smitePro.smitesStolen);
        return Mathf.Clamp(Mathf.RoundToInt(points), 0, 100);
    }

    /// <returns>Per-reaction sub-score in 0-100.</returns>
    private float ReactionSubScore(float reactionMs)
    {
        // The anchors must ascend (elite < good < median < slow) for the four segments below to
        // join into a falling curve.
        if (reactionMs <= eliteReactionMs) return 100f;
        if (reactionMs >= slowReactionMs) return 0f;

        if (reactionMs <= goodReactionMs)
            return Mathf.Lerp(100f, goodSubScore, Mathf.InverseLerp(eliteReactionMs, goodReactionMs, reactionMs));

        if (reactionMs <= medianReactionMs)
            return Mathf.Lerp(goodSubScore, medianSubScore, Mathf.InverseLerp(goodReactionMs, medianReactionMs, reactionMs));

        // The last segment runs from the median score down to 0. For example, 326.5 ms lies
        // halfway between 273 and 380 and scores 25.
        return Mathf.Lerp(medianSubScore, 0f, Mathf.InverseLerp(medianReactionMs, slowReactionMs, reactionMs));
    }
}
