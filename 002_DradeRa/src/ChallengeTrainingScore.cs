/*
 * Tracks the best score reached in one training at one level. UpdateProgress reads the score from
 * a completed-training ResultData and keeps it if it beats the stored best. CalculateProgress
 * expresses that best as a percentage of the score target in data[0].
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Represents a score with a specific training
/// </summary>
public class ChallengeTrainingScore : Challenge
{
    private readonly TrainingKey _trainingKey;
    private readonly int _trainingLevel;

    #region constructors

    public ChallengeTrainingScore(TrainingKey trainingKey, int trainingLevel)
    {
        this.type = ChallengeType.Training;
        // The type is Training, so level 7 yields a key like TRAINING.<training>.07.SCORE.
        this.key = string.Format("{0}.{1}.{2}.SCORE", type, trainingKey, trainingLevel.ToString("00")).ToUpper();
        _trainingKey = trainingKey;
        _trainingLevel = trainingLevel;
        progressData = new List<object>() { 0 };
    }

    #endregion

    #region Challenge Functions

    public override string GetDescription()
    {
        var amount = (int)data[0];

        var descriptionKey = "CHALLENGES.TRAINING.SCORE";
        // A target of 100 selects the .MAX text variant.
        if (amount == 100)
            descriptionKey += ".MAX";

        var trainingName = LocalizationManager.instance.GetLocalizedValue(string.Format("COMMON.TRAINING_{0}", _trainingKey));

        return LocalizationManager.instance.GetLocalizedValue(descriptionKey)
                                             .Replace("%data0%", amount.ToString())
                                             .Replace("%level%", _trainingLevel.ToString())
                                             .Replace("%training%",trainingName);
    }

    public override void CalculateProgress()
    {
        var progress = int.Parse(progressData[0].ToString());
        var objective = (int)data[0];
        // A best score of 56 against a target of 70 gives 80; a score at or above the target caps
        // at 100.
        this.progress = (progress < objective) ? 100 * progress / objective : 100;
    }

    /// <summary>
    /// Update progress of challenge Score. It's activated when results of training are shown
    /// </summary>
    /// <param name="activator">type of activator, by default is "SCORES"</param>
    /// <param name="data">Result of training</param>
    public override bool UpdateProgress(ChallengeActivator activator, object data)
    {
        if (activator == ChallengeActivator.TrainingCompleted)
        {
            // Every TrainingCompleted payload must be a ResultData; any other type throws
            // InvalidCastException.
            ResultData result = (ResultData)data;
          
            if (result.trainingTitle.trainingKey == _trainingKey && result.level == _trainingLevel)
            {
                int score = result.score;
                // Only a strictly higher score replaces the stored best.
                if (score > int.Parse(progressData[0].ToString()))
                {
                    progressData[0] = score;
                    CalculateProgress();
                    return true;
                }
            }
        }

        return false;
    }

    #endregion
}
