/*
 * Loads per-language key/value tables from JSON text assets under Resources and serves translated
 * strings to the UI. The constructor sets the static instance and lists the language files
 * present. It then picks a language from PlayerPrefs or, on first run, from the system language,
 * loads it, and only then marks itself ready; LocalizedText and LocalizedTMP poll for that before
 * reading. ChangeLanguage swaps the table, stores the choice, hands the table to the dialog pools,
 * reloads active localized labels and raises OnChangeLanguage. GetLocalizedValue falls back to the
 * dialog pools, then to the key itself, and expands %KeyAction% tags into the current key
 * bindings.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class LocalizationManager
{
    /// <summary>
    /// Suffix of the fallback language, and also the name of its translation file, which
    /// GetLocalizationFileData loads when the requested one is absent.
    /// </summary>
    public const string DEFAULT_LANGUAGE_SUFIX = "en";
    /// <summary>
    /// Resources-relative folder in which each TextAsset is one language named by its suffix, e.g.
    /// Localization/Translations/en.
    /// </summary>
    private const string TRANSLATIONS_PATH = "Localization/Translations/";
    /// <summary>
    /// Languages shown with a decimal point; FormatPrice uses a comma for every other suffix.
    /// </summary>
    private static readonly HashSet<string> DECIMAL_POINT_LANGUAGES = new()
    {
        DEFAULT_LANGUAGE_SUFIX,
        "kr",
        "ch"
    };

    /// <summary>
    /// Set by the constructor, so the most recently built manager is the one the localized
    /// components and GetAvailableLanguagesLocalized read.
    /// </summary>
    public static LocalizationManager instance;
    /// <summary>
    /// Raised last in ChangeLanguage, after the table is replaced and the active labels have been
    /// asked to reload.
    /// </summary>
    public Delegates.VoidVoidDelegate OnChangeLanguage = null;

    /// <summary>
    /// Null until the constructor's first ChangeLanguage call, and replaced as a whole on each
    /// language change.
    /// </summary>
    Dictionary<string, string> _localizedData;
    /// <summary>
    /// Filled from the file names in TRANSLATIONS_PATH; its order defines the indices used by
    /// ChangeLanguage(int) and GetCurrentLanguageIndex.
    /// </summary>
    List<string> _availableLanguagesSufixes = new();
    string _currentLanguageSufix = DEFAULT_LANGUAGE_SUFIX;

    /// <summary>
    /// False while the constructor runs; the components wait for true before calling
    /// GetLocalizedValue.
    /// </summary>
    bool _isReady = false;

    /// <summary>
    /// Keys GetLocalizedValue could not resolve, each held once.
    /// </summary>
    HashSet<string> _missingKeys = new();

    public List<string> GetMissingKeys()
    {
        // Returns a new list, so callers can change it without touching the set.
        return _missingKeys.ToList();
    }

    public LocalizationManager()
    {
        // Set first, so any code reached during the load below that reads instance finds this
        // object.
        instance = this;
        _isReady = false;
        // Must run before GetSystemLanguage, which checks the detected suffix against this list.
        LoadAvailableLanguages();

        // An empty or absent preference marks the first run: the system language is stored, or en
        // when no file for it exists.
        if (string.IsNullOrEmpty(PlayerPrefs.GetString("languageSufix", "")))
        {
            PlayerPrefs.SetString("languageSufix", GetSystemLanguage());
        }
        // The stored suffix may name a language with no file; GetLocalizationFileData then
        // switches to the default.
        ChangeLanguage(PlayerPrefs.GetString("languageSufix", DEFAULT_LANGUAGE_SUFIX));
        _isReady = true;
    }

    /// <summary>
    /// Change the current language.
    /// </summary>
    /// <param name="languageIndex">Index of the language. See LocalizationManager.instance.GetAvailableLanguages() or LocalizationManager.instance.GetAvailableLanguagesLocalized()</param>
    public void ChangeLanguage(int languageIndex)
    {
        // Valid indices run from 0 to Count - 1; with three language files, index 3 is rejected
        // and nothing changes.
        if (languageIndex < 0 || languageIndex >= _availableLanguagesSufixes.Count)
        {
            Debug.LogError($">>> Language index isn't valid. Available languages: {_availableLanguagesSufixes}. Selected index: {languageIndex}");
            return;
        }

        string langSelected = _availableLanguagesSufixes[languageIndex];
        Debug.Log($">>> Selected language: {langSelected}");
        ChangeLanguage(langSelected);
    }

    /// <summary>
    /// Cambia el idioma y, si el jugador está logueado, lo guarda en su perfil.
    /// </summary>
    /// <param name="languageSufix">Sufijo de localización del idioma a activar ("es", "en", "kr"...)</param>
    public void ChangeLanguage(string languageSufix)
    {
        Debug.Log($">>> Loading language: {languageSufix}...");

        // Stored before loading, so PlayerPrefs and the profile receive the requested suffix even
        // when GetLocalizationFileData falls back to the default.
        _currentLanguageSufix = languageSufix;
        PlayerPrefs.SetString("languageSufix", languageSufix);

        // The profile is only written once user data is loaded.
        if (PlayerDB.userData != null)
        {
            PlayerDB.UpdateUserDataField("language", languageSufix);
        }

        _localizedData = new Dictionary<string, string>();
        string dataAsJson = GetLocalizationFileData();
        // The whole file is one JSON object of key to text; entries from the previous language are
        // discarded, not merged.
        _localizedData = JsonConvert.DeserializeObject<Dictionary<string, string>>(dataAsJson);

        Debug.Log($">>> Data loaded {_currentLanguageSufix.ToUpper()}, dictionary contains: {_localizedData.Count} entries");

        // Done before labels reload, since their GetLocalizedValue calls may read the pools.
        DialogPoolsManager.LoadDialogPools(_localizedData);

        // Inactive or disabled labels are skipped here; they reload themselves in OnEnable.
        foreach (LocalizedText t in UnityEngine.Object.FindObjectsOfType<LocalizedText>())
        {
            if (t.isActiveAndEnabled)
            {
                t.ReloadText();
            }
        }

        foreach (LocalizedTMP t in UnityEngine.Object.FindObjectsOfType<LocalizedTMP>())
        {
            if (t.isActiveAndEnabled)
            {
                t.ReloadText();
            }
        }

        OnChangeLanguage?.Invoke();
    }

    void LoadAvailableLanguages()
    {
        // Every TextAsset in the folder counts as a language, and its file name without extension
        // becomes the suffix.
        _availableLanguagesSufixes = Resources.LoadAll<TextAsset>(TRANSLATIONS_PATH)
            .Select(file => Path.GetFileNameWithoutExtension(file.name))
            .ToList();

        Debug.Log($">>>{nameof(LocalizationManager)}: Loaded {_availableLanguagesSufixes.Count} available languages.");
    }

    /// <summary>
    /// Returns a List in where each sufix language value has been replaced by its equivalent key value in the current localization
    /// E.g: returns ["Inglés", "Español", "Coreano"] but with "Español" and "Coreano" in the current language
    /// </summary>
    public List<string> GetAvailableLanguagesLocalized()
    {
        // Same order as _availableLanguagesSufixes, so an index here can go to
        // ChangeLanguage(int); each name comes from a LANGUAGE_<suffix> key, e.g. LANGUAGE_es.
        List<string> localizedLanguagesSufixes = new();
        foreach (string av in _availableLanguagesSufixes)
        {
            localizedLanguagesSufixes.Add(instance.GetLocalizedValue($"LANGUAGE_{av}"));
        }
        return localizedLanguagesSufixes;
    }

    public List<string> GetAvailableLanguages()
    {
        // Returns the live list, not a copy.
        return _availableLanguagesSufixes;
    }

    /// <summary>
    /// Returns wheter the Language Manager is ready to get the localized values or not.
    /// </summary>
    /// <returns>The value of <c>_isReady</c> variable.</returns>
    public bool GetIsReady()
    {
        return _isReady;
    }

    public string GetCurrentLanguageLocalizationSufix()
    {
        return _currentLanguageSufix;
    }

    /// <summary>
    /// Gets the index of the current language preferences in the LocalizationManager.instance.GetAvailableLanguages() or LocalizationManager.instance.GetAvailableLanguagesLocalized()
    /// </summary>
    public int GetCurrentLanguageIndex()
    {
        // Returns -1 when the current suffix is not among the loaded files.
        return _availableLanguagesSufixes.IndexOf(_currentLanguageSufix);
    }

    string GetLocalizationFileData()
    {
        // Suffix es gives Localization/Translations/es; Resources.Load takes the path without
        // extension.
        string filePath = $"{TRANSLATIONS_PATH}{_currentLanguageSufix}";
        TextAsset file = Resources.Load<TextAsset>(filePath);

        // When the file is missing, the default language is loaded instead and becomes current.
        if (file == null)
        {
            Debug.LogError($">>> Cannot find currentLanguageSufix: {_currentLanguageSufix}. Loading Default Language: {DEFAULT_LANGUAGE_SUFIX}");
            _currentLanguageSufix = DEFAULT_LANGUAGE_SUFIX;
            filePath = $"{TRANSLATIONS_PATH}{_currentLanguageSufix}";
            file = Resources.Load<TextAsset>(filePath);
        }

        return file.text;
    }

    public bool LocalizedValueExists(string key)
    {
        // Checks only the language table, not the dialog pools that GetLocalizedValue also
        // searches.
        return _localizedData.ContainsKey(key);
    }

    public string GetLocalizedValue(string key)
    {
        string value = "";
        // Looks in the language table first, then in the dialog pools; tag replacement only runs
        // on text that was found.
        if (_localizedData.TryGetValue(key, out value) || DialogPoolsManager.TryGetLocalizedTextFromPool(key, out value))
        {
            //Replace Special Tags
            ReplaceLocalizedTags(ref value);
        }
        else
        {
            Debug.LogWarning($">>> Cannot find localization KEY VALUE: {key}");
            if (!_missingKeys.Contains(key))
                _missingKeys.Add(key);
            // A missing key resolves to itself, so the label shows the raw key instead of blank
            // text.
            value = key;
        }

        return value;
    }

    /// <summary>
    /// Formats a price depending on the language formatting used for decimal values (e.g. $1.75 vs 1,75€) and returns it as a string.
    /// </summary>
    public string FormatPrice(float price)
    {
        // Always two decimals with a point first, e.g. 1.75f gives 1.75; a suffix outside
        // DECIMAL_POINT_LANGUAGES, such as es, then gets 1,75.
        string priceFormatted = price.ToString("0.00", CultureInfo.InvariantCulture);
        return DECIMAL_POINT_LANGUAGES.Contains(_currentLanguageSufix) ? priceFormatted : priceFormatted.Replace('.', ',');
    }

    /// <summary>
    /// Special tags can be added to the localization files associated with a certain KeyAction:
    /// - Primary KeyAction binding from input manager: "%KeyAction%" e.g. "%BUTTON1_DEFAULT_1%"
    /// </summary>
    public void ReplaceLocalizedTags(ref string localizationTxt)
    {
        // A tag needs two percent signs, so text with zero or one passes through unchanged.
        int numPlayerNames = Regex.Matches(localizationTxt, "%").Count;
        if (numPlayerNames > 1)
        {
            ReplaceLocalizedKeyCodeTags(ref localizationTxt);
        }
    }

    void ReplaceLocalizedKeyCodeTags(ref string localizationTxt)
    {
        // Tries every KeyAction and replaces all occurrences of %Name% with binding 0; %words%
        // that match no action stay as written.
        foreach (KeyAction action in Enum.GetValues(typeof(KeyAction)))
        {
            string tagName = $"%{action}%";
            if (localizationTxt.Contains(tagName))
            {
                localizationTxt = localizationTxt.Replace($"%{action}%", GetLocalizedActionKeyCodeName(action, 0));
            }
        }
    }

    /// <summary>
    /// Gets the localized name of a certain keyCode action by name. E.g: Q, R, S, Backspace, Space, Down, Shift
    /// bindIndex determines which keyCodeBind (firstKeyCodeBind is the mainBindOption and the "secondKeyCodeBind" its backup) to pick.
    /// Index 0 - firstKeyCodeBind | Index 1 - secondKeyCodeBind
    /// </summary>
    /// <param name="keyAction"></param>
    /// <param name="bindIndex"></param>
    public string GetLocalizedActionKeyCodeName(KeyAction keyAction, int bindIndex)
    {
        string localizedKey = "";

        KeyCast keyCast = InputManager.GetKeyCastByAction(keyAction);
        // Binding 0 picks the first bind and any other index the second; if that bind's main key
        // is None, the other bind is used.
        KeyBind keyBind = bindIndex == 0 ? keyCast.firstKeyBind : keyCast.secondKeyBind;

        if (keyBind.mainKey == KeyCode.None) // Backup para cuando no esta seteada la bind secundaria solo
        {
            keyBind = bindIndex == 0 ? keyCast.secondKeyBind : keyCast.firstKeyBind;
        }

        KeyCode mainKey = keyBind.mainKey;
        localizedKey += GetLocalizedActionCodeName(mainKey);

        // additionalKeys flags modifiers by position: 0 Alt, 1 Ctrl, 2 Shift. A main key Q with
        // flag 1 set gives Q + Ctrl.
        for (int i = 0; i < keyBind.additionalKeys.Length; i++)
        {
            if (keyBind.additionalKeys[i])
            {
                KeyCode keyCode = KeyCode.None;

                switch (i)
                {
                    case 0: keyCode = KeyCode.LeftAlt; break;
                    case 1: keyCode = KeyCode.LeftControl; break;
                    case 2: keyCode = KeyCode.LeftShift; break;
                }

                localizedKey += " + " + GetLocalizedActionCodeName(keyCode);
            }
        }

        return localizedKey;
    }

    // E.g: Q, R, S, Backspace, Space, Down, Shift
    public string GetLocalizedActionCodeName(KeyCode keyCode)
    {
        string localizedKeyName = "";

        string currentLocalizationSufix = GetCurrentLanguageLocalizationSufix();

        // Left and right modifiers share one label; only BackQuote and Equals depend on the
        // current language.
        switch (keyCode)
        {
            case KeyCode.Backslash: localizedKeyName = "\\"; break;
            case KeyCode.Greater: localizedKeyName = ">"; break;
            case KeyCode.Less: localizedKeyName = "<"; break;
            case KeyCode.Quote: localizedKeyName = "´"; break; //Non useful character
            case KeyCode.Semicolon: localizedKeyName = "["; break; //Non useful character
            case KeyCode.LeftAlt:
            case KeyCode.RightAlt:
                localizedKeyName = "Alt";
                break;
            case KeyCode.LeftControl:
            case KeyCode.RightControl:
                localizedKeyName = "Ctrl";
                break;
            case KeyCode.LeftShift:
            case KeyCode.RightShift:
                localizedKeyName = "Shift";
                break;
            case KeyCode.Tab: localizedKeyName = "TAB"; break;
            case KeyCode.BackQuote:
                localizedKeyName = (currentLocalizationSufix == "es") ? "Ñ" : ";";
                break;
            case KeyCode.Equals:
                localizedKeyName = (currentLocalizationSufix == "es") ? "+" : "=";
                break;
            case KeyCode.UpArrow: localizedKeyName = "Up"; break;
            case KeyCode.DownArrow: localizedKeyName = "Down"; break;
            case KeyCode.LeftArrow: localizedKeyName = "Left"; break;
            case KeyCode.RightArrow: localizedKeyName = "Right"; break;
            case KeyCode.Space:
            case KeyCode.CapsLock:
            case KeyCode.Mouse0:
            case KeyCode.Mouse1:
            case KeyCode.Mouse2:
            case KeyCode.Mouse3:
            case KeyCode.Mouse4:
                {
                    // Mouse0 looks up COMMON.KEY_CODE_NAME.MOUSE0; a missing entry leaves the name
                    // empty and only logs a warning.
                    string localizedKeyCodeValue = $"COMMON.KEY_CODE_NAME.{keyCode.ToString().ToUpper()}";
                    if (_localizedData.ContainsKey(localizedKeyCodeValue))
                    {
                        localizedKeyName = _localizedData[localizedKeyCodeValue];
                    }
                    else
                    {
                        Debug.LogWarning($">>> Cannot find localization KEY VALUE tag: {localizedKeyCodeValue}");
                    }
                }
                break;
            case KeyCode.Alpha0:
            case KeyCode.Alpha1:
            case KeyCode.Alpha2:
            case KeyCode.Alpha3:
            case KeyCode.Alpha4:
            case KeyCode.Alpha5:
            case KeyCode.Alpha6:
            case KeyCode.Alpha7:
            case KeyCode.Alpha8:
            case KeyCode.Alpha9:
                {
                    // Alpha7 becomes 7.
                    localizedKeyName = keyCode.ToString().Replace("Alpha", "");
                }
                break;
            default:
                // Any other key uses its enum name, e.g. KeyCode.Q gives Q.
                localizedKeyName = $"{keyCode.ToString()}";
                break;
        }

        return localizedKeyName;
    }

    string GetSystemLanguage()
    {
        Debug.Log($">>>Language detected in system: {Application.systemLanguage}");

        string languageDetected;
        // The three Chinese variants all map to zh; any result is kept only if a file with that
        // suffix exists, otherwise en is used.
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Afrikaans: languageDetected = "af"; break;
            case SystemLanguage.Arabic: languageDetected = "ar"; break;
            case SystemLanguage.Basque: languageDetected = "eu"; break;
            case SystemLanguage.Belarusian: languageDetected = "by"; break;
            case SystemLanguage.Bulgarian: languageDetected = "bg"; break;
            case SystemLanguage.Catalan: languageDetected = "ca"; break;
            case SystemLanguage.ChineseSimplified: languageDetected = "zh"; break;
            case SystemLanguage.ChineseTraditional: languageDetected = "zh"; break;
            case SystemLanguage.Chinese: languageDetected = "zh"; break;
            case SystemLanguage.Czech: languageDetected = "cs"; break;
            case SystemLanguage.Danish: languageDetected = "da"; break;
            case SystemLanguage.Dutch: languageDetected = "nl"; break;
            case SystemLanguage.English: languageDetected = "en"; break;
            case SystemLanguage.Estonian: languageDetected = "et"; break;
            case SystemLanguage.Faroese: languageDetected = "fo"; break;
            case SystemLanguage.Finnish: languageDetected = "fi"; break;
            case SystemLanguage.French: languageDetected = "fr"; break;
            case SystemLanguage.German: languageDetected = "de"; break;
            case SystemLanguage.Greek: languageDetected = "el"; break;
            case SystemLanguage.Hebrew: languageDetected = "iw"; break; //https://developer.android.com/reference/java/util/Locale
            case SystemLanguage.Hungarian: languageDetected = "hu"; break;
            case SystemLanguage.Icelandic: languageDetected = "is"; break;
            case SystemLanguage.Indonesian: languageDetected = "in"; break;
            case SystemLanguage.Italian: languageDetected = "it"; break;
            case SystemLanguage.Japanese: languageDetected = "ja"; break;
            case SystemLanguage.Korean: languageDetected = "kr"; break;
            case SystemLanguage.Latvian: languageDetected = "lv"; break;
            case SystemLanguage.Lithuanian: languageDetected = "lt"; break;
            case SystemLanguage.Norwegian: languageDetected = "no"; break;
            case SystemLanguage.Polish: languageDetected = "pl"; break;
            case SystemLanguage.Portuguese: languageDetected = "pt"; break;
            case SystemLanguage.Romanian: languageDetected = "ro"; break;
            case SystemLanguage.Russian: languageDetected = "ru"; break;
            case SystemLanguage.SerboCroatian: languageDetected = "sh"; break;
            case SystemLanguage.Slovak: languageDetected = "sk"; break;
            case SystemLanguage.Slovenian: languageDetected = "sl"; break;
            case SystemLanguage.Spanish: languageDetected = "es"; break;
            case SystemLanguage.Swedish: languageDetected = "sv"; break;
            case SystemLanguage.Thai: languageDetected = "th"; break;
            case SystemLanguage.Turkish: languageDetected = "tr"; break;
            case SystemLanguage.Ukrainian: languageDetected = "uk"; break;
            case SystemLanguage.Vietnamese: languageDetected = "vi"; break;
            default: languageDetected = DEFAULT_LANGUAGE_SUFIX; break;
        }

        if (!_availableLanguagesSufixes.Contains(languageDetected))
        {
            Debug.LogWarning(">>>Language not yet supported. Setting language to en");
            languageDetected = DEFAULT_LANGUAGE_SUFIX;
        }

        return languageDetected;
    }
}
