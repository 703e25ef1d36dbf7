/*
 * Keeps one LocalizationCatalog in memory, guarded by a lock that every read and swap goes
 * through. LoadCache seeds it from the on-disk store. RefreshAsync replaces it only when the
 * source returns a non-empty catalog whose hash differs, then writes that catalog back to disk.
 * RefreshAsync turns every outcome into a LocalizationResult instead of throwing, so a failed
 * fetch leaves the previous catalog in place.
 */
using System.Threading;
using System.Threading.Tasks;

namespace JalteLio.Companion.Localization;

/// <summary>
/// The in-memory catalog, seeded from the on-disk cache and refreshed from the source on demand.
///
/// It holds whatever the source last returned and answers lookups.
/// </summary>
internal sealed class Localizer : ILocalizer
{
    private readonly object _lock = new();
    private ILocalizationSource _source;

    /// <summary>
    /// The catalog starts empty, so Find returns null until a cache load or fetch succeeds.
    /// </summary>
    private LocalizationCatalog _catalog = new();

    public Localizer(ILocalizationSource source)
    {
        _source = source;
    }

    public static string CachePath => _store.FilePath;

    public int Count
    {
        get
        {
            lock (_lock)
            {
                return _catalog.Count;
            }
        }
    }

    public string? Find(string key, string language)
    {
        if (string.IsNullOrWhiteSpace(key))
        {
            return null;
        }

        lock (_lock)
        {
            return _catalog.Find(key, language);
        }
    }

    public void LoadCache()
    {
        StoredValue<LocalizationCatalog> stored = _store.Read();
        LocalizationCatalog? cached = stored.Value;
        if (cached == null)
        {
            // Only a missing cache file is logged here; any other failed read returns quietly and
            // keeps the current catalog.
            if (stored.Outcome == ReadOutcome.Missing)
            {
                Log.Info("No localization cache yet - notifications stay silent until the first fetch.");
            }

            return;
        }

        lock (_lock)
        {
            _catalog = cached;
        }

        Log.Info($"Localization cache loaded: {cached.Count} keys, fetched {cached.FetchedUtc:u}.");
    }

    public async Task<LocalizationResult> RefreshAsync(CancellationToken cancellation = default)
    {
        try
        {
            LocalizationCatalog? fetched = await _source.FetchAsync(cancellation);
            // An empty catalog counts as unusable, so a sheet that yields no keys never wipes the
            // loaded strings.
            if (fetched == null || fetched.Count == 0)
            {
                Log.Warn($"Localization source '{_source.Name}' returned nothing usable - keeping the cache.");
                return LocalizationResult.Unavailable;
            }

            lock (_lock)
            {
                // Matching hashes mean identical content, so neither the catalog swap nor the disk
                // write happens.
                if (_catalog.Hash == fetched.Hash)
                {
                    Log.Info($"Localization already current: {fetched.Count} keys.");
                    return LocalizationResult.Unchanged;
                }

                _catalog = fetched;
            }

            // The disk write runs after the lock is released, so lookups are not held up by file
            // I/O.
            SaveCache(fetched);
            Log.Info($"Localization updated from '{_source.Name}': {fetched.Count} keys.");
            return LocalizationResult.Updated;
        }
        catch (LocalizationThrottledException)
        {
            // Throttling is reported as its own result; the source has already logged it.
            return LocalizationResult.Throttled;
        }
        catch (Exception exception)
        {
            // Any other exception, including cancellation or timeout, leaves the catalog
            // untouched.
            Log.Warn($"Could not refresh localization: {exception.Message}");
            return LocalizationResult.Unavailable;
        }
    }

    private static readonly JsonStore<LocalizationCatalog> _store =
        new("localization.json", "localization cache");

    private static void SaveCache(LocalizationCatalog catalog)
    {
        _store.Write(catalog);
    }
}
