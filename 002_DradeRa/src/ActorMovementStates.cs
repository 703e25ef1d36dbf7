/// <summary>
/// Actor movement states; MAX sits last with value 4, counting the four states.
/// </summary>
public enum ActorMovementStates
{
    Idle,
    Walking,
    Chasing,
    Dashing,

    MAX
}
