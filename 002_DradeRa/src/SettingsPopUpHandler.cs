/*
 * Opens the settings popup when the system-menu key is pressed, or closes it when it is already
 * the current popup. Each newly opened popup is wired to the HUD, camera and training objects.
 * Awake keeps a single static Instance. Start caches the HUD controller and the training object
 * once. OnEnable ties this handler's own open and close events to the cursor controller's cursor
 * states.
 */
using UnityEngine;

public class SettingsPopUpHandler : MonoBehaviour
{
    public static SettingsPopUpHandler Instance;
    public GameObject settingsPopUpPrefab;

    [SerializeField] private SettingsPopUp.SettingsMode _settingsMode = SettingsPopUp.SettingsMode.None;

    private HUDControllerParent _hudController;
    private TrainingParent _trainingParent;

    public event Delegates.VoidVoidDelegate OnOpenSettingsPopUpEvent;
    public event Delegates.VoidVoidDelegate OnCloseSettingsPopUpEvent;

    private void Awake()
    {
        if (Instance != null)
        {
            // Only this component is removed, not its GameObject, and Instance keeps pointing at
            // the first handler.
            Destroy(this);
            return;
        }

        Instance = this;
    }

    private void Start()
    {
        // These lookups run once, so a training or HUD object created later is never wired.
        _trainingParent = FindObjectOfType<TrainingParent>();

        _hudController = FindObjectOfType<HUDControllerParent>();
        if (!_hudController)
        {
            Debug.LogWarning(">>>SettingsPopUpHandler couldn't find a HUD Controller");
        }

        if (_settingsMode == SettingsPopUp.SettingsMode.None)
        {
            Debug.LogWarning(">>>SettingsPopUpHandler: Settings Mode set to none, maybe forgot to set a mode?");
        }
    }

    private void OnEnable()
    {
        // CursorController.instance must already exist when this component is enabled. Opening
        // sets the "none" cursor state and closing sets the "confined" one.
        OnOpenSettingsPopUpEvent += CursorController.instance.SetNoneCursorState;
        OnCloseSettingsPopUpEvent += CursorController.instance.SetConfinedCursorState;
    }

    private void OnDisable()
    {
        OnOpenSettingsPopUpEvent -= CursorController.instance.SetNoneCursorState;
        OnCloseSettingsPopUpEvent -= CursorController.instance.SetConfinedCursorState;
    }

    protected virtual void Update()
    {
        if (InputManager.GetKeyDown(KeyAction.evtSysMenu))
        {
            // When any popup is open, Escape closes it only if it is a SettingsPopUp. Any other
            // popup blocks opening settings.
            PopupParent popUp = PopupsManager.instance.currentPopup;
            if (popUp)
            {
                if (popUp is SettingsPopUp settingsPopUp)
                {
                    settingsPopUp.Close();
                    // The analytics flag is true here when closing and false when opening.
                    AnalyticsUg.SettingsPopUp("home_footer_settings", true, OpenAndCloseSettingsMethod.escape);
                }
            }
            else
            {
                OpenSettingsPopUp();
            }
        }
    }
    public virtual void OpenSettingsPopUp()
    {
        AnalyticsUg.SettingsPopUp("home_footer_settings", false, OpenAndCloseSettingsMethod.escape);
        // The cast throws InvalidCastException if the prefab's popup is not a SettingsPopUp.
        SettingsPopUp settings = (SettingsPopUp)PopupsManager.instance.OpenPopUp(settingsPopUpPrefab);
        settings.SetSettingsMode(_settingsMode);

        if (_hudController)
        {
            // Subscriptions are made on the new popup instance every time it opens.
            settings.OnResizeHUD += _hudController.Resize;
            settings.OnKeyMapUpdated += _hudController.UpdateKeyBindingsGraphics;
        }

        // Unlike the HUD and training objects, the camera controller is looked up fresh on each
        // opening.
        CameraController cameraController = FindObjectOfType<CameraController>();
        if (cameraController) {
            settings.OnCameraSpeedUpdated += cameraController.LoadCameraSensitivity;
        }

        if (_trainingParent != null)
        {
            // Training pauses before the popup is shown and resumes through the popup's close
            // event.
            _trainingParent.PauseTraining();
            settings.OnClosedPopUpEvent += _trainingParent.ResumeTraining;
        }

        // ClosedSettings forwards the popup's close to OnCloseSettingsPopUpEvent, which restores
        // the confined cursor.
        settings.OnClosedPopUpEvent += ClosedSettings;

        OnOpenSettingsPopUpEvent?.Invoke();
    }

    private void ClosedSettings()
    {
        OnCloseSettingsPopUpEvent?.Invoke();
    }
}
