using System;
using System.Collections.Generic;

/// <summary>
/// One skill's measured result in an evaluation: how long the player survived the skill's
/// survival microgame, in seconds.
/// </summary>
public class SkillEvaluation
{
    public TrainingSkillV2 Skill { get; }
    public int SurvivedTime { get; }

    public SkillEvaluation(TrainingSkillV2 skill, int survivedTime)
    {
        Skill = skill;
        SurvivedTime = survivedTime;
    }
}

/// <summary>
/// One evaluation of the player's skills; the latest result of each skill counts. Levels and
/// percentages come from the survival times through UserPerformanceUtilities.
/// </summary>
public class PerformanceEvaluation : IFSSerializable
{
    public string Id { get; private set; } = Guid.NewGuid().ToString("N");

    private readonly Dictionary<TrainingSkillV2, SkillEvaluation> _skills = new Dictionary<TrainingSkillV2, SkillEvaluation>();

    public void RecordSkillEvaluation(SkillEvaluation evaluation)
    {
        _skills[evaluation.Skill] = evaluation;
    }

    public bool IsSkillEvaluated(TrainingSkillV2 skill) => _skills.ContainsKey(skill);

    /// <summary>1 to 10 for an evaluated skill, 0 for one not evaluated.</summary>
    public int GetSkillLevel(TrainingSkillV2 skill) =>
        _skills.TryGetValue(skill, out SkillEvaluation evaluation)
            ? UserPerformanceUtilities.GetSkillLevelFromSurvivalTime(skill, evaluation.SurvivedTime)
            : 0;

    /// <summary>0 to 100 for an evaluated skill, 0 for one not evaluated.</summary>
    public int GetSkillStatisticPercentage(TrainingSkillV2 skill) =>
        _skills.TryGetValue(skill, out SkillEvaluation evaluation)
            ? UserPerformanceUtilities.GetSkillLevelPercentageFromSurvivalTime(skill, evaluation.SurvivedTime)
            : 0;

    public void Serialize(Dictionary<string, object> fs)
    {
        Dictionary<string, object> skills = new Dictionary<string, object>();
        foreach (SkillEvaluation evaluation in _skills.Values)
            skills[evaluation.Skill.ToString()] = evaluation.SurvivedTime;

        fs["id"] = Id;
        fs["skills"] = skills;
    }

    public void Deserialize(Dictionary<string, object> fs)
    {
        Id = FSConverter.ToString("id", fs, Id, false);
        _skills.Clear();
        Dictionary<string, object> skills = FSConverter.ToDictionary("skills", fs, false);
        foreach (string name in new List<string>(skills.Keys))
        {
            if (Enum.TryParse(name, out TrainingSkillV2 skill))
                _skills[skill] = new SkillEvaluation(skill, FSConverter.ToInt(name, skills, 0, false));
        }
    }
}

/// <summary>
/// A finished evaluation, with when it ended and the app version it was taken on.
/// </summary>
public class PerformanceEvaluationRecord : IFSSerializable
{
    public PerformanceEvaluation Evaluation { get; private set; }

    /// <summary>End time in Unix seconds.</summary>
    public long Timestamp { get; private set; }

    public string AppVersion { get; private set; }

    public PerformanceEvaluationRecord(PerformanceEvaluation evaluation, long timestamp, string appVersion)
    {
        Evaluation = evaluation;
        Timestamp = timestamp;
        AppVersion = appVersion;
    }

    public void Serialize(Dictionary<string, object> fs)
    {
        Dictionary<string, object> evaluation = new Dictionary<string, object>();
        Evaluation.Serialize(evaluation);
        fs["evaluation"] = evaluation;
        fs["timestamp"] = Timestamp;
        fs["appVersion"] = AppVersion;
    }

    public void Deserialize(Dictionary<string, object> fs)
    {
        Evaluation = new PerformanceEvaluation();
        Evaluation.Deserialize(FSConverter.ToDictionary("evaluation", fs, false));
        Timestamp = FSConverter.ToLong("timestamp", fs, 0, false);
        AppVersion = FSConverter.ToString("appVersion", fs, "", false);
    }
}
