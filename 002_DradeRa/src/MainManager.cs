/*
 * Runs the main menu scene: it swaps the body panel shown under bodyRect, opens popups through the
 * shared popup manager and sends the system-menu key either to closing the open popup or to
 * opening settings. The selected body is a static field, so it outlives scene reloads, and Start
 * loads it again. Poolable bodies are kept inactive for reuse and the others are destroyed when
 * left. A change in subscription status throws both kinds away and rebuilds the current body.
 * SetInTask blocks the key handling and canvas interaction during async work.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class MainManager : MonoBehaviour
{
    public static MainManager instance;

    [Space(10f)] public Image background;
    public GameObject header;
    public Transform bodyRect;
    public MainFooter footer;

    /// <summary>
    /// Both prefab arrays are indexed by the integer value of the matching enum, so their element
    /// order must follow the enum declaration order.
    /// </summary>
    [Tooltip("0 Main\n1 Training\n2 Test\n3 Statistics\n4 Shop\n5 Videoguides")]
    [Header("Prefabs")] public GameObject[] bodiesPrefabs;

    [Tooltip("0 Exit\n1 Profile\n2 Feedback\n3 Bug Report\n4 New Update\n5 Settings\n ...")]
    public GameObject[] popupsPrefabs;

    [Header("Scriptable Objects")] public SpriteLibrarySO spriteLibrary;

    private bool _inTask;
    private CanvasGroup canvasGroup;
    
    [HideInInspector] public GameObject currentBody;
    /// <summary>
    /// Holds only instances of poolable bodies, keyed by body; other bodies are never cached here.
    /// </summary>
    private readonly Dictionary<Bodies, GameObject> _bodyInstances = new Dictionary<Bodies, GameObject>();

    public enum PopUps
    {
        Exit,
        Profile,
        NewUpdate,
        Settings,
        ReferAFriend,
        ChampionSettings,
        WarmUpKeyBinds,
        LeagueRank,
        FTUE,
        ChampionSelection,
        Shop
    }

    public enum Bodies
    {
        Main,
        Training,
        Test,
        Statistics,
        Videoguides,
        Coaching
    }

    public static Bodies selectedBody = Bodies.Main;

    // Bodies that are reusable: instantiated body is kept inactive instead of destroyed.
    private static readonly HashSet<Bodies> _poolableBodies = new HashSet<Bodies>
    {
        Bodies.Training
    };

    public event System.Action<Bodies> OnLoadNewBody;

    public event Delegates.VoidVoidDelegate OnSettingsReloadedKeyMaps;

    void Awake()
    {
        instance = this;
        ScreenManager.instance.AddCanvasScaler(GetComponent<CanvasScaler>());
        ScreenManager.instance.SetScreenWindowMode();

        canvasGroup = GetComponent<CanvasGroup>();
        
        AudioManager.instance.PlayClipMusic(0);
    }

    void Start()
    {
        CameraController.MainCamera.backgroundColor = new Color(0, 0, 0);

        CursorController.instance.DefineDefaultCursor(CursorSprite.Windows);
        CursorController.instance.SetNoneCursorState();

        LoadBody(selectedBody);
    }

    private void OnEnable() =>
        SubscriptionHandler.OnSubscriptionStatusChanged += ReloadBodyOnSubChanged;

    private void OnDisable() =>
        SubscriptionHandler.OnSubscriptionStatusChanged -= ReloadBodyOnSubChanged;

    void OnDestroy()
    {
        instance = null;

        if (ScreenManager.instance)
        {
            ScreenManager.instance.RemoveCanvasScaler(GetComponent<CanvasScaler>());
        }
        
        PopupsManager.instance.Clear();
        
        StopAllCoroutines();
    }

    void Update()
    {
        // The key is ignored while an async task runs. Otherwise it closes the open popup first,
        // and only with no popup open does it open settings.
        if (!_inTask && InputManager.GetKeyDown(KeyAction.evtSysMenu) && !IsInFTUE() && !TutorialManager.IsInTutorial())
        {
            if (PopupsManager.instance.currentPopup)
            {
                PopupsManager.instance.Close();
            }
            else
            {
                OpenSettingsPopUp();
            }
        }
    }

    private void ReloadBodyOnSubChanged(bool status)
    {
        // The pool is cleared before the forced load so no body built under the old subscription
        // state is reused.
        InvalidateBodyPool();
        LoadBody(selectedBody, forceLoad: true);
    }

    private void InvalidateBodyPool()
    {
        if (currentBody != null)
            Destroy(currentBody);

        foreach (var body in _bodyInstances.Values)
        {
            if (body != null)
                Destroy(body);
        }
        _bodyInstances.Clear();

        // Destroy is deferred to the end of the frame, so the reference is cleared explicitly to
        // keep LoadBody from deactivating or destroying the old body again.
        currentBody = null;
    }

    public bool GetInTask()
    {
        return _inTask;
    }

    public void SetInTask(bool value)
    {
        _inTask = value;
        // Turning off interaction on the whole canvas group blocks menu clicks while the task
        // runs.
        canvasGroup.interactable = !value;
    }

    public static void SetFTUEDone()
    {
        PlayerPrefs.SetInt("FirstTimeUserExperience", 1);
    }

    public static bool IsInFTUE()
    {
        return false;
    }

    /// <summary>
    /// Loads a body.<br/>
    /// If the body's the same, will not reload.<br/>
    /// If it's pooled, will reuse the instantiated prefab.<br/>
    /// Otherwise, will destroy the current and instantiate the new one.
    /// </summary>
    /// <param name="newBody"></param>
    public void LoadBody(Bodies newBody, bool forceLoad = false)
    {
        if (selectedBody == newBody && currentBody && !forceLoad)
            return;

        var prefab = bodiesPrefabs[(int)newBody];
        if (prefab == null)
        {
            Debug.LogError($">>>MainManager: Body prefab not serialized");
            return;
        }

        // A forced load destroys a pooled instance of the target body so a fresh copy is built
        // below. If that instance is the current body, currentBody is cleared so the next step
        // does not handle it twice.
        if (forceLoad && _bodyInstances.TryGetValue(newBody, out var instance))
        {
            if (instance != null)
            {
                if (currentBody == instance)
                {
                    currentBody = null;
                }
                Destroy(instance);
            }

            _bodyInstances.Remove(newBody);
        }

        if (currentBody)
        {
            // Pooling is decided by the body being left, which selectedBody still holds: leaving
            // Training deactivates it, while leaving Main destroys it.
            if (_poolableBodies.Contains(selectedBody))
                currentBody.SetActive(false);
            else
                Destroy(currentBody);
        }

        // A missing or destroyed cache entry falls through to a new instance. Only poolable bodies
        // are stored, so going back to Training reuses its object while Main is built again each
        // time.
        if (!_bodyInstances.TryGetValue(newBody, out var cachedInstance) || cachedInstance == null)
        {
            cachedInstance = Instantiate(prefab, bodyRect);
            cachedInstance.name = prefab.name;
            if (_poolableBodies.Contains(newBody))
            {
                _bodyInstances[newBody] = cachedInstance;
            }
        }

        currentBody = cachedInstance;
        currentBody.SetActive(true);

        selectedBody = newBody;
        
        OnLoadNewBody?.Invoke(newBody);
    }

    public void ExitApplication()
    {
        Application.Quit();
    }

    public void Logout()
    {
        PlayerDB.Logout();
        SceneManager.LoadScene("StartupScene");
    }

    private void RestartFTUE()
    {
        PlayerPrefs.DeleteKey("FirstTimeUserExperience");
        Logout();
        SceneManager.LoadScene("StartupScene");
    }

    private async Task ResetTrainingTutorials()
    {
        SetInTask(true);
        Debug.Log(">>>Resetting Training Tutorials");
        // A new array of TrainingTaskV2._MAX entries, all false, replaces the state before it is
        // saved and then loaded back.
        TutorialManager.trainingTutorialsState = new bool[(int)TrainingTaskV2._MAX];
        await PlayerDB.SaveUserTutorials();
        await PlayerDB.LoadUserTutorials();
        SetInTask(false);
    }


    #region PopUp

    public void OpenExitPopUp()
    {
        PopupsManager.instance.OpenPopUp(popupsPrefabs[(int)PopUps.Exit]);
        PopupsManager.instance.currentPopup.SetOnClickDefaultButtons(ExitApplication, Logout);
    }

    public void OpenProfilePopUp()
    {
        PopupsManager.instance.OpenPopUp(popupsPrefabs[(int)PopUps.Profile]);
    }

    public void OpenSettingsPopUp()
    {
        var settingsPopUp =
            (SettingsPopUp)PopupsManager.instance.OpenPopUp(popupsPrefabs[(int)PopUps.Settings]);
        settingsPopUp.SetSettingsMode(SettingsPopUp.SettingsMode.MAIN_MENU);
        // Adds the delegates subscribed to OnSettingsReloadedKeyMaps at this moment. Handlers
        // added to that event later do not reach this popup, and a null event adds nothing.
        settingsPopUp.OnKeyMapUpdated += OnSettingsReloadedKeyMaps;
        settingsPopUp.OnSoundUpdated += footer.SettingsSoundUpdated;
    }

    public void OnGetPremiumPressed()
    {
        PopupsManager.instance.OpenPopUp(popupsPrefabs[(int)PopUps.Shop]);
    }

    public void OnReferAFriendIconPressed()
    {
        PopupsManager.instance.OpenPopUp(popupsPrefabs[(int)PopUps.ReferAFriend]);
    }

    #endregion
}
