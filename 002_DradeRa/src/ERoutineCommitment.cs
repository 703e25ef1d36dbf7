/// <summary>
/// Commitment levels with explicit values from 0 to 3, so they compare as ordered numbers.
/// </summary>
public enum ERoutineCommitment
{
    None = 0,
    Low = 1,
    Medium = 2,
    High = 3
}
