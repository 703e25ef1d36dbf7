using System.Collections.Generic;

/// <summary>
/// What is left out of a relevel, in one place.
///
/// Two checks decide:
/// 1. The field is not compared at all (ignored), either by its full path or
///    by its last segment.
/// 2. The field is inside a collection that is not compared either
///    (collectionFields): any object below such a segment is left out.
/// </summary>
public static class RelevelRules
{
    /// <summary>
    /// Empty as shown, so IsIgnored is false for every path unless entries are added here.
    /// </summary>
    public static readonly HashSet<string> IGNORED_FIELDS = new HashSet<string>
    {
    };

    /// <summary>
    /// Variant collections. Any path that passes through one of these segments
    /// is left out of relevels.
    /// </summary>
    public static readonly HashSet<string> COLLECTION_FIELDS = new HashSet<string>
    {
        "selectedCasterChampions",
    };

    /// <summary>Safety margin when unlocking a level after a relevel.</summary>
    public const int UNLOCK_MARGIN = 1;

    /// <summary>Whether the path (or its last segment) is ignored.</summary>
    public static bool IsIgnored(string path)
    {
        // LastIndexOf gives -1 for a path without dots; the dot check then skips the last-segment
        // lookup, so only the full path is tested.
        int dot = path.LastIndexOf('.');
        return IGNORED_FIELDS.Contains(path)
            || (dot >= 0 && IGNORED_FIELDS.Contains(path.Substring(dot + 1)));
    }

    /// <summary>Whether any object along the path is a variant collection.</summary>
    public static bool IsInCollection(string path)
    {
        string[] segments = path.Split('.');
        // The last segment is the field itself, not an object along the path, so a field merely
        // named like a collection is not left out.
        for (int i = 0; i < segments.Length - 1; i++)
        {
            if (COLLECTION_FIELDS.Contains(segments[i])) return true;
        }
        return false;
    }
}
