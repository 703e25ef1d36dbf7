using System.Collections.Generic;

/// <summary>
/// Class that defines the score data of the dodge microgame.
/// </summary>
public class ResultDodgeMicrogame : ResultMobaData
{
    /// <summary>
    /// Set the analysis data of the trainings as 0.
    /// </summary>
    public override void InitializeValues()
    {
        resultsDodge.maximumDodgeTime = 0;
        resultsDodge.abilitiesDodged = 0;
        resultsDodge.abilitiesReceived = 0;
        resultsGeneral.maxCombo = 0;
    }

    public ResultsGeneral resultsGeneral = new ResultsGeneral();
    public ResultsDodge resultsDodge = new ResultsDodge();

    /// <summary>
    /// Defines the attributes of a dictionary with the data saved in the given class.
    /// </summary>
    /// <param name="fs">A dictionary of the class parameters.</param>
    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        resultsDodge.Serialize(fs);
        resultsGeneral.Serialize(fs);
    }

    /// <summary>
    /// Defines the class attributes with the informations in the given variable.
    /// </summary>
    /// <param name="fs">The dictionary that contains the data.</param>
    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        resultsDodge.Deserialize(fs);
        resultsGeneral.Deserialize(fs);
    }
    /// <summary>
    /// Calculates the score of the training.
    /// </summary>
    public override void CalculateScore()
    {
        // Percentage of dodged abilities out of all abilities thrown. Example: 8 dodged and 2
        // received gives 80.
        float percentualScore = EasingUtil.GetPercentage(resultsDodge.abilitiesDodged, resultsDodge.abilitiesDodged + resultsDodge.abilitiesReceived);
        // Cast truncates the percentage, so 79.9 becomes 79.
        score = (int)percentualScore;
        // In survival the score is the time survived, replacing the percentage.
        if (EasingUtil.IsSurvival(this.trainingTitle.trainingKey)) score = trainingTime;
    }

    public override StatisticsLists GetStatisticsList()
    {
        List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>> results = new List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>>();
        List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>> spiderResults = new List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>>();

        resultsDodge.ToStatistics(ref results, ref spiderResults);
        resultsGeneral.ToStatistics(ref results, ref spiderResults);

        return new StatisticsLists(results, spiderResults);
    }
}
