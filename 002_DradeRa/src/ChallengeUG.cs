/*
 * Defines the UG challenge kinds. Each constructor sets the type and key. GetDescription builds a
 * localized text from a key and the target in data[0]. CalculateProgress derives a 0–100 progress
 * from player state or from progressData. UpdateProgress reacts only to its own activators and
 * returns true only when progress changed. Most overrides ignore further events once progress
 * reaches 100.
 */
using System;
using System.Collections.Generic;

public class ChallengeAchievements : Challenge
{
    public ChallengeAchievements()
    {
        type = ChallengeType.UG;
        key = "UG.ACHIEVEMENTS";
    }

    /// <summary>
    /// max is the sum of LevelsCount over all achievements. A target of 1 picks the .MIN text, a
    /// target at or above max picks .MAX, and any other target uses the base key. For example,
    /// achievements with 3 and 5 levels give max 8, so a target of 8 reads the .MAX text.
    /// </summary>
    public override string GetDescription()
    {
        var target = (int)data[0];
        var achievements = PlayerDB.achievements;
        var c = achievements.Count;
        var max = 0;
        for (var i = 0; i < c; i++)
        {
            var achievement = (Achievement)achievements[i];
            max += achievement.LevelsCount();
        }

        var s = "CHALLENGES.UG.ACHIEVEMENTS";
        if (target == 1)
            s += ".MIN";
        else if (target >= max) s += ".MAX";
        var description = LocalizationManager.instance.GetLocalizedValue(s);
        return description.Replace("%data0%", target.ToString());
    }

    /// <summary>
    /// The reached levelId values are summed and scaled against the target with integer division.
    /// For example, levels 1+2 with target 10 give 30. A sum of 12 or more is capped at 100.
    /// </summary>
    public override void CalculateProgress()
    {
        var target = (int)data[0];
        var achievements = PlayerDB.achievements;
        int c = achievements.Count, level = 0;
        for (var i = 0; i < c; i++)
        {
            var achievement = (Achievement)achievements[i];
            level += achievement.levelId;
        }

        progress = level < target ? 100 * level / target : 100;
    }

    /// <summary>
    /// Only a Challenge event carrying an Achievement triggers a recount. The previous value is
    /// kept so the caller learns whether progress actually moved.
    /// </summary>
    public override bool UpdateProgress(ChallengeActivator activator, object data)
    {
        if (activator != ChallengeActivator.Challenge)
            return false;
        if (progress >= 100)
            return false;
        if (!(data is Achievement))
            return false;
        var p = progress;
        CalculateProgress();
        return p != progress;
    }
}

public class ChallengeAchievementsClaim : Challenge
{
    public ChallengeAchievementsClaim()
    {
        type = ChallengeType.UG;
        key = "UG.ACHIEVEMENTS.CLAIM";
    }

    public override string GetDescription()
    {
        var description = LocalizationManager.instance.GetLocalizedValue("CHALLENGES.UG.ACHIEVEMENTS.CLAIM");
        return description;
    }

    /// <summary>
    /// Nothing in stored state records a claim, so progress restarts at 0 and only UpdateProgress
    /// can raise it.
    /// </summary>
    public override void CalculateProgress()
    {
        progress = 0;
    }

    /// <summary>
    /// The first Achievement payload under the Challenge activator completes this at once.
    /// </summary>
    public override bool UpdateProgress(ChallengeActivator activator, object data)
    {
        if (activator != ChallengeActivator.Challenge)
            return false;
        if (progress >= 100)
            return false;
        if (!(data is Achievement))
            return false;
        progress = 100;
        return true;
    }
}

public class ChallengeFeedBack : Challenge
{
    public ChallengeFeedBack()
    {
        type = ChallengeType.UG;
        // Enum names are used as text, so this yields "UG.FEEDBACK".
        key = $"{type}.{ChallengeActivator.Feedback}".ToUpper();
    }

    public override string GetDescription()
    {
        var description = LocalizationManager.instance.GetLocalizedValue("CHALLENGES.UG.FEEDBACK");
        return description;
    }

    public override void CalculateProgress()
    {
        progress = 100;
    }

    public override bool UpdateProgress(ChallengeActivator activator, object data)
    {
        if (activator != ChallengeActivator.Feedback)
            return false;
        if (progress >= 100)
            return false;
        progress = 100;
        return true;
    }
}

/// <summary>
/// progressData[0] holds the streak start as Unix seconds, or null before the first login.
/// progressData[1] holds the streak day last counted.
/// </summary>
public class ChallengeLoginConsecutive : Challenge
{
    public ChallengeLoginConsecutive()
    {
        type = ChallengeType.UG;
        key = $"{type}.{ChallengeActivator.Login}.Consecutive".ToUpper();
        progressData.Add(null);
        progressData.Add(0);
    }

    private void ResetProgressData()
    {
        // Restarts the streak from the current moment as day 1.
        progressData[0] = DateTimeOffset.Now.ToUnixTimeSeconds();
        progressData[1] = 1;
    }

    private void SetProgress(int days)
    {
        var target = (int)data[0];
        // For example, 3 days toward a target of 5 gives 60. Reaching the target or more gives
        // 100.
        progress = days < target ? 100 * days / target : 100;
    }

    public override string GetDescription()
    {
        var target = (int)data[0];
        var s = "CHALLENGES.UG.LOGIN.CONSECUTIVE";
        if (target == 2)
            s += ".MIN";
        var description = LocalizationManager.instance.GetLocalizedValue(s);
        return description.Replace("%data0%", target.ToString());
    }

