using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Dynamic Follow Mode.
/// Camera offset (deadzone) is manipulated with mouse's position.
/// </summary>
public class DynamicCameraMode : ICameraMode
{
    /// <summary>
    /// The state machine runs Sticky -&gt; Drag (pan key down) -&gt; Return (pan key up) -&gt;
    /// Sticky (timer done). Return -&gt; Drag is also allowed if the key is pressed again.
    /// </summary>
    private CameraController _controller;
    
    // Velocity for camera movement
    private Vector2 _currentVelocity;
    
    // Camera Sticky Dead Zones
    private DeadZone _initialDeadZone;
    private DeadZone _followingDeadZone;

    // Gizmos Configuration
    private Vector2 _lastDirection;
    private float _initialMagnitude;
    
    // Persistent world offset from champion (for MMB drag support)
    private Vector2 _currentTotalOffset;
    
    // Boundary shift offset (when dragging to the edge)
    private Vector3 _activeBoundaryOffset;

    private float _effectiveSmoothTime;

    // Debug values
    private float _debugDistance;
    private float _debugTargetSpeed;

    // Configurable properties accessed from controller
    private float DeadzoneWidthPercent => _controller.DeadzoneWidthPercent;
    private float DeadzoneHeightPercent => _controller.DeadzoneHeightPercent;
    private Vector2 InitialDynamicOffset => _controller.InitialDynamicOffset;
    private bool DrawDebugGizmos => _controller.DrawDebugGizmos;
    private float OuterBoxWidthPercent => _controller.OuterBoxWidthPercent;
    private float OuterBoxHeightPercent => _controller.OuterBoxHeightPercent;

    public void Initialize(CameraController controller)
    {
        _controller = controller;
        
        _lastDirection = _controller.InitialDynamicOffset.normalized;
        if (_lastDirection == Vector2.zero) _lastDirection = Vector2.right;
        _initialMagnitude = _controller.InitialDynamicOffset.magnitude;

        // InitialDeadZone
        int screenW = Screen.width;
        int screenH = Screen.height;

        // Screen sizes are re-read here and in every Update, so the zones follow resolution
        // changes. Both zones start centred on the screen.
        int width = Mathf.RoundToInt(screenW * DeadzoneWidthPercent);
        int height = Mathf.RoundToInt(screenH * DeadzoneHeightPercent);

        // The following zone is half as wide as the initial zone but just as tall. For example, on
        // a 1920x1080 screen with 0.2 and 0.3, the initial zone is 384x324 and the following zone
        // 192x324.
        int followWidth = width / 2;
        int followHeight = height;

        _initialDeadZone = new DeadZone(
            new Vector2Int((screenW - width) / 2, (screenH - height) / 2),
            new Vector2Int(width, height)
        );

        // FollowingDeadZone: Sticky
        _followingDeadZone = new DeadZone(
            new Vector2Int((screenW - followWidth) / 2, (screenH - followHeight) / 2),
            new Vector2Int(followWidth, followHeight)
        );
        
        // Initialize and OnEnter both reset the last direction and restart in the sticky state. A
        // zero initial offset falls back to the right direction so the normalized vector is never
        // zero.
        TransitionTo(new StickyDeadzoneState(this));
    }

    public void OnEnter()
    {
        _lastDirection = _controller.InitialDynamicOffset.normalized;
        if (_lastDirection == Vector2.zero) _lastDirection = Vector2.right;
        _initialMagnitude = _controller.InitialDynamicOffset.magnitude;
        
        TransitionTo(new StickyDeadzoneState(this));
    }

    /// <summary>
    /// Only the size of the following zone is refreshed here, so its pushed position survives a
    /// resize. The initial zone is rebuilt in full every frame.
    /// </summary>
    public void Update()
    {
        // Update deadzones size continuously in case of resolution change
        int screenW = Screen.width;
        int screenH = Screen.height;

        int width = Mathf.RoundToInt(screenW * DeadzoneWidthPercent);
        int height = Mathf.RoundToInt(screenH * DeadzoneHeightPercent);
        
        _initialDeadZone = new DeadZone(
            new Vector2Int((screenW - width) / 2, (screenH - height) / 2),
            new Vector2Int(width, height)
        );

        int followWidth = width / 2;
        int followHeight = height;
        
        if (_followingDeadZone == null)
        {
             _followingDeadZone = new DeadZone(
                new Vector2Int((screenW - followWidth) / 2, (screenH - followHeight) / 2),
                new Vector2Int(followWidth, followHeight)
            );
        }
        else
        {
            // Keeping Position rather than rebuilding it is what makes the zone sticky across
            // frames.
            _followingDeadZone.Size = new Vector2Int(followWidth, followHeight);
        }

        _currentState?.Update();
    }
    
