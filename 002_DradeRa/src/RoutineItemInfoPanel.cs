/*
 * Shows the details of one routine item: title and keypoint text, training image, task tooltip,
 * mode text and task colours. For Microgame and MicrogamePro tasks it also shows the selected
 * champion icon. The configuration and champion buttons appear only with a valid subscription, and
 * they update when the subscription status event fires. The champion icon updates whenever a
 * training config is saved. The handlers and buttons all read the config that DisplayRoutineItem
 * stores, and the buttons pass that config on to popups and factories.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class RoutineItemInfoPanel : MonoBehaviour
{
    [SerializeField] private LocalizedTMP _title;
    [SerializeField] private LocalizedTMP _infoText;
    [SerializeField] private Image _taskIcon;
    [SerializeField] private Image _trainingImage;
    [SerializeField] private Image _iconFrame;

    [SerializeField] private TMP_Text _taskModeText;
    [SerializeField] private Image _taskTypeImage;
    [SerializeField] private TooltipTrigger _taskTypeTooltip;

    [SerializeField] private TrainingCardsListSO _trainingSpriteList;
    [SerializeField] private ChampionIconsListSO _championIconsListSo;
    [SerializeField] private Image _champSelectionImage;

    [SerializeField] private GameObject _trainingConfigButton;
    [SerializeField] private GameObject _champSelectButton;
   /// <summary>
   /// Config of the item on display, replaced on each DisplayRoutineItem call.
   /// </summary>
   TrainingConfigData trainingConfig;

    /// <summary>
    /// Set by the first DisplayRoutineItem call; from then on each call first removes the
    /// saved-training handler that the previous call added.
    /// </summary>
    bool _initialized;
    Routine _routine;
    
    /// <summary>
    /// Gates both the champion button and the champion icon update, and reads trainingConfig's own
    /// task rather than the base title built in DisplayRoutineItem.
    /// </summary>
    bool _canChooseChampion => trainingConfig.trainingTitle.trainingTaskV2 == TrainingTaskV2.Microgame ||
                                trainingConfig.trainingTitle.trainingTaskV2 == TrainingTaskV2.MicrogamePro;

    void OnEnable()
    {
        SubscriptionHandler.OnSubscriptionStatusChanged += CheckButtonsStatusBySubChange;
    }

    void OnDisable()
    {
        // After a disable and enable, the saved-training handler stays off until
        // DisplayRoutineItem runs again, because OnEnable does not add it.
        TrainingConfigCardSavedEvent.OnSavedTraining-= UpdateChampionSelectionByTraining;
        SubscriptionHandler.OnSubscriptionStatusChanged -= CheckButtonsStatusBySubChange;
    }

    public void DisplayRoutineItem(RoutineItem routineItem, Routine routine)
    {
        // Removing the handler before adding it again keeps one registration while the panel shows
        // item after item.
        if (_initialized)
        {
            TrainingConfigCardSavedEvent.OnSavedTraining-= UpdateChampionSelectionByTraining;
        }
        else
        {
            _initialized = true;
        }

        _routine = routine;
        trainingConfig = routineItem.GetTrainingData;
       
        // Texts, image and colours below come from a title built on the base key from
        // EasingUtil.GetBaseTrainingKey, not from the item's own key.
        TrainingTitle trainingTitle = new TrainingTitle(EasingUtil.GetBaseTrainingKey(trainingConfig.trainingTitle.trainingKey));

        TrainingConfigCardSavedEvent.OnSavedTraining += UpdateChampionSelectionByTraining;

        // Keys use the upper-cased key name; a key named X gives "COMMON.TRAINING_X" here and
        // "LOADING.ABOUT_X_KEYPOINTS" below.
        _title.SetKey("COMMON.TRAINING_" + trainingTitle.trainingKey.ToString().ToUpper());

        _infoText.SetKey("LOADING.ABOUT_" + trainingTitle.trainingKey.ToString().ToUpper() + "_KEYPOINTS");
        _trainingImage.sprite = _trainingSpriteList.GetSprite(trainingTitle.trainingKey);
   
        _taskTypeImage.sprite = _taskTypeImage.sprite;

        _taskTypeTooltip.SetTooltipTitle(EasingUtil.GetTrainingTaskName(trainingTitle.trainingTaskV2).ToUpper());
        _taskModeText.text = EasingUtil.GetTaskModeName(trainingTitle.trainingKey);
        _taskIcon.color = ColorPalette.GetTaskColor(trainingTitle.trainingTaskV2);
        _iconFrame.color = ColorPalette.GetTaskColor(trainingTitle.trainingTaskV2);
        
        // Buttons match the subscription at display time; later changes arrive through
        // CheckButtonsStatusBySubChange.
        SetButtonsStatusBySub(SubscriptionHandler.HasValidSubscription());
        UpdateChampionSelectedIcon();
    }

    void CheckButtonsStatusBySubChange(bool value)
    {
        SetButtonsStatusBySub(value);
    }

    void SetButtonsStatusBySub(bool hasSub)
    {
        // The champion button needs both a microgame task and a subscription; the configuration
        // button needs only the subscription.
        _champSelectButton.SetActive(_canChooseChampion && hasSub);
        _trainingConfigButton.SetActive(hasSub);
    }
    /// <summary>
    /// The key argument is ignored, so saving any training refreshes the icon from the current
    /// trainingConfig.
    /// </summary>
    private void UpdateChampionSelectionByTraining(TrainingKey trainingKey)
    {
        UpdateChampionSelectedIcon();
    }

    void UpdateChampionSelectedIcon()
    {
        // For other tasks the champion image keeps whatever sprite it already had.
        if (!_canChooseChampion) { return; }
        _champSelectionImage.sprite = _championIconsListSo.GetSprite(trainingConfig.championSO.keyName);
    }

    public void OnInfoButton()
    {
        TrainingInfoPopUpGenerator.OpenInfoPopUp(trainingConfig);
    }

    public void OnSettingsButton()
    {
        // The scene is searched on every click, and the first TrainingConfigurationFactory found
        // opens the config.
        FindObjectOfType<TrainingConfigurationFactory>().OpenConfiguration(trainingConfig);
    }

    public void OnChampionSelectionButton()
    {
        TrainingChampionSelectionFactory.instance.OpenConfiguration(trainingConfig);
    }
}
