/*
 * Login popup whose error text starts hidden in Awake and is shown by SetValidationError; nothing
 * here hides it again.
 */
using TMPro;
using UnityEngine;

public class LoginValidationPopUp : PopupParent
{
    public TextMeshProUGUI infoTMP;
    public TextMeshProUGUI infoError;

    private void Awake() {
        infoError.gameObject.SetActive(false);
    }

    public void SetValidationError() {
        infoError.gameObject.SetActive(true);
    }
}
