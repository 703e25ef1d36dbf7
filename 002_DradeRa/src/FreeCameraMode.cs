using UnityEngine;
using UnityEngine.EventSystems;


/// <summary>
/// Free Camera Mode
/// Allows free movement with scrolling
/// </summary>
public class FreeCameraMode : ICameraMode
{
    private CameraController _controller;
    private bool _scrollDragActive;
    private bool _scrollDragToggleActive;
    private Vector2 _scrollDragAnchorPosition;
    private Vector2 _previousMousePosition;
    
    // Constants
    private const float DISTANCE_FOR_SCROLL_DRAG = 50f;
    private const float CAMERA_DRAG_SPEED = 4f;
    private const float DRAG_LERP_SPEED = 30f; // Higher = faster snap to target

    private Vector2 _currentDragVelocity = Vector2.zero;


    public void Initialize(CameraController controller)
    {
        _controller = controller;
    }

    public void OnEnter()
    {
        _scrollDragActive = false;
        _scrollDragToggleActive = false;
        _currentDragVelocity = Vector2.zero; // Start at rest
    }

    public void Update()
    {
        // No specific update logic for free cam currently, most logic in LateUpdate
    }

    public void LateUpdate()
    {
        // Snap resets the shared camera position and drops any drag momentum.
        if (InputManager.GetKeyHeld(KeyAction.evtCameraSnap))
        {
            CameraController.ResetCameraPosition();
            // Stop using momentum when resetting
            _currentDragVelocity = Vector2.zero;
        }
        else
        {
             HandleScrolling();
        }

        // Apply to camera
        _controller.UpdateCameraPosition();
    }

    public void OnExit()
    {
        _scrollDragActive = false;
    }

    private void HandleScrolling()
    {
        // 1. Calculate Scroll Input (Keys)
        Vector2 scrollKeyboard = Vector2.zero;
        if (InputManager.GetKey(KeyAction.evtScrollUp)) scrollKeyboard.y += 1f;
        if (InputManager.GetKey(KeyAction.evtScrollDown)) scrollKeyboard.y -= 1f;
        if (InputManager.GetKey(KeyAction.evtScrollLeft)) scrollKeyboard.x -= 1f;
        if (InputManager.GetKey(KeyAction.evtScrollRight)) scrollKeyboard.x += 1f;

        // 2. Calculate Drag Directional Input (Standard RTS Scroll Drag)
        Vector2 dragInput = Vector2.zero;
        
        // Start Drag
        if (InputManager.GetKeyDown(KeyAction.evtOnUIMouse4Pan))
        {
            _scrollDragActive = true;
            _scrollDragAnchorPosition = CursorController.instance.GetMousePosition();
            _previousMousePosition = CursorController.instance.GetMousePosition();
        }
        // Stop Drag
        else if (InputManager.GetKeyUp(KeyAction.evtOnUIMouse4Pan))
        {
            _scrollDragActive = false;
        }
        
        // Toggle Drag
        if (InputManager.GetKeyDown(KeyAction.evtDragScrollLock))
        {
            _scrollDragToggleActive = !_scrollDragToggleActive;
            if (_scrollDragToggleActive)
            {
                 _scrollDragAnchorPosition = CursorController.instance.GetMousePosition();
                 _previousMousePosition = CursorController.instance.GetMousePosition();
            }
        }
        
        if (_scrollDragActive || _scrollDragToggleActive)
        {
             // The anchor is not cleared when the drag stops. Hold and toggle share one anchor,
             // and the later key sets it.
             if (Vector2.Distance(_scrollDragAnchorPosition, CursorController.instance.GetMousePosition()) > DISTANCE_FOR_SCROLL_DRAG)
             {
                 if (InputManager.IsMouseButtonDragScrollEnabled())
                 {
                     // Continuous Velocity Drag (Snappy)
                     // 1:1 Travel distance traveled by the cursor
                     
                     Vector2 currentMousePos = CursorController.instance.GetMousePosition();
                     Vector2 mouseDelta = currentMousePos - _previousMousePosition; // Pixel Delta since last frame
                     
                     // Invert delta because dragging "Grab & Move" drags the world opposite to cursor
                     // Mouse Right -> World Left
                     Vector2 targetDragVelocity = new Vector2(-mouseDelta.x, -mouseDelta.y) * CAMERA_DRAG_SPEED; 
                     
                     // Smoothly approach target velocity (preserve momentum)
                     _currentDragVelocity = Vector2.Lerp(_currentDragVelocity, targetDragVelocity, DRAG_LERP_SPEED * Time.deltaTime);
                     
                     _controller.PositionBase += _currentDragVelocity * Time.deltaTime;
                     _controller.ClampPosition();
                     
                     // Update state for next frame (Strict 1:1 tracking)
                     _previousMousePosition = currentMousePos;
                 }
                 else
                 {
                     // Directional Input (Non-sensitive mode)
                     dragInput = (CursorController.instance.GetMousePosition() - _scrollDragAnchorPosition).normalized;
                 }
             }
        }

        // 3. Calculate Edge Scroll Input (Mouse Border)
        Vector2 edgeScroll = CursorController.instance.CursorOnBorderScreen();

        // 4. Compute Movement
        // Apply Edge or Keyboard/Drag inputs
        if (edgeScroll != Vector2.zero || scrollKeyboard != Vector2.zero || dragInput != Vector2.zero)
        {
             // Only apply drag velocity if NOT in continuous drag mode (since it's handled above)
             bool isContinuousDrag = (_scrollDragActive || _scrollDragToggleActive) && InputManager.IsMouseButtonDragScrollEnabled();

             // Continuous drag has already moved PositionBase above. Adding the inputs too would
             // also apply the edge and keyboard scroll, which this path skips.
             if (!isContinuousDrag)
             {
                _controller.PositionBase += 
                    (edgeScroll * _controller.CameraSpeedMouse + 
                     scrollKeyboard * _controller.CameraSpeedKeyboard +
                     dragInput * _controller.CameraSpeedMouse) * Time.deltaTime;
             }
             
             // Clamping happens here when there is edge, key or directional input. Continuous drag
             // is clamped above, where it moves.
             _controller.ClampPosition();
        }
    }

    public void OnGUI()
    {
    }
}
