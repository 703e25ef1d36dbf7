/// <summary>
/// Receives normal presses, smart-cast presses and key releases, each with the CastData for that
/// input.
/// </summary>
public interface ICasteableInputHandler
{
    void OnKeyPressedSmartCast(CastData castData);
    void OnKeyPressed(CastData castData);
    void OnKeyReleased(CastData castData);
}