    /// <summary>
    /// Camera movement happens here after gameplay Update, so the offset is applied on top of the
    /// champion's final position for the frame. Nothing moves without a champion and a main camera.
    /// </summary>
    public void LateUpdate()
    {
        if (_controller.ChampionTransform == null) return;
        if (CameraController.MainCamera == null) return;

        // 1. Determine Target Offset (Mouse Controlled)
        
        if (InputManager.GetKeyHeld(KeyAction.evtCameraSnap))
        {
            // Reset to match Free Camera logic: Looking at champion
            _currentTotalOffset = Vector2.zero;
            // Snap clears velocity and the boundary offset as well, or the camera would drift back
            // toward the old drag target after release.
            _currentVelocity = Vector2.zero;
            _activeBoundaryOffset = Vector3.zero;
            
            // Recalculate deadzones to prevent stickiness to old position
            {
                int screenW = Screen.width;
                int screenH = Screen.height;

                int w = Mathf.RoundToInt(screenW * DeadzoneWidthPercent);
                int h = Mathf.RoundToInt(screenH * DeadzoneHeightPercent);
                
                int followW = w / 2;
                int followH = h;

                // Rebuilding the following zone at the screen centre drops the accumulated push,
                // so the mouse has to leave the centre zone again before the camera leads.
                _followingDeadZone = new DeadZone(
                    new Vector2Int((screenW - followW) / 2, (screenH - followH) / 2),
                    new Vector2Int(followW, followH)
                );
            }
            
            // Stay in DynamicCamera, but transition to StickyDeadzone (release drag)
            if (!(_currentState is StickyDeadzoneState))
            {
                TransitionTo(new StickyDeadzoneState(this));
            }

            // Immediately reposition camera to be centered on champion
            _controller.PositionBase = new Vector2(_controller.ChampionTransform.position.x, _controller.ChampionTransform.position.z);
            // The camera is placed directly with no smoothing, and the frame ends before the
            // target or transition logic runs.
            _controller.UpdateCameraPosition();
            
            return;
        }

        // The drag and return states may lower this value during GetTargetOffset, which runs next.
        // This default has to be set first every frame.
        _effectiveSmoothTime = _controller.SmoothTime; // Default

        Vector2 targetOffset = _currentState != null ? _currentState.GetTargetOffset() : Vector2.zero;

        // Calculate Dynamic Speed (No SmoothDamp for Position)
        float distance = Vector2.Distance(_currentTotalOffset, targetOffset);
        float targetSpeed = 0f;
        
        float decelDist = _controller.DecelerationDistance;
        // The distance is divided by this below, so it is kept at least 0.1 to avoid dividing by
        // zero.
        if (decelDist < 0.1f) decelDist = 0.1f; // Safety

        if (distance >= decelDist)
        {
            targetSpeed = _controller.MaxCameraSpeed;
        }
        else
        {
            // Formula: Speed = Lerp(Min, Max, (d / D_decelerate)^exp)
            float ratio = Mathf.Pow(distance / decelDist, _controller.DecelerationExponent);
            // Speed ramps from Min at zero distance to Max at decelDist. For example, with Min 2,
            // Max 10, D 4 and exponent 2, a distance of 2 gives ratio 0.25 and speed 4.
            targetSpeed = Mathf.Lerp(_controller.MinCameraSpeed, _controller.MaxCameraSpeed, ratio);
        }

        _debugDistance = distance;
        _debugTargetSpeed = targetSpeed;

        // Calculate Desired Velocity
        Vector2 direction = (targetOffset - _currentTotalOffset).normalized;
        // Below 0.001 the normalized direction is unstable, so no new velocity is requested.
        if (distance < 0.001f) direction = Vector2.zero;
        
        Vector2 desiredVelocity = direction * targetSpeed;

        // Apply Acceleration
        _currentVelocity = Vector2.MoveTowards(_currentVelocity, desiredVelocity, _controller.CameraAcceleration * Time.deltaTime);

        // Apply Movement with Overshoot Prevention
        Vector2 expectedMovement = _currentVelocity * Time.deltaTime;
        
        // If this frame's step would reach or pass the target, the offset lands exactly on it and
        // velocity is zeroed, which prevents oscillating around the target.
        if (Vector2.Distance(_currentTotalOffset, targetOffset) <= expectedMovement.magnitude)
        {
            // Will arrive or overshoot in this frame, clamp to target
            _currentTotalOffset = targetOffset;
            _currentVelocity = Vector2.zero;
        }
        else
        {
            _currentTotalOffset += expectedMovement;
        }
        
        // 2. Apply to Camera
        Vector3 champPos = _controller.ChampionTransform.position;
        Vector2 flatChampPos = new Vector2(champPos.x, champPos.z);
        
        // Final Position = ChampionPos + DynamicOffset
        _controller.PositionBase = flatChampPos + _currentTotalOffset;
        
        // Apply to Camera
        _controller.UpdateCameraPosition();

        // 3. Check Transitions
        _currentState?.CheckTransitions();
    }

