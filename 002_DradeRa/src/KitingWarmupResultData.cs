/*
 * Holds one kiting round's hits, failures and average reaction time. It saves and loads them
 * through the base dictionary serialization, derives the final score, and builds the two entries
 * shown on the results screen.
 */
using System.Collections.Generic;

public class KitingWarmupResultData : ResultData
    {
        public ResultsGeneral resultsGeneral = new ResultsGeneral();

        public override void InitializeValues()
        {
            resultsGeneral.hits = 0;
            resultsGeneral.failures = 0;
            resultsGeneral.averageTime = 0;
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

        /// <summary>
        /// The score is the hit percentage, truncated. For example, 7 hits and 3 failures give 700
        /// / 10 = 70. With no attempts the score stays 0. Survival trainings use the elapsed
        /// training time as the score instead.
        /// </summary>
        public override void CalculateScore()
        {
            int finalScore = 0;

            if (resultsGeneral.hits + resultsGeneral.failures != 0)
            {
                finalScore = (100 * resultsGeneral.hits) /
                             (resultsGeneral.failures + resultsGeneral.hits);
            }

            score = EasingUtil.IsSurvival(trainingTitle.trainingKey) ? trainingTime : finalScore;
        }

        /// <summary>
        /// Produces a hits-over-attempts entry and a reaction-time entry in milliseconds. The
        /// spider list is returned empty.
        /// </summary>
        public override StatisticsLists GetStatisticsList()
        {
            List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>>
                normalStats = new List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>>();
            List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>>
                spiderStats = new List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>>();

            ResultStatisticData<SpriteListSO.ResultsSpritesEnum> d;

            d = new ResultStatisticData<SpriteListSO.ResultsSpritesEnum>()
            {
                statName = "RESULT.HITS",
                result = EasingUtil.CombineStats(resultsGeneral.hits, resultsGeneral.hits + resultsGeneral.failures),
                iconId = SpriteListSO.ResultsSpritesEnum.Hit
            };
            normalStats.Add(d);

            d = new ResultStatisticData<SpriteListSO.ResultsSpritesEnum>()
            {
                statName = "RESULT.REACTTIME",
                result = resultsGeneral.averageTime.ToString() + "ms",
                iconId = SpriteListSO.ResultsSpritesEnum.ReactionTime
            };
            normalStats.Add(d);

            return new StatisticsLists(normalStats, spiderStats);
        }


    }
