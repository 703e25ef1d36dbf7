/*
 * Counts completed trainings that belong to one training filter. Each TrainingCompleted event
 * whose result carries the matching filter adds one to progressData[0]. CalculateProgress turns
 * that count into a percentage of the target in data[0].
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Represents a number of trainings complete in a specific filter
/// </summary>
public class ChallengeTrainingFilter : Challenge
{
    private readonly TrainingFilter _trainingFilter;
    #region constructors

    public ChallengeTrainingFilter(TrainingFilter trainingFilter)
    {
        this.type = ChallengeType.Training;
        // The key is TRAINING.<filter>, for example TRAINING.WARMUP.
        this.key = string.Format("{0}.{1}", type, trainingFilter).ToUpper();
        _trainingFilter = trainingFilter;
        progressData = new List<object>() { 0 };
    }

    #endregion

    #region Challenge Functions
    public override string GetDescription()
    {
        var amount = (int)data[0];

        var descriptionKey = string.Format("CHALLENGES.TRAINING.{0}", _trainingFilter);
        // A target of 1 selects the .MIN text variant.
        if (amount == 1) 
            descriptionKey += ".MIN";
        
        var trainingFilterLocalized = LocalizationManager.instance.GetLocalizedValue(string.Format("COMMON.TRAINING_{0}", _trainingFilter));

        return LocalizationManager.instance.GetLocalizedValue(descriptionKey)
                                             .Replace("%data0%", amount.ToString())
                                             .Replace("%trainingFilter%", trainingFilterLocalized);
    }

    public override void CalculateProgress()
    {
        int progress = int.Parse(progressData[0].ToString());
        int objective = (int)data[0];
        // 2 of 4 gives 50; 1 of 1 gives 100.
        this.progress = (progress < objective) ? 100 * progress / objective : 100;
    }

    /// <summary>
    /// Update progress of challenge Training. It's activated when results of training are shown
    /// </summary>
    /// <param name="activator">type of activator, by default is "SCORES"</param>
    /// <param name="data">Result of training</param>
    public override bool UpdateProgress(ChallengeActivator activator, object data)
    {
        if (activator == ChallengeActivator.TrainingCompleted)
        {
            // The direct cast expects every TrainingCompleted payload to be a ResultData; any
            // other type throws InvalidCastException.
            var resultData = (ResultData) data;
            
            if (resultData.trainingTitle.trainingFilter == _trainingFilter)
            {
                // Every matching run counts, repeats included, so there is no best-value check
                // here.
                progressData[0] = int.Parse(progressData[0].ToString()) + 1;
                CalculateProgress();
                return true;
            }
        }
        return false;
    }

    #endregion
}
