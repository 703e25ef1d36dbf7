/*
 * Popup whose only content is a single text field, set through Initialize.
 */
using TMPro;
using UnityEngine;

public class ToastPopUp : PopupParent
{
    public TextMeshProUGUI infoText;

    public void Initialize(string text)
    {
        infoText.text = text;
    }
}