    /// <summary>
    /// The next OnEnter creates a new sticky state. Until then the current state is null and the
    /// target offset is zero.
    /// </summary>
    public void OnExit()
    {
        _currentState?.Exit();
        _currentState = null;
    }

    // --- STATE MACHINE IMPLEMENTATION ---

    private void TransitionTo(DynamicCameraState newState)
    {
        if (_currentState != null)
        {
            _currentState.Exit();
        }
        
        _currentState = newState;
        
        if (_currentState != null)
        {
            _currentState.Enter();
        }
    }

    // --- END STATE MACHINE IMPLEMENTATION ---

    private void CalculateDynamicLimits(Vector3 playerWorldPos, out Vector2 minLocalOffset, out Vector2 maxLocalOffset)
    {
        Camera cam = CameraController.MainCamera;
        if (cam == null) 
        {
            minLocalOffset = -Vector2.one * 100; 
            maxLocalOffset = Vector2.one * 100;
            return;
        }
        
        // Define Zero-Move Zone as a screen rectangle
        float boxW = Screen.width * OuterBoxWidthPercent;
        float boxH = Screen.height * OuterBoxHeightPercent;
        
        // Center the box
        float centerX = Screen.width / 2f + Screen.width * _controller.ScreenLimitOffsetX;
        // ScreenLimitOffsetX and ScreenLimitOffsetY are fractions of the screen that shift the box
        // off-centre. For example, 0.1 on a 1920 wide screen moves it 192 px right, so the left
        // and right limits become unequal.
        float centerY = Screen.height / 2f + Screen.height * _controller.ScreenLimitOffsetY;
        
        // Calculate Screen Coordinates (Mathematical Box)
        float limitLeft = centerX - boxW / 2f;
        float limitRight = centerX + boxW / 2f;
        float limitBottom = centerY - boxH / 2f;
        float limitTop = centerY + boxH / 2f;
        
        // Screen Center (Reference Point)
        Vector3 screenCenter = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        
        // Distances to Boundaries (Pixels from Center)
        float pxLeft = screenCenter.x - limitLeft;
        float pxRight = limitRight - screenCenter.x;
        float pxBottom = screenCenter.y - limitBottom;
        float pxTop = limitTop - screenCenter.y;
        
        // Project Screen Center to World Plane (Where Player is)
        // We use the Player's World Y height as the ground plane assumption
        Plane groundPlane = new Plane(Vector3.up, playerWorldPos);
        Ray centerRay = cam.ScreenPointToRay(screenCenter);
        
        // The plane passes through the champion's height, so the limits match the champion's depth
        // even when the ground is not at y=0.
        if (!groundPlane.Raycast(centerRay, out float centerDist))
        {
            // Fallback if ray doesn't hit (e.g. horizon)
            minLocalOffset = Vector2.zero;
            maxLocalOffset = Vector2.zero;
            return;
        }
        
        Vector3 worldCenter = centerRay.GetPoint(centerDist);
        
        // Project Limits to World Plane (Accurately at Player's Depth)
        // We find where the lines (Left, Right, Bottom, Top) exist on the player's plane
        
        // 1. Point on Left Boundary
        Vector3 worldLeft = GetWorldPointOnPlane(cam, groundPlane, new Vector3(screenCenter.x - pxLeft, screenCenter.y, 0));
        // 2. Point on Right Boundary
        Vector3 worldRight = GetWorldPointOnPlane(cam, groundPlane, new Vector3(screenCenter.x + pxRight, screenCenter.y, 0));
        // 3. Point on Bottom Boundary
        Vector3 worldBottom = GetWorldPointOnPlane(cam, groundPlane, new Vector3(screenCenter.x, screenCenter.y - pxBottom, 0));
        // 4. Point on Top Boundary
        Vector3 worldTop = GetWorldPointOnPlane(cam, groundPlane, new Vector3(screenCenter.x, screenCenter.y + pxTop, 0));
        
        // Calculate World Distances
        // Camera Motion: Camera moves Left -> Champion moves Right -> Champion hits RIGHT boundary
        // So Left Pixel limit translates to Positive Champion Max Offset
        float champPosMax = Vector3.Distance(worldCenter, worldLeft);
        float champNegMax = -Vector3.Distance(worldCenter, worldRight);
        
        // Camera Motion: Camera moves Up -> Champion moves Down -> Champion hits BOTTOM boundary
        // So Top Pixel limit translates to Negative Champion Offset (in Z)
        float champPosMaxZ = Vector3.Distance(worldCenter, worldBottom);
        float champNegMaxZ = -Vector3.Distance(worldCenter, worldTop);
        
        minLocalOffset = new Vector2(champNegMax, champNegMaxZ);
        maxLocalOffset = new Vector2(champPosMax, champPosMaxZ);
    }
    
