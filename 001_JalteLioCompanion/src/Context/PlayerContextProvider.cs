using System.Collections.Generic;

namespace JalteLio.Companion.Context;

/// <summary>
/// Reads who the player is from PlayerPrefs: language, whether they have played at all, and what they last
/// trained - including its name in the current language, which the message text can interpolate.
/// </summary>
internal sealed class PlayerContextProvider : IContextProvider
{
    private PlayerPrefsReader _prefs;

    private TrainingCatalog _catalog;

    public PlayerContextProvider(PlayerPrefsReader prefs, TrainingCatalog catalog)
    {
        _prefs = prefs;
        _catalog = catalog;
    }

    public string Name => "player";

    public void Contribute(IDictionary<string, object?> values)
    {
        values["player.hasPlayed"] = _prefs.HasAnyPrefs;

        // Without a stored suffix the language defaults to "en", the catalog fallback.
        string language = _prefs.GetString("languageSufix", null) ?? "en";
        values["player.language"] = language;
        values["player.rememberMe"] = _prefs.GetBool("remember", false);

        int? lastTraining = _prefs.GetInt("LastSelectedTraining");
        // The training keys are only added when the pref exists, so Has can tell a player with no
        // training apart.
        if (lastTraining != null)
        {
            values["player.lastTrainingKey"] = _catalog.GetKey(lastTraining.Value);
            values["player.lastTraining"] = _catalog.GetDisplayName(lastTraining.Value, language);
        }
    }
}
