namespace JalteLio.Companion;

/// <summary>A single extracted plain (non-localisation) preference: raw key and raw string value.</summary>
internal sealed record PrefEntry(string Source, string Key, string Value);
