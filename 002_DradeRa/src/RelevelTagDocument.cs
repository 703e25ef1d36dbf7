using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// The relevel table stored on a tag's document: base training key → old highest level (as
/// text) → new highest level.
/// </summary>
public class RelevelTagDocument
{
    public const string RELEVEL_FIELD = "relevel";

    public string tag;

    public Dictionary<string, Dictionary<string, int>> relevel = new Dictionary<string, Dictionary<string, int>>();

    /// <summary>Entries that are not maps or numbers are skipped.</summary>
    public static RelevelTagDocument FromFirestore(string tag, Dictionary<string, object> fields)
    {
        RelevelTagDocument document = new RelevelTagDocument { tag = tag };
        if (fields == null || !(fields.TryGetValue(RELEVEL_FIELD, out object table) && table is Dictionary<string, object> trainings))
            return document;

        foreach (KeyValuePair<string, object> training in trainings)
        {
            if (!(training.Value is Dictionary<string, object> levels))
                continue;

            Dictionary<string, int> map = new Dictionary<string, int>();
            foreach (KeyValuePair<string, object> level in levels)
            {
                if (RelevelConfigComparer.IsNumber(level.Value))
                    map[level.Key] = Convert.ToInt32(level.Value, CultureInfo.InvariantCulture);
            }
            document.relevel[training.Key] = map;
        }
        return document;
    }

    /// <summary>A level id as stored: a number for "7", the text itself for "infinite".</summary>
    public static object LevelValue(string level)
    {
        return long.TryParse(level, NumberStyles.Integer, CultureInfo.InvariantCulture, out long number) ? (object)number : level;
    }
}
