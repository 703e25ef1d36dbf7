/*
 * Popup that collects an email for a password reset. It validates the address with EasingUtil and
 * hands it to a caller-supplied callback, which can then switch the popup to its end box.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class LoginForgotPasswordPopUp : PopupParent
{
    //Inputs
    public TMP_InputField emailForgotPassword;

    //Boxes
    public GameObject emailBox;
    public GameObject endBox;

    //Errors
    public GameObject errorEmailForgotPassword;

    private UnityAction<string, LoginForgotPasswordPopUp> _action;

    public void Initialize(string email, UnityAction<string, LoginForgotPasswordPopUp> action) {
        errorEmailForgotPassword.SetActive(false);

        // The field is only prefilled when the given address already passes validation.
        if (EasingUtil.IsValidEmail(email)) {
            emailForgotPassword.text = email;
        }

        if (action == null) {
            Debug.LogError(">>> LoginForgotPasswordPopUp: no action.");
            // A null action logs an error and keeps any callback set earlier.
            return;
        }

        _action = action;
    }
    
    public void SendResetPasswordEmail() {
        string email = emailForgotPassword.text;
        if (!EasingUtil.IsValidEmail(email)) {
            errorEmailForgotPassword.SetActive(true);
            return;
        }
        
        errorEmailForgotPassword.SetActive(false);
        // Passes the popup itself along, so the callback can call DisplayEndBox once the request
        // is sent.
        _action?.Invoke(email, this);
    }

    public void DisplayEndBox() {
        emailBox.SetActive(false);
        endBox.SetActive(true);
    }
}
