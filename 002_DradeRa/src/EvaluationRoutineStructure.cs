/*
 * Asset listing the training sets to run for each skill under evaluation, using the same set type
 * as daily routines.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu (fileName = "EvaluationStructure", menuName = "ScriptableObjects/WeeklyRoutine/RoutineCreation/EvaluationStructure")]
public class EvaluationRoutineStructure : ScriptableObject
{
    [SerializeField] List<RoutineTrainingSet> _setsPerSkillToEvaluate;
    public List<RoutineTrainingSet> SetsPerSkillToEvaluate => _setsPerSkillToEvaluate;
}
