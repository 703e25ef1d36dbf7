/*
 * Places a top-down camera over a shared ground position, at a height and distance chosen by a
 * 0..1 zoom level. Update first applies any mode change made through the serialized field. It then
 * raycasts from the cursor into the static mouseRayCastData, recording the terrain point and the
 * best hovered actor, and then calls the active mode's Update. LateUpdate handles wheel zoom and
 * the lock key, calls the mode's LateUpdate and finally raises OnMovedCamera. The champion
 * transform, base position and lock flag are static, so every instance and the static helpers
 * share them. Start picks the first mode from saved player settings, and ToggleLockMode writes the
 * player's choice back to them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A camera controller with locked, free and dynamic modes, mouse wheel zoom and cursor raycasting.
/// </summary>
public class CameraController : MonoBehaviour
{
    // Delegates
    public static Delegates.VoidVoidDelegate OnMovedCamera;

    // Constants
    private const float SELECTION_MAX_SQR_DISTANCE = 2f;

    // Static Fields
    public static MouseRayCastData mouseRayCastData;
    /// <summary>
    /// This is static, so SetChampion on any instance and ResetCameraPosition both act on one
    /// shared target. LateUpdate removes the component while it is null.
    /// </summary>
    private static Transform _championTransform;
    /// <summary>
    /// Holds the lock choice for the non-WASD scheme. ToggleLockMode flips it even while the mode
    /// is Dynamic, where no mode change follows.
    /// </summary>
    private static bool _isCameraLocked = false;

    // Private Fields
    public bool DrawDebugGizmos = false;
    /// <summary>
    /// Camera focus on the ground plane, where x is world x and y is world z. UpdateCameraPosition
    /// sets it at height 0 before adding the zoom offset.
    /// </summary>
    private static Vector2 _positionBase;

    public static Vector2 mapMinPosition;
    public static Vector2 mapMaxPosition;

    /// <summary>
    /// Starts false, so wheel zoom in LateUpdate stays off until other code sets this.
    /// </summary>
    public static bool canZoom = false;
    public static Delegates.VoidVoidDelegate OnCameraBlockChange;

    /// <summary>
    /// Camera offset from the base position at zoom 1; OFFSET_MIN is the offset at zoom 0.
    /// </summary>
    private readonly Vector3 OFFSET_MAX = new Vector3(0, 29, -20.05f);
    private readonly Vector3 OFFSET_MIN = new Vector3(0, 12.5f, -8.87f);

    private readonly Vector3 SCALE_UI_MIN = new Vector3(1f, 1f, 1f);
    private readonly Vector3 SCALE_UI_MAX = new Vector3(2.5f, 2.5f, 2.5f);

    /// <summary>
    /// Zoom level in 0..1, where 0 selects OFFSET_MIN and 1 selects OFFSET_MAX. ZoomCoroutine and
    /// the ZoomDistance setter change it.
    /// </summary>
    private float _zoomDistance = 1f;
    /// <summary>
    /// True while no ZoomCoroutine is running. LateUpdate checks it, so only one zoom coroutine
    /// runs at a time.
    /// </summary>
    private bool _isNoZoom = true;

    private static Camera _mainCamera;

    [Header("Dynamic Camera Settings")]
    [Range(0f, 1f)] public float DeadzoneWidthPercent = 0.47f;
    [Range(0f, 1f)] public float DeadzoneHeightPercent = 0.642f;
    public float MaxOffset = 10f;
    [Tooltip("Smoothing time when mouse is slow/stationary")]
    public float SmoothTime = 0.1f;

    [Tooltip("Maximum speed (World Units/sec) for the camera movement.")]
    public float MaxCameraSpeed = 50f;
    [Tooltip("Minimum speed (World Units/sec) to ensure snappy arrival.")]
    public float MinCameraSpeed = 1.16f;
    [Tooltip("Acceleration (World Units/sec^2). Controls how fast velocity changes.")]
    public float CameraAcceleration = 200f;
    [Tooltip("Distance (World Units) from target where braking begins.")]
    public float DecelerationDistance = 13.8f;
    [Tooltip("Controls the braking curve shape. 1 = Linear, 2 = Ease Out (Slower approach).")]
    public float DecelerationExponent = 1.95f;

    [Range(0f, 1f)]
    public float OuterBoxWidthPercent = 0.49f;
    [Range(0f, 1f)]
    public float OuterBoxHeightPercent = 0.605f;
    [Range(-0.5f, 0.5f)]
    public float ScreenLimitOffsetX = -0.035f;
    [Range(-0.5f, 0.5f)]
    public float ScreenLimitOffsetY = -0.01f;

    [Header("MMB Boundary Push Settings")]
    [Tooltip("Speed to push the boundary when holding MMB at edge")]
    public float BoundaryShiftSpeed = 100f;
    [Tooltip("Duration to return to center when MMB is released (in seconds)")]
    public float BoundaryReturnDuration = 0.25f;
    [Tooltip("Smoothing time when holding MMB (Snappier)")]
    public float MMBSmoothTime = 0.05f;
    [Range(0.5f, 1f)]
    public float MMBEdgeThreshold = 0.9f;

    public Vector2 InitialDynamicOffset = new Vector2(5f, 0f);

    // --- Mode System Variables ---
    private Dictionary<CameraModeType, ICameraMode> _modes;
    private ICameraMode _activeMode;

    [Header("Mode Control")]
    [SerializeField] private CameraModeType _currentMode;
    private CameraModeType _previousMode;

    // Public Properties
    public Transform ChampionTransform { get { return _championTransform; } }
    public float CameraSpeedMouse { get; private set; }
    public float CameraSpeedKeyboard { get; private set; }
    public float ZoomDistance { get { return _zoomDistance; } set { _zoomDistance = value; } }
    public Vector2 PositionBase { get { return _positionBase; } set { _positionBase = value; } }
    public CameraModeType CurrentMode { get { return _currentMode; } private set { _currentMode = value; } }

    /// <summary>
    /// Gets or sets the main camera used for game rendering.
    /// </summary>
    public static Camera MainCamera
    {
        get
        {
            // Caches Camera.main and looks it up again once the cached camera is destroyed, since
            // Unity's null check is true for destroyed objects.
            if (_mainCamera == null)
                _mainCamera = Camera.main;
            return _mainCamera;
        }
        private set { _mainCamera = value; }
    }

    private void Awake()
    {
        MainCamera = Camera.main;
        if (!MainCamera)
            Debug.LogError("Couldn't find main camera.");

        InitializeModes();
    }

    private void InitializeModes()
    {
        // Only these three entries exist, so SetMode with any other CameraModeType value throws
        // KeyNotFoundException. Each mode object is built once and the same instance is reused on
        // every switch.
        _modes = new Dictionary<CameraModeType, ICameraMode>
        {
            { CameraModeType.Locked, new LockedCameraMode() },
            { CameraModeType.Free, new FreeCameraMode() },
            { CameraModeType.Dynamic, new DynamicCameraMode() }
        };

        // Initialize all modes with controller reference
        foreach (var mode in _modes.Values)
        {
            mode.Initialize(this);
        }
    }

    private void Start()
    {
        // Add the tweaker UI component
        if (GetComponent<CameraTweakerUI>() == null)
            gameObject.AddComponent<CameraTweakerUI>();

        // Without saved user data, the mouse and keyboard speeds stay 0 and the camera starts in
        // Free mode.
        if (PlayerDB.userData != null)
        {
            LoadCameraSensitivity();
            ApplySavedMode();
            return;
        }

        SetMode(CameraModeType.Free);
    }

    public void ApplySavedMode()
    {
        // The ! only silences the nullable warning, so a null userData still throws here. In the
        // WASD scheme the saved flag picks Dynamic or Free. Otherwise the saved lock flag picks
        // Locked or Free and also refreshes the static _isCameraLocked.
        if (PlayerDB.userData!.settings.UseWASDMovement)
        {
            SetMode(PlayerDB.userData.settings.isWasdCameraDynamic ? CameraModeType.Dynamic : CameraModeType.Free);
        }
        else
        {
            _isCameraLocked = PlayerDB.userData.settings.isCameraLocked;
            SetMode(_isCameraLocked ? CameraModeType.Locked : CameraModeType.Free);
        }

        OnCameraBlockChange?.Invoke();
    }

    public void LoadCameraSensitivity()
    {
        // This reads PlayerDB.userData without a null check, so Start calls it only after testing
        // userData for null.
        float sensitivity = PlayerDB.userData.settings.cameraSensitivity;
        float sensitivityKeyboard = PlayerDB.userData.settings.cameraSensitivityKeyboard;

        float mouseSpeed = 0f;
        float keyboardSpeed = 0f;

        SetCameraSpeed(sensitivity, ref mouseSpeed);
        SetCameraSpeed(sensitivityKeyboard, ref keyboardSpeed);

        CameraSpeedMouse = mouseSpeed;
        CameraSpeedKeyboard = keyboardSpeed;
    }

    /// <summary>
    /// Maps a sensitivity through one of two log curves, split at 50, and then divides 2553 by the
    /// result, so a larger curve value gives a lower speed. Worked: 0 gives 89 + 69 = 158, and 2553
    /// / 158 ≈ 16.2; 50 gives 89 − 69 × 0.708 ≈ 40.2, so ≈ 63.5; 51 gives 32 + 24.5 × 0.222 ≈ 37.4,
    /// so ≈ 68.2.
    /// </summary>
    private void SetCameraSpeed(float sensitivity, ref float cameraSpeed)
    {
        if (sensitivity <= 50)
        {
            cameraSpeed = 89f + -69f * (Mathf.Log10(sensitivity + 1f) - 1f);
        }
        else
        {
            cameraSpeed = 32 + -24.5f * (Mathf.Log10(sensitivity - 45f) - 1f);
        }

        cameraSpeed = 2553f / cameraSpeed;
    }

    private void Update()
    {
        // Catches changes to the serialized _currentMode that bypass SetMode, so the old mode
        // still gets OnExit and the new one gets OnEnter.
        if (_currentMode != _previousMode)
        {
            SetMode(_currentMode);
        }

        // Runs before the mode update, so mouseRayCastData is already current for this frame when
        // the active mode's Update is called.
        CreateRayCast();
        _activeMode?.Update();
    }

    private void LateUpdate()
    {
        // Destroy(this) removes only this component, not the GameObject. It happens on the first
        // LateUpdate in which no champion is set or the champion has been destroyed.
        if (_championTransform == null)
        {
            Destroy(this);
            return;
        }

        // Zoom starts only on a wheel tick, with no zoom already running, zoom enabled and the
        // game unpaused. Later ticks are read inside the coroutine.
        if (Input.mouseScrollDelta.y != 0 && _isNoZoom && canZoom && Time.timeScale > 0f)
        {
            _isNoZoom = false;
            StartCoroutine(ZoomCoroutine());
        }

        if (InputManager.GetKeyDown(KeyAction.evtCameraLockToggle))
        {
            SwitchCameraLock();
        }

        _activeMode?.LateUpdate();
        // Raised last, after the mode's LateUpdate, so listeners see the camera's final state for
        // the frame.
        OnMovedCamera?.Invoke();
    }

    /// <summary>
    /// Update the camera's 3D position based on its base position and zoom offset.
    /// </summary>
    public void UpdateCameraPosition()
    {
        Vector3 posBase = new Vector3(_positionBase.x, 0, _positionBase.y);
        // _zoomDistance is the Lerp t. At 0.5 the offset is (0, 20.75, −14.46), which is added to
        // the base at height 0.
        Vector3 currentOffset = Vector3.Lerp(OFFSET_MIN, OFFSET_MAX, _zoomDistance);
        transform.position = posBase + currentOffset;
    }

    /// <summary>
    /// Clamps the base camera position within map limits.
    /// </summary>
    public void ClampPosition()
    {
        // Each axis is clamped on its own. Base y is compared with the y of the map bounds, which
        // also stand for world z.
        if (_positionBase.x > mapMaxPosition.x)
            _positionBase.x = mapMaxPosition.x;
        else if (_positionBase.x < mapMinPosition.x)
            _positionBase.x = mapMinPosition.x;

        if (_positionBase.y > mapMaxPosition.y)
            _positionBase.y = mapMaxPosition.y;
        else if (_positionBase.y < mapMinPosition.y)
            _positionBase.y = mapMinPosition.y;
    }

    /// <summary>
    /// Finds the camera controller in the scene and toggles its lock mode.
    /// </summary>
    public static void SwitchCameraLock()
    {
        // Static entry point for callers without a controller reference. It acts on whichever
        // CameraController FindObjectOfType returns and does nothing if there is none.
        CameraController controller = FindObjectOfType<CameraController>();
        if (controller != null)
            controller.ToggleLockMode();
    }

    /// <summary>
    /// Toggles between Locked and Free camera modes.
    /// </summary>
    public void ToggleLockMode()
    {
        // In the WASD scheme the key switches Free to Dynamic, and any other mode, Locked
        // included, to Free. It then saves whether Dynamic was chosen.
        if (PlayerDB.userData!.settings.UseWASDMovement)
        {
            bool isCurrentlyFreeMovement = CurrentMode == CameraModeType.Free;

            SetMode(isCurrentlyFreeMovement ? CameraModeType.Dynamic : CameraModeType.Free);
            PlayerDB.userData.settings.isWasdCameraDynamic = isCurrentlyFreeMovement;
        }
        else
        {
            // Outside WASD the stored flag always flips and is saved. The mode follows only from
            // Locked or Free, so in Dynamic the flag changes while the mode stays.
            _isCameraLocked = !_isCameraLocked;

            if (CurrentMode == CameraModeType.Locked || CurrentMode == CameraModeType.Free)
            {
                SetMode(_isCameraLocked ? CameraModeType.Locked : CameraModeType.Free);
            }

            PlayerDB.userData.settings.isCameraLocked = _isCameraLocked;
        }

        OnCameraBlockChange?.Invoke();
    }

    private IEnumerator ZoomCoroutine()
    {
        float currentDistance = _zoomDistance;
        do
        {
            if (Time.timeScale == 0f)
            {
                yield return null;
                continue;
            }

            // Each frame's wheel delta moves the target by 0.2 per unit, kept within 0..1, so
            // scrolling again during a zoom retargets the same coroutine. Example: one tick up
            // from 1 gives a target of 0.8.
            currentDistance = Mathf.Clamp01(currentDistance - Input.mouseScrollDelta.y * 0.2f);

            // The level moves toward the target at 1.5 per second, so going from 1 to 0.8 takes
            // about 0.13 s. Once within 0.02 the loop exits and the level snaps to the target.
            if (currentDistance > _zoomDistance) _zoomDistance += Time.deltaTime * 1.5f;
            else if (currentDistance < _zoomDistance) _zoomDistance -= Time.deltaTime * 1.5f;

            yield return null;
        }
        while (Mathf.Abs(currentDistance - _zoomDistance) > 0.02f);

        _zoomDistance = currentDistance;
        _isNoZoom = true;
    }

    public void SetChampion(ChampionController champion)
    {
        // Snaps the base to the champion's ground position at once, so the camera starts over the
        // champion.
        _championTransform = champion.transform;
        _positionBase = new Vector2(_championTransform.position.x, _championTransform.position.z);
    }

    /// <summary>
    /// Forces the camera to snap to the champion's current position (resetting base position).
    /// </summary>
    public static void ResetCameraPosition()
    {
        if (!_championTransform) return;
        _positionBase = new Vector2(_championTransform.position.x, _championTransform.position.z);
    }

    public static Vector2 GetPositionBase()
    {
        return _positionBase;
    }

    /// <summary>
    /// Creates all raycasts for the mouse position and manages their respective data structures.
    /// </summary>
    private static void CreateRayCast()
    {
        Vector2 position = CursorController.instance.GetMousePosition();

        // Casts up to 2000 units against layer 11 only and keeps every hit, not just the nearest.
        RaycastHit[] hits = Physics.RaycastAll(MainCamera.ScreenPointToRay(position), 2000, 1 << 11);

        // Reset values each time we call this method
        mouseRayCastData.hitTerrainPosition = new Vector3(0, -1, 0);
        mouseRayCastData.hoveredActor = null;

        RaycastHit hit;

        int highestSelectionPriority = -1;
        int targetablePriority = -1;
        float closestDistance = int.MaxValue;

        for (int i = 0; i < hits.Length; i++)
        {
            hit = hits[i];
            if (hit.collider.CompareTag("Terrain"))
            {
                mouseRayCastData.hitTerrainPosition = hit.point;
            }

            // When the player validation reports ActorType.None, actors are skipped and only
            // terrain is read.
            if (ActorsTargetValidation.Player.GetActorValidation() == ActorType.None)
            {
                continue;
            }
            else if (hit.collider.TryGetComponent(out SelectionPriority selectionPriority))
            {
                // Get actor position in screenspace
                Vector3 actorScreenposition = MainCamera.WorldToViewportPoint(selectionPriority.transform.position);
                // Zeroing z keeps the distance to the cursor in viewport units, where the screen
                // spans 0..1 on each axis. The cursor point comes from a Vector2, so its z is 0
                // too.
                actorScreenposition.z = 0;

                // Get cursor position in screenspace
                Vector3 cursorScreenposition = MainCamera.ScreenToViewportPoint(position);
                float currentDistance = Vector3.Distance(actorScreenposition, cursorScreenposition);

                // Calculate this actors priority
                int currentTargetablePriority = -1;
                // Team rank comes from the collider's parent tag: Player is 0, Allies 1, Enemies
                // and Monsters 2, and any other tag −1.
                switch (hit.collider.transform.parent.tag)
                {
                    case "Player": { currentTargetablePriority = 0; break; }
                    case "Allies": { currentTargetablePriority = 1; break; }
                    case "Enemies": { currentTargetablePriority = 2; break; }
                    case "Monsters": { currentTargetablePriority = 2; break; }
                }

                // Candidates are ranked by higher team rank first, then higher
                // SelectionPriority.Priority, then smaller cursor distance. Example: an enemy at
                // distance 0.3 replaces an ally at 0.05 if SetHoveredActor accepts it, but of two
                // enemies with equal priority the closer one is kept.
                if (currentTargetablePriority < targetablePriority)
                {
                    continue; // Skip if we already selected a higher targetable
                }
                else if (currentTargetablePriority == targetablePriority)
                {
                    // If the current priority is lower than the highest, skip
                    if (selectionPriority.Priority < highestSelectionPriority || (selectionPriority.Priority == highestSelectionPriority && currentDistance >= closestDistance))
                        continue;
                }

                // The ranking trackers change only if the actor passes the state checks.
                SetHoveredActor(hit, ref closestDistance, currentDistance, ref highestSelectionPriority, selectionPriority.Priority);
                // Team rank advances only when SetHoveredActor accepted this hit. A dead or
                // untargetable actor leaves all three trackers as they were.
                if (mouseRayCastData.hoveredActor == hit.collider.GetComponentInParent<Actor>())
                    targetablePriority = currentTargetablePriority;
            }
        }
    }

    private static void SetHoveredActor(RaycastHit hit, ref float closestDistance, float currentDistance, ref int highestSelectionPriority, int selectionPriority)
    {
        Actor actor = hit.collider.GetComponentInParent<Actor>();
        // The actor is taken only if it is not dead, matches the player's validation and is in a
        // targetable state. Only then do the ref trackers move.
        if (actor.GetState() != ActorStates.Dead && ActorsTargetValidation.Player.CheckActorType(actor) && actor.ActorInGameStatus.TargetableStatus.IsTargetableState())
        {
            mouseRayCastData.hoveredActor = actor;
            closestDistance = currentDistance;
            highestSelectionPriority = selectionPriority;
        }
    }

    /// <summary>
    /// Changes the camera mode and calls OnExit/OnEnter lifecycle methods.
    /// Always call this method to change modes instead of setting _currentMode directly.
    /// </summary>
    /// <param name="modeType">The target camera mode.</param>
    public void SetMode(CameraModeType modeType)
    {
        // OnExit runs on the outgoing mode before the field changes. Calling this with the current
        // mode exits that mode and enters it again.
        if (_activeMode != null)
            _activeMode.OnExit();

        CurrentMode = modeType;
        _activeMode = _modes[modeType];
        _activeMode.OnEnter();

        // Syncing _previousMode stops Update from calling SetMode again on the next frame.
        _previousMode = CurrentMode;
    }

    private void OnGUI()
    {
    }

    [System.Serializable]
    private class CurveWrapper
    {
        public AnimationCurve curve;
    }
}
