/// <summary>
/// Reward kinds; Xp is value 0, so an unset RewardType reads Xp.
/// </summary>
public enum RewardType
{
    Xp,
    Champion,
    Champion_Selectable
}
