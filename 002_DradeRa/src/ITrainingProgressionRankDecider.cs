/*
 * Exposes its ranks as a read-only list and decides a rank from the highest unlocked level.
 */
using System.Collections.Generic;

public interface ITrainingProgressionRankDecider {
  IReadOnlyList<TrainingProgressionRank> Ranks { get; }
  TrainingProgressionRankDecision Decide(int highestUnlockedLevel);
}
