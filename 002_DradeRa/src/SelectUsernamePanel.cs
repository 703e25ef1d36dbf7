/*
 * Lets a user pick a username, checking it as they type and enabling submit only for a name that
 * is well formed and not taken. Each keystroke cancels the previous check through a shared
 * CancellationTokenSource and starts a new one. The new check waits a short pause before querying
 * PlayerDB, so only the last input of a burst reaches the database. Submit passes the username and
 * trimmed referral code to LoginHandler, while LoginPanelsController drives errors and loading
 * state through the panel's ILoginErrorHandler and ILoginVisualLoader roles.
 */
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class SelectUsernamePanel : MonoBehaviour, ILoginErrorHandler, ILoginVisualLoader
{
    /// <summary>
    /// Chosen by the caller of ShowSelectUsernamePanel; only OldInvalid changes the panel, by
    /// showing its tooltip.
    /// </summary>
    public enum NewUsernameMessage
    {
        NewUser = 0,
        OldInvalid = 1,
        NonExistent = 2
    }
    
    /// <summary>
    /// Decides which status icon is visible; Valid is the only value that enables the submit
    /// button.
    /// </summary>
    private enum UsernameStatus
    {
        None = 0,
        Pending,
        NotValid,
        Taken,
        Valid
    }
    
    [SerializeField] private TMP_InputField _usernameInputField;
    [SerializeField] private GameObject _invalidUsernameImage;
    [SerializeField] private GameObject _takenUsernameImage;
    [SerializeField] private GameObject _validUsernameImage;
    [SerializeField] private GameObject _processingImage;
    [SerializeField] private GameObject _oldUsernameInvalidTooltip;
    
    [SerializeField] private GameObject _referralCodeParent;
    [SerializeField] private GameObject _showReferralCodeButton;
    [SerializeField] private TMP_InputField _referralCodeInputField;
    
    [SerializeField] private TMP_Text _errorText;
    [SerializeField] private Button _submitButton;
    [SerializeField] private GameObject _loadingIcon;
    [SerializeField] private GameObject _submitButtonText;

    /// <summary>
    /// Debounce pause: a check starts only after 0.25 seconds pass with no further edit to the
    /// username.
    /// </summary>
    private const float SECONDS_FROM_LAST_INPUT_TO_SEARCH = 0.25f;
    
    private CanvasGroup _canvasGroup;
    /// <summary>
    /// Belongs to the latest check; it is cancelled and replaced on every non-empty edit.
    /// </summary>
    private CancellationTokenSource _cancellationTokenSource;

    #region UNITY METHODS

    private void Awake()
    {
        _canvasGroup = GetComponent<CanvasGroup>();

        // Listeners are added here and removed in OnDestroy.
        _usernameInputField.onValueChanged.AddListener(OnUsernameChanged);
        _referralCodeInputField.onValueChanged.AddListener(OnReferralCodeChanged);
        
        _usernameInputField.text = "";
        HideError();
    }

    private void Start()
    {
        ShowStatus(UsernameStatus.None);
        LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
    }

    public void ShowUsernameMessage(NewUsernameMessage message)
    {
        // The tooltip shows only for OldInvalid and is hidden for NewUser and NonExistent.
        _oldUsernameInvalidTooltip.SetActive(message == NewUsernameMessage.OldInvalid);

        // When user already has been brought by a referrer, not display the referral input
        if (PlayerDB.userData != null && PlayerDB.userData.broughtBy.IsValid)
        {
            HideReferralInput();
        }
    }

    private void HideReferralInput()
    {
        _showReferralCodeButton.SetActive(false);
        _referralCodeParent.SetActive(false);
        LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
    }

    #endregion

    public void ShowError(LoginOperationResult error)
    {
        if (_errorText != null)
        {
            _errorText.text = error.GetLocalizedErrorMessageBasedOnResult();
            _errorText.gameObject.SetActive(true);
            
            // Only an unknown referral code tints the referral field; other errors show text
            // alone.
            if (error.result == LoginOperationResult.OperationResult.Error_ReferralNotExists)
            {
                _referralCodeInputField.image.color = Color.red;
            }
            
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
        }
    }

    private void HideError()
    {
        // The field colour reset only runs when the error text is assigned.
        if (_errorText != null)
        {
            _errorText.gameObject.SetActive(false);
            _referralCodeInputField.image.color = Color.white;
            
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
        }
    }

    private void OnDestroy()
    {
        _usernameInputField.onValueChanged.RemoveListener(OnUsernameChanged);
        _referralCodeInputField.onValueChanged.RemoveListener(OnReferralCodeChanged);
    }

    /// <summary>
    /// Editing the referral code clears any shown error and the red tint.
    /// </summary>
    private void OnReferralCodeChanged(string codigo)
    {
        HideError();
    }

    private void OnUsernameChanged(string username)
    {
        HideError();

        // Cancel any check in progress
        _cancellationTokenSource?.Cancel();
        // Status None hides every icon and disables submit at once, so an earlier result cannot be
        // submitted while the new text is unchecked.
        ShowStatus(UsernameStatus.None);

        // An empty field starts no check and leaves submit disabled.
        if (string.IsNullOrEmpty(username))
        {
            return;
        }

        // Create a new CancellationTokenSource for the current check
        _cancellationTokenSource = new CancellationTokenSource();

        // Start the check asynchronously
        CheckUsernameWithDelay(username, SECONDS_FROM_LAST_INPUT_TO_SEARCH, _cancellationTokenSource.Token);
    }

    /// <summary>
    /// Example: typing "ab" then "abc" within 0.1 seconds cancels the first delay, which throws
    /// TaskCanceledException and sets status None. Only "abc" is checked, 0.25 seconds after its
    /// keystroke.
    /// </summary>
    private async Task CheckUsernameWithDelay(string username, float delayInSeconds, CancellationToken cancellationToken)
    {
        try
        {
            // Cancellation during the delay ends in the catch below.
            await Task.Delay(System.TimeSpan.FromSeconds(delayInSeconds), cancellationToken);

            ShowStatus(UsernameStatus.Pending);
            // The database call takes no token, so cancellation is checked after it returns. A
            // stale answer is dropped rather than shown over a newer check.
            UsernameStatus status = await CheckUsernameAvailability(username, cancellationToken);

            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            ShowStatus(status);
        }
        catch (TaskCanceledException)
        {
            ShowStatus(UsernameStatus.None);
        }
    }

    private void ShowStatus(UsernameStatus status)
    {
        _validUsernameImage.SetActive(status == UsernameStatus.Valid);
        // Submit availability follows the status, so OnSubmitUsername's interactable check accepts
        // only a name last shown as Valid.
        _submitButton.interactable = status == UsernameStatus.Valid;
        _processingImage.SetActive(status == UsernameStatus.Pending);
        
        _takenUsernameImage.SetActive(status == UsernameStatus.Taken);
        _invalidUsernameImage.SetActive(status == UsernameStatus.NotValid);
    }

    public void OnSubmitUsername()
    {
        // Guards calls that bypass the button, accepting a submit only when the latest check found
        // the name valid.
        if (_submitButton.interactable == false)
        {
            return;
        }
        
        HideError();

        string username = _usernameInputField.text;
        // The referral code is trimmed but the username is sent as typed, which is the same text
        // that passed the availability check.
        string referralCode = _referralCodeInputField.text.Trim();

        LoginHandler.ProcessUsernameAndReferral(username, referralCode);
    }

    private async Task<UsernameStatus> CheckUsernameAvailability(string username,
        CancellationToken cancellationToken)
    {
        // Validate username format
        bool isUsernameValid = EasingUtil.IsValidUsername(username);
        
        // A malformed name returns NotValid at once without a database query.
        if (!isUsernameValid)
        {
            return UsernameStatus.NotValid;
        }

        // Perform the actual availability check
        var isTaken = await PlayerDB.IsUsernameTaken(username);

        // Returns None if a newer edit cancelled this check while the query ran.
        if (cancellationToken.IsCancellationRequested)
        {
            Debug.Log(">>>Check username availability task cancelled");
            // The check was cancelled
            return UsernameStatus.None;
        }

        return isTaken ? UsernameStatus.Taken : UsernameStatus.Valid;
    }

    /// <summary>
    /// Swaps the reveal button for the referral field.
    /// </summary>
    public void ShowReferralInput()
    {
        _showReferralCodeButton.SetActive(false);
        _referralCodeParent.SetActive(true);
        
        LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
    }

    /// <summary>
    /// Called through ILoginVisualLoader from LoginPanelsController.SetInTask. The submit label is
    /// swapped for a spinner while a login task runs, and StopLoading swaps it back.
    /// </summary>
    public void SetToLoading()
    {
        _submitButtonText.SetActive(false);
        _loadingIcon.SetActive(true);
    }

    public void StopLoading()
    {
        _submitButtonText.SetActive(true);
        _loadingIcon.SetActive(false);
    }
}
