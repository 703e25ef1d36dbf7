/// <summary>
/// Modifier slots of KeyBind.additionalKeys, in the order InputManager fills
/// additionalKeysPressed: 0 Alt, 1 Control, 2 Shift.
/// </summary>
public enum AdditionalModifier
{
    ALT = 0,
    CTRL = 1,
    SHIFT = 2
}
