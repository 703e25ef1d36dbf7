/*
 * Holds an editor-set list of training keys marked as disabled.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "DisabledTrainings", menuName = "ScriptableObjects/Trainings/DisabledTrainingsList")]
public class DisabledTrainingsSO : ScriptableObject
{
    [SerializeField] private List<TrainingKey> _disabledTrainings;
    /// <summary>
    /// Each read returns a fresh copy, so callers can change it without altering the asset's list.
    /// </summary>
    public List<TrainingKey> DisabledTrainings { get => new List<TrainingKey>(_disabledTrainings); }
}
