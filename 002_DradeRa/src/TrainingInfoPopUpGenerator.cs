/*
 * Records an info_task press for the training in analytics, opens the training info popup, and
 * fills it with that training's data and ranking.
 */
using UnityEngine;

public static class TrainingInfoPopUpGenerator
{
    public static void OpenInfoPopUp(TrainingConfigData trainingConfig)
    {
        AnalyticsUg.TrainingButtonPressed("info_task", trainingConfig);

        PopupsManager popupsManager = PopupsManager.instance;
        TrainingInfoPopUp trainingInfoPopUp =
            (TrainingInfoPopUp) popupsManager.OpenPopUp(PopUpsListSO.PopUpType.TrainingInfo);
        trainingInfoPopUp.Initialize(trainingConfig);
        trainingInfoPopUp.SetRanking();
    }
}
