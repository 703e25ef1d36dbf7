using System;

namespace JalteLio.Companion.Analytics;

/// <summary>
/// The two ids every analytics event from this tool is keyed on.
///
/// The user id is the player key the game left in PlayerPrefs when there is one, and otherwise an anonymous
/// id generated once and persisted, so that even a first run sends a usable userID.
/// </summary>
internal sealed class AnalyticsIdentity
{
    private const string SOURCE_HANDSHAKE = "handshake";
    private const string SOURCE_UGS = "ugs-analytics";
    private const string SOURCE_ANONYMOUS = "anonymous";

    private static readonly JsonStore<StoredIdentity> _store = new("analytics-id.json", "analytics id");

    private readonly PlayerPrefsReader _prefs;
    private readonly string _anonymousId;
    private string? _lastReportedKey;

    /// <summary>
    /// New per process, so each launch is its own session.
    /// </summary>
    public string SessionId { get; } = Guid.NewGuid().ToString();

    private AnalyticsIdentity(PlayerPrefsReader prefs, string anonymousId)
    {
        _prefs = prefs;
        _anonymousId = anonymousId;
    }

    /// <summary>
    /// Loads the persisted anonymous id, generating and saving one on the very first launch.
    /// </summary>
    public static AnalyticsIdentity Load(PlayerPrefsReader prefs)
    {
        // A blank stored id counts as missing and is replaced.
        string? existing = _store.Read().Value?.UserId;
        if (!string.IsNullOrWhiteSpace(existing))
        {
            return new AnalyticsIdentity(prefs, existing);
        }

        var identity = new AnalyticsIdentity(prefs, Guid.NewGuid().ToString());
        identity.Save();
        Log.Info($"Analytics: new anonymous companion id '{identity._anonymousId}'.");
        return identity;
    }

    /// <summary>
    /// The id the NEXT event will carry: the player key when one is found, otherwise the anonymous id.
    /// </summary>
    public string UserId => Resolve().Item1 ?? _anonymousId;

    /// <summary>True when events are being attributed to a real player account rather than a generated one.</summary>
    public bool IsLinked => Resolve().Item1 != null;

    /// <summary>Which branch <see cref="UserId"/> came from.</summary>
    public string Source => Resolve().Item2;

    /// <summary>
    /// Reads the player key and logs whenever it differs from the one seen last time.
    /// </summary>
    private (string? UserId, string Source) Resolve()
    {
        (string? id, string source) = ReadKeys();
        // The log fires on change only, including the first call, since the last key starts null.
        if (id != _lastReportedKey)
        {
            _lastReportedKey = id;
            string message = source switch
            {
                SOURCE_HANDSHAKE => "Analytics: linked via the player key cached by the app.",
                SOURCE_UGS => "Analytics: linked via 'UnityAnalyticsUserId' - no handshake key here, so this build predates it or never logged in.",
                _ => "Analytics: no player key found in either pref - reporting anonymously."
            };
            Log.Info(message);
        }

        return (id, source);
    }

    /// <summary>
    /// The companion-specific key first, then 'UnityAnalyticsUserId'.
    /// </summary>
    private (string? UserId, string Source) ReadKeys()
    {
        // The order sets precedence: the handshake key wins over the Unity id when both exist.
        string? cached = Read("companionCachedPlayerKey");
        if (cached != null)
        {
            return (cached, SOURCE_HANDSHAKE);
        }

        string? unityId = Read("UnityAnalyticsUserId");
        if (unityId != null)
        {
            return (unityId, SOURCE_UGS);
        }

        return (null, SOURCE_ANONYMOUS);
    }

    /// <summary>Null, empty, and whitespace are all "not linked" - a cleared pref must fall back cleanly.</summary>
    private string? Read(string prefKey)
    {
        string? value = _prefs.GetString(prefKey, null);
        return value == null || string.IsNullOrWhiteSpace(value) ? null : value;
    }

    private void Save()
    {
        var stored = new StoredIdentity { UserId = _anonymousId };
        // A null result from Write means the save failed; the id still works for this run.
        if (_store.Write(stored) == null)
        {
            Log.Warn("The analytics id was not saved - a new one will be made next launch.");
        }
    }

    internal sealed class StoredIdentity
    {
        public string UserId { get; set; } = "";
    }
}
