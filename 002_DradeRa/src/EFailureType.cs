/// <summary>
/// Failure kinds Missclick, Disappear and Hit, numbered 0 to 2.
/// </summary>
public enum EFailureType
{
    Missclick,
    Disappear,
    Hit
}
