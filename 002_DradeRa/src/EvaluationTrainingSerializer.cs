/*
 * Supplies training configs for evaluation runs. Saving does nothing. Loading builds the default
 * config for the key and, when the weekly routine data is set, sets both level and
 * highestUnlockedLevel to the level mapped from the routine rank.
 */
using UnityEngine;

public class EvaluationTrainingSerializer : ITrainingSerializer
{
    public void SaveTraining(TrainingConfigFileSaveData trainingFileData)
    {
        //We do not save
    }

    public TrainingConfigFileSaveData LoadTraining(TrainingKey trainingKey)
    {
        var trainingConfig = new TrainingConfigFileSaveData(TrainingConfigData.GetDefaultTrainingConfigData(trainingKey));

        // Without routine data there is no rank to map, so the default level is returned.
        if (!PlayerDB.userData.weeklyRoutineUserConfig.IsRoutineDataSet())
        {
            Debug.LogError(">>>EvaluationTrainingSerializer: Routine Config Data not set properly! Returning default TrainingsConfigData");
            return trainingConfig;
        }

        trainingConfig.level = TrainingConfigData.GetLevelFromRank(PlayerDB.userData.weeklyRoutineUserConfig.Rank);
        trainingConfig.highestUnlockedLevel = trainingConfig.level;
        
        Debug.Log($">>>EvaluationTrainingSerializer: Setting level {trainingConfig.level} to training: {trainingKey}");
        
        return trainingConfig;
    }
}