    private Vector3 GetWorldPointOnPlane(Camera cam, Plane plane, Vector3 screenPoint)
    {
        Ray ray = cam.ScreenPointToRay(screenPoint);
        if (plane.Raycast(ray, out float dist))
        {
            return ray.GetPoint(dist);
        }
        return Vector3.zero;
    }

    public void OnGUI()
    {
    }

    private void DrawGUIBoxHex(Rect rect, Color color)
    {
    }

    private class DeadZone
    {
        public Vector2Int Position;
        public Vector2Int Size;

        public DeadZone(Vector2Int position, Vector2Int size)
        {
            Position = position;
            Size = size;
        }

        /// <summary>
        /// Center is a float and can fall on a half pixel when a size is odd.
        /// </summary>
        public Vector2 Center => new Vector2(Position.x + Size.x / 2f, Position.y + Size.y / 2f);

        /// <summary>
        /// Both edges are inclusive.
        /// </summary>
        public bool Contains(Vector2Int point)
        {
            return point.x >= Position.x && point.x <= Position.x + Size.x &&
                   point.y >= Position.y && point.y <= Position.y + Size.y;
        }

        /// <summary>
        /// The zone moves just enough to bring the point onto its nearest edge, and keeps its size.
        /// A point inside leaves it unchanged, which is what makes it sticky.
        /// </summary>
        public void Push(Vector2Int point)
        {
             // X
            if (point.x < Position.x) Position.x = point.x;
            else if (point.x > Position.x + Size.x) Position.x = point.x - Size.x;

            // Y
            if (point.y < Position.y) Position.y = point.y;
            else if (point.y > Position.y + Size.y) Position.y = point.y - Size.y;
        }
        
        public void Draw(Color color)
        {
        }
    }

    // --- STATE PATTERN DEFINITION ---
    private DynamicCameraState _currentState;
    
    /// <summary>
    /// Every state reads and writes the mode's private fields through Context. GetTargetOffset is
    /// called before CheckTransitions each frame.
    /// </summary>
    private abstract class DynamicCameraState
    {
        protected DynamicCameraMode Context;
        
        public DynamicCameraState(DynamicCameraMode context)
        {
            this.Context = context;
        }

        public virtual void Enter() { }
        public virtual void Update() { }
        public virtual void Exit() { }
        
        public abstract void CheckTransitions();
        public abstract Vector2 GetTargetOffset();

        // Helpers
        protected Vector2Int GetMousePosInt()
        {
            Vector2 mousePos = CursorController.instance.GetMousePosition();
            return new Vector2Int(Mathf.RoundToInt(mousePos.x), Mathf.RoundToInt(mousePos.y));
        }

