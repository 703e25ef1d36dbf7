/*
 * Stores the per-round reaction times in milliseconds and saves them as numbered keys, so the
 * round count survives a save and load without being stored separately. CalculateScore averages
 * the times, and GetStatisticsList lists one entry per round.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResultReactionTimeData : ResultData
{
    public int[] miliseconds;

    public override void InitializeValues()
    {
    }

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        for (int i = 0; i < miliseconds.Length; i++)
        {
            // Keys run miliseconds0, miliseconds1 and so on, one per round.
            fs.Add($"miliseconds{i}", miliseconds[i]);
        }
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        int i = 0;
        string key = "miliseconds0";
        List<int> aux = new();
        // Reading stops at the first missing index: keys 0, 1 and 2 rebuild an array of length 3,
        // and any key after a gap is ignored.
        while (fs.ContainsKey(key))
        {
            aux.Add(FSConverter.ToInt(key, fs));
            i++;
            key = $"miliseconds{i}";
        }

        miliseconds = aux.ToArray();
    }
    public override void CalculateScore()
    {
        int sumMiliseconds = 0;
        for (int i = 0; i < miliseconds.Length; i++)
        {
            sumMiliseconds += miliseconds[i];
        }
        // Integer division truncates before the float conversion: 301 and 250 ms give 551 / 2 =
        // 275.
        float averageMilliseconds = sumMiliseconds / miliseconds.Length;
        score = (int)averageMilliseconds;
    }

    public override StatisticsLists GetStatisticsList()
    {
        List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>> generalStats = new();
        List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>> aimStats = new();

        ResultStatisticData<SpriteListSO.ResultsSpritesEnum> resultStatistic = new();
        int labelCount = miliseconds.Length;

        string[] labels = new string[labelCount];

        int maxScore = 0;
        Vector2[] points = new Vector2[labelCount];

        for (int i = 0; i < labelCount; ++i)
        {
            int score = miliseconds[i];

            // Each round becomes a general stat labelled by its one-based round number, such as
            // RESULT.ROUND_1 with 312ms.
            resultStatistic = new ResultStatisticData<SpriteListSO.ResultsSpritesEnum>
            {
                statName = $"RESULT.ROUND_{i + 1}",
                result = $"{miliseconds[i]}ms",
                iconId = SpriteListSO.ResultsSpritesEnum.Hit
            };
            generalStats.Add(resultStatistic);

            if (score > maxScore)
            {
                maxScore = score;
            }

            labels[i] = (i + 1).ToString();

            Vector2 point;
            point.x = i;
            point.y = score;
            points[i] = point;
        }

        return new StatisticsLists(generalStats, aimStats);
    }
}
