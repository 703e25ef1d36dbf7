/*
 * Weekly-routine callback. On open it shows the finalize button when TrainingConfig does not
 * report multiple trainings. After a level up or down it opens a pop-up, unless the player turned
 * it off, and fades in a level-changed label with a matching tooltip. The pop-up's "do not show
 * again" toggle writes a PlayerPrefs flag that OpenLevelChangedPopUp reads on later results.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoutineTrainingResultsLevelCallback : AResultsLevelCallback
{
    private const string LEVEL_UP_LOCALIZED_KEY = "COMMON.LEVELED_UP";
    private const string LEVEL_DOWN_LOCALIZED_KEY = "COMMON.LEVELLED_DOWN";

    private const string LEVEL_UP_LOCALIZED_POOL = "RESULTS.LEVEL_UP_POOL";
    private const string LEVEL_DOWN_LOCALIZED_POOL = "RESULTS.LEVEL_DOWN_POOL";
    private const string LEVEL_UP_INFO_LOCALIZED_KEY = "COMMON.LEVEL_UP_TOOLTIP_DESCRIPTION";
    private const string LEVEL_DOWN_INFO_LOCALIZED_KEY = "COMMON.LEVEL_DOWN_TOOLTIP_DESCRIPTION";
    private const string NOT_SHOW_AGAIN_LOCALIZED_KEY = "COMMON.DO_NOT_SHOW_AGAIN";

    [SerializeField]
    private LocalizedTMP _levelChangedText;
    [SerializeField]
    private GameObject popUpPrefab;
    [SerializeField]
    private Button _finalizeRoutineButton;

    public override ResultsCallbackType Type => ResultsCallbackType.RoutineTraining;

    public override void OnResultsOpened(TrainingConfigData trainingConfigData)
    {
        base.OnResultsOpened(trainingConfigData);
        if (!TrainingConfig.HasMultipleTrainings())
        {
            _finalizeRoutineButton.gameObject.SetActive(true);
        }
    }

    public override void OnProgressionApplied(TrainingProgressionOutcome outcome)
    {
        // Outcomes that neither level up nor down leave the pop-up and label untouched.
        if (!outcome.LeveledUp && !outcome.LeveledDown)
        {
            return;
        }
        OpenLevelChangedPopUp(outcome.LeveledUp);
        SetLevelChangedText(outcome.LeveledUp);
    }

    private void OpenLevelChangedPopUp(bool levelUp)
    {
        // The flag defaults to 1, so the pop-up shows until the toggle stores 0.
        bool showChangedMessage = PlayerPrefs.GetInt("showChangedLevelMessage", 1) != 0;

        if (!showChangedMessage)
        {            
            return;
        }

        // The pool key becomes the pop-up's message and the level-changed key its info line.
        string randomMessage = levelUp ? LEVEL_UP_LOCALIZED_POOL : LEVEL_DOWN_LOCALIZED_POOL;
        string infoMessage = levelUp ? LEVEL_UP_LOCALIZED_KEY : LEVEL_DOWN_LOCALIZED_KEY;

        PopUpContentData contentData = new PopUpContentData(randomMessage, infoMessage);
        PopUpPriority urgency = new PopUpPriority();
        BuildablePopUp levelChangedPopUp = PopupsManager.instance.OpenPopUp(popUpPrefab, contentData, urgency) as BuildablePopUp;
        // The toggle can only be set if popUpPrefab opens as a BuildablePopUp.
        levelChangedPopUp.SetToggle(NOT_SHOW_AGAIN_LOCALIZED_KEY, SetNotificationToShowAgain);
    }

    private void SetLevelChangedText(bool levelUp)
    {
        _levelChangedText.SetKey(levelUp ? LEVEL_UP_LOCALIZED_KEY : LEVEL_DOWN_LOCALIZED_KEY);
        Reveal(_levelChangedText.gameObject, true);

        // The tooltip is optional, and without a TooltipTrigger only the label text changes.
        if(_levelChangedText.gameObject.TryGetComponent<TooltipTrigger>(out TooltipTrigger tooltipTrigger))
        {
            tooltipTrigger.SetTooltipDescription(levelUp ? LEVEL_UP_INFO_LOCALIZED_KEY : LEVEL_DOWN_INFO_LOCALIZED_KEY);
        }
    }

    private void SetNotificationToShowAgain(bool notShowAgain)
    {
        // A ticked toggle (true) stores 0, which suppresses the pop-up from then on.
        PlayerPrefs.SetInt("showChangedLevelMessage", notShowAgain ? 0 : 1);
    }
}