        /// <summary>
        /// The camera axes are flattened onto the XZ plane. forward becomes zero, and Normalize
        /// leaves it zero, if the camera looks straight down.
        /// </summary>
        protected void GetCameraBasis(out Vector3 right, out Vector3 forward)
        {
            Camera cam = CameraController.MainCamera;
            right = cam.transform.right;
            right.y = 0;
            right.Normalize();
            
            forward = cam.transform.forward;
            forward.y = 0;
            forward.Normalize();
        }
    }

    // --- CONCRETE STATES ---

    /// <summary>
    /// Normal Dynamic Follow State.
    /// Camera follows mouse but sticks (deadzone).
    /// </summary>
    private class StickyDeadzoneState : DynamicCameraState
    {
        public StickyDeadzoneState(DynamicCameraMode context) : base(context) { }

        public override void Enter()
        {
            // Ensure follow deadzone is valid if recreating
             if (Context._followingDeadZone == null)
             {
                 int screenW = Screen.width;
                 int screenH = Screen.height;

                 int width = Mathf.RoundToInt(screenW * Context.DeadzoneWidthPercent);
                 int height = Mathf.RoundToInt(screenH * Context.DeadzoneHeightPercent);

                 Context._followingDeadZone = new DeadZone(
                    new Vector2Int((screenW - width) / 2, (screenH - height) / 2),
                    new Vector2Int(width, height)
                );
             }
        }

        /// <summary>
        /// Each call pushes the zone, so it changes state. It must run exactly once per frame.
        /// </summary>
        public override Vector2 GetTargetOffset()
        {
            // Push Deadzone
            if (Context._followingDeadZone != null)
                Context._followingDeadZone.Push(GetMousePosInt());

            // Calculate Raw Deviation relative to Center of Screen
            Vector2 screenCenter = new Vector2(Screen.width / 2f, Screen.height / 2f);
            Vector2 rawDeviation = (Context._followingDeadZone != null ? Context._followingDeadZone.Center : screenCenter) - screenCenter;

            // Normalize by Half-Screen (Center to Edge of Deadzone)
            float dbW = Context._followingDeadZone != null ? Context._followingDeadZone.Size.x : 0;
            float dbH = Context._followingDeadZone != null ? Context._followingDeadZone.Size.y : 0;
            // The deviation is divided by the travel left between the zone and the screen edge.
            // The result is about ±1 when the zone touches an edge. For example, with width 1920
            // and zone 192, halfW is 864. The floor of 1 prevents dividing by zero when the zone
            // fills the screen.
            float halfW = (Screen.width - dbW) / 2f;
            float halfH = (Screen.height - dbH) / 2f;
            if (halfW < 1f) halfW = 1f;
            if (halfH < 1f) halfH = 1f;
            
            float mouseX = rawDeviation.x / halfW;
            float mouseZ = rawDeviation.y / halfH;

            // Dynamic Clamp (Global limits based on current boundary offset)
            Vector2 minLocal, maxLocal;
            // Use Player's Height as the Ground Fallback Plane
            Context.CalculateDynamicLimits(Context._controller.ChampionTransform.position, out minLocal, out maxLocal);

            // Project to World Directions
            GetCameraBasis(out Vector3 camRight, out Vector3 camUp);
            
            // Positive input scales the max limit. Negative input scales the min limit, which is
            // itself negative, by -mouse, so each side has its own reach.
            float offsetRight = mouseX >= 0 ? mouseX * maxLocal.x : -mouseX * minLocal.x;
            float offsetForward = mouseZ >= 0 ? mouseZ * maxLocal.y : -mouseZ * minLocal.y;

            Vector3 totalOffset = (camRight * offsetRight) + (camUp * offsetForward);
            totalOffset += Context._activeBoundaryOffset; // Apply persistant offset (e.g. from edge drag)

            // A deviation of one pixel or less keeps the last direction, so jitter near the centre
            // cannot flip it.
            if (rawDeviation.sqrMagnitude > 1f)
            {
                Context._lastDirection = rawDeviation.normalized;
            }

            return new Vector2(totalOffset.x, totalOffset.z);
        }

        public override void CheckTransitions()
        {
            if (InputManager.GetKeyDown(KeyAction.evtOnUIMouse4Pan))
            {
                Context.TransitionTo(new DragState(Context));
            }
        }
    }

    /// <summary>
    /// Dragging State (MMB).
    /// Camera moves with mouse relative to a fixed anchor.
    /// Optionally allows boundary shifting.
    /// </summary>
    private class DragState : DynamicCameraState
    {
        private Vector2 _dragOrigin;
        private Vector2 _dragStartOffset;

