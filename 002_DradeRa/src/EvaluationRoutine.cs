/*
 * A routine whose items are grouped by skill into titled sets for display. Each item completion is
 * forwarded to the owning manager, which records evaluation scores and checks for the end of the
 * evaluation.
 */
using System.Collections.Generic;

public class EvaluationRoutine : Routine
{
    public EvaluationRoutine(RoutineManager manager) : base(manager)
    {
    }

    public override string GetTitle()
    {
        return LocalizationManager.instance.GetLocalizedValue("COMMON.EVALUATION_ROUTINE").ToUpper();
    }

    public override List<RoutineSet> GetSets()
    {
        List<RoutineSet> sets = new List<RoutineSet>();
        TrainingSkillV2 lastSkill = TrainingSkillV2._MAX;
        RoutineSet currentSet = null;
        // Groups only consecutive items with the same skill, so a skill that reappears later opens
        // a new set. Example: items with skills A, A, B, A give three sets: [A, A], [B], [A].
        foreach (var routineItem in _trainingsList)
        {
            var skill = (TrainingSkillV2)routineItem.GetTrainingData.trainingTitle.trainingSkillFlags;
            if (currentSet == null)
            {
                currentSet = new RoutineSet(LocalizationManager.instance.GetLocalizedValue($"COMMON.SKILL_{skill}"));
                currentSet.Items.Add(routineItem);
                lastSkill = skill;
            }
            else if (skill == lastSkill)
            {
                currentSet.Items.Add(routineItem);
            }
            else
            {
                sets.Add(currentSet);
                currentSet = new RoutineSet(LocalizationManager.instance.GetLocalizedValue($"COMMON.SKILL_{skill}"));
                currentSet.Items.Add(routineItem);
                lastSkill = skill;
            }
        }

        // Adds the last open set; with an empty item list no set was ever opened and an empty list
        // is returned.
        if (currentSet != null)
            sets.Add(currentSet);

        return sets;
    }

    public override void OnRoutineItemCompleted(ResultData routineItemResultData)
    {
        _routineManager.OnRoutineItemCompleted(routineItemResultData);
    }

    private void CalculatePerformance()
    {
    }
}
