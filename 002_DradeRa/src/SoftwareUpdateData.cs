/*
 * Holds per-language update notes, each with a title, a description and an image URL. The data
 * converts to and from a Firestore-style dictionary in which each top-level key maps to a nested
 * dictionary holding that language's fields. Lookups match on each entry's own languagePrefix
 * field and fall back to the "en" entry. When neither entry exists they return null, so the title,
 * description and image getters use null-conditional access.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[System.Serializable]
public class SoftwareUpdateData : IFSSerializable
{

    [System.Serializable]
    public class SoftwareUpdateLocalizedData : IFSSerializable
    {

        /// <summary>
        /// SerializeField lets Unity serialize these private fields, so they can also be set in the
        /// Inspector.
        /// </summary>
        [SerializeField]
        private string _languagePrefix = "";

        [SerializeField]
        private string _title = "";

        [SerializeField]
        [Multiline]
        private string _description = "";

        [SerializeField]
        private string _updateImageUrl = "";

        public SoftwareUpdateLocalizedData(Dictionary<string, object> fs)
        {
            Deserialize(fs);
        }
        public void Serialize(Dictionary<string, object> fs)
        {
            // Dictionary.Add throws if fs already contains any of these keys.
            fs.Add("languagePrefix", _languagePrefix);
            fs.Add("title", _title);
            fs.Add("description", _description);
            fs.Add("imageUrl", _updateImageUrl);
        }
        public void Deserialize(Dictionary<string, object> softwareUpdateDataDictionary)
        {
            _languagePrefix = FSConverter.ToString("languagePrefix", softwareUpdateDataDictionary);
            _title = FSConverter.ToString("title", softwareUpdateDataDictionary);
            _description = FSConverter.ToString("description", softwareUpdateDataDictionary);
            _updateImageUrl = FSConverter.ToString("imageUrl", softwareUpdateDataDictionary);
        }

        public string LanguagePrefix => _languagePrefix;
        public string Title => _title;
        public string Description => _description;
        public string UpdateImageUrl => _updateImageUrl;
    }

    [SerializeField]
    private List<SoftwareUpdateLocalizedData> _localizedDatas = new List<SoftwareUpdateLocalizedData>();

    public SoftwareUpdateLocalizedData GetLocalizedData(string languagePrefix)
    {
        // Returns the first entry whose prefix matches, so a duplicate prefix shadows any later
        // entry.
        SoftwareUpdateLocalizedData localizedData = _localizedDatas.FirstOrDefault(x => x.LanguagePrefix == languagePrefix);

        if (localizedData == null)
        {
            // An error is logged even when the "en" fallback then succeeds.
            Debug.LogError(">>>Couldn't find localized Software Update Data for language: " + languagePrefix);
            // Fallback to English if no data is found for the current language
            localizedData = _localizedDatas.FirstOrDefault(x => x.LanguagePrefix == "en");
        }

        return localizedData;
    }
    public string GetUpdateTitle(string languagePrefix) => GetLocalizedData(languagePrefix)?.Title;
    public string GetUpdateDescription(string languagePrefix) => GetLocalizedData(languagePrefix)?.Description;
    public string GetUpdateImageURL(string languagePrefix) => GetLocalizedData(languagePrefix)?.UpdateImageUrl;

    public SoftwareUpdateData() { }

    public SoftwareUpdateData(Dictionary<string, object> fs)
    {
        Deserialize(fs);
    }

    public void Serialize(Dictionary<string, object> fs)
    {
        foreach (SoftwareUpdateLocalizedData localizedData in _localizedDatas)
        {
            Dictionary<string, object> localizedDataDictionary = new Dictionary<string, object>();
            localizedData.Serialize(localizedDataDictionary);
            // The outer key is the entry's LanguagePrefix. Two entries with the same prefix make
            // Add throw.
            fs.Add(localizedData.LanguagePrefix, localizedDataDictionary);
        }
    }
    public void Deserialize(Dictionary<string, object> softwareUpdateDataDictionary)
    {
        // Appends without clearing, so deserializing into a populated instance adds to the
        // existing entries. Every top-level key is treated as a language entry.
        foreach (string langKey in softwareUpdateDataDictionary.Keys)
        {
            // The outer key only selects the nested dictionary. Lookups use the languagePrefix
            // stored inside it.
            SoftwareUpdateLocalizedData localizedData = new SoftwareUpdateLocalizedData(FSConverter.ToDictionary(langKey, softwareUpdateDataDictionary));
            _localizedDatas.Add(localizedData);
        }
    }
}
