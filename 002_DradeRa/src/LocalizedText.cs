/*
 * Sets a legacy UI Text from a single localization key, optionally uppercased, once
 * LocalizationManager exists and is ready; it runs on each enable and whenever ChangeLanguage
 * calls ReloadText.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class LocalizedText : MonoBehaviour
{
    public string key;
    public bool toUpper;

    private void OnEnable() => StartCoroutine(OnEnableCoroutine());
    private IEnumerator OnEnableCoroutine()
    {
        while (LocalizationManager.instance == null || !LocalizationManager.instance.GetIsReady())
        {
            yield return null;
        }

        string value = LocalizationManager.instance.GetLocalizedValue(key);
        if (toUpper)
            value = value.ToUpper();

        gameObject.GetComponent<Text>().text = value;
    }

    public void ReloadText() => StartCoroutine(OnEnableCoroutine());
}
