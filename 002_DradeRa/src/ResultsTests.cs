/*
 * Stores per-round millisecond results for a test and lists each round as a row. Rounds are saved
 * as numbered keys miliseconds0, miliseconds1 and so on, and loading reads them back in sequence.
 */
using System.Collections.Generic;
using UnityEngine;
using static SpriteListSO;

public class ResultsTests : ResultsBase
{
  public int totalAttempts = -1;

  public int[] miliseconds;

  public override void Serialize(Dictionary<string, object> fs)
  {
    base.Serialize(fs);
    // miliseconds must be set before saving, and each round gets its own key.
    for (int i = 0; i < miliseconds.Length; ++i)
    {
      fs.Add(string.Format("miliseconds{0}", i), miliseconds[i]);
    }
  }

  public override void Deserialize(Dictionary<string, object> fs)
  {
    base.Deserialize(fs);

    int num = 0;
    string akey = "miliseconds0";
    List<int> tempList = new List<int>();
    // Reading stops at the first missing index, so stored keys 0, 1 and 3 load as a two-item
    // array.
    while (fs.ContainsKey(akey))
    {
      tempList.Add(FSConverter.ToInt(akey, fs, 0, true));
      num++;
      akey = string.Format("miliseconds{0}", num);
    }
    miliseconds = tempList.ToArray();
  }

  public void ToStatistics(ref List<ResultStatisticData<ResultsSpritesEnum>> statisticsList)
  {
    ResultStatisticData<ResultsSpritesEnum> item = new ResultStatisticData<ResultsSpritesEnum>();

    int numRounds = miliseconds.Length;

    string[] labels = new string[numRounds];
    int max = 0;
    int curMs = 0;

    Vector2[] points = new Vector2[numRounds];
    for (int i = 0; i < numRounds; ++i)
    {
      curMs = miliseconds[i];

      // Round names start at 1, so {320, 280} gives ROUND_1 "320ms" and ROUND_2 "280ms".
      item = new ResultStatisticData<ResultsSpritesEnum>
      {
        statName = string.Format("RESULT.ROUND_{0}", i + 1),
        result = string.Format("{0}ms", miliseconds[i]),
        iconId = ResultsSpritesEnum.Hit
      };
      statisticsList.Add(item);

      if (curMs > max)
      {
        max = curMs;
      }

      labels[i] = (i + 1).ToString();
      points[i] = new Vector2(i, curMs);
    }
  }
}
