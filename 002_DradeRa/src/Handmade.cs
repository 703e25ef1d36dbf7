/*
 * Provides desktop UI plumbing: a software mouse cursor that can replace the system cursor, window
 * dragging and focus watching through Win32 calls, toggles that poll account-link checks, a
 * keybind importer that parses an .ini file into the player's key maps, a localized dropdown for a
 * flash-handling setting, and a judge for attack timing. CursorController reads its settings from
 * PlayerDB.userData in Initialize and writes them back in SaveSettings, so userData must be loaded
 * before either call. Each LateUpdate either copies the system cursor position into MyBaseInput or
 * moves the software cursor and reports that position instead. DraggableHeader and FocusHandler
 * rely on the ScreenManager and PopupsManager singletons being present.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using SFB;
using System;
using System.Runtime.InteropServices;
using Firebase.Firestore;
using System.Threading.Tasks;
using TMPro;

/// <summary>
/// Unity adds an Image to this object if it has none. The sprites that are drawn come from the
/// separately assigned _image and _outline references.
/// </summary>
[RequireComponent(typeof(Image))]
public class CursorController : MonoBehaviour
{
    /// <summary>
    /// Global access point. It is set in Awake, so the last CursorController to wake overwrites any
    /// earlier one.
    /// </summary>
    public static CursorController instance;

    [Tooltip("-1 Windows\n0 Default\n1 Allies\n2 Enemies\n3 Move attack")]
    [SerializeField] private CursorColorSO _cursorColors;
    /// <summary>
    /// Indexed by the CursorSprite value cast to int, so the order must match the enum and hold an
    /// entry for every non-Windows value. _outlineSprites follows the same rule.
    /// </summary>
    [SerializeField] private Sprite[] _sprites;
    [SerializeField] private Sprite[] _outlineSprites;
    [SerializeField] private Image _image;
    [SerializeField] private Image _outline;

    private CursorColor _selectedCursorColor;
    private CursorSprite currentCursorSprite;
    private CursorSprite defaultCursorSprite = CursorSprite.Windows;

    /// <summary>
    /// Software cursor position in screen pixels, with the origin at the bottom-left as in
    /// Input.mousePosition. LateUpdate clamps it to the screen.
    /// </summary>
    [HideInInspector] public Vector2 position;

    private RectTransform rectTransform;
    /// <summary>
    /// Set only by SetSensitivity. It scales raw mouse deltas into pixels per frame.
    /// </summary>
    private float mouseSpeedMultiplier;
    private MyBaseInput _baseInput;

    /// <summary>
    /// Width of the edge band, in pixels, that CursorOnBorderScreen reports as touching a border.
    /// </summary>
    private const float CAMERA_MOVEMENT_THRESHOLD = 12;

    void Awake()
    {
        // Transform.parent is kept across scene loads, so the whole cursor hierarchy survives.
        // Unity only honours DontDestroyOnLoad on root objects, so the parent must sit at the
        // scene root.
        instance = this;
        rectTransform = GetComponent<RectTransform>();
        // The event system's input override is found by searching the scene. If there is none, the
        // two position-sync methods do nothing, but GetMousePosition dereferences it without a
        // check.
        _baseInput = FindObjectOfType<MyBaseInput>();
        DontDestroyOnLoad(transform.parent);
    }
        
    void Start()
    {
        SetCursor(CursorSprite.Windows);
    }

    /// <summary>
    /// Must be called after PlayerDB.userData has been loaded, because it applies the saved
    /// sensitivity, size and colour key.
    /// </summary>
    public void Initialize()
    {
        SetSensitivity(PlayerDB.userData.settings.mouseSensitivity);
        SetCursorSize(PlayerDB.userData.settings.cursorSize);
        SetCursorColor(_cursorColors.GetCursor(PlayerDB.userData.settings.cursorColorKey));
    }

    /// <summary>
    /// Runs after the other Update calls, so any SetCursor change made this frame is already in
    /// effect before the position is synced.
    /// </summary>
    void LateUpdate()
    {
        if (currentCursorSprite == CursorSprite.Windows)
        {
            Cursor.visible = true;

            // In system-cursor mode the UI event system is fed the real mouse position, so clicks
            // land where the visible cursor is.
            SetMousePositionEqualsWindowsCursorPosition();

            return;
        }

        // Software mode builds the position from raw axis deltas rather than Input.mousePosition.
        // The image can therefore move at its own speed while the hidden system cursor is
        // confined.
        position += new Vector2(Input.GetAxisRaw("Mouse X"), Input.GetAxisRaw("Mouse Y")) * mouseSpeedMultiplier;
        HandleCursorPositionIfOutsideScreenSize();

        // The image is moved first and its RectTransform position is then copied into MyBaseInput,
        // so UI raycasts hit exactly where the drawn cursor is.
        transform.position = position;

        SetMousePositionEqualsCursorPosition();

        // Confinement is reapplied every frame in software mode, which undoes any
        // SetNoneCursorState call for as long as a non-Windows sprite is active.
        if (Cursor.lockState != CursorLockMode.Confined)
        {
            Cursor.lockState = CursorLockMode.Confined;
        }
    }

    private void SetMousePositionEqualsWindowsCursorPosition()
    {
        if (_baseInput == null)
        {
            return;
        }

        // Overwrites the position that MyBaseInput reports, so UI raycasts follow the system
        // cursor.
        _baseInput.CursorPosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
    }

    private void SetMousePositionEqualsCursorPosition()
    {
        if (_baseInput == null)
        {
            return;
        }

        _baseInput.CursorPosition = new Vector2(rectTransform.position.x, rectTransform.position.y);
    }

    /// <summary>
    /// Restores whichever sprite DefineDefaultCursor last chose. At the start this is the Windows
    /// system cursor.
    /// </summary>
    public void SetDefaultCursor() => SetCursor(defaultCursorSprite);

    public void DefineDefaultCursor(CursorSprite id)
    {
        defaultCursorSprite = id;
        SetCursor(defaultCursorSprite);
    }

    public void SetCursor(CursorSprite cursorSprite)
    {
        // Setting the same sprite again returns early, so the position is not re-seeded and the
        // image is not re-enabled.
        if (cursorSprite == currentCursorSprite)
        {
            return;
        }

        currentCursorSprite = cursorSprite;

        // The Windows value hides both overlay images and shows the system cursor again.
        // LateUpdate then syncs positions from the real mouse.
        if (currentCursorSprite == CursorSprite.Windows)
        {
            Cursor.visible = true;
            _image.enabled = false;
            _outline.enabled = false;

            return;
        }

        _image.sprite = _sprites[(int)currentCursorSprite];
        _outline.sprite = _outlineSprites[(int)currentCursorSprite];

        // The move-attack sprite is centred on the hotspot. All other sprites pivot at the
        // top-left corner (Vector2.up = (0,1)), so their tip sits on the cursor position. Only the
        // image pivot is set in the centred case.
        if (currentCursorSprite == CursorSprite.MoveAttack)
        {
            _image.rectTransform.pivot = new Vector2(0.5f, 0.5f);
        }
        else
        {
            _image.rectTransform.pivot = Vector2.up;
            _outline.rectTransform.pivot = Vector2.up;
        }

        // Seeds the software cursor from the last position MyBaseInput reported. Switching from
        // the system cursor therefore starts the drawn cursor where the real one was, rather than
        // jumping.
        position = GetMousePosition();

        transform.position = position;

        _image.enabled = true;
        _outline.enabled = true;
        Cursor.visible = false;
    }

    public void SetConfinedCursorState()
    {
        // Confinement is skipped while the scene named MainScene is active. In every other scene
        // the system cursor is kept inside the window.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "MainScene") return;
        Cursor.lockState = CursorLockMode.Confined;
    }

    public void SetNoneCursorState()
    {
        Cursor.lockState = CursorLockMode.None;
    }

    /// <summary>
    /// Maps a settings value to pixels per raw mouse unit through a continuous three-piece linear
    /// curve on sensitivity*5. For example, 4 gives 20, then 0.025*20-0.25 = 0.25, then ×20 = 5.
    /// The value 2 gives 10, then 0.140625, then 2.8125. The value 12 gives 60, then 1.5, then 30.
    /// The pieces meet at 20 (0.25) and at 50 (1.0), so there is no jump between ranges.
    /// </summary>
    private void SetSensitivity(float sensitivity)
    {
        sensitivity *= 5;
        if (sensitivity < 20)
        {
            mouseSpeedMultiplier = 0.0109375f * sensitivity + 0.03125f;
        }

        if (sensitivity >= 20 && sensitivity <= 50)
        {
            mouseSpeedMultiplier = 0.025f * sensitivity - 0.25f;
        }

        if (sensitivity > 50)
        {
            mouseSpeedMultiplier = 0.05f * sensitivity - 1.5f;
        }

        mouseSpeedMultiplier *= 20;
    }

    public void SetCursorSize(float value)
    {
        // value is read as 0–100 and mapped to 32–62 pixels. For example, 50 gives 47. Mathf.Lerp
        // clamps its factor, so values outside that range stay at 32 or 62.
        float sizeDelta = Mathf.Lerp(32f, 62f, value / 100f);
        _image.rectTransform.sizeDelta = new Vector2(sizeDelta, sizeDelta);
        _outline.rectTransform.sizeDelta = new Vector2(sizeDelta, sizeDelta);
    }

    /// <summary>
    /// Only the outline is tinted. The stored CursorColor also supplies the colorKey that
    /// SaveSettings writes out.
    /// </summary>
    public void SetCursorColor(CursorColor cursor)
    {
        _selectedCursorColor = cursor;
        _outline.color = _selectedCursorColor.color;
    }

    public void SetDefaultCursorColor()
    {
        _selectedCursorColor = _cursorColors.defaultCursorColor;
        _outline.color = _selectedCursorColor.color;
    }

    public CursorColor GetCursorColor()
    {
        return _selectedCursorColor;
    }

    /// <summary>
    /// Copies the current InputManager values and the selected colour key into
    /// PlayerDB.userData.settings, then reapplies sensitivity and size, so the running cursor
    /// matches what was stored.
    /// </summary>
    public void SaveSettings()
    {
        PlayerDB.userData.settings.mouseSensitivity = InputManager.GetMouseSensitivity();
        PlayerDB.userData.settings.cursorSize = InputManager.GetCursorSize();
        PlayerDB.userData.settings.cursorColorKey = _selectedCursorColor.colorKey;

        SetSensitivity(InputManager.GetMouseSensitivity());
        SetCursorSize(InputManager.GetCursorSize());
    }

    /// <summary>
    /// Clamps the position to [0, width-1] × [0, height-1]. On a 1920-wide screen, for example, x
    /// never passes 1919, so the cursor cannot leave the visible pixels.
    /// </summary>
    private void HandleCursorPositionIfOutsideScreenSize()
    {
        if (position.x < 0)
        {
            position.x = 0;
        }

        if (position.x >= Screen.width)
        {
            position.x = Screen.width - 1;
        }

        if (position.y < 0)
        {
            position.y = 0;
        }

        if (position.y >= Screen.height)
        {
            position.y = Screen.height - 1;
        }
    }

    /// <summary>
    /// Returns a per-axis direction of -1, 0 or +1 for an edge band 12 pixels wide. On a 1920-wide
    /// screen, x values 0–11 give -1 and 1908–1919 (x &gt; 1907) give +1. Since y starts at the
    /// bottom, -1 on y means the bottom edge. The result is the zero vector when the cursor is away
    /// from the edges.
    /// </summary>
    public Vector2 CursorOnBorderScreen()
    {
        Vector2 direction = new();

        if (position.x < CAMERA_MOVEMENT_THRESHOLD)
        {
            direction.x = -1;
        }

        else if (position.x > Screen.width - 13)
        {
            direction.x = 1;
        }

        if (position.y < CAMERA_MOVEMENT_THRESHOLD)
        {
            direction.y = -1;
        }

        else if (position.y > Screen.height - 13)
        {
            direction.y = 1;
        }

        return direction;
    }

    /// <summary>
    /// Returns whatever MyBaseInput last reported, whether from the system cursor or from the
    /// software cursor.
    /// </summary>
    public Vector2 GetMousePosition()
    {
        return _baseInput.mousePosition;
    }
}

/// <summary>
/// Feeds the UI event system a cursor position chosen by CursorController instead of the hardware
/// mouse. Any input module that reads through this BaseInput raycasts at CursorPosition.
/// </summary>
public class MyBaseInput : BaseInput
{
    public override Vector2 mousePosition { get { return CursorPosition; } }

    /// <summary>
    /// Starts at the screen centre, computed with integer division, until CursorController writes
    /// its first position.
    /// </summary>
    [NonSerialized] public Vector2 CursorPosition = new Vector2(Screen.width / 2, Screen.height / 2);
}
/// <summary>
/// Clears the event system's selection after each click, so the button does not stay in its
/// selected state. It requires a Button on the same object.
/// </summary>
public class DeselectOnClick : MonoBehaviour
{
    private Button _button;

    private void Awake()
    {
        _button = GetComponent<Button>();

        _button.onClick.AddListener(() => UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null));
    }
}

/// <summary>
/// Moves the native window while its UI header is dragged. The pointer position at drag start is
/// kept, and each drag frame moves the window by the pointer's offset from that anchor. Because
/// Input.mousePosition is relative to the window, the offset falls back towards zero once the
/// window has followed the pointer.
/// </summary>
public class DraggableHeader : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    private Vector2 _mousePos;
    private WindowsWindowHelper.RECT _winPos;
    private IntPtr _hWnd;

    public void OnBeginDrag(PointerEventData eventData)
    {
        MoveWindowDown();
    }

    public void OnDrag(PointerEventData eventData)
    {
        MoveWindowDrag();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        StopDragOnMouseUp();
    }

    /// <summary>
    /// Must run before MoveWindowDrag, because it captures the window handle and the starting
    /// window rectangle that the drag step adds offsets to.
    /// </summary>
    public void MoveWindowDown()
    {
        if (ScreenManager.instance.CanDragWindow)
        {
            _hWnd = ScreenManager.instance.HWnd;
            WindowsWindowHelper.GetWindowRect(_hWnd, out _winPos);
            _mousePos = Input.mousePosition;
        }
    }

    public void MoveWindowDrag()
    {
        if (ScreenManager.instance.CanDragWindow && Input.GetMouseButton(0))
        {
            ScreenManager.instance.dragging = true;
            Vector2 mouse = Input.mousePosition;
            // Offsets are truncated to whole pixels. Unity's mouse y grows upwards while window
            // coordinates grow downwards, so moving 5 right and 3 up gives Left+5 and Top-3.
            int offsetX = (int)mouse.x - (int)_mousePos.x;
            int offsetY = (int)mouse.y - (int)_mousePos.y;
            if (offsetX != 0 || offsetY != 0)
            {
                _winPos.Left += offsetX;
                _winPos.Top -= offsetY;
                // The window is moved to the new corner with ScreenManager's stored width and
                // height, so dragging keeps its size.
                WindowsWindowHelper.MoveWindow(_hWnd, _winPos.Left, _winPos.Top, ScreenManager.instance.ScreenWidth, ScreenManager.instance.ScreenHeight, true);
            }
        }
    }

    public void StopDragOnMouseUp()
    {
        ScreenManager.instance.dragging = false;
    }
}

/// <summary>
/// Polls an account-link check every CHECK_PERIOD_SECONDS for as long as the object is enabled, and
/// mirrors each result onto a toggle. Subclasses supply the check and the page that Redirect opens.
/// </summary>
public abstract class ExternalAppLinkageUI : MonoBehaviour
{
    [SerializeField] private Toggle _verifiedToggle;

    public const float CHECK_PERIOD_SECONDS = 5;

    private Coroutine _coroutine;

    private void OnEnable()
    {
        // A fresh coroutine is started on each enable and the stored handle is stopped on disable,
        // so only one polling loop runs per enable cycle.
        _coroutine = StartCoroutine(CheckValidationCoroutine());
    }

    private void OnDisable()
    {
        StopCoroutine(_coroutine);
    }

    /// <summary>
    /// Fire-and-forget: the toggle is set whenever the awaited check completes. The coroutine does
    /// not wait for it and only spaces the starts five seconds apart.
    /// </summary>
    private async void CheckValidation() => SetVerified(await IsVerified());

    private IEnumerator CheckValidationCoroutine()
    {
        while (true)
        {
            CheckValidation();

            yield return new WaitForSeconds(CHECK_PERIOD_SECONDS);
        }
    }

    private void SetVerified(bool verified) => _verifiedToggle.isOn = verified;

    protected abstract System.Threading.Tasks.Task<bool> IsVerified();
    public abstract void Redirect();
}

public class ExternalAppLinkageUIDiscord : ExternalAppLinkageUI
{
    private const string DISCORD_PLAY_LOL_CHANNEL_URL = "https://chat.example/channels/community/play";

    /// <summary>
    /// Verification is taken from PlayerDB.IsUserRegisteredOnDiscord.
    /// </summary>
    protected override async Task<bool> IsVerified() => await PlayerDB.IsUserRegisteredOnDiscord();

    public override void Redirect() => Application.OpenURL(DISCORD_PLAY_LOL_CHANNEL_URL);
}

public class ExternalAppLinkageUIRiot : ExternalAppLinkageUI
{
    private const string DISCORD_PLAY_LOL_INPUT_URL = "https://chat.example/channels/community/account-link";

    /// <summary>
    /// Verification is taken from PlayerDB.IsUserLinkedWithRiotID.
    /// </summary>
    protected override async Task<bool> IsVerified() => await PlayerDB.IsUserLinkedWithRiotID();

    public override void Redirect() => Application.OpenURL(DISCORD_PLAY_LOL_INPUT_URL);
}

public partial class LoLInputImporter : MonoBehaviour
{
    [SerializeField] private KeyBindChanger keyBindChangerManager;
    [SerializeField] private Button importButton, infoButton;

    void Start()
    {
        importButton.onClick.AddListener(OnClick);

        infoButton.onClick.AddListener(OpenInfoURL);
    }

    void OnClick()
    {
        // A single-file picker filtered to .ini files. Cancelling returns an empty array, and then
        // nothing happens.
        var paths = StandaloneFileBrowser.OpenFilePanel("Title", "", "ini", false);

        if (paths.Length > 0)
        {
            // The local path is turned into an absolute file URI, so UnityWebRequest can read it
            // like a download.
            var path = new Uri(paths[0]);
            StartCoroutine(OutputRoutine(path.AbsoluteUri));
        }
    }

    IEnumerator OutputRoutine(string url)
    {
        Debug.Log(">>>>>>>> Starting file load from path: " + url);

        using var www = UnityWebRequest.Get(url);
        yield return www.SendWebRequest();

        if (www.result == UnityWebRequest.Result.ProtocolError || www.result == UnityWebRequest.Result.ConnectionError)
        {
            Debug.LogError(">>> Error while loading file from URI: " + url + " | " + www.error);
            ShowToast("POPUP.LOL_INPUT.IMPORT_FAILED");
            
            yield break;
        }

        try
        {
            Debug.Log(">>> File loaded successfully. Parsing contents...");
            Debug.Log(">>> Raw content loaded from URI: " + url);

            // Lines are split on '\n' only. Windows line endings leave a trailing '\r', which is
            // stripped from values below and trimmed away for section headers.
            var lines = www.downloadHandler.text.Split('\n');
            string currentSection = "";
            var success = 0;
            
            // Ensure keyMapping/keyMappingWASD entries exist before importing.
            if (PlayerDB.userData.settings.keyMapping == null)
            {
                PlayerDB.userData.settings.keyMapping = InputManager.CreateDefaultKeyMap(false);
            }
            if (PlayerDB.userData.settings.keyMappingWASD == null)
            {
                PlayerDB.userData.settings.keyMappingWASD = InputManager.CreateDefaultKeyMap(true);
            }

            foreach (var line in lines)
            {
                var trimmedLine = line.Trim();
                
                // 1. Check for section headers: [GENERAL] or [WASD]
                if (trimmedLine.StartsWith("[") && trimmedLine.EndsWith("]") && !trimmedLine.Contains("="))
                {
                    // Strips the brackets, so "[WASD]" gives "WASD". The section name stays in
                    // effect for every following line until the next header.
                    currentSection = trimmedLine.Substring(1, trimmedLine.Length - 2);
                    Debug.Log(">>> Found section: " + currentSection);
                    continue;
                }

                // 2. Parse Key-Value content
                var parts = line.Split("=");
                // Lines without "=" or with a blank value are skipped. The key is taken from the
                // untrimmed line.
                if (parts.Length > 1 && !string.IsNullOrWhiteSpace(parts[1]))
                {
                    var field = parts[0];
                    var inputCombination = parts[1].Replace("\r", "");
                    
                    // Keys outside the WASD section are written into the standard map under their
                    // names as written, with no renaming.
                    KeyCast[] targetMap = PlayerDB.userData.settings.keyMapping;

                    // 3. Handle WASD Section Remapping and Target Map
                    if (currentSection == "WASD")
                    {
                        targetMap = PlayerDB.userData.settings.keyMappingWASD;
                        
                        switch (field)
                        {
                            case "MoveUp": field = "evtMoveForward"; break;
                            case "MoveDown": field = "evtMoveBackward"; break;
                            case "MoveLeft": field = "evtMoveLeft"; break;
                            case "MoveRight": field = "evtMoveRight"; break;
                            
                            case "PlayerPingCursorDanger": field = "evntPlayerPingCursorDanger"; break;
                            case "PlayerPingCursor": field = "evntPlayerPingCursor"; break; 
                            case "SmartInteract": field = "evtPlayerSelectClick"; break;
                            
                            default:
                                // Add the "evt" prefix if missing
                                if (!field.StartsWith("evt"))
                                {
                                    // Other WASD keys get the "evt" prefix so they match KeyAction
                                    // names. For example, "Attack" becomes "evtAttack", while
                                    // names already starting with "evt" are kept.
                                    field = "evt" + field;
                                }
                                break;
                        }
                    }

                    // 4. Handle 2-key combination
                    if (inputCombination.Contains(','))
                    {
                        // Logic for 2-key combination (assumes two valid keys are provided)
                        for (var x = 0; x < 2; x++)
                        {
                            // A value such as "Q,W" fills binding slots 0 and 1. Parts after the
                            // second comma are ignored, and "Q," passes an empty second key to
                            // SetInputKey.
                            var combination = inputCombination.Split(',');
                            success += SetInputAction(field, combination[x], x, targetMap);
                        }

                        continue;
                    }
                    
                    // 5. Handle 1-key combination
                    success += SetInputAction(field, inputCombination, 0, targetMap);
                }
            }

            // success counts single key assignments, so a two-key line can add 0, 1 or 2.
            Debug.Log($" >>> Finished parsing. Total successful imports: {success}");
            
            if (success > 0)
            {
                // Persistence and UI refresh happen only when at least one key was accepted. A
                // file with no usable lines leaves the live key maps untouched by reloads and
                // shows the failure toast.
                InputManager.LoadKeyMap();
                InputManager.SaveSettings();
                keyBindChangerManager.RefreshValues();
                
                AnalyticsUg.KeybindsImported();
                ShowToast("POPUP.LOL_INPUT.IMPORT_SUCCESS");
            }
            else
            {
                Debug.LogWarning(">>> No valid keybinds imported.");
                ShowToast("POPUP.LOL_INPUT.IMPORT_FAILED");
            }
        }
        catch (Exception ex)
        {
            Debug.LogError(">>>Error while Importing League Inputs. Message: " + ex.Message + " | " + ex.StackTrace);
            ShowToast("POPUP.LOL_INPUT.IMPORT_FAILED");
        }
    }

    private int SetInputAction(string field, string inputCombination, int bindingIndex, KeyCast[] targetMap)
    {
        // The field must match a KeyAction name exactly as produced above. Unknown actions are
        // logged and count as 0.
        if (!Enum.TryParse(field, out KeyAction result))
        {
            Debug.LogWarning(">>> Failed to parse KeyAction for field: " + field + ". Skipping.");
            return 0;
        }

        // The raw string from the file is passed directly to SetInputKey for validation.
        if (!SetInputKey(result, inputCombination, bindingIndex, targetMap))
        {
            return 0;
        }
        
        return 1;
    }
    
    public async void OpenInfoURL()
    {
        // Reads the WebGuides/KeybindsImport document from Firestore and opens the address stored
        // in its "URL" field. The fetch finishes before the browser is opened.
        var document = await FirebaseFirestore.DefaultInstance.Collection("WebGuides").Document("KeybindsImport").GetSnapshotAsync();
        var data = document.ToDictionary();

        Application.OpenURL(FSConverter.ToString("URL", data));
    }

    private void ShowToast(string messageKey)
    {
        // Toasts are skipped silently when no PopupsManager exists. The import result is then only
        // visible in the log.
        if (PopupsManager.instance == null)
        {
            return;
        }
        
        var toast = PopupsManager.instance.OpenToastPopUp(messageKey);
        if (toast != null)
        {
            // Sets the toast's buttons so that clicking closes it.
            toast.SetOnClickDefaultButtons(new UnityEngine.Events.UnityAction[] { toast.OnClosePopUp });
        }
    }
}

public class FlashSettingsDropdown : MonoBehaviour
{
    private TMP_Dropdown _dropdown;

    private void Awake() => _dropdown = GetComponent<TMP_Dropdown>();

    private void OnEnable() => StartCoroutine(OnEnableCoroutine());

    /// <summary>
    /// Waits frame by frame until LocalizationManager exists and reports ready, so option labels
    /// are never built from missing translations.
    /// </summary>
    private IEnumerator OnEnableCoroutine()
    {
        if (_dropdown == null)
        {
            _dropdown = GetComponent<TMP_Dropdown>();
        }

        if (_dropdown == null)
        {
            Debug.LogError("FlashSettingsDropdown: Missing TMP_Dropdown component!");
            yield break;
        }

        while (LocalizationManager.instance == null || !LocalizationManager.instance.GetIsReady())
        {
            yield return null;
        }

        SetupDropdown();
    }

    private void SetupDropdown()
    {
        _dropdown.ClearOptions();

        var options = System.Enum.GetNames(typeof(FlashHandlingType));
        var localizedOptions = new List<string>();

        foreach (var option in options)
        {
            // Each enum name is upper-cased into a key. A name such as Auto, for example, becomes
            // CONFIG.KEYBINDS_FLASH_HANDLING_MODE_AUTO.
            var localizationKey = $"CONFIG.KEYBINDS_FLASH_HANDLING_MODE_{option.ToUpper()}";
            var localized = LocalizationManager.instance.GetLocalizedValue(localizationKey);
            localizedOptions.Add(localized);
        }

        _dropdown.AddOptions(localizedOptions);

        // The option index is treated as the enum value, both here and in OnValueChanged. GetNames
        // lists names ordered by value, so the two only line up if FlashHandlingType runs 0, 1, 2,
        // … Setting the value without notify keeps the initial load from counting as a user
        // change.
        _dropdown.SetValueWithoutNotify((int)PlayerDB.userData.settings.flashHandlingWhenWASD);

        // The listener is removed before it is added, so re-enabling the object does not stack
        // duplicate handlers.
        _dropdown.onValueChanged.RemoveListener(OnValueChanged);

        _dropdown.onValueChanged.AddListener(OnValueChanged);
    }

    private void OnValueChanged(int index)
    {
        var settings = PlayerDB.userData.settings;

        settings.flashHandlingWhenWASD = (FlashHandlingType)index;
        PlayerDB.userData.settings = settings;
    }
}

/// <summary>
/// Watches the z-order of this app's window against two external windows found by title. Outside
/// MainScene it opens the settings popup when this window sits lower than either of them, or when
/// the app loses focus, but never while another popup is open.
/// </summary>
public class FocusHandler : MonoBehaviour
{
    private string _melneDexAppName;
    private IntPtr _melneDexApp;
    private IntPtr _leagueClientAppWindow;
    private const string LEAGUE_QUEUE_APP_WINDOW_NAME = "League of Legends";
    private IntPtr _inGameLeagueAppWindow;
    private const string IN_GAME_LEAGUE_APP_WINDOW_NAME = "League of Legends (TM) Client";
    private SettingsPopUpHandler _settingsPopUpHandler;
    private int _melneDexZBuffer;

    [DllImport("user32.dll")]
    static extern IntPtr GetWindow(IntPtr hWnd, uint uCmd);
    [DllImport("user32.dll", SetLastError = true)]
    static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

    void Start() 
    {
        _settingsPopUpHandler = GetComponent<SettingsPopUpHandler>();

        _melneDexAppName = Application.productName;
        // The window is found by a title equal to Application.productName. If no window has that
        // title, the handle is zero.
        _melneDexApp = FindWindow(null, _melneDexAppName);
    }

    void Update()
    {
        // No focus checks run in MainScene.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "MainScene") return;

        // The count of windows above ours in the z-order. A larger number means our window is
        // lower.
        _melneDexZBuffer = GetWindowZOrder(_melneDexApp);

        FindLeagueClientAndCheckIfQueuePops();
        FindInGameLeagueWindowAndCheckIfShouldStopApp();
    }

    private void FindLeagueClientAndCheckIfQueuePops()
    {
        // Looks the window up again every frame by its exact title, so it is picked up whenever it
        // appears. A zero handle means it is absent and the check is skipped.
        _leagueClientAppWindow = FindWindow(null, LEAGUE_QUEUE_APP_WINDOW_NAME);
        if (_leagueClientAppWindow == IntPtr.Zero) return;

        var leagueZBuffer = GetWindowZOrder(_leagueClientAppWindow);

        // If our window is below the game client and no popup is open, show settings. This runs
        // every frame but stops once a popup is open.
        if (_melneDexZBuffer > leagueZBuffer && PopupsManager.instance.currentPopup == null)
        {
            _settingsPopUpHandler.OpenSettingsPopUp();
        }
    }

    private void FindInGameLeagueWindowAndCheckIfShouldStopApp()
    {
        _inGameLeagueAppWindow = FindWindow(null, IN_GAME_LEAGUE_APP_WINDOW_NAME);
        if (_inGameLeagueAppWindow == IntPtr.Zero) return;

        var leagueInGameZBuffer = GetWindowZOrder(_inGameLeagueAppWindow);

        // Same comparison as above, against the window titled IN_GAME_LEAGUE_APP_WINDOW_NAME.
        if (_melneDexZBuffer > leagueInGameZBuffer && PopupsManager.instance.currentPopup == null)
        {
            _settingsPopUpHandler.OpenSettingsPopUp();
        }
    }

    /// <summary>
    /// The top window of the z-order returns 0. Each step up through previous-window handles adds
    /// 1.
    /// </summary>
    private int GetWindowZOrder(IntPtr hWnd)
    {
        // Counts how many windows come before this one in z-order by walking previous-window
        // handles until none is left.
        int z = 0;
        while ((hWnd = GetWindow(hWnd, 3)) != IntPtr.Zero) z++; // 3 = GW_HWNDPREV
        return z;
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        // Losing focus also opens settings, unless a popup is already showing.
        if (!hasFocus && PopupsManager.instance.currentPopup == null)
        {
            _settingsPopUpHandler.OpenSettingsPopUp();
        }
    }
}

public class AssignCanvasToCamera : MonoBehaviour
{
    private Canvas canvas;

    private void Awake()
    {
        canvas = GetComponent<Canvas>();
    }

    /// <summary>
    /// Camera.main is read in Start rather than Awake, so the scene's main camera has had its own
    /// Awake. planeDistance only has an effect when the canvas renders in Screen Space - Camera
    /// mode. Sorting order -1 draws this canvas behind canvases left at 0.
    /// </summary>
    private void Start()
    {
        canvas.worldCamera = Camera.main;
        canvas.planeDistance = 10;
        canvas.sortingOrder = -1;
    }
}

/// <summary>
/// Judges each attack against a desired threshold. The handler reports interrupted attacks with
/// data, which are compared with the threshold, and fully finished attacks, which always count as
/// not optimized. The constructor subscribes to both handler events.
/// </summary>
public class AttackDeviation
{
    private AttackHandler _attackHandler;

    [Range(0,100)]
    private FloatLogaritmic _desiredOptimizationPercentage = new FloatLogaritmic(0);

    public float DesiredOptimizationPercentage 
    {
        get => _desiredOptimizationPercentage.GetValue();
    }

    public Delegates.VoidVoidDelegate OnAttackNotOptimized;
    public Delegates.VoidVoidDelegate OnAttackOptimized;

    public AttackDeviation(AttackHandler attackHandler)
    {
        _attackHandler = attackHandler;
        _attackHandler.OnAttackInterruptedData += CalculateIfIsOptimized;
        _attackHandler.OnFinishedAttack += NotOptimized;
    }

    public void SetDesiredOptimizationPercentage(float value) => _desiredOptimizationPercentage = new FloatLogaritmic(value);

    public void SetDesiredOptimizationPercentage(FloatLogaritmic value) => _desiredOptimizationPercentage = value;

    private void CalculateIfIsOptimized(AttackOptimizationData attackOptimizationData)
    {
        if (!IsItOptimized(attackOptimizationData.OptimizationPercentage))
        {
            OnAttackNotOptimized?.Invoke();
            return;
        }

        OnAttackOptimized?.Invoke();
    }

    private void NotOptimized() => OnAttackNotOptimized?.Invoke();

    /// <summary>
    /// The threshold is given as 0–100 but the attack's percentage is compared as a fraction, and
    /// the test is strict. With a threshold of 80, for example, 0.85 passes and 0.8 fails.
    /// </summary>
    private bool IsItOptimized(float autoAttackOptimizationPercentage) => autoAttackOptimizationPercentage > DesiredOptimizationPercentage / 100f;
}
