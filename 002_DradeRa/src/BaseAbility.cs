/// <summary>
/// Casteable whose data is exposed as AbilityDataSO, or null when it is another type.
/// </summary>
public abstract class BaseAbility : BaseCasteable
{
    public AbilityDataSO AbilityDataSo => _casteableData as AbilityDataSO;
}