    public override void CalculateProgress()
    {
        // The count is parsed through ToString, so a stored value in any numeric or string form is
        // accepted.
        var tl = int.Parse(progressData[1].ToString());
        SetProgress(tl);
    }

    /// <summary>
    /// days is whole 24-hour spans since the streak start plus one, not calendar dates. It is
    /// compared with the last counted day.
    /// </summary>
    public override bool UpdateProgress(ChallengeActivator activator, object data)
    {
        if (activator != ChallengeActivator.Login)
            return false;

        int days;
        if (progressData[0] == null)
        {
            days = 1;
            ResetProgressData();
        }
        else
        {
            var entryDate = DateTimeOffset.FromUnixTimeSeconds(long.Parse(progressData[0].ToString()));

            days = (DateTimeOffset.Now - entryDate).Days + 1;
            var prevEntryDays = int.Parse(progressData[1].ToString());
            // A difference of 0 means the same day, so nothing changes. A difference of 1 extends
            // the streak. Any other gap restarts it. For example, last counted day 3 and a login 4
            // spans after the start gives days 5 and a gap of 2, so the streak resets to day 1.
            switch (days - prevEntryDays)
            {
                case 0: 
                    return false;
                case 1: 
                    progressData[1] = days;
                    break;
                default:
                    // A completed streak keeps its 100 and ignores later gaps.
                    if (progress < 100)
                    {
                        days = 1;
                        ResetProgressData();
                    }
                    else
                        return false;

                    break;
            }
        }

        SetProgress(days);
        return true;
    }
}

public class ChallengeTutorial : Challenge
{
    public ChallengeTutorial()
    {
        type = ChallengeType.UG;
        key = $"{type}.{ChallengeActivator.Tutorial}".ToUpper();
    }

    public override string GetDescription()
    {
        var description = LocalizationManager.instance.GetLocalizedValue("CHALLENGES.UG.TUTORIAL");
        return description;
    }

    /// <summary>
    /// Progress is the share of screen tutorials marked true. For example, 3 of 4 watched gives 75.
    /// </summary>
    public override void CalculateProgress()
    {
        var list = TutorialManager.screenTutorialsState;
        int c = list.Length, watched = 0;
        for (var i = 0; i < c; i++)
            if (list[i])
                watched++;
        progress = 100 * watched / c;
    }

    /// <summary>
    /// This recounts on every Tutorial event, with no early exit at 100.
    /// </summary>
    public override bool UpdateProgress(ChallengeActivator activator, object data)
    {
        if (activator != ChallengeActivator.Tutorial)
            return false;
        var p = progress;
        CalculateProgress();
        if (progress != p)
            return true;
        return false;
    }
}

public class ChallengeUgLevel : Challenge
{
    public ChallengeUgLevel()
    {
        type = ChallengeType.UG;
        key = $"UG.XP.LEVEL";
    }

    public override string GetDescription()
    {
        var description = LocalizationManager.instance.GetLocalizedValue("CHALLENGES.UG.XP.LEVEL");
        return description.Replace("%data0%", data[0].ToString());
    }

    public override void CalculateProgress()
    {
        var currentL = PlayerDB.userData.level;
        var l = (int)data[0];
        // For example, player level 4 against a target of 10 gives 40.
        progress = currentL < l ? 100 * currentL / l : 100;
    }

    public override bool UpdateProgress(ChallengeActivator activator, object data)
    {
        if (activator != ChallengeActivator.TrainingCompleted && activator != ChallengeActivator.Challenge)
            return false;
        if (progress >= 100)
            return false;
        var p = progress;
        CalculateProgress();
        return progress != p;
    }
}

public class ChallengeUgLevelUp : Challenge
{
    public ChallengeUgLevelUp()
    {
        type = ChallengeType.UG;
        key = $"UG.XP.LEVEL_UP";
        // The player level at creation is stored in progressData[0]. Progress then reaches 100
        // once the level rises above it.
        progressData = new List<object> { PlayerDB.userData.level };
    }

    public override string GetDescription()
    {
        var description = LocalizationManager.instance.GetLocalizedValue("CHALLENGES.UG.XP.LEVEL_UP");
        return description;
    }

    public override void CalculateProgress()
    {
        var currentL = PlayerDB.userData.level;
        var l = int.Parse(progressData[0].ToString());
        // This is all-or-nothing: any level gain jumps straight from 0 to 100.
        progress = currentL > l ? 100 : 0;
    }

    public override bool UpdateProgress(ChallengeActivator activator, object data)
    {
        if (activator != ChallengeActivator.TrainingCompleted && activator != ChallengeActivator.Challenge)
            return false;
        if (progress >= 100)
            return false;
        var p = progress;
        CalculateProgress();
        return progress != p;
    }
}

public class ChallengeUgRewardsClaim : Challenge
{
    public ChallengeUgRewardsClaim()
    {
        type = ChallengeType.UG;
        key = "UG.UG_REWARDS.CLAIM";
    }

    public override string GetDescription()
    {
        var description = LocalizationManager.instance.GetLocalizedValue("CHALLENGES.UG.UG_REWARDS.CLAIM");
        return description;
    }

    public override void CalculateProgress()
    {
        progress = 0;
    }

    public override bool UpdateProgress(ChallengeActivator activator, object data)
    {
        if (activator != ChallengeActivator.Challenge)
            return false;
        if (progress >= 100)
            return false;
        // Only a UgReward payload completes this claim.
        if (!(data is UgReward))
            return false;
        progress = 100;
        return true;
    }
}
