/*
 * Holds the spacing warm-up outcome: how many times the player left the valid ring and how many
 * seconds they stayed inside it. It saves these values to a string-keyed dictionary and restores
 * them, turns them into a score, and builds the statistic rows for the results screen.
 * SpacingResults serializes its public int and float fields by reflection under their own field
 * names. Negative values are skipped, so the -1 defaults are only written after InitializeValues
 * sets them to zero.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ResultsSpacingWarmup : ResultData
{
    public SpacingResults spacingResults = new SpacingResults();
    public override void InitializeValues()
    {
        spacingResults.failures = 0;
        spacingResults.successTime = 0f;
    }

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        // The values are written twice: here under "spacingResults."-prefixed keys, then by
        // SpacingResults under the bare field names. The keys therefore differ, and Dictionary.Add
        // does not throw on a duplicate.
        fs.Add("spacingResults.failures", spacingResults.failures);
        fs.Add("spacingResults.successTime", spacingResults.successTime);
        spacingResults.Serialize(fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        // The prefixed keys are read first with a default of 0. SpacingResults.Deserialize then
        // overwrites each value from its bare key whenever that key exists.
        spacingResults.failures = FSConverter.ToInt("spacingResults.failures", fs, 0);
        spacingResults.successTime = FSConverter.ToFloat("spacingResults.successTime", fs, 0f);
        spacingResults.Deserialize(fs);
    }

    public override void CalculateScore()
    {
        // Each failure costs half a second of success time. For example, 20 s inside the ring, 4
        // failures and 40 s of training give (20 - 2) / 40 * 100 = 45. Negative results clamp to
        // 0.
        float score = ((spacingResults.successTime - (spacingResults.failures / 2f)) / trainingTime) * 100;
        if (score < 0)
        {
            score = 0;
        }
        int _score = (int)spacingResults.successTime;
        // Survival runs score whole seconds spent inside the ring, truncated toward zero. Other
        // runs use the percentage computed above.
        this.score = EasingUtil.IsSurvival(trainingTitle.trainingKey) ? _score : (int)score;
    }

    public override StatisticsLists GetStatisticsList()
    {
        List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>> statisticsList = new List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>>();
        List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>> statisticsSpiderList = new List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>>();
        ResultStatisticData<SpriteListSO.ResultsSpritesEnum> timeStatistic = new ResultStatisticData<SpriteListSO.ResultsSpritesEnum>
        {
            statName = "MAIN.LEVEL_PANEL.TRAINING_TIME_TITLE",
            result = trainingTime.ToString("0.00s"),
            iconId = SpriteListSO.ResultsSpritesEnum.Time
        };
        statisticsList.Add(timeStatistic);
        spacingResults.ToStatistics(ref statisticsList, ref statisticsSpiderList);
        return new StatisticsLists(statisticsList, statisticsSpiderList);
    }
}

public class SpacingResults : IFSSerializable
{
    public int failures = -1;
    public float successTime = -1f;

    public void Serialize(Dictionary<string, object> fs)
    {
        var fields = GetType().GetFields();

        // GetFields returns the public instance fields, and the filter checks the boxed runtime
        // value, so only failures (int) and successTime (float) qualify.
        fields.Where(x => x.GetValue(this) is int).ForEach(x =>
        {
            if((int) x.GetValue(this) >= 0)
            {
                fs.Add(x.Name, (int)x.GetValue(this));
            }
        });
        fields.Where(x => x.GetValue(this) is float).ForEach(x =>
        {
            if((float) x.GetValue(this) >= 0.0f)
            {
                fs.Add(x.Name, (float)x.GetValue(this));
            }
        });
    }

    public void Deserialize(Dictionary<string, object> fs)
    {
        // A field missing from the dictionary keeps its current value instead of being reset to
        // the converter's default.
        GetType().GetFields().Where(x => x.GetValue(this) is int || x.GetValue(this) is float).ForEach(x =>
        {
            if(FSConverter.ExistsInDatabase(x.Name, fs))
            {
                // The converter is chosen from the field's declared type, so ints stay ints when
                // they are boxed back into the field.
                x.SetValue(this, x.FieldType == typeof(int) ? (object)FSConverter.ToInt(x.Name, fs, 0) : FSConverter.ToFloat(x.Name, fs, 0f));
            }
        });
    }

    /// <summary>
    /// Appends two rows to the caller's list, time inside the ring then mistakes, after whatever
    /// rows the caller already added.
    /// </summary>
    public void ToStatistics(ref List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>> statisticsList, ref List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>> statisticsSpiderList)
    {
        ResultStatisticData<SpriteListSO.ResultsSpritesEnum> timeStatistic = new ResultStatisticData<SpriteListSO.ResultsSpritesEnum>
        {
            statName = "RESULT.TIME_INSIDE",
            result = successTime.ToString("0.00s"),
            iconId = SpriteListSO.ResultsSpritesEnum.Hit
        };
        statisticsList.Add(timeStatistic);
        ResultStatisticData<SpriteListSO.ResultsSpritesEnum> failureStatistic = new ResultStatisticData<SpriteListSO.ResultsSpritesEnum>
        {
            statName = "COMMON.MISTAKES",
            result = failures.ToString(),
            iconId = SpriteListSO.ResultsSpritesEnum.Failure
        };
        statisticsList.Add(failureStatistic);

    }
}
