using System.Collections.Generic;
using System.Linq;

/// <summary>
/// One training's old config against its new one: which documents (levels, "infinite") hold a
/// different value, leaving out the fields the deployment ignores.
/// </summary>
public class RelevelTrainingComparison
{
    public string trainingKey;

    /// <summary>The training exists only in the new config.</summary>
    public bool missingOnOldSide;

    /// <summary>The training exists only in the old config.</summary>
    public bool missingOnNewSide;

    public bool IsOneSided => missingOnOldSide || missingOnNewSide;

    /// <summary>Ids of the documents that differ, in id order.</summary>
    public List<string> ChangedDocuments { get; } = new List<string>();

    public RelevelTrainingComparison(string trainingKey, RelevelTrainingConfig oldConfig, RelevelTrainingConfig newConfig, RelevelDeployContext context)
    {
        this.trainingKey = trainingKey;
        missingOnOldSide = oldConfig == null;
        missingOnNewSide = newConfig == null;
        if (IsOneSided)
            return;

        foreach (string documentId in oldConfig.documents.Keys.Union(newConfig.documents.Keys).OrderBy(id => id, System.StringComparer.Ordinal))
        {
            Dictionary<string, object> oldValues = Compared(oldConfig.Get(documentId), context);
            Dictionary<string, object> newValues = Compared(newConfig.Get(documentId), context);
            bool changed = oldValues.Count != newValues.Count
                || oldValues.Any(field => !newValues.TryGetValue(field.Key, out object value) || !RelevelConfigComparer.AreEqual(field.Value, value));
            if (changed)
                ChangedDocuments.Add(documentId);
        }
    }

    private static Dictionary<string, object> Compared(Dictionary<string, object> document, RelevelDeployContext context)
    {
        Dictionary<string, object> values = new Dictionary<string, object>();
        foreach (KeyValuePair<string, object> field in RelevelConfigComparer.Flatten(document))
        {
            if (!context.IsIgnored(field.Key))
                values[field.Key] = field.Value;
        }
        return values;
    }
}
