/*
 * Asset describing a day's routine as an ordered list of training sets, each naming a task, how
 * many trainings it adds and whether it is a survival set. RoutineTrainingSet maps its
 * routine-specific task to the general TrainingTaskV2 and reports how many skills that task
 * covers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu (fileName = "RoutineStructure", menuName = "ScriptableObjects/WeeklyRoutine/RoutineCreation/RoutineStructure")]
public class DailyRoutineStructure : ScriptableObject
{
    [SerializeField] List<RoutineTrainingSet> _sets;
    public List<RoutineTrainingSet> Sets => _sets;
    
    #region PUBLIC_METHODS

    public void HandleSurvivals (bool includeSurvivals)
    {
        if( !includeSurvivals)
        {
            // Removes survival sets from the asset's own list in place, so every later reader of
            // Sets sees the shortened list; passing true changes nothing.
            _sets.RemoveAll( set => set.Survival );
        }
    }

    #endregion
}


[Serializable]
public class RoutineTrainingSet
{
    [SerializeField] private TrainingTaskRoutine _task;
    [SerializeField] private int _numberOfTrainings = 1;
    [SerializeField] bool _survival;

    public TrainingTaskV2 GetTask()
    {
        switch( _task )
        {
            // Both warm-up variants map to the same general Warmup task; None and any unlisted
            // value throw.
            case TrainingTaskRoutine.GenericWarmUp: return TrainingTaskV2.Warmup;
            case TrainingTaskRoutine.Warmup: return TrainingTaskV2.Warmup;
            case TrainingTaskRoutine.Microgame: return TrainingTaskV2.Microgame;
            case TrainingTaskRoutine.MicrogamePro: return TrainingTaskV2.MicrogamePro;
            case TrainingTaskRoutine.None:
            default: throw new ArgumentOutOfRangeException();
        }
    }

    public int NumberOfSkills
    {
        get
        {
            // GenericWarmUp covers 7 skills and Warmup 1; every other task returns -1.
            switch( _task )
            {
                case TrainingTaskRoutine.GenericWarmUp: return 7;
                case TrainingTaskRoutine.Warmup:        return 1;
                default:                                return -1;
            }
        }
    }
    
    public int NumberOfTrainings => _numberOfTrainings;
    public bool Survival => _survival;
    public string Name => _task.ToString();
}
