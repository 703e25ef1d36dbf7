/*
 * A single routine day with one skill focus. It saves that skill next to the base routine data,
 * shows all its items as one untitled set, and checks after each item completion whether the whole
 * day is done so it can send analytics and queue a completion popup.
 */
using System.Collections.Generic;

public class DailyRoutine : Routine
{
    /// <summary>
    /// _MAX means no specific skill; GetTitle shows the generic label for it instead of a skill
    /// name.
    /// </summary>
    private TrainingSkillV2 _routineSkill = TrainingSkillV2._MAX;

    public DailyRoutine()
    {
    }

    public DailyRoutine(RoutineManager manager) : base(manager)
    {
    }

    public TrainingSkillV2 RoutineSkill => _routineSkill;

    public void SetRoutineSkill(TrainingSkillV2 skill)
    {
        _routineSkill = skill;
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        // A missing key falls back to 0 cast to the enum; Serialize writes the same "routineSkill"
        // key, so the two must stay in sync.
        _routineSkill = (TrainingSkillV2)FSConverter.ToInt("routineSkill", fs, 0, true);
    }

    public override void OnRoutineItemCompleted(ResultData routineItemResultData)
    {
        // Runs after every item completion, but analytics and the lobby popup fire only once
        // IsRoutineCompleted reports the day as finished.
        if (IsRoutineCompleted())
        {
            TailoredRoutineManager.WeeklyRoutineLifetimeManager.SendRoutineFinishedAnalytics(this);
            NotificationSystem.QueuePopup(PopUpFactory.CreatePopUp(PopUpsListSO.PopUpType.GeneralInfo,
                new PopUpContentData("ROUTINE.ROUTINE_DAY_COMPLETED", "COMMON.ROUTINE.COMPLETED_ROUTINE")), "Lobby/Main");
        }
    }

    public override string GetTitle()
    {
        string skillText = LocalizationManager.instance
            .GetLocalizedValue(RoutineSkill == TrainingSkillV2._MAX
                ? "COMMON.GENERIC"
                : $"COMMON.SKILL_{RoutineSkill.ToString().ToUpper()}");
        return LocalizationManager.instance.GetLocalizedValue("COMMON.ROUTINE.DAILY_ROUTINE_TITLE").ToUpper() + " - " + skillText.ToUpper();
    }

    public override List<RoutineSet> GetSets()
    {
        List<RoutineSet> sets = new List<RoutineSet>();
        RoutineSet set = new RoutineSet();
        foreach (var routineItem in _trainingsList)
            set.Items.Add(routineItem);

        sets.Add(set);
        return sets;
    }

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        fs.Add("routineSkill", _routineSkill);
    }
}
