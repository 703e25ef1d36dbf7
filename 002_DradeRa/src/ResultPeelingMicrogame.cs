/*
 * Collects gold, aim, enemy-kill and peel counters, resets them in InitializeValues, and turns
 * them into statistics and a score. Survival trainings score total gold. Other modes blend four
 * sub-scores, each from 0 to 100, with weights of 70, 15, 10 and 5 percent. Each sub-score falls
 * back to a fixed value when its counters are all zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class ResultPeelingMicrogame : ResultMobaData
{
    public ResultsGold ResultsGold = new ResultsGold();
    public ResultsAim ResultsAim = new ResultsAim();
    public ResultsEnemyChampions ResultsEnemyChampions = new ResultsEnemyChampions();

    // Microjuego de peele
    public ResultProjectileBodyBlocked ResultProjectileBodyBlocked = new ResultProjectileBodyBlocked();
    public ResultsPeelingAlly ResultsPeelingAlly = new ResultsPeelingAlly();
    public ResultsShielded ResultsShielded = new ResultsShielded();

    public override void InitializeValues()
    {
        ResultsGold.GoldLost = 0;
        ResultsGold.TotalGold = 0;
        ResultsAim.abilityMisses = 0;
        ResultsAim.abilityHits = 0;
        ResultsEnemyChampions.enemyRangedChampionsKilled = 0;
        ResultsEnemyChampions.enemyRangedChampionsNotKilled = 0;

        //Peele
        ResultProjectileBodyBlocked.AbilitiesBodyBlocked = 0;
        ResultsPeelingAlly.HitsReceivedByAlly = 0;
        ResultsShielded.AbilityShielded = 0;
    }

    public override StatisticsLists GetStatisticsList()
    {
        List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>> generalStats = new List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>>();
        List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>> aimStats = new List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>>();

        ResultsGold.ToStatistics(ref generalStats, ref aimStats);
        ResultsAim.ToStatistics(ref generalStats, ref aimStats);
        ResultsEnemyChampions.ToStatistics(ref generalStats, ref aimStats);

        //Peele
        ResultProjectileBodyBlocked.ToStatistics(ref generalStats, ref aimStats);
        ResultsPeelingAlly.ToStatistics(ref generalStats, ref aimStats);
        ResultsShielded.ToStatistics(ref generalStats, ref aimStats);

        // The peel percentage counts shields and body blocks as successes and hits on the ally as
        // failures.
        ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum> peelAvoidanceResult = new ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>
        {
            percentage = EasingUtil.GetPercentage(ResultsShielded.AbilityShielded + ResultProjectileBodyBlocked.AbilitiesBodyBlocked, ResultsPeelingAlly.HitsReceivedByAlly + ResultProjectileBodyBlocked.AbilitiesBodyBlocked + ResultsShielded.AbilityShielded),
            iconId = SpriteListSO.ResultsSpritesEnum.ShieldedTotal,
        };
        aimStats.Add(peelAvoidanceResult);

        return new StatisticsLists(generalStats, null);
    }

    public override void CalculateScore()
    {
        if (EasingUtil.IsSurvival(trainingTitle.trainingKey))
        {
            score = ResultsGold.TotalGold;
        }
        else
        {
            double protectionScore = CalculateProtectionScore();
            double aimScore = CalculateAimScore();
            double survivalScore = CalculateSurvivalScore();
            double threatEliminationScore = CalculateThreatEliminationScore();

            // Example: protection 80, aim 90, survival 100 and threat 50 give 56 + 13.5 + 10 + 2.5
            // = 82.
            double totalScorePercentage = (protectionScore * 0.70) + (aimScore * 0.15) +
                                       (survivalScore * 0.10) + (threatEliminationScore * 0.05);

            // Clamping and then rounding keeps the stored score an integer from 0 to 100.
            score = (int)Math.Round(Math.Clamp(totalScorePercentage, 0, 100));
        }
    }
   
    private double CalculateProtectionScore()
    {
        int totalSuccessfulPeels = ResultsShielded.AbilityShielded + ResultProjectileBodyBlocked.AbilitiesBodyBlocked;
        int failedPeels = ResultsPeelingAlly.HitsReceivedByAlly;
        int totalPeelAttempts = totalSuccessfulPeels + failedPeels;

        // With no peel events at all, the protection part gets full marks.
        if (totalPeelAttempts == 0) return 100;

        double shieldSuccessRate = ((double)totalSuccessfulPeels / totalPeelAttempts) * 100;

        double shieldBonus = ResultsShielded.AbilityShielded * 2; 
        float alliedHitPenalty = failedPeels * 5;

        // Example: 3 shields, 2 body blocks and 1 ally hit give 5/6 × 100 ≈ 83.3, plus a 6-point
        // shield bonus, minus a 5-point penalty, ≈ 84.3, before the clamp to 0–100.
        double protectionScore = shieldSuccessRate + shieldBonus - alliedHitPenalty;
        return Math.Clamp(protectionScore, 0, 100);
    }

    private double CalculateAimScore()
    {
        int totalAbilities = ResultsAim.abilityHits + ResultsAim.abilityMisses;
        // Using no abilities counts as perfect aim.
        if (totalAbilities == 0) return 100;

        double successRate = (double)ResultsAim.abilityHits / totalAbilities;

        // The 0.7 exponent lifts middling rates: hitting half the abilities gives about 61.6
        // rather than 50.
        return Math.Pow(successRate, 0.7) * 100;
     }

    private double CalculateSurvivalScore()
    {
        // Earning no gold returns full marks, which also avoids dividing by zero.
        if (ResultsGold.TotalGold == 0) return 100;

        double goldRetentionRate = 1.0 - ((double)ResultsGold.GoldLost / ResultsGold.TotalGold);
        // Example: losing 250 of 1000 gold gives 75; losses above the total floor at 0.
        return Math.Max(0, goldRetentionRate * 100);
    }

    private double CalculateThreatEliminationScore()
    {
        int totalEnemies = ResultsEnemyChampions.enemyRangedChampionsKilled +
                          ResultsEnemyChampions.enemyRangedChampionsNotKilled;

        // With no enemies recorded, the threat part returns 50, half marks.
        if (totalEnemies == 0) return 50;

        return ((double)ResultsEnemyChampions.enemyRangedChampionsKilled / totalEnemies) * 100;
    }
}
