/*
 * Popup describing one training. Initialize fills in its localized title, info and button text
 * from the given config and sets the train and premium buttons. The buttons update again whenever
 * the subscription status changes. The popup's button handlers use the stored config to start the
 * training, show its leaderboard, open its showcase video or open the premium offer. Initialize
 * must run before any of these handlers, since they all read trainingConfig.
 */
using System;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TrainingInfoPopUp : PopupParent
{
    [SerializeField] private LocalizedTMP _title;
    [SerializeField] private LocalizedTMP _infoText;
    [SerializeField] private Image _trainingIcon;
    [SerializeField] private Image _image;
    [SerializeField] private Image _borderImage;
    [SerializeField] private LocalizedTMP _buttonText;
    
    [Space(10)]
    [SerializeField] private GameObject filterText;
    [SerializeField] private RankingFilterController rankingFilter;
    [SerializeField] private RankingDisplayer rankingDisplayer;
    [SerializeField] private GameObject _trainButton;
    [SerializeField] private GameObject _premiumButton;
    
    private TrainingConfigData trainingConfig;
    
    /// <summary>
    /// If the base key's ToString is "Foo", the title key becomes "COMMON.TRAINING_FOO" and the
    /// info key becomes "COMMON.TRAINING_FOO_INFO". Buttons are set here only when there is no
    /// valid subscription and a train button exists; otherwise they keep their prefab state until
    /// the status event fires.
    /// </summary>
    public void Initialize(TrainingConfigData trainingConfig)
    {
        this.trainingConfig = trainingConfig;
        var trainingName = EasingUtil.GetBaseTrainingKey(trainingConfig.trainingTitle.trainingKey);
        var hasValidSubscription = SubscriptionHandler.HasValidSubscription();
        if(!hasValidSubscription && _trainButton != null) {
            ChangeButtonsVisibilityWhenSubChange(hasValidSubscription);
        }
        var taskV2 = trainingConfig.trainingTitle.trainingTaskV2;
                
        _title.SetKey($"COMMON.TRAINING_{trainingName.ToString().ToUpper()}");
        _infoText.SetKey($"COMMON.TRAINING_{trainingName.ToString().ToUpper()}_INFO");
        
        // Button text is optional; when it is missing, Initialize stops here.
        if (_buttonText == null)
            return;
        _buttonText.SetKey(EasingUtil.GetTrainingStartActionKey(trainingConfig.trainingTitle.trainingKey));
    }

    private void OnEnable()
    {
        SubscriptionHandler.OnSubscriptionStatusChanged += ChangeButtonsVisibilityWhenSubChange;
    }

    private void OnDisable()
    {
        SubscriptionHandler.OnSubscriptionStatusChanged -= ChangeButtonsVisibilityWhenSubChange;
    }

    /// <summary>
    /// Exactly one of the two buttons ends up active. The train button shows when the training is
    /// free or the subscription is valid; the premium button shows only when neither holds.
    /// </summary>
    void ChangeButtonsVisibilityWhenSubChange(bool isValid)
    {
        var isTrainingFree = TrainingStatus.IsTrainingFree(EasingUtil.GetBaseTrainingKey(trainingConfig.trainingTitle.trainingKey));
        
        _trainButton.SetActive(isTrainingFree || isValid);
        _premiumButton.SetActive(!isValid && !isTrainingFree);
    }

    public void OnStartTaskButton()
    {
        TrainingLoader.LoadTraining(trainingConfig,EasingUtil.GetTaskMode(trainingConfig.trainingTitle.trainingKey));
    }
    
    /// <summary>
    /// The leaderboard uses the survival variant of this training's key. Without user data it
    /// returns before touching the displayer. The lambda forwards the displayer's cursor, aroundMe
    /// and limit into each leaderboard request.
    /// </summary>
    public async Task SetRanking()
    {
        var trainingTitle = new TrainingTitle(EasingUtil.GetSurvivalKeyFromTrainingKey(trainingConfig.trainingTitle.trainingKey));
        var trainingKey = trainingTitle.trainingKey;
        
        if (PlayerDB.userData == null)
            return;
        
        rankingDisplayer.SetTrainingTitle(trainingTitle);
        await rankingDisplayer.ShowBoard((cursor, aroundMe, limit) => LeaderBoardClient.GetAsync(trainingKey, 1,LeaderBoardPeriod.All, null, cursor, limit, aroundMe), false, null);
    }
    
    public void OnShowcaseButtonClicked()
    {
        TrainingShowCase.OpenTrainingVideoInBrowser(EasingUtil.GetBaseTrainingKey(trainingConfig.trainingTitle.trainingKey));
    }

    /// <summary>
    /// Needs a GetPremiumPopUpGenerator in the scene for FindObjectOfType to return.
    /// </summary>
    public void OnPremiumButton()
    {
        FindObjectOfType<GetPremiumPopUpGenerator>().OpenGetPremiumPopUp(PaywallSource.trainingInfoPopup,trainingConfig, null);
    }
    
}
