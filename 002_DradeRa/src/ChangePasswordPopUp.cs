/*
 * Checks a new password locally, then uses Firebase Authentication to reauthenticate the current
 * user with the old password and set the new one. OnChangePassword shows at most one localized
 * error at a time in errorTMP and tints the offending fields red. It starts the async change only
 * when both local checks pass.
 */
using Firebase.Auth;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ChangePasswordPopUp : PopupParent
{
    [Header("Inputs")]
    public TMP_InputField oldPassword;
    public TMP_InputField newPassword;
    public TMP_InputField repeatNewPassword;
    [Header("Error")]
    public TextMeshProUGUI errorTMP;

    void Awake()
    {
        SetTextError();
    }

    public void OnChangePassword()
    {
        int errors = 0;

        SetTextError();

        // Strength is checked first. The match against the repeated field is tested only for a
        // strong password, so a weak one never shows the mismatch message.
        if (EasingUtil.IsStrongPassword(newPassword.text))
        {
            newPassword.image.color = Color.white;
        }
        else
        {
            newPassword.image.color = Color.red;
            SetTextError("LOGIN.ERROR_REGISTER_PASSWORD_NOT_SAFE");
            errors++;
        }

        if (errors == 0)
        {
            if (newPassword.text == repeatNewPassword.text)
            {
                newPassword.image.color = Color.white;
                repeatNewPassword.image.color = Color.white;
            }
            else
            {
                newPassword.image.color = Color.red;
                repeatNewPassword.image.color = Color.red;
                if (errors == 0)
                {
                    SetTextError("LOGIN.ERROR_REGISTER_PASSWORD_NOT_SAME");
                }

                errors++;
            }
        }


        oldPassword.image.color = Color.white;

        if (errors == 0)
        {
            var user = FirebaseAuth.DefaultInstance.CurrentUser;

            // With no signed-in user, nothing happens and no error is shown.
            if (user != null)
            {
                var credential = EmailAuthProvider.GetCredential(user.Email, oldPassword.text);
                ChangePasswordAsync(user, credential);
            }
        }
    }

    private async void ChangePasswordAsync(FirebaseUser user, Credential credential)
    {
        // If either await fails, control goes to the catch and the popup stays open; after a
        // failed reauthentication the update is never attempted.
        try
        {
            // Reauthenticate the user with their old credentials
            await user.ReauthenticateAsync(credential);
            Debug.Log("User reauthenticated successfully.");

            // Update password if reauthentication is successful
            await user.UpdatePasswordAsync(newPassword.text);
            Debug.Log("Password updated successfully.");
            OnClosePopUp();
        }
        catch (System.Exception e)
        {
            Debug.LogError(">>> Error in ChangePasswordAsync: " + e.Message);

            // Only a failure whose message mentions the password marks the old-password field and
            // shows the wrong-password text; any other failure is only logged.
            if (e.Message.Contains("password") || e.Message.Contains("Password"))
            {
                oldPassword.image.color = Color.red;
                SetTextError("POPUP.CHANGE_PASSWORD.WRONG_PASSWORD");
            }
        }        
    }

    void SetTextError(string errorKey = null)
    {
        // Null clears the text; any other value is looked up as a localization key.
        errorTMP.text = errorKey == null ? "" : LocalizationManager.instance.GetLocalizedValue(errorKey);
    }
}
