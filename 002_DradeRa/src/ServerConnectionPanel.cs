/*
 * Opens a WebSocket to the configured endpoint whenever the panel is enabled, announces the
 * current login email once the socket opens, and waits for the server to push back a JSON message
 * carrying a sign-in token. Socket callbacks run off Unity's main thread, so the message handler
 * only stores the token in a field, and Update hands it to LoginHandler on the next frame.
 * Alongside, one coroutine counts down the resend cooldown kept by SignInEmailLinkHandler before
 * re-enabling the retry button, and another reveals the password alternative after a fixed delay.
 * Disabling the panel closes the socket.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using WebSocketSharp;
using Debug = UnityEngine.Debug;

public class ServerConnectionPanel : MonoBehaviour, ILoginErrorHandler
{
    private const int SECONDS_FOR_TRY_OTHER_LOGIN = 60;
    private const int SECONDS_FOR_LOGIN_WITH_PASSWORD_TEXT = 5;

    private WebSocket webSocket;

    [SerializeField] private LoginPanelsController _loginPanelsController;
    [SerializeField] private Button _retryButton;
    [SerializeField] private TMPro.TMP_Text _retryButtonText;
    [SerializeField] private GameObject _loginWithPasswordSelectableText;

    private Coroutine _countdownCoroutine;

    // Token received on the WebSocket thread, consumed on Unity's main thread
    private string _pendingToken;

    void Update()
    {
        // The token is copied and the field cleared before signing in, so each received token is
        // used once; a second message arriving before the next frame overwrites an unconsumed one.
        if (!string.IsNullOrEmpty(_pendingToken))
        {
            var token = _pendingToken;
            _pendingToken = null;
            LoginHandler.SignInWithToken(token);
        }
    }

    private void OnEnable()
    {
        // A new socket is built on every enable, and the handlers are attached before Connect so
        // they are in place when the open event fires.
        webSocket = new WebSocket(Resources.Load<ServerUrls>("URLs/ServerURLs").WebSocketPort);
        webSocket.OnOpen += SendConnectionMessage;
        webSocket.OnMessage += TryToSignInWithTokenFromServer;
        webSocket.OnClose += OnClosedConnection;
        Debug.Log(">>>Connecting to Socket...");
        webSocket.Connect();
        StartCountdown();
        // at the same time start countdown for the "Use password instead"
        SpawnLoginWithPassword();
    }

    private void OnDisable()
    {
        Debug.Log(">>>Closing Socket!");
        // Only a live socket is closed, so disabling after the server has already dropped the
        // connection does not try to close it again.
        if (webSocket != null && webSocket.IsAlive)
        {
            webSocket.Close();
        }
    }

    private void StartCountdown()
    {
        // Stopping the earlier countdown keeps a single coroutine writing the button text and
        // state, for example when OnRetry restarts it mid-count.
        if (_countdownCoroutine != null)
        {
            StopCoroutine(_countdownCoroutine);
        }
        _countdownCoroutine = StartCoroutine(CountDownRetryCoroutine());
    }



    private System.Collections.IEnumerator CountDownRetryCoroutine()
    {
        // SendEmailAsync sets the cooldown deadline only after its request finishes, so the
        // countdown waits here, polling once a second, until that deadline exists.
        while (SignInEmailLinkHandler.SendingEmail)
        {
            _retryButton.interactable = false;
            yield return new WaitForSeconds(1);
        }

        // Example: an email finished sending at Time.time 100, so the deadline is 160; read at
        // 130, this gives 30 and the label shows 30, 29 … 01 over about 30 seconds. If no email
        // was ever sent, the deadline is -1, the value is negative, the loop is skipped and the
        // button is enabled at once.
        float currentLeftSeconds = SignInEmailLinkHandler.SecondsRemainingForNextEmail;
        _retryButton.interactable = false;

        while (currentLeftSeconds > 0)
        {
            _retryButtonText.text = LocalizationManager.instance.GetLocalizedValue("LOGIN.LINK_EMAIL.SEND_AGAIN") + " - " + currentLeftSeconds.ToString("00") + "s";
            currentLeftSeconds--;
            yield return new WaitForSeconds(1);
        }

        Debug.Log("Email ready to send! Setting interactable back again");
        _retryButtonText.text = LocalizationManager.instance.GetLocalizedValue("LOGIN.LINK_EMAIL.SEND_AGAIN");
        _retryButton.interactable = true;
    }

    private void SpawnLoginWithPassword()
    {
        StartCoroutine(SpawnLoginWithPasswordButtonCoroutine());
    }
   
    private System.Collections.IEnumerator SpawnLoginWithPasswordButtonCoroutine()
    {
        // The link is hidden first and shown five seconds later, and every enable restarts this
        // delay.
        _loginWithPasswordSelectableText.SetActive(false);
        yield return new WaitForSeconds(SECONDS_FOR_LOGIN_WITH_PASSWORD_TEXT);
        _loginWithPasswordSelectableText.SetActive(true);
    }

    /// <summary>
    /// Raised on the socket thread once the connection opens; it sends a JSON object with type
    /// "register" and the current login email.
    /// </summary>
    void SendConnectionMessage(object sender, System.EventArgs e)
    {
        // build register object
        var registerMessage = JsonConvert.SerializeObject(
            new
            {
                type = "register",
                email = LoginHandler.GetCurrentLoginEmail()
            }
        );
        Debug.Log(">>>Connection with server established. Sending email saluting: " + registerMessage);
        webSocket.Send(registerMessage);
    }

    public void OnBackButton()
    {
        _loginPanelsController.ShowInitialLoginPanel();
    }

    /// <summary>
    /// SendEmailAsync is not awaited, but it sets its in-flight flag before its first await, so the
    /// StartCountdown call below sees SendingEmail as true and keeps the button disabled until the
    /// new cooldown starts. A call made during the cooldown returns an error instead, and the
    /// countdown resumes from the existing deadline.
    /// </summary>
    public void OnRetry()
    {
        // Disable the retry button immediately to prevent double-clicks
        // that would generate two different tokens for the same email.
        _retryButton.interactable = false;
        LayoutRebuilder.ForceRebuildLayoutImmediate(gameObject.GetComponentInParent<RectTransform>());
        SignInEmailLinkHandler.SendEmailAsync(LoginHandler.GetCurrentLoginEmail());
        StartCountdown();
    }

    private void OnClosedConnection(object sender, CloseEventArgs closeEventArgs)
    {
        Debug.Log(string.Format(">>>Closing connection. Reason: {0}. Was Clean: {1}. Code: {2}", closeEventArgs.Reason, closeEventArgs.WasClean, closeEventArgs.Code));
    }

    /// <summary>
    /// Runs on the socket thread. A message without a token field parses to a null token, which
    /// Update ignores.
    /// </summary>
    private void TryToSignInWithTokenFromServer(object sender, MessageEventArgs e)
    {
        // this is a callback executed on a websocket thread, use Unity's main
        // thread to do anything inside Unity. Just store the token here.
        if (string.IsNullOrEmpty(e.Data))
        {
            return;
        }
        Debug.Log("Message from server received");
        var message = JsonUtility.FromJson<TokenMessage>(e.Data);
        _pendingToken = message.token;
    }

    [System.Serializable]
    private class TokenMessage
    {
        public string token;
    }

    /// <summary>
    /// Returns to the initial login panel and shows the error panel there, so the user can request
    /// the email again.
    /// </summary>
    public void ShowError(LoginOperationResult error)
    {
        // Display both to send email again
        _loginPanelsController.ShowInitialLoginPanel();
        _loginPanelsController.ShowLoginErrorPanel(error);
    }
}
