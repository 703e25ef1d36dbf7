using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Turns config documents into flat path → value lists, so two configs can be compared field by
/// field.
/// </summary>
public static class RelevelConfigComparer
{
    /// <summary>Below this two numbers count as equal: floats are not reproducible to the last bit.</summary>
    private const double TOLERANCE = 1e-9;

    /// <summary>
    /// Every leaf value of the document by its dotted path; maps add their keys and lists their
    /// indexes, e.g. "spawn.waves.0.count". A null document has no values.
    /// </summary>
    public static IEnumerable<KeyValuePair<string, object>> Flatten(Dictionary<string, object> document)
    {
        List<KeyValuePair<string, object>> values = new List<KeyValuePair<string, object>>();
        if (document != null)
            Flatten("", document, values);
        return values;
    }

    public static bool IsNumber(object value) =>
        value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint
        || value is long || value is ulong || value is float || value is double || value is decimal;

    public static string Format(double value) => value.ToString("0.######", CultureInfo.InvariantCulture);

    /// <summary>Numbers compare by value whatever their type; anything else by its invariant text.</summary>
    public static bool AreEqual(object a, object b)
    {
        if (IsNumber(a) && IsNumber(b))
            return Math.Abs(Convert.ToDouble(a, CultureInfo.InvariantCulture) - Convert.ToDouble(b, CultureInfo.InvariantCulture)) <= TOLERANCE;
        return Convert.ToString(a, CultureInfo.InvariantCulture) == Convert.ToString(b, CultureInfo.InvariantCulture);
    }

    private static void Flatten(string prefix, object value, List<KeyValuePair<string, object>> values)
    {
        if (value is IDictionary<string, object> map)
        {
            foreach (KeyValuePair<string, object> field in map)
                Flatten(prefix + field.Key + ".", field.Value, values);
        }
        else if (value is IList list && !(value is string))
        {
            for (int i = 0; i < list.Count; i++)
                Flatten(prefix + i + ".", list[i], values);
        }
        else
        {
            values.Add(new KeyValuePair<string, object>(prefix.TrimEnd('.'), value));
        }
    }
}
