/*
 * Tracks the most hits scored in one mouse-precision training. It covers one level, or any level
 * when built with level 0. UpdateProgress takes the hit count from a completed-training result and
 * keeps it if it beats the stored best. CalculateProgress expresses that best as a percentage of
 * the hits target in data[0].
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Represents a number of hits in a specific training
/// </summary>
public class ChallengeHits : Challenge
{
    private readonly TrainingKey _trainingKey;
    private readonly int _trainingLevel;

    #region constructors

    public ChallengeHits(TrainingKey trainingKey, int trainingLevel = 0)
    {
        this.type = ChallengeType.Effectiveness;

        // A positive level adds the zero-padded level to the key; the default of 0 gives the
        // shorter form EFFECTIVENESS.<training>.HITS.
        if(trainingLevel > 0)
            this.key = string.Format("{0}.{1}.{2}.HITS", type, trainingKey, trainingLevel.ToString("00")).ToUpper();
        else
            this.key = string.Format("{0}.{1}.HITS", type, trainingKey).ToUpper();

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
        string description;

        // Levelled challenges use the text with a %level% slot. Level 0 uses the WITHOUT_LEVEL
        // text, which gets no level replacement.
        if (_trainingLevel > 0)
        {
            description = LocalizationManager.instance.GetLocalizedValue("CHALLENGES.EFFECTIVENESS.HITS");
            description = description.Replace("%level%", _trainingLevel.ToString());
        }
        else
            description = LocalizationManager.instance.GetLocalizedValue("CHALLENGES.EFFECTIVENESS.HITS.WITHOUT_LEVEL");

        description = description.Replace("%data0%", amount.ToString());
        description = description.Replace("%training%", trainingName);

        return description;
    }

    public override void CalculateProgress()
    {
        int progress = int.Parse(progressData[0].ToString());
        int objective = (int)data[0];
        // 45 hits against a target of 60 gives 75.
        this.progress = (progress < objective) ? 100 * progress / objective : 100;
    }

    /// <summary>
    /// Update progress of challenge MousePrecision (hits). It's activated when results of training are shown
    /// </summary>
    /// <param name="activator">type of activator, by default is "SCORES"</param>
    /// <param name="data">Result of training</param>
    public override bool UpdateProgress(ChallengeActivator activator, object data)
    {
        // Only ResultMousePrecisionData payloads count.
        if (activator == ChallengeActivator.TrainingCompleted && data is ResultMousePrecisionData resultsData)
        {
            if (resultsData.trainingTitle.trainingKey == _trainingKey)
            {
                // A level of 0 accepts a result of any level; otherwise the result's level must
                // match exactly.
                if (_trainingLevel == 0 || resultsData.level == _trainingLevel)
                {
                    int hits = resultsData.resultsGeneral.hits;
                    // Only a strictly higher hit count replaces the stored best.
                    if (hits > int.Parse(progressData[0].ToString()))
                    {
                        progressData[0] = hits;
                        CalculateProgress();
                        return true;
                    }
                }
            }
        }
        return false;
    }

    #endregion
}
