/*
 * Evaluation-routine callback that shows the finalize-routine button when TrainingConfig does not
 * report multiple trainings, and reacts to no progression outcome.
 */
using UnityEngine;
using UnityEngine.UI;

public class EvaluationResultsLevelCallback : AResultsLevelCallback
{
    [SerializeField] private Button _finalizedRoutineButton;

    public override ResultsCallbackType Type => ResultsCallbackType.EvaluationTraining;

    public override void OnResultsOpened(TrainingConfigData trainingConfigData)
    {
        base.OnResultsOpened(trainingConfigData);
        if (!TrainingConfig.HasMultipleTrainings())
        {
            _finalizedRoutineButton.gameObject.SetActive(true);
        }
    }
}
