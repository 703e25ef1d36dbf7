/*
 * Plans a week's extra reinforcement days across a set of skills from the player's stored
 * performance levels. Each skill gets a weight of (highest level − its level + 1) raised to a
 * shared exponent, so weaker skills weigh more. The number of days comes from the commitment's day
 * range, scaled by how far apart the best and worst levels are. Days are split in proportion to
 * weight, rounded, and any days left over are filed under TrainingSkillV2._MAX.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WeeklyRoutineSkillsHandler
{
  /// <summary>
  /// Levels run from 1 to 10, so the largest possible spread is 9, the divisor in
  /// GetNumberOfReinforcementsTrainings.
  /// </summary>
  private const int MAX_SKILL_LEVEL = 10;
  
  private const int MAX_EXTRA_REINFORCEMENT_DAYS = 5;
  private const int MIN_EXTRA_REINFORCEMENT_DAYS = 0;

  /// <summary>
  /// Static, so a new exponent applies to every instance, but only the next time it calculates its
  /// weights.
  /// </summary>
  private static float _exponent = 2.5f;

  private List<SkillRoutineData> _skillsData = new List<SkillRoutineData>();

  public WeeklyRoutineSkillsHandler(TrainingSkillFlags skills)
  {
    List<TrainingSkillV2> skillsEnums = skills.ToSkillsEnums();

    foreach(TrainingSkillV2 skill in skillsEnums)
    {
      int skillLevel = PlayerDB.userData.performance.GetSkillLevel(skill);

      // Out-of-range levels are logged and still added.
      if (skillLevel <= 0 || skillLevel > MAX_SKILL_LEVEL)
      {
        Debug.LogError(">>>CAUTION! Generating Routine with a skill that isn't evaluated properly.");
      }

      _skillsData.Add(new SkillRoutineData(skill, skillLevel));
    }

    CalculateWeights();
  }

  public void SetForcedSkillStatistics(Dictionary<TrainingSkillV2, int> incomingStatistics)
  {
    foreach (KeyValuePair<TrainingSkillV2, int> skillStatistic in incomingStatistics)
    {
      // Skills not in the handler are ignored.
      SkillRoutineData skillData = _skillsData.Find(skillData => skillData.Skill == skillStatistic.Key);
      if (skillData != null)
      {
        skillData.PerformanceLevel = skillStatistic.Value;
      }
    }

    CalculateWeights();
  }

  public static void SetExponent(float newExponent)
  {
    _exponent = newExponent;
  }

  private void CalculateWeights()
  {
    // Max throws on an empty list, so at least one skill is needed. With levels 8 and 5 and
    // exponent 2.5, the weights are 1^2.5 = 1 and 4^2.5 = 32.
    int maxLevel = _skillsData.Max(skillData => skillData.PerformanceLevel);

    foreach(SkillRoutineData currentSkillData in _skillsData)
    {
      currentSkillData.RoutineWeight = Math.Pow(maxLevel - currentSkillData.PerformanceLevel + 1, _exponent);

      Debug.Log(string.Format(">>>Weight for skill: {0}: {1}", currentSkillData.Skill, currentSkillData.RoutineWeight));
    }
  }

  public List<TrainingSkillV2> GetReinforcementSkills(ERoutineCommitment routineCommitment)
  {
    List<TrainingSkillV2> reinforcementSkillsOrder = new List<TrainingSkillV2>();
    
    Dictionary<TrainingSkillV2, int> reinforcementSkillsDistribution = DistributeReinforcementTrainingDays(routineCommitment);
    foreach (KeyValuePair<TrainingSkillV2, int> skillReinforcement in reinforcementSkillsDistribution)
    {
      // Each skill appears once per assigned day, so a skill with 2 days is listed twice.
      for(int i = 0; i < skillReinforcement.Value; ++i)
      {
        reinforcementSkillsOrder.Add(skillReinforcement.Key);
      }
    }

    return reinforcementSkillsOrder;
  }

  private Dictionary<TrainingSkillV2, int> DistributeReinforcementTrainingDays(ERoutineCommitment routineCommitment)
  {
    RangeValues commitmentReinforcement = GetReinforcementDaysBasedOnCommitment(routineCommitment);
    // The commitment range bounds are truncated to int.
    int reinforcementDays = GetNumberOfReinforcementsTrainings((int)commitmentReinforcement.Min, (int)commitmentReinforcement.Max);

    Dictionary<TrainingSkillV2, int> trainingPlan = new Dictionary<TrainingSkillV2, int>();

    double totalWeight = _skillsData.Sum(skillRoutineData => skillRoutineData.RoutineWeight);

    foreach (SkillRoutineData skillRoutineData in _skillsData)
    {
        double proportionalDays = reinforcementDays * (skillRoutineData.RoutineWeight / totalWeight);
        // Math.Round rounds halves to even. Weights 1 and 32 with 2 days give 0.06 → 0 and 1.94 →
        // 2.
        trainingPlan[skillRoutineData.Skill] = (int)Math.Round(proportionalDays);
    }

    int assignedDays = trainingPlan.Values.Sum();

    int remainingDays = reinforcementDays - assignedDays;
    // Only a positive remainder is recorded, under the _MAX key.
    if (remainingDays > 0)
    {
      trainingPlan[TrainingSkillV2._MAX] = remainingDays;
    }

    PrintTrainingPlan(trainingPlan);

    return trainingPlan;
  }


  public void PrintTrainingPlan(Dictionary<TrainingSkillV2, int> plan)
  {
      Debug.Log("Training Plan:");
      foreach (var entry in plan)
      {
          Debug.Log($"{entry.Key}: {entry.Value} days");
      }
  }

  public List<TrainingSkillV2> GetSkillList()
  {
    return _skillsData.Select(skill => skill.Skill).ToList();
  }

  public List<TrainingSkillV2> GetOrderedSkillListByPerformance()
  {
    // Sorted ascending, so the weakest skill comes first; OrderBy keeps the original order for
    // equal levels.
    return _skillsData.OrderBy(pair => pair.PerformanceLevel).ToList().Select(skill => skill.Skill).ToList();
  }

  private double CalculateLevelPerformanceDisparity()
  {
    int maxPerformanceLevel = _skillsData.Max(skillRoutineData => skillRoutineData.PerformanceLevel);
    int minPerformanceLevel = _skillsData.Min(skillRoutineData => skillRoutineData.PerformanceLevel);

    return maxPerformanceLevel - minPerformanceLevel;
  }

  private int GetNumberOfReinforcementsTrainings(int minDays, int maxDays)
  {
    double perfomanceDisparity = CalculateLevelPerformanceDisparity();
    double maximumPerformanceLevelDisparity = 9;
    double disparityRatio = perfomanceDisparity / maximumPerformanceLevelDisparity;

    // Example: range 0–5 and levels 8 and 5 give a spread of 3, ratio 0.333, 0.333 × 5 = 1.67 → 2
    // days.
    int reinforcementCalculatedDays = minDays + (int)Math.Round(disparityRatio * (maxDays - minDays));
    Debug.Log(string.Format(">>>Calculated Reinforcements Days: {0}", reinforcementCalculatedDays));

    return reinforcementCalculatedDays;
  }

  private RangeValues GetReinforcementDaysBasedOnCommitment(ERoutineCommitment commitment)
  {
    CommitmentToReinforcementDaysSO commitmentToReinforcementDays = ResourcesFactory.Get<CommitmentToReinforcementDaysSO>("CommitmentToReinforcementDays");
    if(commitmentToReinforcementDays == null)
    {
      Debug.LogError(">>>There was a problem getting CommitmentToReinforcementDaysSO");
      // Without the asset, the range falls back to 0–5 days.
      return new RangeValues(MIN_EXTRA_REINFORCEMENT_DAYS, MAX_EXTRA_REINFORCEMENT_DAYS);
    }

    return commitmentToReinforcementDays.GetCommitmentReinforcementDays(commitment);
  }
}
