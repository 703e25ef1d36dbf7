/// <summary>
/// Defines when the cooldown/timer starts after an ability is cast
/// </summary>
public enum CooldownStartType
{
    /// <summary>
    /// BEFORE_CAST is 0, so an unset value starts the cooldown before the cast.
    /// </summary>
    BEFORE_CAST,
    AFTER_CAST,
    MANUAL
}
