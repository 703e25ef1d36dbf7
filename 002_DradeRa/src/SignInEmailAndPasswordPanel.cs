/*
 * Runs a sign-in form that a two-segment selector switches between password login and emailed-link
 * login; the submit button and the Return key both go to the active flow. Valid emails typed into
 * the field are stored in LoginHandler as the current login email, which also prefills the field
 * and the forgot-password popup. Both flows check input locally and report failures through
 * ShowError, which shows a localized message and tints the affected fields red. HideError undoes
 * this at the start of each attempt and on every mode change. The selector subscription lasts from
 * OnEnable to OnDisable.
 */
using Firebase.Auth;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SignInEmailAndPasswordPanel : MonoBehaviour, ILoginErrorHandler
{
    private enum LoginMode { Password, EmailLink }

    [Header("Input Fields")]
    [SerializeField] private TMP_InputField _emailField;
    [SerializeField] private TMP_InputField _passwordField;

    [Header("Mode selector")]
    [SerializeField] private SegmentedSelector _modeSelector;
    // Objects that are visible only in password mode (password field + forgot link, etc.)
    [SerializeField] private GameObject[] _passwordSectionObjects;

    [Header("Buttons")]
    [SerializeField] private Button _submitButton;
    [SerializeField] private LocalizedTMP _submitButtonLabel;
    [SerializeField] private Button _googleSignInButton;

    [Header("UI")]
    [SerializeField] private TMP_Text _errorText;
    [SerializeField] private Toggle _rememberMeToggle;
    [SerializeField] private GameObject _forgotPasswordPopUp;

    private const int MODE_PASSWORD_INDEX = 0;
    private const int MODE_EMAIL_LINK_INDEX = 1;

    private const string SUBMIT_LABEL_PASSWORD = "LOGIN.LOG_IN";
    private const string SUBMIT_LABEL_EMAIL_LINK = "LOGIN.SEND_EMAIL";

    private LoginMode _currentMode = LoginMode.Password;

    private void Awake()
    {
        // Both fields share one listener, which ignores its argument and always re-checks the
        // email, so edits to the password field also store the email.
        _emailField.onValueChanged.AddListener(OnInputFieldsChanged);
        _passwordField.onValueChanged.AddListener(OnInputFieldsChanged);

        if (_googleSignInButton != null)
        {
            _googleSignInButton.onClick.AddListener(OnSignInWithGoogle);
        }
        if (_submitButton != null) _submitButton.onClick.AddListener(OnSubmit);
    }


    private void Start()
    {
        LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
    }

    private void OnEnable()
    {
        _emailField.text = LoginHandler.GetCurrentLoginEmail();
        _emailField.ActivateInputField();
        _rememberMeToggle.SetIsOnWithoutNotify(LoginHandler.RememberUser);
        HideError();

        _modeSelector.SelectionChanged += OnModeChanged;
        // A negative index means nothing is selected yet, and password mode is then used.
        // ApplyMode runs here so that the visible sections and the button label match the selector
        // each time the panel is reopened.
        ApplyMode(_modeSelector.SelectedIndex >= 0
            ? IndexToMode(_modeSelector.SelectedIndex)
            : LoginMode.Password);
    }

    private void OnDisable()
    {
        _modeSelector.SelectionChanged -= OnModeChanged;
    }

    private void Update()
    {
        // Return submits in the current mode whenever this panel is active, wherever the input
        // focus is.
        if (!Input.GetKeyDown(KeyCode.Return)) return;
        OnSubmit();
    }

    private void OnInputFieldsChanged(string a)
    {
        // Only a valid email is stored, so partial typing never replaces the stored email. The
        // untrimmed field text is what gets stored, although validity is checked on the trimmed
        // copy.
        if (IsCurrentEmailValid())
        {
            LoginHandler.SetCurrentLoginEmail(_emailField.text);
        }
    }

    private bool IsCurrentEmailValid()
    {
        var email = _emailField.text?.Trim();
        if (string.IsNullOrEmpty(email)) return false;

        return EasingUtil.IsValidEmail(email);
    }
    private void OnModeChanged(int index) => ApplyMode(IndexToMode(index));

    /// <summary>
    /// Any index other than the email-link index, including out-of-range values, maps to password
    /// mode.
    /// </summary>
    private static LoginMode IndexToMode(int index)
        => index == MODE_EMAIL_LINK_INDEX ? LoginMode.EmailLink : LoginMode.Password;


    private void ApplyMode(LoginMode mode)
    {
        _currentMode = mode;

        bool passwordMode = mode == LoginMode.Password;
        if (_passwordSectionObjects != null)
        {
            // Null entries in the array are skipped; each remaining object is shown only in
            // password mode.
            foreach (var o in _passwordSectionObjects)
                if (o != null) o.SetActive(passwordMode);
        }

        _submitButtonLabel?.SetKey(passwordMode ? SUBMIT_LABEL_PASSWORD : SUBMIT_LABEL_EMAIL_LINK);

        // Clear any error message from the previous mode.
        HideError();

        LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
    }

    public void OnSubmit()
    {
        if (_currentMode == LoginMode.Password) OnSignInWithPassword();
        else OnSignInWithEmailLink();
    }

    
    public void OnSignInWithPassword()
    {
        HideError();

        var email = _emailField.text?.Trim();
        var password = _passwordField.text;
        bool emailFilled = !string.IsNullOrEmpty(email);
        bool passwordFilled = !string.IsNullOrEmpty(password);

        // The checks run in a fixed order: both fields empty, then email empty, then password
        // empty, then email format. For example, "a@" with an empty password reports an empty
        // password, not a bad format.
        if (!emailFilled && !passwordFilled)
        {
            ShowError(new LoginOperationResult(LoginOperationResult.OperationResult.Error_EmailAndPasswordEmpty,
                "Email and password are empty."));
            return;
        }
        if (!emailFilled)
        {
            ShowError(new LoginOperationResult(LoginOperationResult.OperationResult.Error_EmailEmpty,
                "Email is empty."));
            return;
        }
        // When this public method is called in email-link mode, an empty password passes this
        // check and goes on to format validation and sign-in.
        if (!passwordFilled && _currentMode == LoginMode.Password)
        {
            ShowError(new LoginOperationResult(LoginOperationResult.OperationResult.Error_PasswordEmpty,
                "Password is empty."));
            return;
        }
        if (!EasingUtil.IsValidEmail(email))
        {
            ShowError(new LoginOperationResult(LoginOperationResult.OperationResult.Error_EmailFormat,
                "Wrong email format."));
            return;
        }

        LoginHandler.SignInWithEmailAndPassword(email, password);
    }

    public void OnSignInWithGoogle()
    {
        HideError();
        LoginHandler.SignInWithGoogle();
    }
    /// <summary>
    /// This is async void, so the caller does not wait. It awaits the account lookup and then asks
    /// the LoginPanelsController singleton to send the link; an unknown email shows
    /// Error_UserNotExists.
    /// </summary>
    public async void OnSignInWithEmailLink()
    {
        HideError();
        var email = _emailField.text?.Trim();

        if (string.IsNullOrEmpty(email))
        {
            ShowError(new LoginOperationResult(LoginOperationResult.OperationResult.Error_EmailEmpty,
                "Email is empty."));
            return;
        }
        if (!EasingUtil.IsValidEmail(email))
        {
            ShowError(new LoginOperationResult(LoginOperationResult.OperationResult.Error_EmailFormat,
                "Wrong email format."));
            return;
        }


        if (await LoginHandler.UserExists(email))
        {
            // The email is stored as the current login email only after the account is confirmed,
            // and before the send starts.
            LoginHandler.SetCurrentLoginEmail(email);
            await LoginPanelsController.Instance.SendUserLoginEmail(email);
        }
        else
        {
            ShowError(new LoginOperationResult(LoginOperationResult.OperationResult.Error_UserNotExists,
                "User doesn't exist"));
        }
    }

    public void OpenForgotPasswordPopup()
    {
        var popupGO = PopupsManager.instance.OpenPopUp(_forgotPasswordPopUp);
        var popup = popupGO.GetComponent<LoginForgotPasswordPopUp>();
        // The popup is prefilled with the current login email and receives SendResetPasswordEmail
        // as the callback that gets the entered email and the popup itself.
        popup.Initialize(LoginHandler.GetCurrentLoginEmail(), SendResetPasswordEmail);
    }

    private async void SendResetPasswordEmail(string email, LoginForgotPasswordPopUp popup)
    {
        // The LoginTask is disposed when the block exits, whether the reset request succeeds or
        // throws.
        using (new LoginTask())
        {
            try
            {
                // Send the password reset email
                await FirebaseAuth.DefaultInstance.SendPasswordResetEmailAsync(email);
                Debug.Log("Password reset email sent successfully.");
                // The end box appears only on success; a failure is only logged and the popup
                // stays as it was.
                popup.DisplayEndBox();
            }
            catch (System.Exception e)
            {
                Debug.LogError($">>>Error sending password reset email: {e.Message}");
            }
        }
    }

    private void HideError()
    {
        _errorText.gameObject.SetActive(false);
        _emailField.image.color = Color.white;
        _passwordField.image.color = Color.white;
        LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
    }

    public void ShowError(LoginOperationResult error)
    {
        Debug.LogError(string.Format(">>> Showing error in SignIn Panel. Error type: {0}", error.result));

        _errorText.gameObject.SetActive(true);
        _errorText.text = error.GetLocalizedErrorMessageBasedOnResult();
        HighlightFieldsForError(error.result);
        LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
    }

    private void HighlightFieldsForError(LoginOperationResult.OperationResult result)
    {
        bool highlightEmail = false;
        bool highlightPassword = false;

        // Results not listed here, such as Error_UserNotExists or Error_TooManyRequests, show
        // their text without tinting any field.
        switch (result)
        {
            case LoginOperationResult.OperationResult.Error_Credentials:
            case LoginOperationResult.OperationResult.Error_EmailAndPasswordEmpty:
                highlightEmail = true;
                highlightPassword = true;
                break;
            case LoginOperationResult.OperationResult.Error_EmailEmpty:
            case LoginOperationResult.OperationResult.Error_EmailFormat:
                highlightEmail = true;
                break;
            case LoginOperationResult.OperationResult.Error_PasswordEmpty:
                highlightPassword = true;
                break;
        }

        if (highlightEmail) _emailField.image.color = Color.red;
        if (highlightPassword) _passwordField.image.color = Color.red;
    }
    
}
