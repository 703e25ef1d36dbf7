/*
 * Holds the results of the auto spacing microgame: gold, auto attacks dealt and received, and a
 * spacing optimization value kept as a running average. It writes and reads them through a
 * string-keyed dictionary, computes the score and builds the rows shown on the results screen.
 */
using System.Collections.Generic;
using JetBrains.Annotations;

public class ResultAutoSpacingMicrogame : ResultMobaData
{
    public int totalGold;
    public int goldLost;
    public int attackDealt;
    public int attackReceived;
    /// <summary>
    /// Mean of the values passed to UpdateOptimization; multiplied by 100 for display and scoring.
    /// </summary>
    public float optimizationPercentage;
    public ResultsGeneral resultsGeneral = new ResultsGeneral();
    public int optimizationCounter;
    public float optimizationAmount;

    public override void InitializeValues()
    {
        totalGold = 0;
        attackDealt = 0;
        attackReceived = 0;
        optimizationPercentage = 0;
        optimizationCounter = 0;
        optimizationAmount = 0;
    }

    public override void Serialize([NotNull] Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        fs.Add("totalGold", totalGold);
        // Attack counts are stored under the shorter keys aaDealt and aaReceived, which
        // Deserialize reads back. Only the averaged percentage is stored, not optimizationCounter
        // or optimizationAmount.
        fs.Add("aaDealt", attackDealt);
        fs.Add("aaReceived", attackReceived);
        fs.Add("optimizationPercentage", optimizationPercentage);
        resultsGeneral.Serialize(fs);
    }
    
    public override void Deserialize([NotNull] Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        totalGold = FSConverter.ToInt("totalGold", fs, 0, true);
        attackDealt = FSConverter.ToInt("aaDealt", fs, 0, true);
        attackReceived = FSConverter.ToInt("aaReceived", fs, 0, true);
        optimizationPercentage = FSConverter.ToFloat("optimizationPercentage", fs, 0f, true);
        resultsGeneral.Deserialize(fs);
    }
    
    public void UpdateOptimization(float optimizationValue)
    {
        // Keeps a running mean: values 0.6 then 0.8 give amount 1.4, counter 2 and percentage 0.7.
        optimizationAmount += optimizationValue;
        optimizationCounter++;
        CalculateOptimizationScore();
    }

    public override void CalculateScore()
    {
        CalculateOptimizationScore();
        // Average of gold ratio and spacing ratio as a percent: 300 gold kept, 100 lost and 0.7
        // spacing give (0.75 + 0.7) / 2 * 100 = 72. With no gold at all the gold ratio is 0.
        float goldRatio = (totalGold + goldLost) > 0 ? (float)totalGold / (totalGold + goldLost) : 0f;
        int scoreGeneral = (int)(((goldRatio + optimizationPercentage) / 2) * 100);
        // Survival trainings score by waves survived instead of the combined ratio.
        score = EasingUtil.IsSurvival(trainingTitle.trainingKey) ? resultsGeneral.wavesSurvived : scoreGeneral;

    }

    private void CalculateOptimizationScore()
    {
        // With no samples the percentage is 0, which avoids a division by zero.
        optimizationPercentage = optimizationCounter > 0 ? optimizationAmount / optimizationCounter : 0f;
    }

    /// <summary>
    /// Truncates rather than rounds: 0.737 shows as 73%.
    /// </summary>
    public string GetOptimizationScore() => ((int)(optimizationPercentage * 100)) + "%";
    
    public override StatisticsLists GetStatisticsList()
    {
        // Four rows in a fixed order: auto attacks, received impacts, spacing optimization and
        // gold. The spider list stays empty.
        var listStats = new List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>>();
        var listSpiderStats = new List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>>();
        ResultStatisticData<SpriteListSO.ResultsSpritesEnum> resultStatistic = new ResultStatisticData<SpriteListSO.ResultsSpritesEnum>();
        
        resultStatistic = new ResultStatisticData<SpriteListSO.ResultsSpritesEnum>()
        {
            statName = "RESULT.AUTOATTACK",
            result = attackDealt.ToString(),
            iconId = SpriteListSO.ResultsSpritesEnum.Attack
        };
        listStats.Add(resultStatistic);

        resultStatistic = new ResultStatisticData<SpriteListSO.ResultsSpritesEnum>()
        {
            statName = "RESULT.RECEIVED_IMPACTS",
            result = attackReceived.ToString(),
            iconId = SpriteListSO.ResultsSpritesEnum.Failure
        };
        listStats.Add(resultStatistic);

        resultStatistic = new ResultStatisticData<SpriteListSO.ResultsSpritesEnum>()
        {
            statName = "RESULT.SPACING_OPTIMIZATION",
            result = GetOptimizationScore(),
            iconId = SpriteListSO.ResultsSpritesEnum.ReactionTimePercentage
        };
        listStats.Add(resultStatistic);
        
        resultStatistic = new ResultStatisticData<SpriteListSO.ResultsSpritesEnum>()
        {
            statName = "RESULT.GOLD",
            result = totalGold.ToString(),
            iconId = SpriteListSO.ResultsSpritesEnum.Gold
        };
        listStats.Add(resultStatistic);
        
        return new StatisticsLists(listStats, listSpiderStats);
    }
}
