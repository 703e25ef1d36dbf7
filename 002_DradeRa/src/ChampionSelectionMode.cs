/// <summary>
/// Defines how champions are selected for the champion grid.
/// </summary>
public enum ChampionSelectionMode
{
    /// <summary>
    /// Manual is 0, the mode an unset field uses.
    /// </summary>
    Manual,
    MeleeChampions,
    RangedChampions,
    ChampionsWithAimAbilities,
    ByRole
}
