/// <summary>
/// Chooses whether a pawn's spawn position is taken after or before cast time; AfterCastTime is the
/// default, 0.
/// </summary>
public enum PawnSpawnPositionEnum
{
    AfterCastTime,
    BeforeCastTime
}
