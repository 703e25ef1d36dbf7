using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A training's full config for one tag.
/// </summary>
public class RelevelTrainingConfig
{
    public string trainingKey;

    /// <summary>Document id → field values.</summary>
    public Dictionary<string, Dictionary<string, object>> documents = new Dictionary<string, Dictionary<string, object>>();

    public Dictionary<string, object> Get(string documentId) =>
        documents.TryGetValue(documentId, out Dictionary<string, object> fields) ? fields : null;

    /// <summary>
    /// Level documents are keyed by the decimal level, e.g. "7".
    /// </summary>
    public Dictionary<string, object> GetLevel(int level) => Get(level.ToString());

    /// <summary>
    /// Null when the training has no infinite document.
    /// </summary>
    public Dictionary<string, object> Infinite => Get("infinite");
}

/// <summary>
/// One line of explanation for a remap choice.
/// </summary>
public class RelevelNote
{
    public string text;

    /// <summary>Field it is about, if any.</summary>
    public string path;
}

/// <summary>
/// One training's new highest level per old highest level, with the explanation
/// of every choice: the rule's number and, where it differs, the edited one.
/// Both are kept, so the table can show where a number came from.
/// </summary>
public class RelevelMapping
{
    public string trainingKey;
    public string ruleName;

    /// <summary>the new highest level for each old highest level</summary>
    public SortedDictionary<int, int> newHighestByOldHighest = new SortedDictionary<int, int>();

    /// <summary>the rule's number: where clearing an edit puts the level back to</summary>
    public SortedDictionary<int, int> ruleHighestByOldHighest = new SortedDictionary<int, int>();

    /// <summary>why, per old highest level: old config against new config</summary>
    public Dictionary<int, List<RelevelNote>> explanations = new Dictionary<int, List<RelevelNote>>();

    /// <summary>
    /// Levels that fall below the old highest.
    /// </summary>
    public IEnumerable<KeyValuePair<int, int>> Moves =>
        newHighestByOldHighest.Where(entry => entry.Value < entry.Key);

    /// <summary>Whether the editor has moved this one off the rule's number.</summary>
    public bool IsEdited(int oldHighest) =>
        newHighestByOldHighest.TryGetValue(oldHighest, out int mine)
            && ruleHighestByOldHighest.TryGetValue(oldHighest, out int rule)
            && mine != rule;
}

public class RelevelTraining
{
    public string trainingKey;

    /// <summary>Whether the training has progression levels at all.</summary>
    public bool isLeveling;

    /// <summary>Authored levels whose values changed.</summary>
    public List<int> changedAuthoredLevels = new List<int>();

    /// <summary>Whether the infinite curve changed.</summary>
    public bool infiniteChanged;

    /// <summary>Kind of change: the authored levels, or the infinite curve.</summary>
    public bool IsAuthoredRetune => changedAuthoredLevels.Count > 0;

    public bool IsCurveRetune => infiniteChanged;

    /// <summary>Whether every generated level changes with the curve (once level 10 moves, the curve moves too).</summary>
    public bool GeneratedLevelsChanged => isLeveling && (infiniteChanged || changedAuthoredLevels.Contains(10));

    /// <summary>Lowest changed level; 11 when only the infinite curve changed, 0 when nothing did.</summary>
    public int GetFirstChangedLevel()
    {
        if (changedAuthoredLevels.Count > 0) return changedAuthoredLevels.Min();
        // 11 stands for the first generated level.
        if (infiniteChanged) return 11;
        return 0;
    }

    /// <summary>Whether the level's values changed.</summary>
    public bool IsLevelChanged(int level) =>
        GeneratedLevelCalculator.IsGeneratedLevel(level) ? GeneratedLevelsChanged : changedAuthoredLevels.Contains(level);

    /// <summary>Document ids that changed: the changed levels and the infinite curve.</summary>
    public List<string> ChangedLevelIds()
    {
        List<string> ids = changedAuthoredLevels.Select(level => level.ToString()).ToList();
        if (GeneratedLevelsChanged) ids.Add("infinite");
        return ids;
    }

    /// <summary>Why the training was selected.</summary>
    public string reason = "";
}
