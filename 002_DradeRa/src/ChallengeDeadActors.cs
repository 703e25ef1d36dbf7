/*
 * Tracks, for one training level and one minion kind, the best percentage of that kind's deaths
 * that were correctly last-hit. UpdateProgress reads the matching per-minion entry from a
 * completed last-hit result and stores the percentage if it beats the previous best.
 * CalculateProgress compares that best with the target in data[0].
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Represents max dead actors (melee, ranged or siege) in a microgame Last Hit or Threat Neutralization
/// </summary>
public class ChallengeDeadActors : Challenge
{
    private readonly TrainingKey _trainingKey;
    private readonly int _trainingLevel;
    private readonly string _actorKey;
    
    #region constructors

    public ChallengeDeadActors(TrainingKey trainingKey, int trainingLevel, string actorKey)
    {
        type = ChallengeType.Effectiveness;
        // actorKey is embedded as given before upper-casing, so MINION.MELEE at level 2 yields a
        // key ending in .02.DEAD.MINION.MELEE.
        key = string.Format("{0}.{1}.{2}.DEAD.{3}", type, trainingKey, trainingLevel.ToString("00"), actorKey).ToUpper();
        _trainingKey = trainingKey;
        _trainingLevel = trainingLevel;
        _actorKey = actorKey;
        progressData = new List<object>() { 0 };
    }
    
    #endregion

    #region Challenge Functions
    public override string GetDescription()
    {
        var amount = (int)data[0];
        
        var descriptionKey = "CHALLENGES.EFFECTIVENESS.DEAD.ACTOR_KEY";
        // Actor names come from COMMON.ACTOR.<key>. A target of 100 switches the sentence to its
        // .MAX form and the actor name to its .PLURAL form.
        var actorLocalizationKey = "COMMON.ACTOR." + _actorKey.ToUpper();
        if (amount == 100)
        {
            descriptionKey += ".MAX";
            actorLocalizationKey += ".PLURAL";
        }   
        
        var actor = LocalizationManager.instance.GetLocalizedValue(actorLocalizationKey).ToLower();
        var trainingName = LocalizationManager.instance.GetLocalizedValue(string.Format("COMMON.TRAINING_{0}", _trainingKey));

        return LocalizationManager.instance.GetLocalizedValue(descriptionKey)
                                             .Replace("%data0%", amount.ToString())
                                             .Replace("%actorkey%", actor)
                                             .Replace("%level%", _trainingLevel.ToString())
                                             .Replace("%training%", trainingName);
    }

    public override void CalculateProgress()
    {
        int progress = int.Parse(progressData[0].ToString());
        int objective = (int) data[0];
        this.progress = (progress < objective) ? 100 * progress / objective : 100;
    }

    
    /// <summary>
    /// Update progress of challenge Dead Actors. It's activated when results of training are shown
    /// </summary>
    /// <param name="activator">type of activator, by default is "TrainingCompleted"</param>
    /// <param name="data">Result of training</param>
    public override bool UpdateProgress(ChallengeActivator activator, object data)
    {
        if (activator == ChallengeActivator.TrainingCompleted && data is ResultLastHitMicrogame resutslhData)
        {
            if (resutslhData.trainingTitle.trainingKey == _trainingKey && resutslhData.level == _trainingLevel)
            {
                // The lookup compares minionKey with _actorKey exactly and case-sensitively, so
                // the result's keys must match the constructor argument as written.
                var actor = resutslhData.resultsLasthit.lastHitMinionDatas.Find(x => x.minionKey == _actorKey);
                // 8 correct last hits out of 10 dead minions gives 80. No dead minions gives 0.
                int actorProrgess = actor.totalDeadMinions==0? 0 : (100 * actor.correctlyLastHitted) / actor.totalDeadMinions;
                // Only a strict improvement is kept and reported as an update.
                if (actorProrgess > int.Parse(progressData[0].ToString()))
                {
                    progressData[0] = actorProrgess;
                    CalculateProgress();
                    return true;
                }
            }
        }
        return false;
    }
    #endregion
}
