/*
 * Checks a bug-report form before closing it. The where and how fields must not be empty. Each
 * empty one shows its error object and swaps its input background to an error sprite, and a filled
 * one gets its normal state back. On success the popup is closed through the shared popup manager
 * and a toast is shown by localization key.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BugReportPopup : PopupParent
{
    [Header("Fields")]
    public TMP_InputField whereBug;
    public TMP_InputField howBug;
    public TMP_InputField stepsBug;

    [Header("Errors")]
    [SerializeField] private Sprite _TMPFieldBackgroundErrorSprite;
    private Sprite _TMPFieldBackgroundSprite;
    public GameObject errorWhereBug;
    public GameObject errorHowBug;

    private void Awake()
    {
        // Keeps the background sprite the how field starts with, so CheckErrors can restore it on
        // both checked fields once they are filled.
        _TMPFieldBackgroundSprite = howBug.image.sprite;
    }

    private bool CheckErrors()
    {
        int errors = 0;
        if (string.IsNullOrEmpty(whereBug.text))
        {
            errors++;
            errorWhereBug.SetActive(true);
            whereBug.image.sprite = _TMPFieldBackgroundErrorSprite;
        }
        else
        {
            errorWhereBug.SetActive(false);
            whereBug.image.sprite = _TMPFieldBackgroundSprite;
        }

        if (string.IsNullOrEmpty(howBug.text))
        {
            errors++;
            errorHowBug.SetActive(true);
            howBug.image.sprite = _TMPFieldBackgroundErrorSprite;
        }
        else
        {
            errorHowBug.SetActive(false);
            howBug.image.sprite = _TMPFieldBackgroundSprite;
        }

        return errors == 0;
    }

    public void OnSend()
    {
        if (!CheckErrors())
        {
            return;
        }

        PopupsManager.instance.Close();
        PopupsManager.instance.OpenToastPopUp("POPUP.SENT_FEEDBACK.EMAIL_SENT");
    }
}
