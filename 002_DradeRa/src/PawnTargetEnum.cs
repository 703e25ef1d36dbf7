/// <summary>
/// Chooses whether a pawn aims at a location or along a direction.
/// </summary>
public enum PawnTargetEnum
{
    Location,
    Direction
}
