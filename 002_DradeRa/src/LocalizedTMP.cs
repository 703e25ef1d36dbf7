/*
 * Fills a TextMeshPro label from one or more localization keys, waiting frame by frame until
 * LocalizationManager exists and is ready. It reloads on enable, on SetKey and when ChangeLanguage
 * calls ReloadText. After setting the text it rebuilds the parent's layout if a ContentSizeFitter
 * sits on this object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;


[RequireComponent(typeof(TextMeshProUGUI))]
public class LocalizedTMP : MonoBehaviour
{
    [TextArea, Tooltip("Can add multiple keys with '+', or with '&' to join them without a space.\nUse '#' after a '+' or '&' to not localize the string")] public string key;
    public bool toUpper;

    private ContentSizeFitter _contentSizeFitter;

    private void Awake()
    {
        _contentSizeFitter = GetComponent<ContentSizeFitter>();
    }

    private void OnEnable() => StartCoroutine(ReloadTextCoroutine());
    private IEnumerator ReloadTextCoroutine()
    {
        while (LocalizationManager.instance == null || !LocalizationManager.instance.GetIsReady())
        {
            yield return null;
        }

        GetComponent<TextMeshProUGUI>().text = GetText();

        if (_contentSizeFitter)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform.parent.transform as RectTransform);
        }
    }

    public string GetText()
    {
        string text = "";
        if (string.IsNullOrEmpty(key))
        {
            return string.Empty;
        }

        // Spaces are stripped first, so # literals cannot hold spaces. For example, A+B&#: gives
        // value(A), a space, value(B), then a colon.
        string[] keys = key.Replace(" ", "").Split("+");

        for (int i = 0; i < keys.Length; i++)
        {
            if (i > 0)
                text += " ";

            string[] subKeys = keys[i].Split("&");

            foreach (string subKey in subKeys)
            {
                if (subKey[0] == '#')
                    text += subKey.Substring(1);
                else
                    text += LocalizationManager.instance.GetLocalizedValue(subKey);
            }
        }
        if (toUpper)
            text = text.ToUpper();
        return text;
    }

    public void ReloadText()
    {
        // Coroutines cannot start on an inactive object, and OnEnable reloads the text later
        // anyway.
        if (isActiveAndEnabled == false)
            return;

        StartCoroutine(ReloadTextCoroutine());
    }

    public void SetKey(string newKey)
    {
        key = newKey;
        // When the manager is ready the text is set at once, without the layout rebuild; otherwise
        // the coroutine waits.
        if(LocalizationManager.instance != null && LocalizationManager.instance.GetIsReady())
        {
            GetComponent<TextMeshProUGUI>().text = GetText();
        }
        else
        {
            ReloadText();
        }
    }
}
