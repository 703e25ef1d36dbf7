/// <summary>
/// Reads and writes training config records as binary files through FileManager, in the
/// TrainingsProperties folder, one file per base training key, so every difficulty variant of a
/// training shares the same file.
/// </summary>
public class LocalFileTrainingSerializer : ITrainingSerializer
{
    private const string TRAINING_CONFIG_FOLDER = "TrainingsProperties";

    public void SaveTraining(TrainingConfigFileSaveData trainingFileData)
    {
        var fileManager = new FileManager();
        fileManager.WriteBinaryFile(TRAINING_CONFIG_FOLDER, EasingUtil.GetBaseTrainingKey(trainingFileData.trainingTitle.trainingKey).ToString() , trainingFileData);
    }

    public TrainingConfigFileSaveData LoadTraining(TrainingKey trainingKey)
    {
        var fileManager = new FileManager();
        return fileManager.ReadBinaryFile<TrainingConfigFileSaveData>(TRAINING_CONFIG_FOLDER, EasingUtil.GetBaseTrainingKey(trainingKey).ToString());
    }
}
