/*
 * Builds a weekly routine from the user's configuration and stamps its creation time. It uses a
 * cloned day template chosen by commitment, one day per role skill in performance order, extra
 * reinforcement days and a final free-play day. It returns null when the configuration is
 * incomplete or no template exists for the commitment.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeeklyRoutineGenerator
{
    public static WeeklyRoutine GenerateWeeklyRoutine(WeeklyRoutineUserConfig routineParameters,
        Dictionary<TrainingSkillV2, int> forcedSkillStatistic = null)
    {
        Debug.Log("--------Generating Weekly Routine--------");
        if (!routineParameters.IsRoutineDataSet())
        {
            Debug.LogError(
                ">>>WeeklyRoutineGenerator: Careful. Generating routine with routine parameters not set properly.");
            return null;
        }

        // The resource name is "RoutineStructure" followed by the commitment's text form; the
        // clone lets the survival handling below change a copy rather than the loaded resource.
        DailyRoutineStructure routineStructureTemplate =
            ResourcesFactory
                .Get<DailyRoutineStructure>(
                    $"RoutineStructure{routineParameters.Commitment}").Clone() as DailyRoutineStructure;
        if (routineStructureTemplate == null)
        {
            Debug.LogError(
                $">>>{nameof(WeeklyRoutineGenerator)}: Couldn't find Routine structure. Structure commitment searched: {routineParameters.Commitment}");
            return null;
        }

        WeeklyRoutine weeklyRoutine = new WeeklyRoutine();

        WeeklyRoutineSkillsHandler skillsHandler = new WeeklyRoutineSkillsHandler(
            SkillsByRole.GetSkillsByRole(routineParameters.Role, true));
        // Forced statistics are handed to the skills handler before any ordering or reinforcement
        // list is requested from it.
        if (forcedSkillStatistic != null)
        {
            skillsHandler.SetForcedSkillStatistics(forcedSkillStatistic);
        }
        
        routineStructureTemplate.HandleSurvivals(routineParameters.IncludeSurvivals);
        
        List<TrainingSkillV2> orderedSkillList = skillsHandler.GetOrderedSkillListByPerformance();
        // Each skill gets one day, in the handler's order, and all days are built from the same
        // template.
        foreach (var skill in orderedSkillList)
        {
            weeklyRoutine.AddRoutineDay(DailyRoutineGenerator.GenerateDailyRoutine(skill, routineParameters.Role,
                routineStructureTemplate));
        }

        List<TrainingSkillV2> reinforcementSkills =
            skillsHandler.GetReinforcementSkills(routineParameters.Commitment);
        foreach (var reinforcementSkill in reinforcementSkills)
        {
                Debug.Log($">>>Adding reinforcement day: {reinforcementSkill}");
            weeklyRoutine.AddRoutineDay(DailyRoutineGenerator.GenerateDailyRoutine(reinforcementSkill,
                routineParameters.Role, routineStructureTemplate));
        }
        
        // forcefully adding free play routine
        weeklyRoutine.AddRoutineDay(DailyRoutineGenerator.GenerateDailyRoutine((TrainingSkillV2._MAX),
                routineParameters.Role, routineStructureTemplate));
        
        // Unix seconds taken from the local clock.
        weeklyRoutine.SetCreationTimestamp(System.DateTimeOffset.Now.ToUnixTimeSeconds());
        return weeklyRoutine;
    }
}
