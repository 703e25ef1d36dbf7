/// <summary>
/// Camera mode lifecycle: Initialize with its controller, then enter, Update/LateUpdate/OnGUI
/// hooks, and exit.
/// </summary>
public interface ICameraMode
{
    void Initialize(CameraController controller);
    void OnEnter();
    void Update();
    void LateUpdate();
    void OnExit();
    void OnGUI();
}
