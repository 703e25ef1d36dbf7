/// <summary>
/// Records target successes and typed failures, and removes targets from its tracked list.
/// </summary>
public interface ITargetSolver
{
    void AddSuccess(ETargetTypes targetType);
    void AddFailure(ETargetTypes targetType, EFailureType failureType);
    void RemoveTargetFromList(BaseTarget target);
}
