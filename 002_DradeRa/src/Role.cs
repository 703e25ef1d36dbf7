/// <summary>
/// Five roles, Top to Support as 0 to 4; _MAX equals 5, their count.
/// </summary>
public enum Role
{
    Top,
    Jungle,
    Mid,
    Bot,
    Support,

    _MAX
}
