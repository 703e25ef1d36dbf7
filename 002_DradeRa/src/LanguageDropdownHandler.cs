/*
 * Fills a TMP_Dropdown with the LocalizationManager's localized language names and passes the
 * user's choice back to it by index. On first enable it waits, in a coroutine that checks once per
 * frame, until the manager exists and reports ready. It then builds the options and selects the
 * current language without firing the change event. _isInitialized stops later enables from
 * rebuilding the options.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(TMP_Dropdown))]
public class LanguageDropdownHandler : MonoBehaviour
{
    TMP_Dropdown _dropdown;
    private bool _isInitialized = false;

    void Awake()
    {
        _dropdown = GetComponent<TMP_Dropdown>();
        // Added in Awake and removed in OnDestroy, so there is one registration however often the
        // object is enabled.
        _dropdown.onValueChanged.AddListener(OnLanguageChanged);
    }

    void OnEnable()
    {
        if (LocalizationManager.instance != null && LocalizationManager.instance.GetIsReady())
        {
            Initialize();
        }
        else
        {
            // Disabling the object stops this coroutine, and the next OnEnable starts a new one.
            StartCoroutine(WaitForLocalizationManager());
        }
    }

    void OnDestroy()
    {
        _dropdown.onValueChanged.RemoveListener(OnLanguageChanged);
    }

    private IEnumerator WaitForLocalizationManager()
    {
        while (LocalizationManager.instance == null || !LocalizationManager.instance.GetIsReady())
        {
            yield return null;
        }
        Initialize();
    }

    private void Initialize()
    {
        if (_isInitialized) return;
        GenerateLanguageDropdownOptions();
        LoadCurrentLanguage();
        _isInitialized = true;
    }

    void GenerateLanguageDropdownOptions()
    {
        _dropdown.options.Clear();

        var localizedLanguageNames = LocalizationManager.instance.GetAvailableLanguagesLocalized();

        // With no names the list stays empty. Initialize still marks itself done, so it never
        // retries.
        if (localizedLanguageNames == null || localizedLanguageNames.Count == 0)
        {
            Debug.LogWarning(">>>LanguageDropdownHandler: No languages found in LocalizationManager.");
            return;
        }
        _dropdown.AddOptions(localizedLanguageNames);
    }

    void LoadCurrentLanguage()
    {
        if (LocalizationManager.instance != null)
        {
            int currentIndex = LocalizationManager.instance.GetCurrentLanguageIndex();
            _dropdown.SetValueWithoutNotify(currentIndex);
            _dropdown.RefreshShownValue();
        }
    }

    void OnLanguageChanged(int index)
    {
        if (LocalizationManager.instance != null)
        {
            LocalizationManager.instance.ChangeLanguage(index);
        }
    }
}
