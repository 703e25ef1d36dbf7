/// <summary>
/// Values of UserData.permission that grant more than a player's rights.
/// </summary>
public enum UserPermission
{
    /// <summary>A team member: edits training configs when the profile names a team.</summary>
    User = 1,
    SuperAdmin = 99
}