        public DragState(DynamicCameraMode context) : base(context) { }

        /// <summary>
        /// The mouse position and offset are captured once, so the drag target is relative to where
        /// the drag started.
        /// </summary>
        public override void Enter()
        {
            _dragOrigin = CursorController.instance.GetMousePosition();
            _dragStartOffset = Context._currentTotalOffset - new Vector2(Context._activeBoundaryOffset.x, Context._activeBoundaryOffset.z);
        }

        public override Vector2 GetTargetOffset()
        {
            // Set Smooth Time to dragging speed
            Context._effectiveSmoothTime = Context._controller.MMBSmoothTime;

            Vector2 currentMousePos = CursorController.instance.GetMousePosition();
            Vector2 mouseDelta = currentMousePos - _dragOrigin;

            // Normalize mouseDelta to screen fraction [-1 to 1]
            // This guarantees the camera reaches EXACTLY the limits when the mouse cursor reaches the screen edge
            float halfScreenW = Screen.width / 2f;
            float halfScreenH = Screen.height / 2f;
            
            // Calculate continuous limits based on current boundary offset for RTS Pan Dragging
            Vector2 minLocal, maxLocal;
            Context.CalculateDynamicLimits(Context._controller.ChampionTransform.position, out minLocal, out maxLocal);

            // Project to World Directions
            GetCameraBasis(out Vector3 camRight, out Vector3 camUp);
            
            // Normalising by half the screen means moving the mouse half a screen width reaches
            // the full limit on that side.
            float normalizedX = mouseDelta.x / halfScreenW;
            float normalizedZ = mouseDelta.y / halfScreenH;
            
            float offsetRight = normalizedX >= 0 ? normalizedX * maxLocal.x : -normalizedX * minLocal.x;
            float offsetForward = normalizedZ >= 0 ? normalizedZ * maxLocal.y : -normalizedZ * minLocal.y;

            Vector3 worldOffset = (camRight * offsetRight) + (camUp * offsetForward);
            Vector2 worldOffset2D = new Vector2(worldOffset.x, worldOffset.z);

            Vector2 targetOffset = _dragStartOffset + worldOffset2D;

            // Calculate Normalized [-1 to 1] Mouse Position relative to screen center for boundary box detection
            Vector2 normalizedScreenPos = new Vector2();
            normalizedScreenPos.x = (currentMousePos.x - halfScreenW) / halfScreenW;
            normalizedScreenPos.y = (currentMousePos.y - halfScreenH) / halfScreenH;

            // Boundary Follow Logic (Screen Edge Threshold)
            float threshold = Context._controller.MMBEdgeThreshold;
            
            // While the cursor is beyond the threshold, given as a fraction of half the screen,
            // the boundary offset keeps growing each frame and has no cap.
            if (Mathf.Abs(normalizedScreenPos.x) > threshold)
            {
                Vector3 dir = normalizedScreenPos.x > 0 ? camRight : -camRight;
                Context._activeBoundaryOffset += dir * Context._controller.BoundaryShiftSpeed * Time.deltaTime;
            }

            if (Mathf.Abs(normalizedScreenPos.y) > threshold)
            {
                 Vector3 dir = normalizedScreenPos.y > 0 ? camUp : -camUp;
                 Context._activeBoundaryOffset += dir * Context._controller.BoundaryShiftSpeed * Time.deltaTime;
            }

            // Continuously push the Deadzone to mouse so it doesn't snap back awkwardly when releasing
            if (Context._followingDeadZone != null)
                Context._followingDeadZone.Push(GetMousePosInt());

            // Return final target including active boundary offset
            return targetOffset + new Vector2(Context._activeBoundaryOffset.x, Context._activeBoundaryOffset.z);
        }

        public override void CheckTransitions()
        {
            if (!InputManager.GetKey(KeyAction.evtOnUIMouse4Pan))
            {
                Context.TransitionTo(new ReturnState(Context));
            }
        }
    }

    /// <summary>
    /// Returning State.
    /// Boundary offset returns to zero.
    /// Re-enters Sticky Deadzone immediately (keeping momentum).
    /// </summary>
    private class ReturnState : DynamicCameraState
    {
        private Vector3 _returnStartOffset;
        private float _returnTimer;

        public ReturnState(DynamicCameraMode context) : base(context) { }

