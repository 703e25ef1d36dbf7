/*
 * Holds one aim-and-dodge run's results in general, aim and dodge sections. It resets them,
 * serialises and deserialises them after the base data, builds statistics lists from them and
 * turns them into a weighted score.
 */
using System.Collections.Generic;

public class ResultAimDodge : ResultMobaData
{
    /// <summary>
    /// Sum of dodges, hits taken, ability hits and misses: the combo length reached if every event
    /// had extended the combo.
    /// </summary>
    public int MaxComboPossible
    {
        get { return resultsDodge.abilitiesDodged + resultsDodge.abilitiesReceived + resultsAim.abilityHits + resultsAim.abilityMisses; }
    }

    public ResultsGeneral resultsGeneral = new ResultsGeneral();
    public ResultsAim resultsAim = new ResultsAim();
    public ResultsDodge resultsDodge = new ResultsDodge();

    public override void InitializeValues()
    {
        resultsDodge.abilitiesDodged = 0;
        resultsDodge.abilitiesReceived = 0;
        resultsDodge.maximumDodgeTime = 0;

        resultsAim.abilityHits = 0;
        resultsAim.abilityMisses = 0;

        resultsDodge.maximumDodgeTime = 0;
        resultsGeneral.maxCombo = 0;
    }

    /// <summary>
    /// The sections are written after the base data in the same order that Deserialize reads them.
    /// </summary>
    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);

        resultsGeneral.Serialize(fs);
        resultsAim.Serialize(fs);
        resultsDodge.Serialize(fs);
    }
    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);

        resultsGeneral.Deserialize(fs);
        resultsAim.Deserialize(fs);
        resultsDodge.Deserialize(fs);
    }

    public override void CalculateScore()
    {
        // Weights are 0.3 for dodges, 0.55 for aim, 0.1 for the longest dodge streak against
        // trainingTime and 0.05 for combo, summing to 1. Example: percentages of 80, 50, 100 and
        // 20 give 24 + 27.5 + 10 + 1 = 62.5, truncated to 62. Survival training keys use
        // trainingTime as the score instead.
        float percentageCalculated = 0;

        //Dodges
        float dodgePercentajes = EasingUtil.GetPercentage(resultsDodge.abilitiesDodged,
            resultsDodge.abilitiesDodged + resultsDodge.abilitiesReceived
        );
        percentageCalculated += dodgePercentajes * 0.3f;

        //AimPercentage
        float abilityHitPercentages = EasingUtil.GetPercentage(resultsAim.abilityHits,
            resultsAim.abilityMisses + resultsAim.abilityHits
        );
        percentageCalculated += abilityHitPercentages * 0.55f;

        //TimePercentage
        var timeSurvivedPercentage = EasingUtil.GetPercentage(resultsDodge.maximumDodgeTime, trainingTime);

        percentageCalculated += timeSurvivedPercentage * 0.1f;

        //ComboPercentage
        float comboPercentages = EasingUtil.GetPercentage(resultsGeneral.maxCombo,
            MaxComboPossible
        );
        percentageCalculated += comboPercentages * 0.05f;

        score = EasingUtil.IsSurvival(trainingTitle.trainingKey) ? trainingTime : (int)percentageCalculated;
    }

    public override StatisticsLists GetStatisticsList()
    {
        // Each section appends its entries to the two shared lists.
        var listAudio = new List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>>();
        var listSpider = new List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>>();

        resultsGeneral.ToStatistics(ref listAudio, ref listSpider);
        resultsAim.ToStatistics(ref listAudio, ref listSpider);
        resultsDodge.ToStatistics(ref listAudio, ref listSpider);

        return new StatisticsLists(listAudio, listSpider);
    }
}
