/// <summary>
/// Define states of the actorController.
/// </summary>
public enum ActorStates
{
    None,
    Attacking,
    Casting,
    Dead,
    Channeling,

    /// <summary>
    /// MAX equals 5, the count of states including None.
    /// </summary>
    MAX
}