        /// <summary>
        /// The boundary offset is set again so that underlying target plus offset equals the
        /// current offset. The return therefore starts with no jump, then Lerps the gap to zero.
        /// </summary>
        public override void Enter()
        {
            _returnTimer = 0f;
            // Velocity is cleared here, so the return starts from rest.
            Context._currentVelocity = Vector2.zero; // Reset velocity
            
            // We want to slide back from where we currently are to the underlying target
            Vector2 underlyingTarget = CalculateUnderlyingTarget();
            
            // ActiveBoundaryOffset = current offset - underlyingTarget
            Vector2 diff = Context._currentTotalOffset - underlyingTarget;
            Context._activeBoundaryOffset = new Vector3(diff.x, 0, diff.y);
            _returnStartOffset = Context._activeBoundaryOffset;
        }

        public override Vector2 GetTargetOffset()
        {
            float dragSmooth = Context._controller.MMBSmoothTime; // Update just in case it was changed
            // Only ever lowers the smooth time to the drag value, never raises it.
            if (dragSmooth < Context._effectiveSmoothTime)
                Context._effectiveSmoothTime = dragSmooth;

            _returnTimer += Time.deltaTime;
            float duration = Context._controller.BoundaryReturnDuration;
            // The duration is kept at least 0.001, so the timer never divides by zero. A duration
            // of zero or less finishes in one frame. CheckTransitions applies the same floor.
            if (duration <= 0.001f) duration = 0.001f;
            
            float t = Mathf.Clamp01(_returnTimer / duration);
            Context._activeBoundaryOffset = Vector3.Lerp(_returnStartOffset, Vector3.zero, t);
            
            // Recalculate standard target (The "Underlying" position we are sliding to)
            Vector2 underlyingTarget = CalculateUnderlyingTarget();

            // Return final target: Normal Target + Sliding Boundary Offset
            Vector3 returnWorldOffset = new Vector3(underlyingTarget.x, 0, underlyingTarget.y) + Context._activeBoundaryOffset;
            return new Vector2(returnWorldOffset.x, returnWorldOffset.z);
        }

        /// <summary>
        /// This is the same as the sticky target, without the boundary offset. It also pushes the
        /// following zone.
        /// </summary>
        private Vector2 CalculateUnderlyingTarget()
        {
            if (Context._followingDeadZone != null)
                Context._followingDeadZone.Push(GetMousePosInt());

            Vector2 screenCenter = new Vector2(Screen.width / 2f, Screen.height / 2f);
            Vector2 rawDeviation = (Context._followingDeadZone != null ? Context._followingDeadZone.Center : screenCenter) - screenCenter;

            float dbW = Context._followingDeadZone != null ? Context._followingDeadZone.Size.x : 0;
            float dbH = Context._followingDeadZone != null ? Context._followingDeadZone.Size.y : 0;
            float halfW = (Screen.width - dbW) / 2f;
            float halfH = (Screen.height - dbH) / 2f;
            if (halfW < 1f) halfW = 1f;
            if (halfH < 1f) halfH = 1f;
            
            float mouseX = rawDeviation.x / halfW;
            float mouseZ = rawDeviation.y / halfH;

            Vector2 minLocal, maxLocal;
            Context.CalculateDynamicLimits(Context._controller.ChampionTransform.position, out minLocal, out maxLocal);

            GetCameraBasis(out Vector3 camRight, out Vector3 camUp);
            
            float offsetRight = mouseX >= 0 ? mouseX * maxLocal.x : -mouseX * minLocal.x;
            float offsetForward = mouseZ >= 0 ? mouseZ * maxLocal.y : -mouseZ * minLocal.y;

            Vector3 totalOffset = (camRight * offsetRight) + (camUp * offsetForward);
            return new Vector2(totalOffset.x, totalOffset.z);
        }

        public override void CheckTransitions()
        {
            // If user presses drag again while returning, start dragging again!
            if (InputManager.GetKeyDown(KeyAction.evtOnUIMouse4Pan))
            {
                Context.TransitionTo(new DragState(Context));
                return;
            }

            // Check completion
            float duration = Context._controller.BoundaryReturnDuration;
            if (duration <= 0.001f) duration = 0.001f;

            // Once back to zero, return to normal sticky mode
            if (_returnTimer >= duration)
            {
                Context.TransitionTo(new StickyDeadzoneState(Context));
            }
        }
    }
}
