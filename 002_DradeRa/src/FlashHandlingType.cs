/// <summary>
/// How the flash ability chooses its destination.
/// Cursor: always use the mouse world position.
/// Movement: always use the unit's last move destination.
/// MovementCursorIfAligned: use the mouse if the angle between the mouse direction and
///   the cast direction is less than 90°, otherwise use the move destination.
/// </summary>
public enum FlashHandlingType
{
    /// <summary>
    /// Cursor is 0, so unset flash handling uses the mouse world position.
    /// </summary>
    Cursor,
    Movement,
    MovementCursorIfAligned
}
