/*
 * Tracks the best kill percentage reached in one aim training at one level. UpdateProgress
 * computes killed out of killed plus failed from a completed-training result. It stores the value
 * only if it beats the stored best. CalculateProgress then compares that best with the percentage
 * target in data[0].
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Represents the percentage of killed enemies in an aim microgame
/// </summary>
public class ChallengeAllDeadActors : Challenge
{
    private readonly TrainingKey _trainingKey;
    private readonly int _trainingLevel;
    
    #region constructors

    public ChallengeAllDeadActors(TrainingKey trainingKey, int trainingLevel)
    {
        type = ChallengeType.Effectiveness;
        // The level is zero-padded to two digits, so level 3 gives a key ending in
        // .03.DEAD.MINIONS.
        key = string.Format("{0}.{1}.{2}.DEAD.MINIONS", type, trainingKey, trainingLevel.ToString("00")).ToUpper();
                              
        _trainingKey = trainingKey;
        _trainingLevel = trainingLevel;
        progressData = new List<object>() { 0 };
    }

    #endregion

    #region Challenge Functions
    public override string GetDescription()
    {
        var amount = (int) data[0];

        var descriptionKey = "CHALLENGES.EFFECTIVENESS.DEAD.MINIONS";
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
        int objective = (int) data[0];
        // A best of 63 against a target of 80 gives 78; reaching the target caps at 100.
        this.progress = (progress < objective) ? 100 * progress / objective : 100;
    }

    
    /// <summary>
    /// Update progress of challenge AllDead Actors. It's activated when results of training are shown
    /// </summary>
    /// <param name="activator">type of activator, by default is "TrainingCompleted"</param>
    /// <param name="data">Result of training</param>
    public override bool UpdateProgress(ChallengeActivator activator, object data)
    {
        // Only completed-training events carrying ResultAimMicrogame data count; other payloads
        // return false.
        if (activator == ChallengeActivator.TrainingCompleted && data is ResultAimMicrogame resultAimData)
        {
            if ((resultAimData.trainingTitle.trainingKey == _trainingKey) && (resultAimData.level == _trainingLevel))
            {
                // 7 killed and 3 failed gives 70. A run with no enemies gives 0 instead of
                // dividing by zero.
                var AllDeadProgress = (resultAimData.ResultsEnemyEntities.entitiesFailed + resultAimData.ResultsEnemyEntities.entitiesKilled) == 0 ? 0 : (100 * resultAimData.ResultsEnemyEntities.entitiesKilled / (resultAimData.ResultsEnemyEntities.entitiesFailed + resultAimData.ResultsEnemyEntities.entitiesKilled));
                // Only a strict improvement is stored, so an equal or worse run returns false and
                // leaves progress unchanged.
                if (AllDeadProgress > int.Parse(progressData[0].ToString()))
                {
                    progressData[0] = AllDeadProgress;
                    CalculateProgress();
                    return true;
                }
            }
        }
        return false;
    }
    #endregion
}
