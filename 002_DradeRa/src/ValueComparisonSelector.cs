/*
 * Turns the deploy context's per-training comparisons into the list of trainings to relevel, in
 * training key order. One-sided comparisons are only logged. Every other training is kept when an
 * authored level changed or, for a leveling training, the infinite document changed; its changed
 * levels are sorted and a reason is attached. The work finishes synchronously and comes back as an
 * already completed task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;

/// <summary>
/// A training is relevelled only when its values really changed, and only
/// at the changed levels.
/// Added and removed trainings are not relevelled: they are only logged.
/// </summary>
public class ValueComparisonSelector : IRelevelTrainingSelector
{
    public string Name => "Value comparison";

    public Task<List<RelevelTraining>> Select(RelevelDeployContext context)
    {
        List<RelevelTraining> result = new List<RelevelTraining>();
        foreach (RelevelTrainingComparison comparison in context.comparisons.Values
                     .OrderBy(c => c.trainingKey))
        {
            if (comparison.IsOneSided)
            {
                context.Log(comparison.trainingKey + ": " + (comparison.missingOnOldSide ? "added" : "removed") + ".");
                continue;
            }

            // Enum.Parse throws when the key names no TrainingKey member, which ends the whole
            // selection.
            TrainingTitle title = new TrainingTitle((TrainingKey)System.Enum.Parse(typeof(TrainingKey), comparison.trainingKey));
            RelevelTraining training = new RelevelTraining
            {
                trainingKey = comparison.trainingKey,
                isLeveling = title.HasLevels,
            };

            foreach (string documentId in comparison.ChangedDocuments)
            {
                // Ids that are not numbers in 1..AuthoredLevels fall through; "infinite" counts
                // only for leveling trainings, and any other id is dropped.
                if (int.TryParse(documentId, out int level) && level >= 1 && level <= title.AuthoredLevels)
                {
                    training.changedAuthoredLevels.Add(level);
                }
                else if (training.isLeveling && documentId == "infinite")
                {
                    training.infiniteChanged = true;
                }
            }

            if (training.IsAuthoredRetune || training.IsCurveRetune)
            {
                training.changedAuthoredLevels.Sort();
                training.reason = Describe(training);
                result.Add(training);
            }
        }
        return Task.FromResult(result);
    }

    private static string Describe(RelevelTraining training)
    {
        List<string> parts = training.changedAuthoredLevels.Select(level => $"L{level}").ToList();
        if (training.infiniteChanged) parts.Add("infinite");
        // ChangedLevelIds adds "infinite" whenever generated levels change, so a leveling training
        // changed only at L10 reads "values changed at L10; new season at 10, infinite".
        string levels = string.Join(", ", training.ChangedLevelIds());
        return "values changed at " + string.Join(", ", parts) + "; new season at " + levels;
    }
}
