/*
 * Maps a survival time in a skill's training to a level from 1 to 10 and to a 0–100 progress
 * percentage, using an ascending table of ten thresholds per skill.
 */
using System.Collections.Generic;
using UnityEngine;

public static class UserPerformanceUtilities
{
    /// <summary>
    /// Each table gives the minimum survival time for levels 1 to 10 by index; index 0 is 0 so
    /// level 1 starts at zero. Smite shares the spacing table.
    /// </summary>
    private static readonly List<int> aimSurvivalTimeToLevel = new List<int> { 0, 20, 50, 90, 130, 180, 240, 360, 480, 600 };
    private static readonly List<int> dodgeSurvivalTimeToLevel = new List<int> { 0, 20, 40, 60, 100, 160, 220, 290, 380, 480 };
    private static readonly List<int> lastHitSurvivalTimeToLevel = new List<int> { 0, 20, 40, 70, 110, 160, 220, 300, 420, 600 };
    private static readonly List<int> kitingSurvivalTimeToLevel = new List<int> { 0, 20, 40, 70, 100, 130, 170, 210, 250, 300 };
    private static readonly List<int> spacingSurvivalTimeToLevel = new List<int> { 0, 20, 40, 70, 100, 130, 170, 210, 250, 300 };

    public static List<int> GetSurvivalTimeToLevel(TrainingSkillV2 skill)
    {
        switch (skill)
        {
            case TrainingSkillV2.Aim:
                return aimSurvivalTimeToLevel;
            case TrainingSkillV2.Dodge:
                return dodgeSurvivalTimeToLevel;
            case TrainingSkillV2.LastHit:
                return lastHitSurvivalTimeToLevel;
            case TrainingSkillV2.Kiting:
                return kitingSurvivalTimeToLevel;
            case TrainingSkillV2.Smite:
            case TrainingSkillV2.Spacing:
                return spacingSurvivalTimeToLevel;
            default:
                Debug.LogError($">>>GetStatisticsScoreToLevel: {skill} not defined to have statistics");
                return new List<int> { 0, 10, 20, 30, 40, 50, 60, 70, 80, 90 };
        }
    }

    /// <summary>
    /// Returns the index of the last threshold reached plus one, or the table count once the last
    /// threshold is met: for Aim, 100 passes 0, 20, 50 and 90 (index 3) and gives level 4, and 600
    /// or more gives 10.
    /// </summary>
    public static int GetSkillLevelFromSurvivalTime(TrainingSkillV2 skill, int survivedTime)
    {
        int lastLevelUnlocked = 0;

        var survivalTimesToLevel = GetSurvivalTimeToLevel(skill);

        if (survivedTime >= survivalTimesToLevel[^1])
        {
            return survivalTimesToLevel.Count;
        }

        for (int i = 0; i < survivalTimesToLevel.Count; i++)
        {
            if (survivedTime >= survivalTimesToLevel[i])
            {
                lastLevelUnlocked = i;
            }
        }

        return lastLevelUnlocked + 1;
    }

    /// <summary>
    /// Each level spans 100/9 ≈ 11.11 points, plus the time's position inside its bracket: Aim at
    /// 100 is level 4 with bracket 90–130 and proportion 10/40 = 0.25, so round(3 × 11.11 + 0.25 ×
    /// 11.11) = 36. Negative times give a negative proportion that the clamp turns into 0.
    /// </summary>
    public static int GetSkillLevelPercentageFromSurvivalTime(TrainingSkillV2 skill, int survivedTime)
    {
        var survivalTimesToLevel = GetSurvivalTimeToLevel(skill);

        if (survivedTime >= survivalTimesToLevel[^1])
        {
            return 100;
        }
        
        if (survivedTime == 0)
        {
            return 0;
        }


        var skillLevel = GetSkillLevelFromSurvivalTime(skill, survivedTime);
        var survivalTimeLowerThreshold = survivalTimesToLevel[skillLevel - 1];
        var survivalTimeUpperThreshold = survivalTimesToLevel[skillLevel];

        var proportion = (float)(survivedTime - survivalTimeLowerThreshold) / (survivalTimeUpperThreshold - survivalTimeLowerThreshold);
        float singleLevelProportion = 100f / (survivalTimesToLevel.Count - 1);


        return Mathf.Clamp(
            Mathf.RoundToInt((skillLevel - 1) * singleLevelProportion + proportion * singleLevelProportion), 0, 100);
    }
}
