/// <summary>
/// Logical operators for combining conditions: AND is 0 and OR is 1.
/// </summary>
public enum CONDITION_OPERATOR
{
    AND,
    OR,
}
