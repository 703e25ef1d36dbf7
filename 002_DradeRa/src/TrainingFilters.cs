/// <summary>
/// Bundles task, skill-flag and task-mode filters in one value.
/// </summary>
public struct TrainingFilters
{
    public TrainingTaskV2 taskFilter;
    public TrainingSkillFlags skillFilter;
    public TaskModes taskMode;
}
