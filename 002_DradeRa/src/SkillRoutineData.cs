/// <summary>
/// Pairs a skill, fixed at construction, with a changeable performance level and a routine weight
/// that starts at zero.
/// </summary>
public class SkillRoutineData
{
    public TrainingSkillV2 Skill { get; private set; }
    public int PerformanceLevel { get; set; }

    public double RoutineWeight { get; set; }
    
    public SkillRoutineData(TrainingSkillV2 skill, int performanceLevel)
    {
        Skill = skill;
        PerformanceLevel = performanceLevel;
        RoutineWeight = 0f;
    }
}
