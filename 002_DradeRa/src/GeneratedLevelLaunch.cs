using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// One shared way to launch a generated level.
///
/// FAILURE: a rejected resolve clears the training list, queues an info popup
/// for MainScene and loads that scene.
/// </summary>
public static class GeneratedLevelLaunch
{
    const string TITLE_KEY = "TRAINING.LEVEL_LOAD_FAILED_TITLE";
    const string BODY_KEY = "TRAINING.LEVEL_LOAD_FAILED_BODY";
    const string POPUP_ROUTE = "MainScene"; // one popup's route == its scene

    /// <returns>
    /// False on any rejected resolve — the popup has already been queued by then,
    /// because clearing and queueing it is the failure path, not an aftermath.
    /// </returns>
    public static async Task<bool> TryLoad(TrainingConfigData trainingData, TrainingParentSO levelData)
    {
        // Resolver calls, cache and failure reports all use this key text.
        string trainingKey = trainingData.trainingTitle.trainingKey.ToString();

        try
        {
            var config = await TrainingLevelResolver.ResolveGeneratedLevel(trainingKey, trainingData.level);
            // levelSO is assigned only after Deserialize returns, so a throw there leaves the
            // training data unchanged.
            levelData.Deserialize(config);
            trainingData.levelSO = levelData;
            return true;
        }
        catch (GeneratedLevelLoadException e)
        {
            Abort(e);
            return false;
        }
    }

    /// Clear the stale batch and queue its explanation for MainScene before loading it.
    static void Abort(GeneratedLevelLoadException e)
    {
        Debug.LogError(">>>GeneratedLevelLaunch: " + e.Message);

        AnalyticsUg.GeneratedLevelLoadFailed(e);

        // Cleared before the popup is queued and the scene loaded, so MainScene does not find the
        // failed training still pending.
        TrainingConfig.ClearTrainingList();

        NotificationSystem.QueuePopup(
            PopUpFactory.CreatePopUp(PopUpsListSO.PopUpType.GeneralInfo, new PopUpContentData(BuildBodyKey(e), TITLE_KEY)),
            POPUP_ROUTE);

        // The popup route is the scene name, so the queued popup shows in the scene loaded here.
        SceneManager.LoadScene(POPUP_ROUTE);
    }

    static string BuildBodyKey(GeneratedLevelLoadException e)
    {
        // Every failure currently maps to the same body text.
        return BODY_KEY;
    }
}
