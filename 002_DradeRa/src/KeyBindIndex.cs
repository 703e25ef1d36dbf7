/// <summary>
/// Which of a KeyCast's two bindings: 0 is firstKeyBind, 1 is secondKeyBind.
/// </summary>
public enum KeyBindIndex
{
    First = 0,
    Second = 1
}
