/*
 * Keeps one persistent screen controller that chooses a window mode and resolution per context
 * (Client or Game), saves them in PlayerPrefs under context-specific keys, and applies them. Awake
 * sets the context, loads the mode, measures a taskbar-adjusted safe height, then builds the
 * resolution list and restores the saved size. Every applied size goes through SetScreenSize,
 * which clamps non-fullscreen heights and starts AppWindowProperties to set Unity's resolution,
 * window frame, header, window position and canvas scaler matching, in that order. Update rebuilds
 * the list each frame and re-matches the current size when the window lands on another display,
 * except while a window move is running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ScreenManager : MonoBehaviour
{
    /// <summary>
    /// Header panel shown only for borderless, non-fullscreen windows; SetHeaderEnabled and
    /// SetHeaderDisabled call SetActive on it without a null check, so it has to be assigned.
    /// </summary>
    public GameObject dragPanel;
    private string _melneDexAppName;

    /// <summary>
    /// While true, SetResolutionCoroutine holds back its resolution change; this class only reads
    /// the flag.
    /// </summary>
    public bool dragging = false;

    /// <summary>
    /// Reference 16:9 size; AddCanvasScaler and UpdateCanvasList compare the screen's aspect
    /// against 1920/1080 to pick each scaler's match axis.
    /// </summary>
    public const float CANVAS_SCALER_WIDTH_RATIO = 1920f;
    public const float CANVAS_SCALER_HEIGHT_RATIO = 1080f;

    /// <summary>
    /// Height kept free for an auto-hide taskbar in InitializeTaskbarAndArea.
    /// </summary>
    public const int PIXELS_TO_AVOID_TASKBAR = 4;
    public const WindowMode DEFAULT_WINDOW_MODE = WindowMode.Fullscreen;
    /// <summary>
    /// Mode for the current context, loaded from PlayerPrefs; CurrentWindowMode and
    /// GetDefaultWindowMode both return it.
    /// </summary>
    private WindowMode _defaultWindowMode;

    private int _screenWidth;
    private int _screenHeight;
    /// <summary>
    /// Index into resolutionList of the chosen resolution; GetResolution returns it.
    /// </summary>
    private int _screenResolutionIndex;
    private int _taskbarHeight;
    /// <summary>
    /// Screen height in pixels minus _taskbarHeight; a non-fullscreen window's client height plus
    /// its frame is kept within this.
    /// </summary>
    private float _screenSafeArea;
    
    /// <summary>
    /// True while SnapWindow moves the window, so Update skips RefreshDisplays during the move.
    /// </summary>
    private bool _moveWindowInProgress = false;

    /// <summary>
    /// Size of the last applied resolution, used to find its entry again after resolutionList is
    /// rebuilt; SetResolutionWithoutCoroutine keeps only its width and height current.
    /// </summary>
    private Resolution _currentResolutionCache;

    public static ScreenManager instance { get; private set; }
    public int ScreenWidth => _screenWidth;
    public int ScreenHeight => _screenHeight;
    public ScreenContext CurrentContext => _currentContext;
    public WindowMode CurrentWindowMode => _defaultWindowMode;

    /// <summary>
    /// Scalers whose matchWidthOrHeight follows the screen aspect: those under this object at Awake
    /// plus any registered through AddCanvasScaler.
    /// </summary>
    private readonly List<CanvasScaler> _canvasScalers = new();

    /// <summary>
    /// Raised with the resolutionList index of a resolution after it has been matched or chosen.
    /// </summary>
    public Delegates.VoidIntDelegate OnUpdatedResolution;

    [SerializeField] 
    public List<Resolution> resolutionList = new();

    private IntPtr _hWnd;
    private ScreenContext _currentContext;

    /// <summary>
    /// Index of the display that holds the main window; -1 makes the first RefreshDisplays call
    /// count as a display change.
    /// </summary>
    private int _displayIndex = -1;

    public IntPtr HWnd => _hWnd;

    /// <summary>
    /// Dragging is offered only for the borderless mode while Unity is not fullscreen.
    /// </summary>
    public bool CanDragWindow => (_defaultWindowMode == WindowMode.Borderless && !Screen.fullScreen);

    private void Awake()
    {
        // Keeps one instance across scenes: a later copy destroys its own GameObject and returns
        // before touching any state.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        
        instance = this;
        DontDestroyOnLoad(transform);

        _melneDexAppName = Application.productName;
        // The handle is looked up by product name; ApplyWindowFrame, SnapWindow and
        // SetForegroundWindow repeat the lookup while it is IntPtr.Zero.
        _hWnd = WindowsWindowHelper.GetWindowHandle(_melneDexAppName);

        SetHeaderDisabled();

        // Child scalers are collected before any resolution is applied, so UpdateCanvasList can
        // reach them.
        InitializeCanvasScalers();

        // Initialize context before window mode and resolution
        _currentContext = ScreenContext.Client;
        // Runs before the resolution steps because RefreshResolutions and GetFrameSize depend on
        // the mode.
        InitializeWindowMode();

        InitializeTaskbarAndArea();
        // Needs _screenSafeArea from the previous call, since Windowed lists are trimmed to fit
        // it.
        InitializeMonitorAndResolution();
    }

    private void OnEnable() => SceneManager.activeSceneChanged += OnSceneChanged;

    private void OnDisable() => SceneManager.activeSceneChanged -= OnSceneChanged;

    private void Update()
    {
        // Display polling pauses during a window move, so a half-finished move is not read as a
        // display change.
        if (_moveWindowInProgress) return;

        // Rebuilds resolutionList every frame; a change of monitor is detected here.
        RefreshDisplays();
    }

    /// <summary>
    /// Switch between client and game context. Updates window mode and resolution based on context.
    /// </summary>
    public void SetScreenContext(ScreenContext context)
    {
        // A call with the current context does nothing, so prefs are not reloaded and the window
        // is not resized.
        if (_currentContext == context)
            return;

        _currentContext = context;
        Debug.Log($">>> ScreenManager: Switched context to {_currentContext}");

        // Reload window mode and resolution preferences for the new context
        InitializeWindowMode();
        InitializeMonitorAndResolution();
    }

    /// <summary>
    /// Returns the appropriate PlayerPrefs key for the current context's window mode.
    /// </summary>
    private string GetWindowModeKey()
    {
        return _currentContext == ScreenContext.Game ? "windowModeGame" : "windowModeClient";
    }

    /// <summary>
    /// Returns the appropriate PlayerPrefs key for the current context's resolution.
    /// </summary>
    public string GetResolutionKey()
    {
        return _currentContext == ScreenContext.Game ? "ResolutionIndexGame" : "ResolutionIndexClient";
    }

    private void InitializeCanvasScalers()
    {
        foreach (var canvasScaler in GetComponentsInChildren<CanvasScaler>())
        {
            _canvasScalers.Add(canvasScaler);
        }
    }
    
    private void InitializeWindowMode()
    {
        string windowModeKey = GetWindowModeKey();
        // On the first run for a context a default is chosen and written, so later runs read it
        // back.
        bool keyFound = PlayerPrefs.HasKey(windowModeKey);

        if (keyFound == true)
        {
            _defaultWindowMode = (WindowMode) PlayerPrefs.GetInt(windowModeKey);
            return;
        }

        // Client = Borderless, Game = Fullscreen
        _defaultWindowMode = _currentContext == ScreenContext.Client
            ? WindowMode.Borderless
            : WindowMode.Fullscreen;
        
        PlayerPrefs.SetInt(windowModeKey, (int) _defaultWindowMode);
    }
    
    private void InitializeTaskbarAndArea()
    {
        // Get taskbar data
        int taskbarHeight = WindowsWindowHelper.GetTaskbarHeight();
        int taskbarWidth = WindowsWindowHelper.GetTaskbarWidth();
        bool taskbarAutoHide = WindowsWindowHelper.IsTaskbarAutoHide();

        // A taskbar taller than it is wide takes no vertical space, so nothing is subtracted; an
        // auto-hide bar keeps a 4 px strip free; otherwise its full height is reserved.
        if (taskbarHeight > taskbarWidth)
        {
            _taskbarHeight = 0;
        }
        else if (taskbarHeight < taskbarWidth && taskbarAutoHide)
        {
            _taskbarHeight = PIXELS_TO_AVOID_TASKBAR;
        }
        else
        {
            _taskbarHeight = taskbarHeight;
        }

        // Example: a 1080-high monitor with a 40 px taskbar gives a safe height of 1040.
        _screenSafeArea = Screen.currentResolution.height - _taskbarHeight;
    }
    
    private void InitializeMonitorAndResolution()
    {
        // Rebuilds resolutionList for the current context and mode before any saved value is
        // looked up in it.
        RefreshDisplays();
        string resolutionKey = GetResolutionKey();

        // Try to load saved resolution by dimensions, not just index
        string widthKey = _currentContext == ScreenContext.Game ? "ResolutionWidthGame" : "ResolutionWidthClient";
        string heightKey = _currentContext == ScreenContext.Game ? "ResolutionHeightGame" : "ResolutionHeightClient";

        // Saved dimensions take priority over the saved index because list indices shift when the
        // monitor, mode or context changes.
        try
        {
            // First check if we have saved resolution dimensions
            if (PlayerPrefs.HasKey(widthKey) && PlayerPrefs.HasKey(heightKey))
            {
                int savedWidth = PlayerPrefs.GetInt(widthKey);
                int savedHeight = PlayerPrefs.GetInt(heightKey);

                // Find the index of this resolution in the available resolutions list
                int foundIndex = resolutionList.FindIndex(r => r.width == savedWidth && r.height == savedHeight);
                if (foundIndex != -1)
                {
                    // The saved resolution is available on this monitor
                    _screenResolutionIndex = foundIndex;
                    _screenWidth = savedWidth;
                    _screenHeight = savedHeight;
                    _currentResolutionCache = resolutionList[_screenResolutionIndex];
                    // Applied at once; the index key is also rewritten so that both kinds of saved
                    // value agree.
                    SetResolutionWithoutCoroutine(_screenWidth, _screenHeight);
                    PlayerPrefs.SetInt(resolutionKey, _screenResolutionIndex);
                    return;
                }
            }

            // Fallback to index-based approach for backwards compatibility
            if (!PlayerPrefs.HasKey(resolutionKey) || PlayerPrefs.GetInt(resolutionKey) >= resolutionList.Count)
            {
                Debug.LogWarning($">>> ScreenManager: Resolution offlimit or unset for context {_currentContext} = resetting to 0.");
                PlayerPrefs.SetInt(resolutionKey, 0);
            }

            // Width and height are taken from the list only when the index is in range; otherwise
            // the size already held is reapplied.
            _screenResolutionIndex = PlayerPrefs.GetInt(resolutionKey);

            if (_screenResolutionIndex >= 0 && _screenResolutionIndex < resolutionList.Count)
            {
                _screenWidth = resolutionList[_screenResolutionIndex].width;
                _screenHeight = resolutionList[_screenResolutionIndex].height;
                _currentResolutionCache = resolutionList[_screenResolutionIndex];
            }

            SetResolutionWithoutCoroutine(_screenWidth, _screenHeight);
        }
        catch (Exception e)
        {
            // Resets the saved index and held size to the first entry, then rethrows, so the
            // caller still sees the failure.
            Debug.LogError(">>> ScreenManager: Error initializing resolution. " + e);
            _screenResolutionIndex = 0;
            PlayerPrefs.SetInt(resolutionKey, 0);
            if (resolutionList.Count > 0)
            {
                _screenWidth = resolutionList[0].width;
                _screenHeight = resolutionList[0].height;
            }
            throw;
        }
    }

    /// <summary>
    /// Checks if a resolution has a standard aspect ratio (16:9, 16:10, 21:9, 32:9)
    /// These are the aspect ratios officially approved in Unity
    /// </summary>
    private bool IsStandardAspectRatio(int width, int height)
    {
        float aspectRatio = (float)width / height;

        // Tolerance for rounding
        float tolerance = 0.1f;

        // Do not include 1:1 resolutions
        if (width <= height)
        {
            return false;
        }
        
        // 16:9 (1.7777778)
        bool is16_9 = Mathf.Abs(aspectRatio - (16f / 9f)) < tolerance;

        // 16:10 (1.6)
        bool is16_10 = Mathf.Abs(aspectRatio - (16f / 10f)) < tolerance;

        // 21:9 (2.3333333)
        bool is21_9 = Mathf.Abs(aspectRatio - (21f / 9f)) < tolerance;

        // 32:9 (3.5555556)
        bool is32_9 = Mathf.Abs(aspectRatio - (32f / 9f)) < tolerance;

        // Also keep 4:3 as commonly used (1.3333333)
        bool is4_3 = Mathf.Abs(aspectRatio - (4f / 3f)) < tolerance;

        // Example: 1920x1080 gives 1.778, within 0.1 of 16:9; 1280x1024 gives 1.25, within 0.1 of
        // 4:3 (1.333), so it passes as well.
        return is16_9 || is16_10 || is21_9 || is32_9 || is4_3;
    }

    private void RefreshResolutions()
    {
        // Reversing flips the order that Screen.resolutions returns, which decides what index 0
        // and the last index mean for the callers.
        List<Resolution> allResolutions = Screen.resolutions.ToList();
        // Compares only width and height, so a size offered at several refresh rates is added
        // once, keeping the first one met after the reversal.
        ResolutionComparer comparer = new ResolutionComparer();
        allResolutions.Reverse();

        resolutionList.Clear();

        // Always allow 16-9 small resolutions for Client in Borderless
        if (_currentContext == ScreenContext.Client && _defaultWindowMode != WindowMode.Fullscreen)
        {
            var small16_9 = new List<(int width, int height)>
            {
                (1600, 900),
                (1280, 720),
                (1024, 576)
            };

            foreach (var (width, height) in small16_9)
            {
                Resolution r = new Resolution();
                r.width = width;
                r.height = height;
                r.refreshRate = Screen.currentResolution.refreshRate;
                resolutionList.Add(r);
            }

            return;
        }

        foreach (var resolution in allResolutions)
        {
            // Only add resolutions that are standard aspect ratios
            if (!resolutionList.Contains(resolution, comparer) &&
                IsStandardAspectRatio(resolution.width, resolution.height))
            {
                resolutionList.Add(resolution);
            }
        }

        // Smaller resolutions are for Windowed ONLY
        int maxClientHeight = (int)_screenSafeArea - GetFrameSize(_defaultWindowMode).y;
        if (_defaultWindowMode == WindowMode.Windowed && 
            resolutionList.Any(r => r.height <= maxClientHeight))
        {
            resolutionList.RemoveAll(r => r.height > maxClientHeight);
        }
    }

    /// <summary>
    /// Refreshes connected monitor and available resolutions lists
    /// </summary>
    private void RefreshDisplays()
    {
        List<DisplayInfo> displays = new List<DisplayInfo>();
        // The main window's display is found by equality in the layout; with no match index 0 is
        // used, and with several matches the last one wins.
        Screen.GetDisplayLayout(displays);

        DisplayInfo mainInfo = Screen.mainWindowDisplayInfo;

        int mainIndex = 0;
        for (int i = 0; i < displays.Count; i++)
        {
            if (displays[i].Equals(mainInfo))
            {
                mainIndex = i;
            }
        }
        RefreshResolutions();

        if (_displayIndex != mainIndex)
        {
            _displayIndex = mainIndex;
            // Re-matches the held size against the list rebuilt for the new monitor; on the first
            // call from Awake the held size is still 0, so UpdateResolutionIndex returns at once.
            UpdateResolutionIndex();
        }
    }

    private void SaveResolutionToPrefs(int width, int height)
    {
        // These keys mirror the context split of GetResolutionKey, and
        // InitializeMonitorAndResolution reads them before the index.
        string widthKey = _currentContext == ScreenContext.Game ? "ResolutionWidthGame" : "ResolutionWidthClient";
        string heightKey = _currentContext == ScreenContext.Game ? "ResolutionHeightGame" : "ResolutionHeightClient";

        PlayerPrefs.SetInt(widthKey, width);
        PlayerPrefs.SetInt(heightKey, height);
    }

    private void UpdateResolutionIndex()
    {
        // There is nothing to match before a resolution has been applied.
        if (_screenHeight == 0 || _screenWidth == 0 || _currentResolutionCache.width == 0 || _currentResolutionCache.height == 0)
        {
            return;
        }

        // An open settings popup rebuilds its dropdown from the refreshed list.
        if (PopupsManager.instance != null && PopupsManager.instance.currentPopup != null &&
            PopupsManager.instance.currentPopup is SettingsPopUp)
        {
            (PopupsManager.instance.currentPopup as SettingsPopUp).GenerateResolutionDropdownOptions();
        }

        string resolutionKey = GetResolutionKey();
        bool found = false;

        // Matches on width and height only; on a match the index and dimensions are saved and the
        // event is raised below, otherwise the nearest entry is applied instead.
        for (int i = 0; i < resolutionList.Count; i++)
        {
            Resolution resolution = resolutionList[i];

            if (_currentResolutionCache.width == resolution.width
                && _currentResolutionCache.height == resolution.height)
            {
                _screenResolutionIndex = i;
                found = true;
                break;
            }
        }

        if (found == false)
        {
            Debug.LogWarning($">>> ScreenManager: Current resolution ({_currentResolutionCache.width}x{_currentResolutionCache.height}) not found in available resolutions. Attempting to find closest match.");

            GetAndSetClosestResolution();

            return;
        }

        for (int i = 0; i < resolutionList.Count; i++)
        {
            Resolution resolution = resolutionList[i];
            if (_currentResolutionCache.width == resolution.width && _currentResolutionCache.height == resolution.height)
            {
                PlayerPrefs.SetInt(resolutionKey, i);
                SaveResolutionToPrefs(resolution.width, resolution.height);
                OnUpdatedResolution?.Invoke(i);
                return;
            }
        }

        if (resolutionList.Count == 0)
        {
            return;
        }

        // Handle edge cases (smallest resolution = 0, largest resolution = max index).
        var min = resolutionList[0];
        var max = resolutionList[^1];

        if (_screenWidth > min.width || _screenHeight > min.height)
        {
            PlayerPrefs.SetInt(resolutionKey, 0);
            SaveResolutionToPrefs(min.width, min.height);
            StartCoroutine(SetResolutionCoroutine(min.width, min.height));
            OnUpdatedResolution?.Invoke(0);
            return;
        }

        if (_currentResolutionCache.width < max.width || _currentResolutionCache.height < max.height)
        {
            PlayerPrefs.SetInt(resolutionKey, resolutionList.Count - 1);
            SaveResolutionToPrefs(max.width, max.height);
            StartCoroutine(SetResolutionCoroutine(max.width, max.height));
            OnUpdatedResolution?.Invoke(resolutionList.Count - 1);
            return;
        }

        GetAndSetClosestResolution();
    }

    /// <summary>
    /// Currently in use only when resolution is unknown or not available - try to get and set the closest resolution
    /// </summary>
    private void GetAndSetClosestResolution()
    {
        // Picks the entry with the smallest sum of width and height differences, and ties keep the
        // earlier index because the test is strict. Example: a held 1366x768 compared with
        // 1600x900 (234+132=366) and 1280x720 (86+48=134) picks 1280x720.
        int closestIndex = 0;
        int smallestDifference = int.MaxValue;

        for (int i = 0; i < resolutionList.Count; i++)
        {
            Resolution resolution = resolutionList[i];
            int widthDifference = Mathf.Abs(_currentResolutionCache.width - resolution.width);
            int heightDifference = Mathf.Abs(_currentResolutionCache.height - resolution.height);

            int totalDifference = widthDifference + heightDifference;
            if (totalDifference < smallestDifference)
            {
                closestIndex = i;
                smallestDifference = totalDifference;
            }
        }

        PlayerPrefs.SetInt(GetResolutionKey(), closestIndex);
        SaveResolutionToPrefs(resolutionList[closestIndex].width, resolutionList[closestIndex].height);
        // Applied through the coroutine, so it waits for any drag to end.
        StartCoroutine(SetResolutionCoroutine(resolutionList[closestIndex].width, resolutionList[closestIndex].height));
        OnUpdatedResolution?.Invoke(closestIndex);
    }

    private void OnSceneChanged(Scene previousScene, Scene newScene)
    {
        // Switch context to Client when loading MainScene (client loader)
        if (newScene.name == "MainScene")
        {
            SetScreenContext(ScreenContext.Client);
        }

        // The drag header is shown only in MainScene, for a borderless window that Unity is not
        // running fullscreen; any other scene hides it.
        if (newScene.name == "MainScene" && !Screen.fullScreen && _defaultWindowMode == WindowMode.Borderless)
        {
            SetHeaderEnabled();
        }
        else
        {
            SetHeaderDisabled();
        }
    }

    public void SetDefaultWindowMode(WindowMode windowMode)
    {
        // True when leaving Windowed or Borderless for Fullscreen. In the Client context the old
        // list held only the fixed 16:9 sizes, so the held size is replaced by the first entry of
        // the list rebuilt for fullscreen.
        bool wasForcingBorderless = _defaultWindowMode != WindowMode.Fullscreen
                                    && windowMode == WindowMode.Fullscreen;

        _defaultWindowMode = windowMode;
        PlayerPrefs.SetInt(GetWindowModeKey(), (int) _defaultWindowMode);
        // PlayerPrefs.Save writes the choice to disk now instead of leaving it to a later flush.
        PlayerPrefs.Save();

        RefreshResolutions();

        if (wasForcingBorderless && resolutionList.Count > 0)
        {
            _screenWidth = resolutionList[0].width;
            _screenHeight = resolutionList[0].height;
            _currentResolutionCache = resolutionList[0];
            PlayerPrefs.SetInt(GetResolutionKey(), 0);
            SaveResolutionToPrefs(_screenWidth, _screenHeight);
        }

        UpdateResolutionIndex();
        // Apply screen size with current resolution without triggering delayed
        // coroutine mechanism that may interpret this as a resolution change.
        int currentIndex = PlayerPrefs.GetInt(GetResolutionKey());
        if (currentIndex >= 0 && currentIndex < resolutionList.Count)
        {
            SetResolutionWithoutCoroutine(resolutionList[currentIndex].width, resolutionList[currentIndex].height);
        }
    }

    public void SetScreenWindowMode()
    {
        SetScreenSize(_defaultWindowMode);
    }

    /// <summary>
    /// Waits frame by frame while dragging is true, then applies the size.
    /// </summary>
    public IEnumerator SetResolutionCoroutine(int width, int height)
    {
        while (dragging)
        {
            yield return null;
        }

        SetResolutionWithoutCoroutine(width, height);
    }

    public void SetResolutionWithoutCoroutine(int width, int height)
    {
        // Updates the held size and the cache before SetScreenSize, so the clamp and the later
        // steps use the new values; no wait for dragging happens here.
        _screenWidth = width;
        _screenHeight = height;
        _currentResolutionCache.width = width;
        _currentResolutionCache.height = height;
        SetScreenSize(_defaultWindowMode);
    }

    /// <summary>
    /// Common entry point to set new screen size after changing resolution
    /// </summary>
    private void SetScreenSize(WindowMode windowMode)
    {
        if (windowMode != WindowMode.Fullscreen)
        {
            // Example of the clamp: with a 1040 safe height, a 30 px frame and 1080 requested, the
            // maximum is 1010, and 1080 - |1010 - 1080| = 1010, so the height ends exactly at the
            // limit.
            int maxClientHeight = (int)_screenSafeArea - GetFrameSize(windowMode).y;
            if (_screenHeight > maxClientHeight)
            {
                _screenHeight -= Math.Abs(maxClientHeight - _screenHeight);
            }
            // The frame is applied now and again after the resolution change in
            // AppWindowProperties.
            ApplyWindowFrame(windowMode);
        }

        StartCoroutine(AppWindowProperties(windowMode));
    }

    // Changing resolution and window mode is unreliable / subject to race conditions +
    // resolutionList needs to be updated in case of display length change
    private IEnumerator AppWindowProperties(WindowMode windowMode)
    {
        // Borderless and Windowed both run in Unity's Windowed mode; the frame style comes from
        // ApplyWindowFrame.
        yield return SetResolution(windowMode == WindowMode.Fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed);
        yield return new WaitForEndOfFrame(); // To ensure the method runs only once if this method happens to be called for multiple reasons at the same time.
        yield return null;

        // Reapplied after Unity has changed the resolution.
        ApplyWindowFrame(windowMode);
        if (windowMode == WindowMode.Borderless)
        {
            SetHeaderEnabled();
        }
        else
        {
            SetHeaderDisabled();
        }

        if (windowMode != WindowMode.Fullscreen)
        {
            // Only non-fullscreen windows are recentred, and the scalers update after the move has
            // finished.
            yield return StartCoroutine(SetWindowPositionCoroutine());
        }

        UpdateCanvasList();
    }

    private IEnumerator SetWindowPositionCoroutine()
    {
        DisplayInfo display = Screen.mainWindowDisplayInfo;
        Vector2Int frameSize = GetFrameSize(_defaultWindowMode);

        // The frame size is added so the outer window is centred, not just its client area.
        // Example: a work area of 0,0,1920x1040 and a 1280x720 window with no frame give x = 960 -
        // 640 = 320 and y = 520 - 360 = 160; the Max keeps the top edge from going above the work
        // area.
        int totalWidth = _screenWidth + frameSize.x;
        int totalHeight = _screenHeight + frameSize.y;

        int workAreaCenterX = display.workArea.x + display.workArea.width / 2;
        int workAreaCenterY = display.workArea.y + display.workArea.height / 2;

        int windowX = workAreaCenterX - totalWidth / 2;
        int windowY = Mathf.Max(workAreaCenterY - totalHeight / 2, display.workArea.y);

        RectInt targetCoords = new RectInt(windowX, windowY, totalWidth, totalHeight);
        yield return SnapWindow(display, targetCoords);
    }

    private IEnumerator SnapWindow(DisplayInfo display, RectInt targetCoords)
    {
        // No move is made when the target has no width or height.
        if (targetCoords.width > 0 && targetCoords.height > 0)
        {
            _moveWindowInProgress = true;

            try
            {
                // Move window to the screen that was programmatically selected.
                Vector2Int position = new Vector2Int(targetCoords.x, targetCoords.y);
                AsyncOperation op = Screen.MoveMainWindowTo(ref display, position);
                yield return op;
            }
            finally
            {
                // Cleared in finally, so a failed move cannot leave display polling stopped.
                _moveWindowInProgress = false;
            }

            if (_defaultWindowMode == WindowMode.Windowed)
            {
                // Sadly, this hack has to be applied or else Unity screws up mouse position calculations.
                if (_hWnd == IntPtr.Zero)
                {
                    _hWnd = WindowsWindowHelper.GetWindowHandle(_melneDexAppName);
                }

                // Runs only in Windowed mode, twice and a frame apart, using the held client size.
                WindowsWindowHelper.RefreshWindowPosition(_hWnd, _screenWidth, _screenHeight);
                yield return null;
                WindowsWindowHelper.RefreshWindowPosition(_hWnd, _screenWidth, _screenHeight);
            }
        }
    }

    private IEnumerator SetResolution(FullScreenMode mode)
    {
        // No change is made when the size and mode already match, which avoids waiting on a resize
        // that would never be reported.
        if (Screen.width == _screenWidth && Screen.height == _screenHeight && Screen.fullScreenMode == mode)
        {
            yield break;
        }

        yield return null;

        Screen.SetResolution(_screenWidth, _screenHeight, mode);

        // Sometimes SetResolution fails (record: 56 loop).
        while (Screen.height != _screenHeight || Screen.fullScreenMode != mode)
        {
            // Polls each frame until Unity reports the requested height and mode; the width is not
            // checked.
            yield return null;
        }
    }

    private void ApplyWindowFrame(WindowMode windowMode)
    {
        // Frame styling is skipped in the editor.
        if (Application.isEditor)
        {
            return;
        }

        if (_hWnd == IntPtr.Zero)
        {
            _hWnd = WindowsWindowHelper.GetWindowHandle(_melneDexAppName);
        }

        if (windowMode == WindowMode.Windowed)
        {
            // Apply border only in Windowed mode
            WindowsWindowHelper.SetWindowBordered(_hWnd, _screenWidth, _screenHeight);
        }
        else
        {
            // Borderless mode
            WindowsWindowHelper.SetWindowBorderless(_hWnd, _screenWidth, _screenHeight);
        }
    }

    private static Vector2Int GetFrameSize(WindowMode windowMode)
    {
        // Only Windowed mode outside the editor has a frame; every other case counts as zero, so
        // sizes and clamps use the client area alone.
        return (windowMode == WindowMode.Windowed && !Application.isEditor)
            ? WindowsWindowHelper.GetBorderedFrameSize()
            : Vector2Int.zero;
    }
    #region CANVAS_SCALERS

    public void AddCanvasScaler(CanvasScaler canvasScaler)
    {
        if (canvasScaler != null && !_canvasScalers.Contains(canvasScaler))
        {
            // A new scaler gets the current match value at once instead of waiting for the next
            // UpdateCanvasList.
            canvasScaler.matchWidthOrHeight = (_screenWidth > (CANVAS_SCALER_WIDTH_RATIO * _screenHeight) / CANVAS_SCALER_HEIGHT_RATIO) ? 1f : 0f;
            _canvasScalers.Add(canvasScaler);
        }
    }

    public void RemoveCanvasScaler(CanvasScaler canvasScaler)
    {
        if (_canvasScalers.Contains(canvasScaler))
        {
            _canvasScalers.Remove(canvasScaler);
        }
    }

    private void UpdateCanvasList()
    {
        // 1 (match height) when the screen is wider than 16:9, otherwise 0 (match width). Example:
        // for 2560x1080 the limit is 1920, so it gets 1; for 1920x1200 the limit is 2133, so it
        // gets 0; exactly 16:9 gets 0.
        float matchHeightAndWidthValue = (_screenWidth > (CANVAS_SCALER_WIDTH_RATIO * _screenHeight) / CANVAS_SCALER_HEIGHT_RATIO) ? 1f : 0f;
        int count = _canvasScalers.Count;
        for (int i = 0; i < count; i++)
        {
            _canvasScalers[i].matchWidthOrHeight = matchHeightAndWidthValue;
        }
    }

    #endregion

    public WindowMode GetDefaultWindowMode()
    {
        return _defaultWindowMode;
    }

    public int GetResolution()
    {
        return _screenResolutionIndex;
    }

    public void SetForegroundWindow()
    {
        if (_hWnd == IntPtr.Zero)
        {
            _hWnd = WindowsWindowHelper.GetWindowHandle(_melneDexAppName);
        }

        WindowsWindowHelper.BringToForeground(_hWnd);
    }

    public void SetHeaderEnabled()
    {
        dragPanel.SetActive(true);
    }

    public void SetHeaderDisabled()
    {
        dragPanel.SetActive(false);
    }

    public void OnMinimize()
    {
        WindowsWindowHelper.MinimizeActiveWindow();
    }

    public void OnExit()
    {
        // Goes through MainManager's exit popup when an instance exists; otherwise the application
        // quits directly.
        if (MainManager.instance)
        {
            MainManager.instance.OpenExitPopUp();
        }
        else
        {
            Application.Quit();
        }
    }

    public enum ScreenContext
    {
        Client = 0,
        Game = 1,
    }

    public enum WindowMode
    {
        Fullscreen = 0,
        Borderless = 1,
        Windowed = 2,
    }
}
/// <summary>
/// Equality on width and height only, ignoring refresh rate; RefreshResolutions uses it to drop
/// duplicate sizes.
/// </summary>
public class ResolutionComparer : IEqualityComparer<Resolution>
{
    private const int HASH_MULTIPLIER = 397;
    public bool Equals(Resolution x, Resolution y)
    {
        return x.width == y.width && x.height == y.height;
    }

    public int GetHashCode(Resolution obj)
    {
        // Multiplication binds tighter than XOR, so this is (width * 397) ^ height; equal sizes
        // hash alike, which matches Equals.
        return obj.width * HASH_MULTIPLIER ^ obj.height;
    }
}
