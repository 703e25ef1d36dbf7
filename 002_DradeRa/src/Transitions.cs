/// <summary>
/// Names of the simple AI transitions; each constant equals its own name.
/// </summary>
public static class Transitions
{
    public const string CastToDie = "CastToDie";
    public const string CastToRoam = "CastToRoam";
    public const string ChannelingToCast = "ChannelingToCast";
    public const string ChaseToChanneling = "ChaseToChanneling";
    public const string IdleToRoaming = "IdleToRoaming";
    public const string LongChasingToCast = "LongChasingToCast";
    public const string MoveToRoam = "MoveToRoam";
    public const string RetreatingToRoaming = "RetreatingToRoaming";
    public const string RoamingToChase = "RoamingToChase";
    public const string RoamingToMove = "RoamingToMove";
    public const string ShortChasingToRetreating = "ShortChasingToRetreating";
    public const string ToCast = "ToCast";
}
