/*
 * Asset listing which training evaluates each skill, read as a list of skills, as a copy of the
 * pairs, or by looking up one skill.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu (
    menuName = "ScriptableObjects/WeeklyRoutine/RoutineCreation/TasksForSkillEvaluation",
    fileName = "TasksForSkillEvaluation"
)]
public class TasksForSkillEvaluation : ScriptableObject
{
    [SerializeField] List<TaskPerSkillEvaluation> _skillsEvaluationTasks;
    /// <summary>
    /// Returns a new list, so callers can add or remove entries without changing the asset's list;
    /// the pair objects themselves are shared.
    /// </summary>
    public List<TaskPerSkillEvaluation> SkillsEvaluationTasks => new (_skillsEvaluationTasks);

    [System.Serializable]
    public class TaskPerSkillEvaluation
    {
        public TrainingSkillV2 skill;
        public TrainingKey TrainingKey;
    }

    public List<TrainingSkillV2> GetSkills() => _skillsEvaluationTasks.Select(t => t.skill).ToList();
    public TrainingKey GetTaskForSkillEvaluation(TrainingSkillV2 skill)
    {
        // The first match wins; if the skill is absent, an error is logged and TrainingKey._MAX is
        // returned.
        foreach( TaskPerSkillEvaluation evaluation in _skillsEvaluationTasks)
        {
            if( evaluation.skill == skill)
                return evaluation.TrainingKey;
        }
        
        Debug.LogError($">>>TasksForSkillEvaluation: Requested skill -{skill}- NOT FOUND on TasksForSkillEvaluation Scriptable Object.");
        return TrainingKey._MAX;
    }
}
