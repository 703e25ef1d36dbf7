using System.Collections.Generic;
using System.Linq;

/// <summary>
/// One video guide or tip: its media and its title and description per language.
/// </summary>
public class TipData
{
    public string id = "";
    public string sectionKey = "";
    public bool enabled;
    public string imageURL = "";
    public string videoURL = "";

    /// <summary>Language suffix → text.</summary>
    public Dictionary<string, string> titles = new Dictionary<string, string>();
    public Dictionary<string, string> descriptions = new Dictionary<string, string>();

    /// <summary>The title in the current language.</summary>
    public string GetTitle() => GetLocalized(titles, null);

    /// <summary>The description in the given language; an empty suffix means the current one.</summary>
    public string GetDescription(string languageSufix) => GetLocalized(descriptions, languageSufix);

    /// <summary>Falls back to English, then to any text there is, then to empty.</summary>
    private static string GetLocalized(Dictionary<string, string> texts, string languageSufix)
    {
        if (string.IsNullOrEmpty(languageSufix))
            languageSufix = LocalizationManager.instance.GetCurrentLanguageLocalizationSufix();

        if (texts.TryGetValue(languageSufix, out string text) || texts.TryGetValue("en", out text))
            return text;
        return texts.Values.FirstOrDefault() ?? "";
    }
}

/// <summary>
/// Reads and writes a TipData as the document "{videoguides}/{section}/Videos/{id}".
/// </summary>
public class TipDataFS
{
    public Dictionary<string, object> Serialize(TipData tipData)
    {
        return new Dictionary<string, object>
        {
            { "enabled", tipData.enabled },
            { "imageURL", tipData.imageURL },
            { "videoURL", tipData.videoURL },
            { "title", tipData.titles.ToDictionary(entry => entry.Key, entry => (object)entry.Value) },
            { "description", tipData.descriptions.ToDictionary(entry => entry.Key, entry => (object)entry.Value) },
        };
    }

    public TipData Deserialize(string id, string sectionKey, Dictionary<string, object> fs)
    {
        return new TipData
        {
            id = id,
            sectionKey = sectionKey,
            enabled = FSConverter.ToBool("enabled", fs, false, false),
            imageURL = FSConverter.ToString("imageURL", fs, "", false),
            videoURL = FSConverter.ToString("videoURL", fs, "", false),
            titles = ToTexts(FSConverter.ToDictionary("title", fs, false)),
            descriptions = ToTexts(FSConverter.ToDictionary("description", fs, false)),
        };
    }

    private static Dictionary<string, string> ToTexts(Dictionary<string, object> fs) =>
        fs.Where(entry => entry.Value != null).ToDictionary(entry => entry.Key, entry => entry.Value.ToString());
}
