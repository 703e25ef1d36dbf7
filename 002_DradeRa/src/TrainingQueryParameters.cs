/*
 * Holds one read-only query for TrainingDispatcher, serializable so it can be set in the
 * Inspector. The constructor defaults of Role._MAX and -1 mean no role filter and any skill count.
 * A default-initialized struct instead holds 0 as the count, which requires exactly zero skills.
 */
using UnityEngine;

[System.Serializable]
public struct TrainingQueryParameters
{
    [SerializeField]
    private TrainingSkillV2 _skill;
    [SerializeField]
    private TrainingTaskV2 _task;
    [SerializeField]
    private bool _survival;
    [SerializeField]
    private int _numberOfSkillsTrained;
    [SerializeField]
    private Role _role;

    public TrainingQueryParameters(TrainingSkillV2 skill, TrainingTaskV2 task, bool survival, Role role = Role._MAX, int numberOfSkills = -1)
    {
        _skill = skill;
        _task = task;
        _survival = survival;
        _numberOfSkillsTrained = numberOfSkills;
        _role = role;
    }
    
    public readonly TrainingSkillV2 Skill { get { return _skill; } }
    public readonly TrainingTaskV2 Task { get { return _task; } }
    public readonly bool Survival { get { return _survival; } }
    public readonly int NumberOfSkillsTrained { get { return _numberOfSkillsTrained; } }
    public readonly Role Role { get { return _role; } }

}
