/*
 * Runs an email-only login panel whose login button is enabled only while the field holds a valid
 * email. Pressing the button or Return checks whether an account exists for that email. An
 * existing user has the email stored and a login email sent through LoginPanelsController; an
 * unknown email opens the register panel instead. Errors reported through ShowError appear as
 * localized text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SignInEmailPanel : MonoBehaviour, ILoginErrorHandler
{
    [SerializeField] private LoginPanelsController _loginPanelsController;
    [SerializeField] private TMP_InputField _emailInputField;
    [SerializeField] private TMP_Text _errorTMP;
    [SerializeField] private Toggle _rememberMeToggle;
    [SerializeField] private Button _logInButton;
    
    private void Awake()
    {
        _emailInputField.onValueChanged.AddListener(SetLogInButtonInteractable);
        // The listener fires only on later edits, so the button state is set here once for any
        // text already in the field.
        SetLogInButtonInteractable(_emailInputField.text);
    }


    private void OnEnable()
    {
        _rememberMeToggle.SetIsOnWithoutNotify(LoginHandler.RememberUser);
    }

    private void Update()
    {
        // Return is gated by the same interactable state as the button, so it does nothing while
        // the email is invalid.
        if (Input.GetKeyDown(KeyCode.Return) && _logInButton.interactable)
        {
            OnLoginButton();            
        }
    }

    private void SetLogInButtonInteractable(string inputEmail)
    {
        if (string.IsNullOrEmpty(inputEmail))
        {
            _logInButton.interactable = false;
            return;
        }
        // If there are spaces at the start or/and end, remove them
        inputEmail = inputEmail.Trim();
        _logInButton.interactable = EasingUtil.IsValidEmail(inputEmail);
    }

    public async void OnLoginButton()
    {
        _errorTMP.gameObject.SetActive(false);
        var email = _emailInputField.text.Trim();
        
        if (string.IsNullOrEmpty(email))
        {
            Debug.LogError(">>>Not valid email");
            return;
        }

        if (await LoginHandler.UserExists(email))
        {
            LoginHandler.SetCurrentLoginEmail(email);
            await _loginPanelsController.SendUserLoginEmail(email);
        }
        else
        {
            _loginPanelsController.ShowRegisterPanel();
        }
    }


    public void ShowError(LoginOperationResult error)
    {
        Debug.LogError(string.Format(">>> Showing error in Email Login Panel. Error type: {0}", error.result));
        _errorTMP.gameObject.SetActive(true);
        _errorTMP.text = error.GetLocalizedErrorMessageBasedOnResult();
        // The layout rebuild runs 0.1 seconds later through Invoke, which looks up the method by
        // its string name, so renaming RebuildLayout stops the rebuild without any compile error.
        Invoke("RebuildLayout", 0.1f);
    }

    private void RebuildLayout()
    {
        LayoutRebuilder.ForceRebuildLayoutImmediate(gameObject.GetComponentInParent<RectTransform>());
    }
}
