/*
 * Shows and claims a challenge's reward once SetChallengeClass is called. SetReward settles the
 * champion value in one of three ways. A plain champion reward with no value gets a random pick,
 * several selectable champions open a child selection popup, and no available champions closes
 * this popup. Each settled value goes through SetChampionReward and SaveReward, which spawn a
 * portrait object to display the reward and claim it on the challenge. The portrait is a separate
 * scene object, so it is destroyed when replaced and when this popup is destroyed.
 */
using TMPro;
using UnityEngine;

public class RewardPopup : PopupParent
{
    [SerializeField] private GameObject _chestCameraPortraitPrefab;
    [SerializeField] private GameObject _championRewardSelectablePopUp;

    [Space(10)]
    private ChallengeClass _challengeClass;

    private Reward _reward;
    private GameObject _portraitInstance;

    private void Awake()
    {
        
    }

    private void OnDestroy()
    {
        if(_portraitInstance)
            Destroy(_portraitInstance);
    }

    public void SetChallengeClass(ChallengeClass challengeClass)
    {
        _challengeClass = challengeClass;
        SetReward();
    }

    private void SetReward()
    {
        // Champion rewards with no preset value get a random pick from the available list; with
        // an empty list the popup closes and nothing is claimed.
        _reward = _challengeClass.GetReward();
        switch (_reward.type)
        {
            case RewardType.Champion:
                if (string.IsNullOrEmpty(_reward.value))
                {
                    var availableChampions = _reward.AvailableRewardValues();
                    if (availableChampions.Count == 0)
                    {
                        PopupsManager.instance.Close();
                        break;
                    }
                    _reward.value = availableChampions[Random.Range(0, availableChampions.Count)];
                }

                SetChampionReward();
                break;
            case RewardType.Champion_Selectable:
                var selectionAvailableChampions = _reward.AvailableRewardValues();
                // With more than one choice the user picks in a child popup; with one it is
                // picked directly; with none the popup closes.
                if (selectionAvailableChampions.Count > 1)
                {
                    // currentPopup is read right after opening, so it yields the selection popup
                    // only if that popup sorts to the head; at equal priority the newest popup
                    // does.
                    PopupsManager.instance.OpenPopUp(_championRewardSelectablePopUp);
                    var championSelectionPopUp = PopupsManager.instance.currentPopup as ChampionSelectionPopUp;
                    championSelectionPopUp.SetChampionList(ChampionManager.GetLockedChampionList(),true);
                    championSelectionPopUp.SetSelectedChampion(null);
                    // Closing the selection popup without a chosen champion also closes this
                    // reward popup, while choosing one sets the value and claims it through
                    // SetChampionReward.
                    championSelectionPopUp.OnClosedPopUpEvent += SelectablePopupClosed;
                    championSelectionPopUp.OnChampionChanged += SetChampionReward;
                }
                else if (selectionAvailableChampions.Count == 0)
                {
                    PopupsManager.instance.Close();
                }
                else
                {
                    // With exactly one choice, Random.Range(0, 1) returns 0, so the single
                    // champion is taken.
                    _reward.value = selectionAvailableChampions[Random.Range(0, selectionAvailableChampions.Count)];
                    SetChampionReward();
                }
                break;
            default:
                Debug.LogError($">>> UgRewardPopup: {_reward.type} is wrong reward.");
                break;
        }
    }

    private void SelectablePopupClosed()
    {
        if (string.IsNullOrEmpty(_reward.value))
        {
            PopupsManager.instance.Close();
        }
    }

    /// <summary>
    /// A null argument keeps the value chosen in SetReward, and a pick from the child popup
    /// overwrites it with the champion's key name. Each call replaces the portrait and calls
    /// ClaimReward with the current value.
    /// </summary>
    private void SetChampionReward(ChampionSO championSO = null)
    {
        if(championSO != null)
            _reward.value = championSO.keyName;
        SaveReward();
    }

    private void SaveReward()
    {
        if(_portraitInstance)
            Destroy(_portraitInstance);
        _portraitInstance = Instantiate(_chestCameraPortraitPrefab);
        var chestCameraPortrait = _portraitInstance.GetComponent<ChestCameraPortrait>();
        chestCameraPortrait.Display(_reward);
        _challengeClass.ClaimReward(_reward);
    }

    public void OnAccept()
    {
        PopupsManager.instance.Close();
    }
}
