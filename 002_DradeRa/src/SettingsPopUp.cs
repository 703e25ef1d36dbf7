/*
 * Shows and edits the game settings (language, window mode, resolution, HUD and camera, input
 * options, cursor and sound). OnEnable loads the current values into the controls and snapshots
 * each into a matching Temp field. Many controls apply their change at once while the popup is
 * open. Closing goes one of two ways: OnSave writes everything through the Save* methods, while
 * any other close raises OnClosedPopUpEvent, whose OnCancel handler writes the snapshots back
 * through the Restore* methods. SetSettingsMode decides which in-game buttons appear and which
 * PlayerPrefs keys SetResolution fills.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

using ScreenMode = ScreenManager.WindowMode;


/// <summary>
///     Controls the view and behaviour of the Settings popup
/// </summary>
public class SettingsPopUp : PopupParent
{
    /// <summary>
    /// Carries the HUD scale as a Vector3 whose x and y are the scale and z is 1, ready for use as
    /// a localScale.
    /// </summary>
    public delegate void OnResizeHUDDelegate(Vector3 value);

    /// <summary>
    /// Selected through SetSettingsMode. It decides button visibility and, in SetResolution,
    /// whether the Game or Client resolution keys are written. None reaches the default branch of
    /// both.
    /// </summary>
    public enum SettingsMode
    {
        MAIN_MENU,
        MOBA,
        WarmUp,
        None
    }
    
    [Header("Panels")]
    public GameObject generalPanel;
    public GameObject controlsPanel;
    public GameObject mousePanel;
    public GameObject soundsPanel;
    public GameObject notificationsPanel;
    
    [Header("General")]
    public GameObject screenModeElementGameObject;
    
    [Space(5)]
    public TMP_Dropdown languageDropdown;
    public TMP_Dropdown screenModeDropdown;
    public TMP_Dropdown resolutionDropdown;
    public Slider hudScaleSlider;
    public Slider cameraMouseSpeedSlider;
    public Slider cameraKeyboardSpeedSlider;
    /// <summary>
    /// Raised live while the HUD slider moves, and again on save or cancel with the final value.
    /// </summary>
    public event OnResizeHUDDelegate OnResizeHUD;
    public event Delegates.VoidVoidDelegate OnKeyMapUpdated;
    public event Delegates.VoidVoidDelegate OnCameraSpeedUpdated;
    public event Delegates.VoidVoidDelegate OnSoundUpdated;
    
    [Header("Controls")]
    public KeyBindChanger keyBindChangerManager;
    public RectTransform controlsContent;
    public Toggle attackMoveOnCursorToggle;
    public Toggle attackMoveToLeftClickToggle;
    public Toggle automaticAttackToggle;
    public Toggle mouseButtonDragScrollToggle;
    
    [Header("Mouse")]
    public Slider cursorScaleSlider;
    public Slider cursorSpeedSlider;
    public Image mouseColorPreview;
    
    [Header("Sounds")]
    public Slider musicSlider;
    public Slider effectsSlider;
    public Toggle musicMutedToggle;
    public Toggle effectsMutedToggle;
    public Toggle muteAllSoundsToggle;
    /// <summary>
    /// Holds the music and effects mute toggles. It is built in OnEnable before
    /// LoadSoundsConfiguration, because CheckMuteAllSoundsToggle iterates it.
    /// </summary>
    private List<Toggle> togglesToMute;
    
    
    [Header("Components")]
    public Button exitButton;
    public Toggle controlsButton;
    public GameObject inGameButtonsParent;
    
    /// <summary>
    /// The Temp fields are snapshots taken on enable. Restore* methods write them back when the
    /// popup is cancelled, undoing changes that were applied live.
    /// </summary>
    private int languageTemp;
    private int screenModeTemp;
    private int resolutionTemp;
    private float hudScaleTemp;
    private float cursorScaleTemp;
    private CursorColor cursorColorTemp;
    private List<Resolution> resolutions;
    private int currentResolutionIndex;
    private float cameraMouseSpeedTemp;
    private float cameraKeyboardSpeedTemp;
    private float cursorSpeedTemp;
    private KeyCast[] keyMapTemp;
    private bool attackMoveOnCursorTemp;
    private bool attackMoveToLeftClickTemp;
    private bool automaticAttackTemp;
    private bool mouseButtonDragScrollTemp;
    private bool wasdModeTemp;
    /// <summary>
    /// Movement mode as loaded. SetDraftMovementMode writes the draft straight to PlayerDB, so this
    /// field is the only record left for cancel to restore.
    /// </summary>
    private bool wasdModeOriginal;
    private bool useRotatedWASDTemp;
    private float musicVolumeTemp;
    private bool  musicMutedTemp;
    private float effectsVolumeTemp;
    private bool  effectsMutedTemp;
    private bool muteAllSoundsTemp;

    /// <summary>
    /// The panel now shown. OpenPanel deactivates it on a switch, and OnDefaultConfiguration uses
    /// it to choose which group to reset.
    /// </summary>
    private GameObject currentPanel;

    [Header("Header")]
    public GameObject grabbableHeaderCanvas;

    /// <summary>
    /// Until SetSettingsMode is called this holds the enum's first member, MAIN_MENU, so
    /// SetResolution treats the popup as client settings.
    /// </summary>
    private SettingsMode _currentSettingsMode;

    private void Awake()
    {
        // Every close that does not pass through OnSave reverts the changes. OnSave removes this
        // handler before closing.
        OnClosedPopUpEvent += OnCancel;
        
        ScreenManager.instance.OnUpdatedResolution += SetCurrentResolution;
        
        IdleCounter idleCounter = FindObjectOfType<IdleCounter>();
        if (idleCounter)
        {
            OnClosedPopUpEvent += idleCounter.ResumeIdleCounter;
        }

        // Analytics records the open as "escape" if the system-menu key is down at this moment,
        // otherwise as "click".
        if (InputManager.GetKey(KeyAction.evtSysMenu))
        {
            AnalyticsUg.SettingsPopUp("home_footer_settings", false, OpenAndCloseSettingsMethod.escape);
        }
        else
        {
            AnalyticsUg.SettingsPopUp("home_footer_settings", false, OpenAndCloseSettingsMethod.click);
        }
    }
    
    private void OnEnable()
    {
        // Open the controls panel to render as dirty in the OnEnable to load correctly the translated texts
        currentPanel = controlsPanel;
        
        // A separate array, not the live key map, is kept so RestoreOldControlsConfiguration can
        // hand it back to SaveKeyMap on cancel.
        keyMapTemp = (KeyCast[])InputManager.GetCurrentKeyMap().Clone();

        // The options must exist before the Load* calls below select an index in them.
        GenerateLanguageDropdownOptions();
        GenerateScreenModeDropdownOptions();
        GenerateResolutionDropdownOptions();

        LoadGeneralConfiguration();

        // The draggable header is hidden in fullscreen.
        if (Screen.fullScreen) grabbableHeaderCanvas.SetActive(false);
            

        LoadControlsConfiguration();
        LoadMouseConfiguration();

        togglesToMute = new List<Toggle> { musicMutedToggle, effectsMutedToggle };
        LoadSoundsConfiguration();

        // Camera zoom is off while the popup is open. OnDisable turns it back on.
        CameraController.canZoom = false;

        // On each close the cursor goes back to its confined state.
        OnClosedPopUpEvent += CursorController.instance.SetConfinedCursorState;

        // Listeners are added only after LoadControlsConfiguration has set the toggles without
        // notify, so loading does not push values back into InputManager. OnDisable removes them.
        attackMoveOnCursorToggle.onValueChanged.AddListener(OnAttackMoveOnCursorToggle);
        attackMoveToLeftClickToggle.onValueChanged.AddListener(OnAttackMoveToLeftClickToggle);
        automaticAttackToggle.onValueChanged.AddListener(OnAutomaticAttack);
        mouseButtonDragScrollToggle.onValueChanged.AddListener(OnMouseButtonDragScroll);
    }
    
    
    void OnDisable()
    {
        // Ends any coroutines of this component when the popup is hidden.
        StopAllCoroutines();

        CameraController.canZoom = true;

        attackMoveOnCursorToggle.onValueChanged.RemoveListener(OnAttackMoveOnCursorToggle);
        attackMoveToLeftClickToggle.onValueChanged.RemoveListener(OnAttackMoveToLeftClickToggle);
        automaticAttackToggle.onValueChanged.RemoveListener(OnAutomaticAttack);
        mouseButtonDragScrollToggle.onValueChanged.RemoveListener(OnMouseButtonDragScroll);
    }
    
    
    protected virtual void Update()
    {
        // The system-menu key closes the popup through Close, so a key binding being captured is
        // handled first.
        if (InputManager.GetKeyDown(KeyAction.evtSysMenu))
        {
            Close();
            AnalyticsUg.SettingsPopUp("home_footer_settings", true, OpenAndCloseSettingsMethod.escape);
        }
    }


    /// <summary>
    ///     Configures the visual elements based on the settings mode provided
    /// </summary>
    /// <param name="settingsMode">The mode with the configuration needed</param>
    public void SetSettingsMode(SettingsMode settingsMode)
    {
        // MAIN_MENU wires the exit button and hides the in-game buttons. MOBA and WarmUp show them
        // unless the player is in FTUE. WarmUp also hides the controls tab and opens the general
        // panel.
        bool isInFTUE = MainManager.IsInFTUE();
        _currentSettingsMode = settingsMode;
        
        switch (settingsMode)
        {
            case SettingsMode.MAIN_MENU:
                exitButton.onClick.AddListener(MainManager.instance.OpenExitPopUp);
                inGameButtonsParent.SetActive(false);
                break;
            case SettingsMode.MOBA:
                inGameButtonsParent.SetActive(!isInFTUE);
                break;
            case SettingsMode.WarmUp:
                inGameButtonsParent.SetActive(!isInFTUE);
                controlsButton.gameObject.SetActive(false);
                OpenPanel(generalPanel);
                break;
            default:
                Debug.LogWarning($">>> Settings popup doesn't configurated: {settingsMode}");
                break;
        }
        
        // The parent layout is rebuilt at once so that shown or hidden buttons reflow in this
        // frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(inGameButtonsParent.transform.parent as RectTransform);
    }
    
    
    #region GENERAL
    
    private void LoadGeneralConfiguration()
    {
        // Values are set without notify so that ChangeLanguage, ChangeWindowMode and SetResolution
        // do not run while loading.
        languageDropdown.SetValueWithoutNotify(LocalizationManager.instance.GetCurrentLanguageIndex());
        languageDropdown.RefreshShownValue();
        
        screenModeDropdown.SetValueWithoutNotify((int)ScreenManager.instance.GetDefaultWindowMode());
        
        // PlayerPrefs.GetInt returns 0 when the key is missing, so the first resolution option is
        // selected.
        currentResolutionIndex = PlayerPrefs.GetInt(ScreenManager.instance.GetResolutionKey());
        resolutionDropdown.SetValueWithoutNotify(currentResolutionIndex);
        
        hudScaleSlider.value = PlayerDB.userData.settings.hudScale;
        cameraMouseSpeedSlider.value = PlayerDB.userData.settings.cameraSensitivity;
        cameraKeyboardSpeedSlider.value = PlayerDB.userData.settings.cameraSensitivityKeyboard;

        // Snapshots are read back from the controls, so they hold what the controls kept; a slider
        // clamps to its range, for example.
        languageTemp = languageDropdown.value;
        screenModeTemp = screenModeDropdown.value;
        resolutionTemp = resolutionDropdown.value;
        hudScaleTemp = hudScaleSlider.value;
        cameraMouseSpeedTemp = cameraMouseSpeedSlider.value;
        cameraKeyboardSpeedTemp = cameraKeyboardSpeedSlider.value;
    }
    
    
    private void SaveGeneralConfiguration()
    {
        // Slider values are truncated to int, so 57.8 is stored as 57.
        PlayerDB.userData.settings.hudScale = (int)hudScaleSlider.value;
        PlayerDB.userData.settings.cameraSensitivity = (int)cameraMouseSpeedSlider.value;
        PlayerDB.userData.settings.cameraSensitivityKeyboard = (int)cameraKeyboardSpeedSlider.value;

        // The HUD is resized again from the final slider value, so listeners end at the committed
        // scale.
        float hudScaleToChange = HUDControllerParent.GetHUDScale(hudScaleSlider.value);
        OnResizeHUD?.Invoke(new Vector3(hudScaleToChange, hudScaleToChange, 1));
    }
    
    
    private void LoadDefaultGeneralConfiguration()
    {
        // The window mode is applied to ScreenManager at once. Language and resolution are left as
        // they are.
        ScreenManager.instance.SetDefaultWindowMode(ScreenManager.WindowMode.Fullscreen);
        
        // Assigning value, unlike SetValueWithoutNotify, raises onValueChanged, so handlers bound
        // to these controls run with the defaults.
        screenModeDropdown.value = 0;
        hudScaleSlider.value = 50;
        cameraMouseSpeedSlider.value = 50;
        cameraKeyboardSpeedSlider.value = 50;
    }
    
    
    private void RestoreOldGeneralConfiguration()
    {
        // Each assignment raises the control's onValueChanged when the value differs, so bound
        // handlers re-apply the snapshot. Dropdowns that already show the old value fire nothing.
        languageDropdown.value =         languageTemp;
        screenModeDropdown.value =       screenModeTemp;
        resolutionDropdown.value =       resolutionTemp;
        hudScaleSlider.value =           hudScaleTemp;
        cursorScaleSlider.value =        cursorScaleTemp;
        cameraMouseSpeedSlider.value =   cameraMouseSpeedTemp;
        cameraKeyboardSpeedSlider.value = cameraKeyboardSpeedTemp;
        
        // Persists the restored HUD and camera values and resizes the HUD back.
        SaveGeneralConfiguration();
    }
    

    #region GENERAL PANEL METHODS
    
    private void GenerateLanguageDropdownOptions()
    {
        var languagesTranslated = LocalizationManager.instance.GetAvailableLanguagesLocalized();
        languageDropdown.options.Clear();
        languageDropdown.AddOptions(languagesTranslated);
    }
    
    private void GenerateScreenModeDropdownOptions()
    {
        // Builds options by probing keys _0, _1, … until one is missing. If _0 through _2 exist,
        // there are three options and the loop stops at _3. The option index is the suffix that
        // ChangeWindowMode casts to WindowMode.
        screenModeDropdown.options.Clear();

        while (true)
        {
            // The current option count is the next key suffix.
            string locKey = $"POPUP.SETTINGS_WINDOW_MODE_{screenModeDropdown.options.Count}";
            if (!LocalizationManager.instance.LocalizedValueExists(locKey))
                break;

            TMP_Dropdown.OptionData option = new TMP_Dropdown.OptionData
            {
                text = LocalizationManager.instance.GetLocalizedValue(locKey),
            };
            screenModeDropdown.options.Add(option);
        }
    }
    
    public void GenerateResolutionDropdownOptions()
    {
        // The option order follows resolutionList, so a dropdown index matches the resolution
        // index stored in PlayerPrefs.
        resolutions = ScreenManager.instance.resolutionList;
        resolutionDropdown.ClearOptions();
        
        List<string> resolutionOptions = new List<string>();
        
        foreach (var res in resolutions)
        {
            // The text format "WIDTHxHEIGHT" (for example 1920x1080) is parsed back by
            // SetResolution.
            string optionText = res.width + "x" + res.height;
            resolutionOptions.Add(optionText);
        }

        resolutionDropdown.AddOptions(resolutionOptions);
    }

    /// <summary>
    /// Handles resolution changes reported by ScreenManager. It also moves the snapshot, so a later
    /// cancel does not revert that change.
    /// </summary>
    public void SetCurrentResolution(int newResolutionIndexValue)
    {
        currentResolutionIndex = newResolutionIndexValue;
        resolutionTemp = newResolutionIndexValue;
        resolutionDropdown.SetValueWithoutNotify(newResolutionIndexValue);
    }

    #endregion


    #region CONTROLS
    
    private void LoadControlsConfiguration()
    {
        // Set without notify, because the listeners are attached only at the end of OnEnable.
        attackMoveOnCursorToggle.SetIsOnWithoutNotify(InputManager.GetAttackMoveOnCursor());
        attackMoveToLeftClickToggle.SetIsOnWithoutNotify(InputManager.GetAttackMoveToLeftClick());
        automaticAttackToggle.SetIsOnWithoutNotify(InputManager.GetAutomaticAttack());
        mouseButtonDragScrollToggle.SetIsOnWithoutNotify(InputManager.IsMouseButtonDragScrollEnabled());

        attackMoveOnCursorTemp = InputManager.GetAttackMoveOnCursor();
        attackMoveToLeftClickTemp = InputManager.GetAttackMoveToLeftClick();
        automaticAttackTemp = InputManager.GetAutomaticAttack();
        mouseButtonDragScrollTemp = InputManager.IsMouseButtonDragScrollEnabled();

        wasdModeOriginal = PlayerDB.userData.settings.UseWASDMovement;
        wasdModeTemp = wasdModeOriginal;
        // Elements that belong only to WASD are shown when the saved mode is WASD.
        foreach (var element in wasdExclusiveUIElements)
            element.SetActive(wasdModeTemp);
    }
    
    private void SaveControlsConfiguration()
    {
        // Commits the draft movement mode and persists the input settings.
        PlayerDB.userData.settings.UseWASDMovement = wasdModeTemp;
        InputManager.SaveSettings();
        // Player input and camera are updated only if they exist in the loaded scene.
        var playerInput = FindObjectOfType<PlayerInputDistributor>();
        if (playerInput != null)
            playerInput.SetMovementMode(wasdModeTemp, true);
        var camera = FindObjectOfType<CameraController>();
        if (camera != null)
            camera.ApplySavedMode();

        // Listeners are told that the key map may have changed.
        OnKeyMapUpdated?.Invoke();
    }
    
        
    private void LoadDefaultControlsConfiguration()
    {
        // The key map reset reloads the saved options into InputManager, so the defaults are set after it.
        keyBindChangerManager.ResetValues();

        // Toggles are set without notify, so InputManager is given the same defaults explicitly
        // below.
        attackMoveOnCursorToggle.SetIsOnWithoutNotify(InputManager.DEFAULT_ATTACK_MOVE_ON_CURSOR);
        attackMoveToLeftClickToggle.SetIsOnWithoutNotify(InputManager.DEFAULT_ATTACK_MOVE_TO_LEFT_CLICK);
        automaticAttackToggle.SetIsOnWithoutNotify(InputManager.DEFAULT_AUTO_ATTACK);
        mouseButtonDragScrollToggle.SetIsOnWithoutNotify(InputManager.DEFAULT_MOUSE_BUTTON_DRAG_SCROLL);
        InputManager.SetAttackMoveOnCursor(InputManager.DEFAULT_ATTACK_MOVE_ON_CURSOR);
        InputManager.SetAttackMoveToLeftClick(InputManager.DEFAULT_ATTACK_MOVE_TO_LEFT_CLICK);
        InputManager.SetAutomaticAttack(InputManager.DEFAULT_AUTO_ATTACK);
        InputManager.SetMouseButtonDragScroll(InputManager.DEFAULT_MOUSE_BUTTON_DRAG_SCROLL);
    }
    

    private void RestoreOldControlsConfiguration()
    {
        // Cursor speed, a mouse setting, is also restored here, before the control flags.
        cursorSpeedSlider.value =                cursorSpeedTemp;
        InputManager.SetAttackMoveOnCursor(attackMoveOnCursorTemp);
        InputManager.SetAttackMoveToLeftClick(attackMoveToLeftClickTemp);
        InputManager.SetAutomaticAttack(automaticAttackTemp);
        InputManager.SetMouseButtonDragScroll(mouseButtonDragScrollTemp);

        // Resets the draft and the stored mode, because SetDraftMovementMode may already have
        // written the draft to PlayerDB.
        wasdModeTemp = wasdModeOriginal;
        PlayerDB.userData.settings.UseWASDMovement = wasdModeOriginal;
        
        // The key map snapshot is saved back before SaveControlsConfiguration applies the movement
        // mode and raises OnKeyMapUpdated.
        InputManager.SaveKeyMap(keyMapTemp);

        SaveControlsConfiguration();
    }
    #endregion


    #region MOUSE
    
    private void LoadMouseConfiguration()
    {
        // The size is set without notify so a bound cursor-size handler does not fire while
        // loading. Speed uses value and can fire handlers.
        cursorScaleSlider.SetValueWithoutNotify(InputManager.GetCursorSize());
        cursorSpeedSlider.value = InputManager.GetMouseSensitivity();
        // The current cursor colour is kept for RestoreOldMouseConfiguration.
        cursorColorTemp = CursorController.instance.GetCursorColor();
        
        cursorScaleTemp = cursorScaleSlider.value;
        cursorSpeedTemp = cursorSpeedSlider.value;
    }
    
    private void SaveMouseConfiguration()
    {
        // Slider values are truncated to int before they reach InputManager.
        InputManager.SetCursorSize((int)cursorScaleSlider.value);
        InputManager.SetMouseSensitivity((int)cursorSpeedSlider.value);
        InputManager.SaveSettings();

        // Mouse sensitivity changed, so camera-speed listeners are notified.
        OnCameraSpeedUpdated?.Invoke();
    }
    
    private void LoadDefaultMouseConfiguration()
    {
        // Default cursor size 50 and speed 10. Assigning value raises the sliders' onValueChanged.
        cursorScaleSlider.value = 50;
        cursorSpeedSlider.value = 10;
        // The colour is reset at once and the preview swatch is updated to match.
        CursorController.instance.SetDefaultCursorColor();
        mouseColorPreview.color = CursorController.instance.GetCursorColor().color;
        
    }
    
    private void RestoreOldMouseConfiguration()
    {
        cursorScaleSlider.value =        cursorScaleTemp;
        cursorSpeedSlider.value =        cursorSpeedTemp;
        CursorController.instance.SetCursorColor(cursorColorTemp);
        
        SaveMouseConfiguration();
    }
    
    #endregion
    
    
    #region SOUNDS
    
    private void LoadSoundsConfiguration()
    {
        // The fallbacks 10 and 40 match LoadDefaultSoundsConfiguration. Mute flags are stored as
        // 1. A missing key reads 0, which means unmuted.
        musicSlider.value = PlayerPrefs.GetFloat("volumeMusic", 10);
        // Volume is set before its mute toggle. If SetMusicVolume is bound to the slider, it
        // clears the toggle, and setting the toggle afterwards keeps the stored mute state.
        musicMutedToggle.isOn = PlayerPrefs.GetInt("musicMuted") == 1;
        effectsSlider.value = PlayerPrefs.GetFloat("volumeEffects", 40);
        effectsMutedToggle.isOn = PlayerPrefs.GetInt("effectsMuted") == 1;

        // Mute-all is worked out from the two loaded toggles before the snapshot is taken.
        CheckMuteAllSoundsToggle();
        
        musicVolumeTemp = musicSlider.value;
        musicMutedTemp = musicMutedToggle.isOn;
        effectsVolumeTemp = effectsSlider.value;
        effectsMutedTemp = effectsMutedToggle.isOn;
        muteAllSoundsTemp = muteAllSoundsToggle.isOn;
    }
    
    private void SaveSoundsConfiguration()
    {
        AudioManager.instance.SetMusicVolume(musicSlider.value, true);
        AudioManager.instance.SetMusicSourceMuted(musicMutedToggle.isOn, true);

        AudioManager.instance.SetEffectsVolume(effectsSlider.value, true);
        AudioManager.instance.SetEffectsSourceMuted(effectsMutedToggle.isOn, true);

        // Listeners are told that the sound settings were committed.
        OnSoundUpdated?.Invoke();
    }
    
        
    private void LoadDefaultSoundsConfiguration()
    {
        // Defaults are shown in the controls only. They reach AudioManager through bound handlers
        // or through OnSave.
        musicSlider.value = 10;
        musicMutedToggle.isOn = false;
        effectsSlider.value = 40;
        effectsMutedToggle.isOn = false;
    }
    
        
    private void RestoreOldSoundsConfiguration()
    {
        // Sliders go first and toggles after, so the restored mute states are not cleared by the
        // volume handlers. Mute-all is set last.
        musicSlider.value = musicVolumeTemp;
        effectsSlider.value = effectsVolumeTemp;
        musicMutedToggle.isOn = musicMutedTemp;
        effectsMutedToggle.isOn = effectsMutedTemp;
        muteAllSoundsToggle.isOn = muteAllSoundsTemp;
        
        SaveSoundsConfiguration();
    }
    #endregion

    #endregion
    
    
    #region METHODS CALLED BY TOGGLES

    /// <summary>
    ///     Sets the current language selected. Called by the Language dropdown
    /// </summary>
    /// <param name="language"></param>
    public void ChangeLanguage(int language)
    {
        // Only the screen-mode texts are re-translated here, in place by index, with the key
        // pattern that GenerateScreenModeDropdownOptions uses.
        LocalizationManager.instance.ChangeLanguage(language);
        for (int i = 0; i < screenModeDropdown.options.Count; i++)
        {
            string screenModeLocKey = $"POPUP.SETTINGS_WINDOW_MODE_{i}";
            screenModeDropdown.options[i].text = LocalizationManager.instance.GetLocalizedValue(screenModeLocKey);
        }
        // The selection is set again from ScreenManager and the caption is refreshed, because the
        // selected option's text changed.
        screenModeDropdown.SetValueWithoutNotify((int)ScreenManager.instance.GetDefaultWindowMode());
        screenModeDropdown.RefreshShownValue();
    }


    /// <summary>
    ///     Sets the video Mode selected. Called by the Video mode dropdown
    /// </summary>
    /// <param name="mode">The mode selected</param>
    public void ChangeWindowMode(int mode)
    {
        Debug.Log("WINDOW MODE: " + mode);
        // An index with no matching WindowMode throws, for example an extra localized _N key
        // beyond the enum's members.
        if (!Enum.IsDefined(typeof(ScreenManager.WindowMode), mode))
            throw new ArgumentOutOfRangeException(nameof(mode), mode, null);
        
        ScreenManager.instance.SetDefaultWindowMode((ScreenManager.WindowMode)mode);
    }
    

    /// <summary>
    ///     Sets the resolution selected. Called by the resolution dropdown 
    /// </summary>
    /// <param name="resolutionIndex">The index of the resolution selected</param>
    public void SetResolution(int resolutionIndex)
    {
        // Parses the option text. "1920x1080" splits into "1920" and "1080".
        int width = int.Parse(resolutionDropdown.options[resolutionIndex].text.Split('x')[0]);
        int height = int.Parse(resolutionDropdown.options[resolutionIndex].text.Split('x')[1]);
        
        currentResolutionIndex = resolutionIndex;
        Debug.Log(currentResolutionIndex);
        
        // The index is persisted under ScreenManager's key, which LoadGeneralConfiguration reads
        // back.
        PlayerPrefs.SetInt(ScreenManager.instance.GetResolutionKey(), resolutionIndex);
        
        bool IsGameSettings = _currentSettingsMode == SettingsMode.MOBA || _currentSettingsMode == SettingsMode.WarmUp;
        bool IsClientSettings = _currentSettingsMode == SettingsMode.MAIN_MENU;
        
        // The window mode is fullscreen exactly when this is false.
        bool notFullscreenMode = ScreenManager.instance.GetDefaultWindowMode() != ScreenMode.Fullscreen;
        
        if (IsGameSettings)
        {
            // MOBA and WarmUp write only the Game keys.
            PlayerPrefs.SetInt("ResolutionWidthGame", width);
            PlayerPrefs.SetInt("ResolutionHeightGame", height);
        }
        else if (IsClientSettings)
        {
            // The main menu writes the Client keys, and also the Game keys when the window mode is
            // fullscreen.
            PlayerPrefs.SetInt("ResolutionWidthClient", width);
            PlayerPrefs.SetInt("ResolutionHeightClient", height);
            if(!notFullscreenMode)
            {
                PlayerPrefs.SetInt("ResolutionWidthGame", width);
                PlayerPrefs.SetInt("ResolutionHeightGame", height);
            }
        }
        else
        {
            // Mode None falls here and writes the Game keys.
            PlayerPrefs.SetInt("ResolutionWidthGame", width);
            PlayerPrefs.SetInt("ResolutionHeightGame", height);
        }
        
        PlayerPrefs.Save();
        
        // The resolution is applied at once, not on save.
        ScreenManager.instance.SetResolutionWithoutCoroutine(width, height);
    }


    /// <summary>
    ///     Call's the method to set the cursors size based on the value slider value
    /// </summary>
    /// <param name="value">The value of the cursor size slider</param>
    public void SetCursorSizeValue(float value)
    {
        // Live preview. The size is stored only by SaveMouseConfiguration.
        CursorController.instance.SetCursorSize(value);
    }
    
    
    /// <summary>
    ///     Call's the method to set the HUD's size based on the value slider value
    /// </summary>
    /// <param name="value">The value of the HUD size slider</param>
    public void SetHUDSizeValue(float value)
    {
        // Live preview. The HUD scale is stored only by SaveGeneralConfiguration.
        float newHUDSize = HUDControllerParent.GetHUDScale(value);
        OnResizeHUD?.Invoke(new Vector3(newHUDSize, newHUDSize, 1));
    }
    

    /// <summary>
    ///     Sets the value if the character must move to the cursor position after pressing the AttackMove input action.
    /// </summary>
    /// <param name="attackMoveOnCursor">Determines if the character must move to the cursor position after pressing the AttackMove input action.</param>
    public void OnAttackMoveOnCursorToggle(bool attackMoveOnCursor)
    {
        // Applied to InputManager at once. Cancel restores the snapshot value.
        InputManager.SetAttackMoveOnCursor(attackMoveOnCursor);
    }


    /// <summary>
    ///     Sets the value if the character must attack-move onto the ground by pressing the AttackMove input button together with the click of the left mouse button
    /// </summary>
    /// <param name="attackMoveToLeftClick">Determines if the character must attack-move onto the ground
    ///     by pressing the AttackMove input button together with the click of the left mouse button</param>
    public void OnAttackMoveToLeftClickToggle(bool attackMoveToLeftClick)
    {
        InputManager.SetAttackMoveToLeftClick(attackMoveToLeftClick);
    }


    /// <summary>
    ///     Sets the value if the character must automatically attack upon click, without requiring a spamming of the attack action
    /// </summary>
    /// <param name="automaticAttack">Determines if the character must automatically attack upon click </param>
    public void OnAutomaticAttack(bool automaticAttack)
    {
        InputManager.SetAutomaticAttack(automaticAttack);
    }

    /// <summary>
    ///     Sets the value if mouse button drag scroll is enabled
    /// </summary>
    public void OnMouseButtonDragScroll(bool dragScroll)
    {
        InputManager.SetMouseButtonDragScroll(dragScroll);
    }


    #region SOUNDS

    public void SetMusicVolume(float value)
    {
        // Moving the slider unmutes in the UI. The toggles are cleared without notify, so
        // OnMusicToggle and OnMuteAllSounds do not run.
        AudioManager.instance.SetMusicVolume(value);
        
        musicMutedToggle.SetIsOnWithoutNotify(false);
        muteAllSoundsToggle.SetIsOnWithoutNotify(false);
    }
    
    
    public void SetFXVolume(float value)
    {
        AudioManager.instance.SetEffectsVolume(value);
        
        effectsMutedToggle.SetIsOnWithoutNotify(false);
        muteAllSoundsToggle.SetIsOnWithoutNotify(false);
    }
    
    
    public void OnMusicToggle(bool toggle)
    {
        // Updates mute-all, so it turns on only when both sources are muted.
        AudioManager.instance.SetMusicSourceMuted(toggle);

        CheckMuteAllSoundsToggle();
    }
    
    
    public void OnEffectsToggle(bool toggle)
    {
        AudioManager.instance.SetEffectsSourceMuted(toggle);
        
        CheckMuteAllSoundsToggle();
    }

    
    public void OnMuteAllSounds(bool mute)
    {
        // isOn raises onValueChanged when the value changes, so each toggle's bound handler mutes
        // or unmutes its source and recomputes mute-all.
        foreach (var toggle in togglesToMute)
        {
            toggle.isOn = mute;
        }
    }

    
    private void CheckMuteAllSoundsToggle()
    {
        // Mute-all is on only if every toggle in the list is on. Music muted with effects unmuted
        // gives off. It is set without notify so OnMuteAllSounds does not run.
        foreach (var toggle in togglesToMute)
            if(!toggle.isOn)
            {
                muteAllSoundsToggle.SetIsOnWithoutNotify(false);
                return;
            }
            
        muteAllSoundsToggle.SetIsOnWithoutNotify(true);
    }
    #endregion

    #endregion
    

    #region METHODS CALLED BY BUTTONS
    
    /// <summary>
    ///     Opens the panel passed as parameter in the UI
    /// </summary>
    /// <param name="aPanel">The panel to open</param>
    private void OpenPanel(GameObject aPanel)
    {
        // A panel missing from the prefab only logs a warning.
        if (aPanel == null)
        {
            Debug.LogWarning(">>>SettingsPopUp: Tried to open a panel that is not assigned in the prefab.");
            return;
        }

        // The same panel does nothing. A switch hides the old panel and shows the new one.
        if (aPanel == currentPanel)
        {
            return;
        }

        currentPanel.SetActive(false);
        currentPanel = aPanel;
        currentPanel.SetActive(true);
    }
    
    
    /// <summary>
    ///     Opens the general settings panel
    /// </summary>
    public void OnSelectGeneral()
    {
        OpenPanel(generalPanel);
    }    
    
    
    /// <summary>
    ///     Opens the controls settings panel
    /// </summary>
    public void OnSelectControls()
    {
        OpenPanel(controlsPanel);
    }
    
    
    /// <summary>
    ///     Opens the mouse settings panel
    /// </summary>
    public void OnSelectMouse()
    {
        OpenPanel(mousePanel);
    }

    
    /// <summary>
    ///     Opens the sounds settings panel
    /// </summary>
    public void OnSelectSound()
    {
        OpenPanel(soundsPanel);
    }
    
    public void OnSelectNotifications()
    {
        OpenPanel(notificationsPanel);
    }

    
    /// <summary>
    ///     Closes the settings popup and reverts every change made on it while it was open
    /// </summary>
    public void Close()
    {
        // While a key binding is being captured, the close goes to keyBindChangerManager instead
        // and the settings popup stays open.
        if (!keyBindChangerManager.isChangingBinding)
        {
            PopupsManager.instance.Close();
        }
        else
        {
            keyBindChangerManager.ClosePopUp();
        }
    }
    
    
    /// <summary>
    ///     Cancels every change made on the popup by resetting the old configuration
    /// </summary>
    public void OnCancel()
    {
        // Called through OnClosedPopUpEvent. Each Restore* writes its snapshot back through its
        // Save* method.
        AnalyticsUg.SettingsPopUp("home_footer_settings", true, OpenAndCloseSettingsMethod.cancel);

        RestoreOldGeneralConfiguration();
        RestoreOldControlsConfiguration();
        RestoreOldMouseConfiguration();
        RestoreOldSoundsConfiguration();

        // Unsubscribes itself and the resolution handler so a later close cannot run this again.
        OnClosedPopUpEvent -= OnCancel;
        ScreenManager.instance.OnUpdatedResolution -= SetCurrentResolution;
    }

    /// <summary>
    ///     Save all the configuration changes made in the popup
    /// </summary>
    public void OnSave()
    {
        AnalyticsUg.SettingsPopUp("home_footer_settings", true, OpenAndCloseSettingsMethod.save);

        // Commits each group through the same paths that cancel uses.
        SaveGeneralConfiguration();
        SaveControlsConfiguration();
        SaveMouseConfiguration();
        SaveSoundsConfiguration();

        // OnCancel must be removed before closing; otherwise the close event would restore the
        // snapshots over the saved values.
        OnClosedPopUpEvent -= OnCancel;
        ScreenManager.instance.OnUpdatedResolution -= SetCurrentResolution;
        
        PopupsManager.instance.Close();

        // A window-mode change inside a training restarts it, without a confirmation popup.
        if (screenModeDropdown.value != screenModeTemp)
        {
            bool IsGameSettings = _currentSettingsMode == SettingsMode.MOBA || _currentSettingsMode == SettingsMode.WarmUp;
            if (IsGameSettings) RestartTraining();
        }
    }
    
    
    /// <summary>
    ///     Load default configuration of the open panel
    /// </summary>
    public void OnDefaultConfiguration()
    {
        // Only the visible panel is reset, and nothing is saved until OnSave. The notifications
        // panel has no defaults.
        if (currentPanel == generalPanel)
        {
            LoadDefaultGeneralConfiguration();
        }
        else if (currentPanel == controlsPanel)
        {
            LoadDefaultControlsConfiguration();
        }
        else if (currentPanel == mousePanel)
        {
            LoadDefaultMouseConfiguration();
        }
        else if (currentPanel == soundsPanel)
        {
            LoadDefaultSoundsConfiguration();
        }
    }
    
    
    /// <summary>
    ///     Opens modal popup to confirm exit the current training
    /// </summary>
    public void OnExitGame()
    {
        // ExitGame runs only when the player confirms in the modal.
        UnityAction[] actions = { ExitGame };
        PopupsManager.instance.OpenModalPopUp("POPUP.SETTINGS_EXIT_TRAINING", actions);
    }
    
    
    /// <summary>
    ///     Exits to the main menu
    /// </summary>
    private void ExitGame()
    {
        AnalyticsUg.TaskFinished(TaskFinishedState.exit);
        // The session is pushed before the main scene is loaded.
        CustomSaveSession.Push();
        SceneManager.LoadScene("MainScene");
    }

    
    /// <summary>
    ///     Opens a modal popup to confirm restarting the training
    /// </summary>
    public void OnRestartTraining()
    {
        // Outside a training there is nothing to restart, so only an error is logged.
        if (TrainingConfig.GetCurrentTrainingData() == null)
        {
            Debug.LogError(">>>Settings: Couldn't find training data. Maybe you are not in a training?");
            return;
        }
        
        UnityAction[] actions = { RestartTraining };
        PopupsManager.instance.OpenModalPopUp("POPUP.SETTINGS_RESTART_TRAINING", actions);
    }

    
    /// <summary>
    ///     Restarts the training
    /// </summary>
    private void RestartTraining()
    {
        AnalyticsUg.TaskFinished(TaskFinishedState.retry);
        TrainingLoader.RestartTraining();
    }
    #endregion
    

    public void OnRecalculateControlsScrollRect()
    {
        // Delayed by 0.03 seconds so the layout is rebuilt after the controls content has changed.
        Invoke(nameof(RecalculateControlsScrollRect), 0.03f);
    }

    private void RecalculateControlsScrollRect()
    {
        LayoutRebuilder.ForceRebuildLayoutImmediate(controlsContent);
    }


    /// <summary>
    /// UI shown only while the draft movement mode is WASD.
    /// </summary>
    [SerializeField] private List<GameObject> wasdExclusiveUIElements;

    internal void RefreshMovementModeUI()
    {
        // Re-reads the stored mode and takes a new key map snapshot, so a later cancel returns to
        // this state.
        wasdModeTemp = PlayerDB.userData.settings.UseWASDMovement;
        foreach (var element in wasdExclusiveUIElements)
            element.SetActive(wasdModeTemp);

        keyMapTemp = (KeyCast[])InputManager.GetCurrentKeyMap().Clone();
        keyBindChangerManager.ResetValues();
    }

    public bool IsDraftMovementModeWasd()
    {
        return wasdModeTemp;
    }

    public void SetDraftMovementMode(bool useWasd)
    {
        // The draft goes straight to PlayerDB and the key map is reloaded from it.
        // wasdModeOriginal stays unchanged for cancel.
        wasdModeTemp = useWasd;
        
        PlayerDB.userData.settings.UseWASDMovement = useWasd;
        InputManager.LoadKeyMap();

        foreach (var element in wasdExclusiveUIElements)
            element.SetActive(wasdModeTemp);

        
        // Includes inactive children, so buttons on hidden panels also refresh their visuals.
        KeybindModeButton[] bindingButtons = GetComponentsInChildren<KeybindModeButton>(true);
        foreach (var bindingButton in bindingButtons)
        {
            bindingButton.UpdateVisuals();
        }
    }
}
