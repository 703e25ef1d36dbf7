/// <summary>
/// Where a training was started from.
/// </summary>
public enum TrainingSource
{
    UserSelected = 0,  // from Training menu
    WeeklyRoutine,     // from routine evaluation and generation
    EvaluationRoutine, // from routine evaluation tasks (frozen parameters)
    Custom             // From Custom Training Panel
}
