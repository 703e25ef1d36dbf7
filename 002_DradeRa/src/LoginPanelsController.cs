/*
 * Runs the login screen as one visible panel at a time inside a single canvas group. The canvas
 * starts hidden and becomes visible on the first ShowPanel call. A static Instance gives other
 * login code a single controller, and any duplicate destroys itself. Errors are routed to the
 * active panel through its ILoginErrorHandler. LoginTask switches the canvas between interactive
 * and loading through SetInTask and SetOutOfTask, which forward to the active panel's
 * ILoginVisualLoader.
 */
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoginPanelsController : MonoBehaviour
{
    private const string REGISTER_URL = "https://shop.example/account/register";
    
    #region INSPECTOR FIELDS
    
    [SerializeField] private GameObject _emailPasswordPanel;
    [SerializeField] private GameObject _connectionPanel;
    
    [SerializeField] private GameObject _selectUsernamePanel;
    [SerializeField] private GameObject _registerPanel;
    [SerializeField] private GameObject _launchAppPanel;
    [SerializeField] private GameObject _connectionErrorPanel;
    [SerializeField] private GameObject _googleSignInPanel;
    
    [SerializeField] private CanvasGroup _loginCanvasGroup;
    [SerializeField] private GameObject _referralLinkedBanner;
    
    #endregion
    
    #region PRIVATE FIELDS
    
    /// <summary>
    /// The one panel currently active. ShowPanel deactivates it before activating the next, and
    /// error and loading calls look up components on it.
    /// </summary>
    private GameObject _selectedPanel;
    
    #endregion

    #region PUBLIC FIELDS

    public static LoginPanelsController Instance { get; private set; }

    #endregion
    
    #region UNITY METHODS

    private void Awake()
    {
        // A second controller destroys its own GameObject and returns before touching Instance or
        // the shared login state, so the first controller stays in charge.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        
        Instance = this;
        // Alpha 0 hides the whole login UI until some Show method runs ShowPanel.
        _loginCanvasGroup.alpha = 0;
        
        // We Reset on Awake since OnDisable does not work if game is closed while panels
        // are still showing
        LoginHandler.ResetCurrentLoginEmail();
        // Zeroing the static LoginTask counter means a count left from an earlier session cannot
        // hold off the SetOutOfTask call that restores interaction.
        LoginTask.Reset();
    }

    public void OnEnable()
    {
        // Paired with the unsubscribe in OnDisable. On a language change the canvas layout is
        // rebuilt at once, so the new localized text is laid out again.
        LocalizationManager.instance.OnChangeLanguage += RebuildLayout;
    }

    public void OnDisable()
    {
        LocalizationManager.instance.OnChangeLanguage -= RebuildLayout;
    }

    #endregion

    #region PRIVATE METHODS

    private void RebuildLayout()
    {
        LayoutRebuilder.ForceRebuildLayoutImmediate(_loginCanvasGroup.transform as RectTransform);
    }

    private void ShowLoginProcessCanvas()
    {
        // Make the login process screen visible
        _loginCanvasGroup.alpha = 1;
    }

    public bool IsShown()
    {
        // Approximately avoids an exact float comparison. The canvas counts as shown only at alpha
        // 1, the only non-zero value this class sets.
        return Mathf.Approximately(_loginCanvasGroup.alpha, 1);
    }

    /// <summary>
    /// Panels are exclusive: the previous one is turned off before the new one is turned on. The
    /// new panel is returned so callers can fetch its components, as ShowSelectUsernamePanel does.
    /// </summary>
    private GameObject ShowPanel(GameObject panel)
    {
        Debug.Log(">>>Showing panel: " + panel.name);

         if (!IsShown())
         {
             ShowLoginProcessCanvas();
         }
        
        // Set the previous panel to false
        if (_selectedPanel)
        {
            _selectedPanel.SetActive(false);
        }

        // Set new values and activate the new panel
        _selectedPanel = panel;
        _selectedPanel.SetActive(true);
        
        return _selectedPanel;
    }
    
    #endregion
    
    #region PUBLIC METHODS
    
    public void ShowEmailAndPasswordLogin()
    {
        ShowPanel(_emailPasswordPanel);
    }

    /// <summary>
    /// Shows the same panel as ShowEmailAndPasswordLogin; the error fallback paths call this one.
    /// </summary>
    public void ShowInitialLoginPanel()
    {
        ShowPanel(_emailPasswordPanel);
    }
    
    public void ShowLoginErrorPanel(LoginOperationResult error)
    {
        // An OK result is not an error, so it is logged and ignored.
        if (error.result == LoginOperationResult.OperationResult.OK)
        {
            Debug.LogWarning("Sending to print error, but operation result is ok!");
            return;
        }
        
        Debug.Log("Showing Login Error panel after error.");

        // With no active panel, the email panel is shown first so _selectedPanel is set before its
        // handler is looked up.
        if (_selectedPanel == null)
        {
            Debug.LogWarning("Not an active login panel. Showing EmailLoginScreen");
            ShowInitialLoginPanel();
        }
        
        Debug.Log("Currently selected panel: " + _selectedPanel.name);
        
        ILoginErrorHandler errorHandler = _selectedPanel.GetComponent<ILoginErrorHandler>();

        // If the active panel cannot display errors, control moves to the email panel and the
        // method calls itself again so that panel's handler shows the error.
        if (errorHandler == null)
        {
            Debug.LogError("There is no error handler for this screen: " + _selectedPanel.name + ". Showing Login Email Panel and launching Error Screen again.");
            ShowInitialLoginPanel();
            ShowLoginErrorPanel(error);
            return;
        }
        
        errorHandler.ShowError(error);
    }

    public void ShowConnectionErrorPanel()
    {
        ShowPanel(_connectionErrorPanel);
    }

    public void ShowSelectUsernamePanel(SelectUsernamePanel.NewUsernameMessage message)
    {
        var panel = ShowPanel(_selectUsernamePanel);
        var usernamePanel = panel.GetComponent<SelectUsernamePanel>();
        usernamePanel.ShowUsernameMessage(message);
    }

    private void ShowConnectionPanel()
    {
        ShowPanel(_connectionPanel);
    }
    
    public void ShowRegisterPanel()
    {
        ShowPanel(_registerPanel);
    }

    public void ShowGoogleSignInPanel()
    {
        ShowPanel(_googleSignInPanel);
    }

    public async Task SendUserLoginEmail(string email)
    {
        // When the email link sender is not ready, no email is sent and the connection panel is
        // shown instead.
        if (!SignInEmailLinkHandler.ReadyToSend)
        {
            ShowConnectionPanel();
            return;
        }

        LoginOperationResult result = await SignInEmailLinkHandler.SendEmailAsync(email);

        // On success the connection panel is shown; any failure goes to the active panel's error
        // handler.
        if (result.result == LoginOperationResult.OperationResult.OK)
        {
            ShowConnectionPanel();
        }
        else
        {
            ShowLoginErrorPanel(result);
        }
    }

    public void OnCancelGoogleSignIn()
    {
        LoginHandler.CancelGoogleSignIn();
    }

    public void ShowLaunchAppPanel()
    {
        ShowPanel(_launchAppPanel);
    }
    
    public void ShowReferralLinkSuccessBanner()
    {
        // The banner is optional in the inspector, so a missing reference is skipped.
        if (_referralLinkedBanner == null) return;

        _referralLinkedBanner.SetActive(true);
    }

    public void OnRememberMeToggle(bool remember)
    {
        LoginHandler.RememberUser = remember;
    }
    
    public void OnRegisterButton()
    {
        ShowPanel(_registerPanel);
    }

    /// <summary>
    /// Called by LoginTask's constructor for every new task; repeated calls only reassert the
    /// loading state.
    /// </summary>
    public void SetInTask()
    {
        if (_loginCanvasGroup)
        {
            // Prevent user interaction with login canvas group
            _loginCanvasGroup.interactable = false;

            if (_selectedPanel != null)
            {
                var panel = _selectedPanel.GetComponent<ILoginVisualLoader>();

                panel?.SetToLoading();
            }
        }
    }

    /// <summary>
    /// LoginTask calls this only once its task count reaches zero, so overlapping tasks keep the UI
    /// locked until the last one ends.
    /// </summary>
    public void SetOutOfTask()
    {
        if (_loginCanvasGroup)
        {
            // Allow user interaction with login canvas group
            _loginCanvasGroup.interactable = true;

            if (_selectedPanel != null)
            {
                var panel = _selectedPanel.GetComponent<ILoginVisualLoader>();

                panel?.StopLoading();
            }
        }
    }

    public void RestartApp()
    {
        // Loads the startup scene by name, so that scene must be included in the build.
        SceneManager.LoadScene("StartupScene");
    }

    #endregion
}
