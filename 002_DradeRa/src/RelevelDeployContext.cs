using System;
using System.Collections.Generic;

/// <summary>
/// Everything one deployment pass carries around.
/// It is passed from step to step and never kept anywhere.
/// </summary>
public class RelevelDeployContext
{
    /// <summary>Tag deployed into.</summary>
    public string targetTag = "";

    /// <summary>Tag read from.</summary>
    public string oldTag = "26.11.2";

    /// <summary>Which config set is being compared.</summary>
    public RelevelTarget target;

    /// <summary>Collection read from.</summary>
    public string oldCollection = "";

    /// <summary>Collection read back after deploy.</summary>
    public string newCollection = "";

    /// <summary>Collection written to.</summary>
    public string targetCollection = "";

    /// <summary>From which tag the old config is taken.</summary>
    public RelevelOldSource oldSource;

    /// <summary>Manual limit on the highest level.</summary>
    public int manualMaxLevel;

    /// <summary>Every level above this one resets. 0 disables it.</summary>
    public int resetAboveLevel;

    /// <summary>Number of trainings copied as-is.</summary>
    public int copiedTrainingCount;

    /// <summary>Trainings that exist only in the old config, and were left out.</summary>
    public List<string> removedTrainings = new List<string>();

    /// <summary>
    /// Keyed by training key; filled and read outside the shown steps.
    /// </summary>
    public Dictionary<string, int> highestRankedLevel = new Dictionary<string, int>();

    /// <summary>The tag document the reads had.</summary>
    public RelevelTagDocument tagDocument;

    public List<string> trainingKeys = new List<string>();

    public Dictionary<string, RelevelTrainingConfig> oldConfigs = new Dictionary<string, RelevelTrainingConfig>();
    public Dictionary<string, RelevelTrainingConfig> newConfigs = new Dictionary<string, RelevelTrainingConfig>();
    public Dictionary<string, RelevelTrainingComparison> comparisons = new Dictionary<string, RelevelTrainingComparison>();
    public List<RelevelTraining> trainings = new List<RelevelTraining>();

    public Dictionary<string, RelevelMapping> mappings = new Dictionary<string, RelevelMapping>();
    public List<string> addedTrainings = new List<string>();

    /// <summary>Paths that are not compared and not carried over in the remap step.</summary>
    public HashSet<string> ignoredPaths = new HashSet<string>();

    /// <summary>Whether collections are left out of the remap step, not only the selection.</summary>
    public bool ignoreCollectionsInRemap = true;

    /// <summary>Edited new highest level per training and old highest level.</summary>
    public Dictionary<string, Dictionary<int, int>> remapEdits = new Dictionary<string, Dictionary<int, int>>();

    public List<RelevelOverride> overrides = new List<RelevelOverride>();

    /// <summary>Tag the copy takes its relevel table from, when done.</summary>
    public string copiedTag = "";

    public readonly List<string> log = new List<string>();

    /// <summary>Whether the target is anything other than Live.</summary>
    public bool test => target != RelevelTarget.Live;

    public void Log(string message)
    {
        log.Add($"[{DateTime.Now:HH:mm:ss}] {message}");
    }

    /// <summary>
    /// Takes over a level by hand, one level at a time.
    ///
    /// The new highest level can never go above the old one on a relevel, nor
    /// below L1.
    /// </summary>
    public void SetRemapEdit(string trainingKey, int oldHighest, int newHighest)
    {
        // Example: old L8 edited to 12 stores 8; edited to 0 stores 1.
        int clamped = Math.Max(1, Math.Min(oldHighest, newHighest));

        if (!remapEdits.TryGetValue(trainingKey, out Dictionary<int, int> levels))
        {
            levels = new Dictionary<int, int>();
            remapEdits[trainingKey] = levels;
        }
        // The edit is kept even when no mapping exists yet, so it can be applied once mappings are
        // built.
        levels[oldHighest] = clamped;

        if (mappings.TryGetValue(trainingKey, out RelevelMapping mapping))
        {
            // Only the effective number changes; ruleHighestByOldHighest keeps the rule's value
            // for ClearRemapEdit.
            mapping.newHighestByOldHighest[oldHighest] = clamped;
        }
        Log($"{trainingKey}: L{oldHighest} edited to L{clamped}.");
    }

    /// <summary>Drops an edit, back to the rule's number.</summary>
    public void ClearRemapEdit(string trainingKey, int oldHighest)
    {
        // When the rule has no number for this level, the mapping keeps the edited number even
        // though the edit is gone.
        if (remapEdits.TryGetValue(trainingKey, out Dictionary<int, int> levels))
        {
            levels.Remove(oldHighest);
        }
        if (mappings.TryGetValue(trainingKey, out RelevelMapping mapping)
            && mapping.ruleHighestByOldHighest.TryGetValue(oldHighest, out int ruleHighest))
        {
            mapping.newHighestByOldHighest[oldHighest] = ruleHighest;
        }
        Log($"{trainingKey}: L{oldHighest} back to the rule.");
    }

    /// <summary>Whether the level is above the reset limit, i.e. resets.</summary>
    public bool IsReset(int level) =>
        resetAboveLevel > 0 && level > resetAboveLevel;

    /// <summary>Whether the field is left out of the comparison.</summary>
    public bool IsIgnored(string path) => RelevelRules.IsIgnored(path) || ignoredPaths.Contains(path);

    /// <summary>Whether the value is left out of the remap step as well: ignored, or in a variant collection.</summary>
    public bool IsSkippedInRemap(string path) =>
        IsIgnored(path) || (ignoreCollectionsInRemap && RelevelRules.IsInCollection(path));

    /// <summary>Edited level for an old highest level and whether there is one.</summary>
    public bool TryGetRemapEdit(string trainingKey, int oldHighest, out int newHighest)
    {
        // Zero when there is no edit, since TryGetValue sets the out value to default on failure.
        newHighest = 0;
        return remapEdits.TryGetValue(trainingKey, out Dictionary<int, int> levels)
            && levels.TryGetValue(oldHighest, out newHighest);
    }
}
