/*
 * Tracks the best precision reached in one training at one level. UpdateProgress reads precision
 * from a completed-training ResultWU0Data and stores it if it beats the stored best.
 * CalculateProgress compares that best with the precision target in data[0].
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Represents a precision with a specific training
/// </summary>
public class ChallengePrecision : Challenge
{
    private readonly TrainingKey _trainingKey;
    private readonly int _trainingLevel;

    #region constructors

    public ChallengePrecision(TrainingKey trainingKey, int trainingLevel)
    {
        this.type = ChallengeType.Effectiveness;
        // Level 4 yields a key like EFFECTIVENESS.<training>.04.PRECISION.
        this.key = string.Format("{0}.{1}.{2}.PRECISION", type, trainingKey, trainingLevel.ToString("00")).ToUpper();
        _trainingKey = trainingKey;
        _trainingLevel = trainingLevel;
        progressData = new List<object>() { 0 };
    }

    #endregion

    #region Challenge Functions

    public override string GetDescription()
    {
        var amount = (int)data[0];
        var descriptionKey = "CHALLENGES.EFFECTIVENESS.PRECISION";
        // A target of 100 selects the .MAX text variant.
        if (amount == 100)
            descriptionKey += ".MAX";
        
        var trainingName = LocalizationManager.instance.GetLocalizedValue(string.Format("COMMON.TRAINING_{0}", _trainingKey));

        return LocalizationManager.instance.GetLocalizedValue(descriptionKey)
                                             .Replace("%data0%", amount.ToString())
                                             .Replace("%level%", _trainingLevel.ToString())
                                             .Replace("%training%", trainingName);
    }

    public override void CalculateProgress()
    {
        int progress = int.Parse(progressData[0].ToString());
        int objective = (int)data[0];
        // A best precision of 56 against a target of 70 gives 80.
        this.progress = (progress < objective) ? 100 * progress / objective : 100;
    }

    /// <summary>
    /// Update progress of challenge Precision. It's activated when results of training are shown
    /// </summary>
    /// <param name="activator">type of activator, by default is "SCORES"</param>
    /// <param name="data">Result of training</param>
    public override bool UpdateProgress(ChallengeActivator activator, object data)
    {
        // Only ResultWU0Data payloads for the matching training and level are considered.
        if (activator == ChallengeActivator.TrainingCompleted && data is ResultWU0Data resultsData)
        {
            if (resultsData.trainingTitle.trainingKey == _trainingKey && resultsData.level == _trainingLevel)
            {
                int precision = resultsData.resultsGeneral.precision;

                // Only a strictly higher precision is stored, so the value is the best run so far.
                if (precision > int.Parse(progressData[0].ToString()))
                {
                    progressData[0] = precision;
                    CalculateProgress();
                    return true;
                }
            }
        }
        return false;
    }
    #endregion
}
