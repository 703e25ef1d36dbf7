/// <summary>
/// None is 0 and SingleLevel is 1, while Leveling is explicitly 10, so the values are not
/// contiguous.
/// </summary>
public enum LevelingType
{
    None,
    SingleLevel,
    Leveling = 10,
}
