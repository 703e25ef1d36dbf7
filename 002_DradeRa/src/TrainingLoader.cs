/*
 * Provides static entry points that start training scenes: a single training, a routine list, a
 * retry, the next item in a routine, and a level change. Each one records LastStartKind and then
 * loads LoadingTrainingScene, which works from whatever TrainingConfig currently holds. The two
 * load methods build random arguments on a TrainingConfigData.Clone result, not on the passed-in
 * data. Survival entries get their survival key and level 1.
 */
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public static class TrainingLoader
{
    // How the in-flight training session was started.
    public static TrainingStartKind LastStartKind { get; private set; }

    public static void LoadTraining(TrainingConfigData trainingConfigData, TaskModes taskMode)
    {
        LastStartKind = TrainingStartKind.fresh;

        // A brand-new session: drop any saved session state from a previous one.
        CustomSaveSession.Clear();

        bool isSurvival = taskMode == TaskModes.SURVIVAL
            || EasingUtil.IsSurvival(trainingConfigData.trainingTitle.trainingKey);

        // Properties are saved only for non-custom, non-survival trainings, and they are saved
        // from the passed-in data before cloning.
        if (trainingConfigData.trainingSource != TrainingSource.Custom && !isSurvival)
            trainingConfigData.SaveTrainingProperties();

        TrainingConfigData trainingConfig = TrainingConfigData.Clone(trainingConfigData);
        TrainingConfigArguments.BuildRandomConfigurations(trainingConfig.args);

        // Only an explicit SURVIVAL task mode rewrites the key. A key that is already a survival
        // key makes isSurvival true but is left as it is.
        if (taskMode == TaskModes.SURVIVAL)
        {
            trainingConfig.trainingTitle = new TrainingTitle(EasingUtil.GetSurvivalKeyFromTrainingKey(trainingConfigData.trainingTitle.trainingKey));
            trainingConfig.level = 1; // Force level 1 of survival
        }

        // Listeners run before the screen context and the training config are set.
        OnLoadTraining?.Invoke();
        ScreenManager.instance.SetScreenContext(ScreenManager.ScreenContext.Game);
        TrainingConfig.SetTraining(trainingConfig);

        SceneManager.LoadScene("LoadingTrainingScene");
    }

    public static void LoadTrainings(List<TrainingConfigData> trainingConfigDatas)
    {
        LastStartKind = TrainingStartKind.routineStart;

        List<TrainingConfigData> trainingConfigDataList = new List<TrainingConfigData>();

        foreach (TrainingConfigData trainingConfigData in trainingConfigDatas)
        {
            TrainingConfigData trainingConfig = TrainingConfigData.Clone(trainingConfigData);
            TrainingConfigArguments.BuildRandomConfigurations(trainingConfig.args);

            // In a routine, each entry's mode comes from its own key rather than from a
            // caller-supplied mode.
            TaskModes taskMode = EasingUtil.GetTaskMode(trainingConfig.trainingTitle.trainingKey);

            if (taskMode == TaskModes.SURVIVAL)
            {
                trainingConfig.trainingTitle = new TrainingTitle(EasingUtil.GetSurvivalKeyFromTrainingKey(trainingConfig.trainingTitle.trainingKey));
                trainingConfig.level = 1;
            }

            trainingConfigDataList.Add(trainingConfig);
        }

        OnLoadTraining?.Invoke();
        ScreenManager.instance.SetScreenContext(ScreenManager.ScreenContext.Game);
        TrainingConfig.SetTrainingList(trainingConfigDataList);

        SceneManager.LoadScene("LoadingTrainingScene");
    }

    public static event Delegates.VoidVoidDelegate OnLoadTraining;

    public static void RestartTraining()
    {
        LastStartKind = TrainingStartKind.retry;
        // A retry reloads the current TrainingConfig as it is, without cloning or new random
        // arguments.
        SceneManager.LoadScene("LoadingTrainingScene");
    }

    public static void LoadNextTraining()
    {
        LastStartKind = TrainingStartKind.nextInRoutine;

        // If removing the current entry leaves no next training, the error is logged and MainScene
        // loads instead.
        if (TrainingConfig.RemoveCurrentTrainingFromTrainingList())
        {
            SceneManager.LoadScene("LoadingTrainingScene");
            return;
        }

        UnityEngine.Debug.LogError(">>> There is no next training. Loading Main Scene");
        SceneManager.LoadScene("MainScene");
    }

    public static void ReloadTraining()
    {
        LastStartKind = TrainingStartKind.levelChange;
        // The current training's level data is reset before the loading scene reads it.
        TrainingConfig.GetCurrentTrainingData().ResetLevelSO();
        SceneManager.LoadScene("LoadingTrainingScene");
    }
}
