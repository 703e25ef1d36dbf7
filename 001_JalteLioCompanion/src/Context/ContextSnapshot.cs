using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace JalteLio.Companion.Context;

/// <summary>
/// A point-in-time view of every condition a message can be targeted on.
///
/// Keeping this separate from the providers means lookups only deal with named keys, never with
/// where the values came from.
/// </summary>
internal sealed class ContextSnapshot
{
    private readonly IReadOnlyDictionary<string, object?> _values;

    public ContextSnapshot(IReadOnlyDictionary<string, object?> values)
    {
        _values = values;
    }

    public bool Has(string key)
    {
        // A key present with a null value counts as absent.
        return _values.ContainsKey(key) && _values[key] != null;
    }

    public object? Get(string key)
    {
        return _values.TryGetValue(key, out object? value) ? value : null;
    }

    public string? GetString(string key)
    {
        object? value = Get(key);
        return value switch
        {
            null => null,
            string text => text,
            IFormattable formattable => formattable.ToString(null, CultureInfo.InvariantCulture),
            _ => value.ToString()
        };
    }

    public int? GetInt(string key)
    {
        object? value = Get(key);
        return value switch
        {
            int number => number,
            long number => (int)number,
            string text when int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int parsed)
                => parsed,
            _ => null
        };
    }

    public bool GetBool(string key, bool fallback = false)
    {
        object? value = Get(key);
        return value switch
        {
            bool flag => flag,
            int number => number != 0,
            string text when bool.TryParse(text, out bool parsed) => parsed,
            _ => fallback
        };
    }

    /// <summary>Stable, sorted rendering - useful in logs ("what did the rule actually see?").</summary>
    public override string ToString()
    {
        return string.Join(", ", _values
            .Where(pair => pair.Value != null)
            .OrderBy(pair => pair.Key, StringComparer.Ordinal)
            .Select(pair => $"{pair.Key}={pair.Value}"));
    }
}
