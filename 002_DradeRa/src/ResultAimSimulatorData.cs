/*
 * Holds hit and failure counts for the aim simulator and saves and loads them through
 * ResultsGeneral after the base fields. It also turns them into a score and result rows.
 */
using System.Collections.Generic;

public class ResultAimSimulatorData : ResultData
{
    public ResultsGeneral resultsGeneral = new ResultsGeneral();

    public override void InitializeValues()
    {
        resultsGeneral.hits = 0;
        resultsGeneral.failures = 0;
    }

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        resultsGeneral.Serialize(fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        resultsGeneral.Deserialize(fs);
    }

    public override void CalculateScore()
    {
        int num = 0;
        if (resultsGeneral.hits + resultsGeneral.failures != 0)
        {
            // Integer percentage of hits among all attempts: 7 hits and 3 failures give 70. With
            // no attempts, the guard avoids dividing by zero and the value stays 0.
            num = 100 * resultsGeneral.hits / (resultsGeneral.failures + resultsGeneral.hits);
        }

        // Survival runs are scored by training time instead of hit percentage.
        score = (EasingUtil.IsSurvival(trainingTitle.trainingKey)) ? trainingTime : num;
    }

    public override StatisticsLists GetStatisticsList()
    {
        List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>> list = new List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>>();
        List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>> list2 = new List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>>();
        ResultStatisticData<SpriteListSO.ResultsSpritesEnum> resultStatisticData;
        resultStatisticData = new ResultStatisticData<SpriteListSO.ResultsSpritesEnum>
        {
            statName = "RESULT.HITS",
            result = EasingUtil.CombineStats(resultsGeneral.hits , (resultsGeneral.hits + resultsGeneral.failures)),
            iconId = SpriteListSO.ResultsSpritesEnum.Hit
        };
        list.Add(resultStatisticData);
        resultStatisticData = new ResultStatisticData<SpriteListSO.ResultsSpritesEnum>
        {
            statName = "RESULT.COMBO",
            result = resultsGeneral.maxCombo.ToString(),
            iconId = SpriteListSO.ResultsSpritesEnum.Combo
        };
        list.Add(resultStatisticData);
        // The second list stays empty, so only two plain rows are returned.
        return new StatisticsLists(list, list2);
    }
}
