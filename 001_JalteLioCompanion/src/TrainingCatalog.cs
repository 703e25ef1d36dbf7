using System.Reflection;
using System.Text.Json;

namespace JalteLio.Companion;

/// <summary>The JalteLio training catalog, read from the embedded trainings.json.
/// Maps an ordinal to the training's key and its localised display names. Read-only once loaded.</summary>
internal sealed class TrainingCatalog
{
    private sealed class CatalogFile
    {
        public Dictionary<string, TrainingEntry>? Trainings { get; set; }
    }

    private sealed class TrainingEntry
    {
        public string Key { get; set; } = "";
        public Dictionary<string, string> Names { get; set; } = [];
    }

    private const string RESOURCE_NAME = "JalteLio.Companion.trainings.json";
    private const string FALLBACK_LANGUAGE = "en";

    private readonly Dictionary<int, TrainingEntry> _trainings;

    private TrainingCatalog(Dictionary<int, TrainingEntry> trainings)
    {
        _trainings = trainings;
    }

    /// <summary>Load the embedded catalog. Never throws: on failure it logs and returns a catalog whose every
    /// lookup misses, so an unexpected failure - such as an internal JSON error for otherwise-malformed
    /// input - can never take down startup.</summary>
    public static TrainingCatalog Load()
    {
        try
        {
            using var stream = typeof(TrainingCatalog).Assembly.GetManifestResourceStream(RESOURCE_NAME);
            if (stream == null)
            {
                Log.Warn($"Embedded resource '{RESOURCE_NAME}' not found - training names unavailable.");
                return new TrainingCatalog(new Dictionary<int, TrainingEntry>());
            }

            // A null document or a missing Trainings object yields an empty catalog rather than an
            // error.
            var file = JsonSerializer.Deserialize<CatalogFile>(stream, _jsonOptions);
            var trainings = new Dictionary<int, TrainingEntry>();
            // Ordinals are JSON object keys, so they arrive as text; keys that do not parse as int
            // are dropped, and a later duplicate ordinal overwrites an earlier one.
            foreach (var (ordinalText, entry) in file?.Trainings ?? [])
            {
                if (int.TryParse(ordinalText, out var ordinal))
                {
                    trainings[ordinal] = entry;
                }
            }

            Log.Info($"Training catalog loaded with {trainings.Count} entries.");
            return new TrainingCatalog(trainings);
        }
        catch (Exception ex)
        {
            Log.Error("Failed to load the training catalog.", ex);
            return new TrainingCatalog(new Dictionary<int, TrainingEntry>());
        }
    }

    /// <summary>Resolve the display name for an ordinal: the active language, falling back to English,
    /// then the raw key, then null.</summary>
    public string? GetDisplayName(int ordinal, string language)
    {
        if (!_trainings.TryGetValue(ordinal, out var entry))
        {
            return null;
        }

        // A blank translation counts as missing, so lookup moves on to English and then the key
        // rather than returning whitespace.
        if (entry.Names.TryGetValue(language, out var name) && !string.IsNullOrWhiteSpace(name))
        {
            return name;
        }

        if (entry.Names.TryGetValue(FALLBACK_LANGUAGE, out var fallback) && !string.IsNullOrWhiteSpace(fallback))
        {
            return fallback;
        }

        // Null is returned only when the ordinal is known but has no usable name or key; unknown
        // ordinals return null earlier.
        return string.IsNullOrWhiteSpace(entry.Key) ? null : entry.Key;
    }

    /// <summary>The raw key for an ordinal, or null if unknown.</summary>
    public string? GetKey(int ordinal) => _trainings.TryGetValue(ordinal, out var entry) ? entry.Key : null;

    /// <summary>
    /// Case-insensitive matching lets "trainings", "key" and "names" bind to these properties
    /// regardless of casing in the file.
    /// </summary>
    private static readonly JsonSerializerOptions _jsonOptions = new() { PropertyNameCaseInsensitive = true };
}
