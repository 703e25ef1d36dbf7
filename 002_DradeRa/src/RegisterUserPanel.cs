/*
 * Validates new-account input on the register panel and hands a valid email and password to
 * LoginHandler to create the user. Checks run in a fixed order and stop at the first failure. Each
 * failure produces a LoginOperationResult whose localized text is shown under the fields, and the
 * related fields are tinted red. As the panel's ILoginErrorHandler it also displays errors routed
 * from LoginPanelsController, and every show or hide of the error text forces a layout rebuild.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RegisterUserPanel : MonoBehaviour, ILoginErrorHandler
{
    [SerializeField]
    [Header("Input Fields")]
    private TMP_InputField _emailField;

    [SerializeField]
    private TMP_InputField _passwordField;

    [Header("Consent")]
    [Tooltip("Required. The user must accept the Terms & Conditions to create an account.")]
    [SerializeField] private Toggle _termsToggle;

    [SerializeField]
    [Tooltip("Optional. Whether the user opts in to promotional emails (saved to UserData.promotionOptIn).")]
    private Toggle _promotionToggle;

    [SerializeField]
    [Header("Buttons")]
    private Button _submitButton;

    [SerializeField]
    private Button _googleSignInButton;

    [SerializeField]
    [Header("UI")]
    private TMP_Text _errorText;

    [SerializeField]
    private RectTransform _inputBoxLayout;

    /// <summary>
    /// The Google listener is added only when the optional button is assigned.
    /// </summary>
    private void Start()
    {
        if (_googleSignInButton)
        {
            _googleSignInButton.onClick.AddListener(OnSignInWithGoogle);
        }
        
        // Forzar el recálculo del layout para asegurar que el texto de error se posiciona correctamente
        LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
    }

    /// <summary>
    /// Each time the panel is shown, old errors are cleared and the email field is filled with the
    /// email LoginHandler holds and given focus.
    /// </summary>
    private void OnEnable()
    {
        HideError();
        _emailField.text = LoginHandler.GetCurrentLoginEmail();
        _emailField.ActivateInputField();
    }

    /// <summary>
    /// Return is polled every frame while the panel is active, so Enter submits the form just as
    /// the submit button would.
    /// </summary>
    private void Update()
    {
        // Handle Enter key press to trigger create account
        if (Input.GetKeyDown(KeyCode.Return))
        {
            OnCreateAccount();
        }
    }

    public void OnCreateAccount()
    {
        // Hide previous error
        HideError();

        // Trim email to avoid whitespace issues
        string email = _emailField.text?.Trim();   
        // The password is kept exactly as typed, unlike the trimmed email.
        string password = _passwordField.text;
        
        // Each flag is true when its field has text, so the checks below that compare with false
        // catch empty fields. Example: an email of "  " trims to "" while the password "abc" is
        // set, so only the email-empty branch fires.
        bool isEmailEmpty = !string.IsNullOrEmpty(email);
        bool isPasswordEmpty = !string.IsNullOrEmpty(password);

        // Check for empty email and password, return
        if (isEmailEmpty == false && isPasswordEmpty == false)
        {
            ShowError(new LoginOperationResult(LoginOperationResult.OperationResult.Error_EmailAndPasswordEmpty,
                "Email and password are empty."));
            return;
        }

        if (isEmailEmpty == false)
        {
            ShowError(new LoginOperationResult(LoginOperationResult.OperationResult.Error_EmailEmpty,
                "Email is empty."));
            return;
        }

        if (isPasswordEmpty == false)
        {
            ShowError(new LoginOperationResult(LoginOperationResult.OperationResult.Error_PasswordEmpty,
                "Password is empty."));
            return;
        }
        
        // Check for valid email and strong password
        if (!EasingUtil.IsValidEmail(email))
        {
            ShowError(new LoginOperationResult(LoginOperationResult.OperationResult.Error_EmailFormat,
                "Wrong email format."));
            return;
        }

        if (!EasingUtil.IsStrongPassword(password))
        {
            ShowError(new LoginOperationResult(LoginOperationResult.OperationResult.Error_PasswordNotSafe,
                "Password is not strong enough."));
            return;
        }

        // Terms come last, so an unchecked box is reported only once email and password both pass.
        if (!_termsToggle.isOn)
        {
            ShowError(new LoginOperationResult(LoginOperationResult.OperationResult.Error_TermsNotAccepted,
                "Terms and conditions not accepted."));
            return;
        }

        // Persist optional promotional opt-in; applied to UserData by LoginHandler after user creation.
        LoginHandler.PromotionOptIn = _promotionToggle != null && _promotionToggle.isOn;

        // Create user
        LoginHandler.CreateUserWithEmailAndPassword(email, password);
    }
    
    /// <summary>
    /// Google sign-in skips all field validation, including the terms check.
    /// </summary>
    public void OnSignInWithGoogle()
    {
        HideError();
        LoginHandler.SignInWithGoogle();
    }

    /// <summary>
    /// Removes every visual sign of an error: the text is hidden and emptied, and both fields go
    /// back to white.
    /// </summary>
    private void HideError()
    {
        _errorText.gameObject.SetActive(false);
        _errorText.text = "";
        _emailField.image.color = Color.white;
        _passwordField.image.color = Color.white;
        RebuildLayout();
    }

    /// <summary>
    /// Shows an error message on a specific input field in the login panel.
    /// </summary>
    public void ShowError(LoginOperationResult error)
    {
        // The text comes from the result's localization, so local validation errors and errors
        // routed from LoginPanelsController look the same; field tinting depends only on the
        // result code.
        Debug.LogError($">>> Showing error in Register Panel. Error type: {error.result}");
        
        _errorText.gameObject.SetActive(true);
        _errorText.text = error.GetLocalizedErrorMessageBasedOnResult();
        
        HighlightFieldsForError(error.result);
        RebuildLayout();
    }

    /// <summary>
    /// Tints fields red by result code: both fields for wrong credentials or both empty, email
    /// alone for email errors, password alone for password errors. Any other code, such as
    /// Error_TermsNotAccepted, changes no field colour.
    /// </summary>
    private void HighlightFieldsForError(LoginOperationResult.OperationResult result)
    {
        bool highlightEmail = false;
        bool highlightPassword = false;

        switch (result)
        {
            case LoginOperationResult.OperationResult.Error_Credentials:
            case LoginOperationResult.OperationResult.Error_EmailAndPasswordEmpty:
                highlightEmail = true;
                highlightPassword = true;
                break;
            
            case LoginOperationResult.OperationResult.Error_EmailAlreadyInUse:
            case LoginOperationResult.OperationResult.Error_EmailEmpty:
            case LoginOperationResult.OperationResult.Error_EmailFormat:
                highlightEmail = true;
                break;
            
            case LoginOperationResult.OperationResult.Error_PasswordEmpty:
            case LoginOperationResult.OperationResult.Error_PasswordNotSafe:
                highlightPassword = true;
                break;
        }

        if (highlightEmail)
            _emailField.image.color = Color.red;
        
        if (highlightPassword)
            _passwordField.image.color = Color.red;
    }

    /// <summary>
    /// Rebuilds the optional inner input layout and then the whole panel, so showing or hiding the
    /// error text moves the fields right away.
    /// </summary>
    private void RebuildLayout()
    {
        if (_inputBoxLayout != null)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(_inputBoxLayout);
        }
        
        LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
    }
    
    public void OpenTermsAndConditionsURL()
    {
        // Opens the URL returned by SoftwareURLs with the platform's default handler.
        Application.OpenURL(SoftwareURLs.GetTermsAndConditionsURL());
    }
}
