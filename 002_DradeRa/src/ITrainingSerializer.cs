/// <summary>
/// Saves training config file data and loads it back by TrainingKey.
/// </summary>
public interface ITrainingSerializer
{
    void SaveTraining(TrainingConfigFileSaveData trainingFileData);
    TrainingConfigFileSaveData LoadTraining(TrainingKey trainingKey);
}
