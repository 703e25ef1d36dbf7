using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Progression rank ladder stored as a ScriptableObject and loaded from
/// Resources, so the ranks, names and badge art can be changed without a code
/// change.
/// </summary>
[CreateAssetMenu(fileName = "TrainingProgressionRanks", menuName = "ScriptableObjects/Progression/TrainingProgressionRanks")]
public class TrainingProgressionRankSO : ScriptableObject, ITrainingProgressionRankDecider
{
    [SerializeField] private List<TrainingProgressionRank> ranks = new List<TrainingProgressionRank>();

    /// <summary>Ordered ladder, lowest to highest.</summary>
    public IReadOnlyList<TrainingProgressionRank> Ranks => ranks;

    public static ITrainingProgressionRankDecider Load()
    {
        return ResourcesFactory.Get<TrainingProgressionRankSO>("TrainingProgressionRanks");
    }

    public TrainingProgressionRankDecision Decide(int highestUnlockedLevel)
    {
        return TrainingProgressionRankLadder.Decide(ranks, highestUnlockedLevel);
    }

    /// <summary>
    /// Runs in the editor when the asset changes; problems are only logged, never corrected.
    /// </summary>
    private void OnValidate()
    {
        foreach (string problem in TrainingProgressionRankLadder.Validate(ranks))
        {
            Debug.LogWarning($"{name}: {problem}", this);
        }
    }

    /// <summary>
    /// Authoring helper: rebuilds the ladder with placeholder start levels and ids.
    /// </summary>
    [ContextMenu("Fill placeholder ranks")]
    private void FillPlaceholderRanks()
    {
        // Replaces every existing rank, including its badge art and names.
        int[] starts = { 1, 4, 7, 10, 14, 18, 23, 28, 34, 40 };
        ranks.Clear();
        for (int index = 0; index < starts.Length; index++)
        {
            ranks.Add(new TrainingProgressionRank($"rank_{index + 1}", $"PROGRESSION_RANK.RANK_{index + 1}", starts[index]));
        }
    }
}
