using UnityEngine;

/// <summary>
/// Strategy for Locked Camera Mode
/// Always centers on the player
/// </summary>
public class LockedCameraMode : ICameraMode
{
    private CameraController _controller;

    public void Initialize(CameraController controller)
    {
        _controller = controller;
    }

    public void OnEnter()
    {
    }

    public void Update()
    {
        // No specific update needed per frame, logic is in LateUpdate
    }

    /// <summary>
    /// The camera follows the champion's X and Z every frame. Without a champion, only the last
    /// base is reapplied.
    /// </summary>
    public void LateUpdate()
    {
        if (_controller.ChampionTransform != null)
        {
            _controller.PositionBase = new Vector2(_controller.ChampionTransform.position.x, _controller.ChampionTransform.position.z);
        }

        _controller.UpdateCameraPosition();
    }

    public void OnExit()
    {
    }

    public void OnGUI()
    {
    }
}
