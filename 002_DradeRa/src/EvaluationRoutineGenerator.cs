/*
 * Assembles an evaluation routine with one or two trainings for each skill that SkillsByRole
 * returns for the configured role. Each skill's evaluation training comes from the
 * TasksForSkillEvaluation resource. A player who has never been evaluated gets that training
 * followed by its survival variant. Everyone else gets only the survival variant. If the config
 * reports that its data is not set, the method logs an error and returns null instead of a
 * routine.
 */
using UnityEngine;

public class EvaluationRoutineGenerator {
    public static EvaluationRoutine GenerateEvaluationRoutine(WeeklyRoutineUserConfig routineParameters, RoutineManager manager)
    {
        if (!routineParameters.IsRoutineDataSet())
        {
            Debug.LogError(">>>WeeklyRoutineGenerator: Careful. Generating routine with routine parameters not set properly.");
            return null;
        }

        EvaluationRoutine evaluationRoutine = new EvaluationRoutine(manager);
        foreach (var skill in SkillsByRole.GetSkillsByRole(routineParameters.Role, true).ToSkillsEnums())
        {
            evaluationRoutine.AddTrainings(GenerateEvaluationRoutineForSkill(skill));
        }

        return evaluationRoutine;
    }

    private static System.Collections.Generic.List<TrainingKey> GenerateEvaluationRoutineForSkill(TrainingSkillV2 skill)
    {
        System.Collections.Generic.List<TrainingKey> evaluationRoutine = new System.Collections.Generic.List<TrainingKey>();
        TasksForSkillEvaluation tasksForSkillEvaluation = ResourcesFactory.Get<TasksForSkillEvaluation>("TasksForSkillEvaluation");
        
        TrainingKey trainingToTryKey = tasksForSkillEvaluation.GetTaskForSkillEvaluation(skill);
        
        // _MAX is returned when the resource has no training for this skill, so the skill
        // contributes an empty list and is skipped.
        if (trainingToTryKey == TrainingKey._MAX)
        {
            return evaluationRoutine;
        }

        // On a first evaluation the regular training is added before the survival one, so the
        // routine runs normal then survival for each skill.
        if (!PlayerDB.userData.performance.HasBeenEvaluatedBefore())
        {
            evaluationRoutine.Add(trainingToTryKey);
        }
        
        // The key is converted in place, so the survival entry is always added, whether or not the
        // regular one was.
        trainingToTryKey = EasingUtil.GetSurvivalKeyFromTrainingKey(trainingToTryKey);
        evaluationRoutine.Add(trainingToTryKey);

        return evaluationRoutine;
    }
}
