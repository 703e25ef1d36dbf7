/*
 * Stores the mouse precision results: hits, precision and failures in ResultsGeneral, plus
 * separate counts of red hits, missed clicks and expired targets. The extra counts are saved and
 * loaded under their own keys. The score weighs hit rate and precision and subtracts a red-hit
 * penalty, and the class also builds the result rows.
 */
using System.Collections.Generic;

public class ResultMousePrecisionData : ResultData
{
    private const float HIT_RATE_WEIGHT = 60f;
    private const float HIT_RATE_CURVE_EXPONENT = 1.7f;
    private const float PRECISION_WEIGHT = 40f;
    private const float PRECISION_CURVE_EXPONENT = 1.5f;

    private const float RED_HIT_PENALTY = 5f;

    public ResultsGeneral resultsGeneral = new ResultsGeneral();

    public int redHits;

    public int accuracyMisses;

    public int expiredTargets;

    /// <summary>
    /// Red hits are left out, so they neither lower the hit rate nor appear as missed targets.
    /// </summary>
    private int TargetsMissed => accuracyMisses + expiredTargets;

    public override void InitializeValues()
    {
        resultsGeneral.precision = 0;
        resultsGeneral.hits = 0;
        resultsGeneral.failures = 0;
        redHits = 0;
        accuracyMisses = 0;
        expiredTargets = 0;
    }

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        resultsGeneral.Serialize(fs);
        // Dictionary.Add throws if the key already exists, so these names must not collide with
        // keys written by the base class or ResultsGeneral.
        fs.Add("redHits", redHits);
        fs.Add("accuracyMisses", accuracyMisses);
        fs.Add("expiredTargets", expiredTargets);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        resultsGeneral.Deserialize(fs);
        // Missing keys fall back to the passed default of 0.
        redHits = FSConverter.ToInt("redHits", fs, 0);
        accuracyMisses = FSConverter.ToInt("accuracyMisses", fs, 0);
        expiredTargets = FSConverter.ToInt("expiredTargets", fs, 0);
    }

    public override void CalculateScore()
    {
        // The hit rate's denominator is hits plus missed clicks plus expired targets, for example
        // 8 hits, 1 miss and 1 expired target give a denominator of 10.
        float hitRate = ScoreHelper.Rate(resultsGeneral.hits, resultsGeneral.hits + TargetsMissed);
        float precisionRate = ScoreHelper.Rate(resultsGeneral.precision, 100f);
        // Hit rate is weighted 60 with curve exponent 1.7 and precision 40 with curve exponent
        // 1.5. The red-hit count then lowers the sum through a penalty built from 5.
        float num = ScoreHelper.CurvedPoints(hitRate, HIT_RATE_WEIGHT, HIT_RATE_CURVE_EXPONENT) + ScoreHelper.CurvedPoints(precisionRate, PRECISION_WEIGHT, PRECISION_CURVE_EXPONENT) - ScoreHelper.PenaltyPoints(redHits, RED_HIT_PENALTY );
        score = (EasingUtil.IsSurvival(trainingTitle.trainingKey)) ? trainingTime : ScoreHelper.ToScore(num);
    }

    public override StatisticsLists GetStatisticsList()
    {
        List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>> list = new List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>>();
        List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>> list2 = new List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>>();
        // A copy with failures replaced by TargetsMissed, so red hits appear only in their own row
        // below.
        ResultsGeneral statisticsGeneral = new ResultsGeneral
        {
            hits = resultsGeneral.hits,
            failures = TargetsMissed,
            precision = resultsGeneral.precision,
            averageTime = resultsGeneral.averageTime
        };
        statisticsGeneral.ToStatistics(ref list, ref list2);
        ResultStatisticData<SpriteListSO.ResultsSpritesEnum> item = new ResultStatisticData<SpriteListSO.ResultsSpritesEnum>
        {
            statName = "RESULT.RED_CIRCLES_HIT",
            result = redHits.ToString(),
            iconId = SpriteListSO.ResultsSpritesEnum.Failure
        };
        list.Add(item);
        return new StatisticsLists(list, list2);
    }
}
