/*
 * Builds the list of trainings that match a query. It enumerates the keys, drops those
 * TrainingStatus reports as disabled, then filters by survival flag, task, skill, role and skill
 * count. Until TrainingStatus has loaded, no key counts as disabled. An empty result is replaced
 * by a single fallback key.
 */
using System.Collections.Generic;
using UnityEngine;

public static class TrainingDispatcher
{
    private static List<TrainingKey> GetAvailableTrainings()
    {
        List<TrainingKey> availableTrainings = new List<TrainingKey>();

        // Covers values 0 through _MAX minus one, so only keys in that range are considered.
        for (int i = 0; i < (int)TrainingKey._MAX; i++)
        {
            TrainingKey key = (TrainingKey)i;

            if (TrainingStatus.IsTrainingAvailable(key))
                availableTrainings.Add(key);
        }
        return availableTrainings;
    }

    /// <summary>
    /// Default training list.
    /// </summary>
    public static List<TrainingKey> GetAvailableTrainingsFiltered(TrainingQueryParameters queryParameters)
    {
        List<TrainingKey> availableTrainings = GetAvailableTrainings();

        return FilterTrainingsByParams(queryParameters, availableTrainings);
    }

    private static List<TrainingKey> FilterTrainingsByParams(TrainingQueryParameters queryParameters, List<TrainingKey> trainingsToFilter)
    {
        List<TrainingKey> filteredTrainings = new List<TrainingKey>();

        foreach (var item in trainingsToFilter)
        {
            TrainingTitle trainingTitle = new TrainingTitle(item);

            // Step 1: Check if survival title is necessary and if it's the same we are looking for.
            bool survival = EasingUtil.IsSurvival(trainingTitle.trainingKey);
            if (survival != queryParameters.Survival)
                continue;

            // Step 2: Check task
            if (trainingTitle.trainingTaskV2 != queryParameters.Task)
                continue;

            // Step 3: Has skill?
            if (!trainingTitle.HasSkill(queryParameters.Skill))
                continue;

            // The role filter applies only when no specific skill is asked for (_MAX) and a role
            // is given. The training must then have one of that role's skills.
            if (queryParameters.Skill == TrainingSkillV2._MAX && queryParameters.Role != Role._MAX
                 && !trainingTitle.HasSkill(SkillsByRole.GetSkillsByRole(queryParameters.Role)))
                continue;

            // Step 4: Has number of skills
            if (trainingTitle.GetSkillCount() != queryParameters.NumberOfSkillsTrained
                && queryParameters.NumberOfSkillsTrained != -1)
                continue;


            filteredTrainings.Add(trainingTitle.trainingKey);
        }

        // This guarantees a non-empty result. The fallback key is added without checking whether
        // it is available.
        if (filteredTrainings.Count == 0)
        {
            Debug.LogWarning($">>>{nameof(TrainingDispatcher)}: Couldn't find training with these parameters: " +
                $"Skill:{queryParameters.Skill}, Task:{queryParameters.Task}, NumberOfSkillsTrained:{queryParameters.NumberOfSkillsTrained}.");

            // Survival queries fall back to SHOOTVIVAL_V2_SURVIVAL, and other queries to
            // SHOOTVIVAL_V2.
            TrainingKey key = queryParameters.Survival ? TrainingKey.SHOOTVIVAL_V2_SURVIVAL : TrainingKey.SHOOTVIVAL_V2;
            filteredTrainings.Add(key);
            Debug.LogWarning(">>>TrainingDispatcher: Adding Shootvival as default training");
        }

        return filteredTrainings;
    }
}
