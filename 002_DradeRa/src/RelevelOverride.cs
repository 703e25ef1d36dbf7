using System.Collections.Generic;

/// <summary>
/// A manual override: take over a level entirely, or cancel the relevel's
/// effect on it.
/// </summary>
public class RelevelOverride
{
    /// <summary>Force the level, whatever the relevel computed.</summary>
    public const string ACTION_FORCE = "force";

    /// <summary>Cancel the relevel's effect on this level.</summary>
    public const string ACTION_CANCEL = "cancel";

    public string trainingKey;
    public string level;
    public string action;
    public string reason;

    /// <summary>Firestore document fields.</summary>
    public Dictionary<string, object> ToFirestore() => new Dictionary<string, object>
    {
        { "trainingKey", trainingKey },
        { "level", RelevelTagDocument.LevelValue(level) },
        { "action", action },
        { "reason", reason ?? "" },
    };
}
