/*
 * Asset mapping each routine commitment level to a range of reinforcement days, looked up by
 * commitment.
 */
using System;
using System.Linq;
using UnityEngine;


[CreateAssetMenu(
    menuName = "ScriptableObjects/WeeklyRoutine/CommitmentToReinforcementDays",
    fileName = "SkillsByRole"
)]
public class CommitmentToReinforcementDaysSO : ScriptableObject
{
    [Serializable]
    private class CommitmentToReinforcementDays
    {
        public ERoutineCommitment Commitment;
        public RangeValues ReinforcementDays;
    }

    [SerializeField] private CommitmentToReinforcementDays[] _commitmentToReinforcementDays;

    public RangeValues GetCommitmentReinforcementDays ( ERoutineCommitment commitment )
    {
        // Takes the first entry in array order for the commitment; the asset needs an entry for
        // each commitment asked for, because a missing one leaves item null before its field is
        // read.
        var item = _commitmentToReinforcementDays.FirstOrDefault( x => x.Commitment == commitment );
        return item.ReinforcementDays;
    }
}
