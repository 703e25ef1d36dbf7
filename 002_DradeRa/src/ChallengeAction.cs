/*
 * Counts how often one activator fires. UpdateProgress increments progressData[0] on each matching
 * activator, and CalculateProgress turns the count into a percentage of the target in data[0],
 * which the owner assigns after construction.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Represents an action
/// </summary>
public class ChallengeAction : Challenge
{
    private ChallengeActivator _activator;

    #region constructors
    public ChallengeAction(ChallengeType type, ChallengeActivator activator)
    {
        this.type = type;
        _activator = activator;
        // The key is the type and activator joined by a dot and upper-cased;
        // DailyMissionsGenerator matches stored documents against this key.
        key = string.Format("{0}.{1}", type, activator).ToUpper();
        progressData = new List<object>() { 0 };
    }
    #endregion

    #region Challenge Functions

    public override string GetDescription()
    {
        // data[0] must hold a boxed int. A target of 1 selects the .MIN text variant.
        var amount = (int) data[0];

        var descriptionKey = "CHALLENGES." + key;
        if (amount == 1)
            descriptionKey += ".MIN";
        
        return LocalizationManager.instance.GetLocalizedValue(descriptionKey).Replace("%data0%", amount.ToString());
    }

    public override void CalculateProgress()
    {
        int progress = int.Parse(progressData[0].ToString());
        int objective = (int)data[0];
        // Integer percentage capped at 100: 3 of 5 gives 60. With an objective of 0, any
        // non-negative count gives 100 without dividing.
        this.progress = (progress < objective) ? 100 * progress / objective : 100;
    }

    public override bool UpdateProgress(ChallengeActivator activator, object data)
    {
        if (_activator != activator)
            return false;

        // Parsing the string form accepts any numeric type held in progressData[0], where a direct
        // (int) cast would throw for other boxed types.
        progressData[0] = int.Parse(progressData[0].ToString()) + 1;
        CalculateProgress();

        return true;
    }
    #endregion
}
