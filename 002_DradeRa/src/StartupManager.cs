/*
 * Boots the app in the startup scene and hands off to login. Awake builds the shared system
 * objects once and resets login state on every load. Start runs analytics, Firebase and
 * software-status setup the first time, or goes straight to the login panel on later loads. Two
 * static flags keep these steps from repeating when the scene loads again. After setup, a one-shot
 * auth state handler chooses between automatic sign-in and the login panel, and
 * OnCompletedAutomaticSignIn waits for setup to finish before acting, then destroys this object.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

public class StartupManager : MonoBehaviour
{
    [SerializeField] private LoginPanelsController _loginPanelsController;
    [SerializeField] private GameObject _loadingGameObject;

    [Space(10f)] [SerializeField] private GameObject cameraPrefab;

    [SerializeField] private GameObject screenCanvasPrefab;
    [SerializeField] private GameObject audioPrefab;
    [SerializeField] private GameObject eventSystemPrefab;
    [SerializeField] private GameObject _softwareStatusPopUpHandler;
    [SerializeField] private GameObject tooltipCanvasPrefab;

    private Firebase.Auth.FirebaseAuth _auth;

    private static bool _appInitialized = false;
    private static bool _componentsInitialized = false;

    void Awake()
    {
        Debug.Log(">>> MelneDex version: " + Application.version);
        Debug.Log(string.Format(">>> Internet state {0}", Application.internetReachability));

        if (!_componentsInitialized)
        {
            InitializeSystemComponents();
        }

        ResetLoginState();
    }

    async void Start()
    {
        if (!_appInitialized)
        {
            await InitializeAppAsync();
        }
        else
        {
            _auth = Firebase.Auth.FirebaseAuth.DefaultInstance;
            // On later loads the existing default auth instance is reused and the login panel is
            // shown without automatic sign-in.
            OnCompletedAutomaticSignIn(false);
        }
    }

    private void InitializeSystemComponents()
    {
        // Unify the Culture info with the Culture Info used for Firebase Currency Codes
        var cultureInfo = (CultureInfo)Thread.CurrentThread.CurrentCulture.Clone();
        // Forces a dot as the decimal separator on a copy of the thread culture, so on this thread
        // 1.5 formats and parses as 1.5 rather than 1,5.
        cultureInfo.NumberFormat.NumberDecimalSeparator = ".";
        Thread.CurrentThread.CurrentCulture = cultureInfo;

        new LocalizationManager();
        new PurchaseManager();

        Instantiate(eventSystemPrefab);
        Instantiate(cameraPrefab);
        Instantiate(audioPrefab);
        Instantiate(screenCanvasPrefab);
        Instantiate(tooltipCanvasPrefab);

        InstantiateInputUpdater();
        InstantiateAnalyticsLifecycle();

        ResourcesFactory.LoadResourcesFactory();

        StartCoroutine(UserIp.LoadIpData());

        // Set only after every step above, and static, so a later load of this scene skips the
        // whole block.
        _componentsInitialized = true;
    }

    private void ResetLoginState()
    {
        LoginHandler.Reset();
        AudioManager.instance.StopMusic();
        // Reset on each load so the next main scene opens on the Main body.
        MainManager.selectedBody = MainManager.Bodies.Main;
    }

    private async Task InitializeAppAsync()
    {
        Debug.Log(">>> ================ INITIALIZING APP ================ ");
        Debug.Log(">>> ================ Initializing Analytics ...");
        await InitializeAnalyticsAsync();

        Debug.Log(">>> ================ Initializing Firebase ...");
        var firebaseStatus = await FirebaseInitializationHandler.InitializeFirebase();

        Debug.Log(">>> ================ Initializing Software Status ...");
        var status = await SoftwareStatusManager.LoadSoftwareStatusAsync();

        // Both Firebase and the software status must succeed. Otherwise the connection error panel
        // is shown and _appInitialized stays false, so the next Start runs the whole sequence
        // again.
        if (firebaseStatus == FirebaseInitializationHandler.FirebaseInitializationStatus.InitializationSuccessful &&
            status != SoftwareStatusManager.SoftwareStatus.CONNECTION_ERROR)
        {
            HandleFirebaseStatus(firebaseStatus);
            HandleSoftwareStatus(status);
            
            _appInitialized = true;
        }
        else
        {
            ShowConnectionErrorPanel();
        }
    }

    private void HandleFirebaseStatus(FirebaseInitializationHandler.FirebaseInitializationStatus firebaseStatus)
    {
        Debug.Log(
            string.Format(">>> Loaded Firebase Status. Status: {0}", firebaseStatus.ToString()));

        if (firebaseStatus == FirebaseInitializationHandler.FirebaseInitializationStatus.InitializationSuccessful)
        {
            _auth = Firebase.Auth.FirebaseAuth.DefaultInstance;
            // The handler is subscribed before _appInitialized is set below, and
            // OnCompletedAutomaticSignIn waits for that flag, so a state change that arrives early
            // still waits.
            _auth.StateChanged += CheckAutomaticSignIn;
            SoftwareURLs.LoadSoftwareURLs();
        }
    }

    private void HandleSoftwareStatus(SoftwareStatusManager.SoftwareStatus status)
    {
        Debug.Log(
            string.Format(">>> Loaded Software Status. Status: {0}",
                status.ToString()));

        Instantiate(_softwareStatusPopUpHandler);
    }

    private void InstantiateInputUpdater()
    {
        var golbj = new GameObject(typeof(InputManagerUpdater).ToString());
        golbj.AddComponent<InputManagerUpdater>();
        // Kept across scene loads and created only once, since the component setup is guarded by
        // the static flag.
        DontDestroyOnLoad(golbj);
    }

    private void InstantiateAnalyticsLifecycle()
    {
        var golbj = new GameObject(typeof(AnalyticsLifecycle).ToString());
        golbj.AddComponent<AnalyticsLifecycle>();
        DontDestroyOnLoad(golbj);
    }

    private static async Task InitializeAnalyticsAsync()
    {
        try
        {
            var backend = new UgsAnalyticsBackend();
            await backend.InitializeAsync();
            global::AnalyticsUg.Initialize(backend);
        }
        catch (Exception ex)
        {
            // Analytics is non-critical — don't block the whole app startup.
            Debug.LogError($"{">>> Analytics initialization failed (continuing without analytics): " + ex.Message}");
        }
    }

    private void CheckAutomaticSignIn(object sender, EventArgs eventArgs)
    {
        // Unsubscribes at once so only the first state change after setup decides the sign-in.
        _auth.StateChanged -= CheckAutomaticSignIn;
        var rememberUser = IsRememberUserActivated();
        if (rememberUser)
        {
            HandleAutomaticSignIn(sender);
            return;
        }

        _auth.SignOut();
        OnCompletedAutomaticSignIn(false);
    }

    private static bool IsRememberUserActivated()
    {
        // A missing key defaults to 1, so remembering is on until another value is stored.
        var rememberUser = PlayerPrefs.GetInt("remember", 1) == 1;

        Debug.Log($">>>Remember me was " + (rememberUser ? "activated" : "NOT activated") + ".");

        return rememberUser;
    }

    private void HandleAutomaticSignIn(object sender)
    {
        var senderAuth = sender as Firebase.Auth.FirebaseAuth;
        // Only the auth instance stored in _auth is accepted as sender; any other sends the flow
        // to the login panel.
        if (senderAuth == null || senderAuth != _auth)
        {
            Debug.LogError(">>>There was an error while getting current user. Aborting automatic sign in.");
            OnCompletedAutomaticSignIn(false);
            return;
        }

        if (senderAuth.CurrentUser == null || string.IsNullOrEmpty(senderAuth.CurrentUser.UserId))
        {
            Debug.LogError(">>>Could not find a valid user. Aborting automatic sign in.");
            _auth.SignOut();
            OnCompletedAutomaticSignIn(false);
            return;
        }

        // The Firebase user id becomes the player key before the automatic sign-in is attempted.
        PlayerDB.PLAYER_KEY = senderAuth.CurrentUser.UserId;
        OnCompletedAutomaticSignIn(true);
    }

    private async Task OnCompletedAutomaticSignIn(bool signedIn)
    {
        Debug.Log($">>>Completed automatic sign in: User signed in: {signedIn}");
        
        // Polls every 100 ms. Callers do not await this task, so they return at once while the
        // wait goes on.
        while (!_appInitialized)
        {
            Debug.Log(">>>Awaiting initialization completion...");
            await Task.Delay(100);
        }
        
        Debug.Log(">>>Initialization completed");
        
        if (signedIn)
            LoginHandler.TryToAutomaticallySignIn();
        else
            _loginPanelsController.ShowInitialLoginPanel();

        // The startup object is destroyed once login is handed off.
        Destroy(gameObject);
    }

    private void ShowConnectionErrorPanel()
    {
        _loginPanelsController.ShowConnectionErrorPanel();
    }
}
