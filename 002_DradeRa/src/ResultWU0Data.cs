/*
 * Holds the warm-up's results: the key count plus general totals for hits, failures, combo and
 * precision. Adds a keys entry to serialization and turns the totals into a score.
 */
using System.Collections.Generic;

public class ResultWU0Data : ResultData
{
    public int keys;
    public ResultsGeneral resultsGeneral = new ResultsGeneral();
    public override void InitializeValues()
    {
        resultsGeneral.hits = 0;
        resultsGeneral.failures = 0;
        resultsGeneral.maxCombo = 0;
        resultsGeneral.precision= 0;
    }

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        resultsGeneral.Serialize(fs);
        fs.Add("keys", keys);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        resultsGeneral.Deserialize(fs);
        keys = FSConverter.ToInt("keys", fs, 0, true);
    }

    public override void CalculateScore()
    {
        int newScore = 0;
        // When no presses were scored at all, the score is 0 and no division happens.
        if((resultsGeneral.hits + resultsGeneral.failures) <= 0)
        {
            score = 0;
            return;
        }
        //accuracy part
        float accuracyPercent = resultsGeneral.hits * 100 / (resultsGeneral.hits + resultsGeneral.failures);
        //combo part
        float comboPercent = resultsGeneral.maxCombo * 100 / (resultsGeneral.hits + resultsGeneral.failures);
        //precision part
        float precisionPercent = resultsGeneral.precision;

        // Each part uses integer division before becoming a float, so 2 hits out of 3 give 66.
        // With 60/20/20 weights, 8 hits, 2 failures, max combo 5 and precision 70 give 80*0.6 +
        // 50*0.2 + 70*0.2 = 72.
        newScore += (int)(accuracyPercent * 0.6f + comboPercent * 0.2f + precisionPercent * 0.2f);

        // Survival levels are scored by trainingTime instead of this formula.
        score = (EasingUtil.IsSurvival(trainingTitle.trainingKey) ? trainingTime : newScore);
    }

    public override StatisticsLists GetStatisticsList()
    {
        List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>> listStat = new List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>>();
        List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>> listSpiderStat = new List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>>();
        resultsGeneral.ToStatistics(ref listStat, ref listSpiderStat);
        return new StatisticsLists(listStat, listSpiderStat);
    }
}
