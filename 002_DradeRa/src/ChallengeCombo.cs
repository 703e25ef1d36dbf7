/*
 * Tracks the best combo reached in one training at one level. UpdateProgress reads maxCombo from a
 * completed-training ResultWU0Data and stores it if it beats the stored best. CalculateProgress
 * expresses that best as a percentage of the combo target in data[0].
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Represents a combo with a specific training
/// </summary>
public class ChallengeCombo : Challenge
{
    private readonly TrainingKey _trainingKey;
    private readonly int _trainingLevel;

    #region constructors

    public ChallengeCombo(TrainingKey trainingKey, int trainingLevel)
    {
        this.type = ChallengeType.Effectiveness;
        // The type is Effectiveness, so level 5 yields a key like
        // EFFECTIVENESS.<training>.05.COMBO.
        this.key = string.Format("{0}.{1}.{2}.COMBO", type, trainingKey, trainingLevel.ToString("00")).ToUpper();
        _trainingKey = trainingKey;
        _trainingLevel = trainingLevel;
        progressData = new List<object>() { 0 };
    }

    #endregion

    #region Challenge Functions
    public override string GetDescription()
    {
        var amount = (int)data[0];
        var trainingName = LocalizationManager.instance.GetLocalizedValue(string.Format("COMMON.TRAINING_{0}", _trainingKey));

        return LocalizationManager.instance.GetLocalizedValue("CHALLENGES.EFFECTIVENESS.COMBO")
                                             .Replace("%data0%", amount.ToString())
                                             .Replace("%level%", _trainingLevel.ToString())
                                             .Replace("%training%", trainingName);
    }

    public override void CalculateProgress()
    {
        int progress = int.Parse(progressData[0].ToString());
        int objective = (int)data[0];
        // A best combo of 12 against a target of 30 gives 40; 30 or more caps at 100.
        this.progress = (progress < objective) ? 100 * progress / objective : 100;
    }

    /// <summary>
    /// Update progress of challenge Combo. It's activated when results of training are shown
    /// </summary>
    /// <param name="activator">type of activator, by default is "SCORES"</param>
    /// <param name="data">Result of training</param>
    public override bool UpdateProgress(ChallengeActivator activator, object data)
    {
        // Only a ResultWU0Data payload can advance this challenge; results of other types return
        // false.
        if (activator == ChallengeActivator.TrainingCompleted && data is ResultWU0Data resultsData)
        {
            if (resultsData.trainingTitle.trainingKey == _trainingKey && resultsData.level == _trainingLevel)
            {
                int maxCombo = resultsData.resultsGeneral.maxCombo;

                // Only a strictly higher combo is kept, so the stored value is the best run, not
                // the latest.
                if (maxCombo > int.Parse(progressData[0].ToString()))
                {
                    progressData[0] = maxCombo;
                    CalculateProgress();
                    return true;
                }
            }
        }
        return false;
    }
    #endregion
}
