using UnityEngine;

/// <summary>
/// Shows a training's tutorial screens, one pop-up each, when the training is loaded with its
/// tutorial pending; the next screen opens when the current pop-up closes. After the last screen
/// the tutorial is marked done for the base training and saved, and this object removes itself.
/// </summary>
public class TrainingTutorialLogic : MonoBehaviour
{
    private const int TUTORIAL_POPUP_PRIORITY = 750;

    private TrainingTutorial _tutorial;
    private TrainingKey _trainingKey;
    private int _currentScreen = -1;

    public void StartTutorial(TrainingTutorial tutorial)
    {
        TrainingConfigData trainingData = TrainingConfig.GetCurrentTrainingData();
        // The loader decides whether the tutorial plays: unseen, or asked for again by the player.
        if (!trainingData.hasToPlayTutorial)
        {
            Destroy(gameObject);
            return;
        }

        _tutorial = tutorial;
        _trainingKey = trainingData.trainingTitle.trainingKey;
        _currentScreen = -1;
        AnalyticsUg.TutorialStart(_trainingKey.ToString());
        NextScreen();
    }

    private void NextScreen()
    {
        _currentScreen++;
        if (_tutorial.screens == null || _currentScreen >= _tutorial.screens.Length)
        {
            EndTutorial();
            return;
        }

        AnalyticsUg.TutorialStep(_trainingKey.ToString(), _currentScreen);
        PopupParent popup = PopupsManager.instance.OpenPopUp(_tutorial.popupPrefab,
            new PopUpContentData(null, null, _tutorial.screens[_currentScreen].Image),
            new PopUpPriority { Priority = TUTORIAL_POPUP_PRIORITY });
        popup.OnClosedPopUpEvent += NextScreen;
    }

    private void EndTutorial()
    {
        AnalyticsUg.TutorialComplete(_trainingKey.ToString());
        TutorialManager.trainingTutorialsState[(int)EasingUtil.GetBaseTrainingKey(_trainingKey)] = true;
        TrainingConfig.GetCurrentTrainingData().hasToPlayTutorial = false;
        _ = PlayerDB.SaveUserTutorials();
        Destroy(gameObject);
    }
}
