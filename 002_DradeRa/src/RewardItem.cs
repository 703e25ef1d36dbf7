/*
 * Shows one unique-gift reward entry. Start fetches the reward record from PlayerDB by the
 * inspector-set id, subscribes to its challenge updates, sets the chest sprite from the reward
 * type, and then fills the texts and the visual state. Display picks one of three looks: a claimed
 * view with the reward image revealed and the button off, a completed-but-unclaimed view with the
 * button on, or a pending view. It chooses from IsClaimedReward and the challenge progress.
 * SetTexts runs again on every language change, and a click opens a reward popup and hands it this
 * reward.
 */
using UnityEngine.UI;
using UnityEngine;

public class RewardItem : MonoBehaviour
{
    #region Vars   

    /// <summary>
    /// Start uses this value as-is to index PlayerDB.ugRewards, so each instance has to be set to a
    /// valid entry.
    /// </summary>
    public int id = -1;
    [SerializeField, Space(10)] private Image _background;

    /// <summary>
    /// The chest sprite is looked up with the reward's RewardType cast to int.
    /// </summary>
    [Space(10), SerializeField] private SpriteListSO _chestSprites;
    [SerializeField] private SpriteListSO _championSpriteList;

    [Header("LockedPanel")]
    [SerializeField] private Text _lockedText;
    [SerializeField] private Text _requirementText;
    [SerializeField] private Image _chestImage;
    [SerializeField] private Text _rewardTypeText;
    [SerializeField] private Button _button;

    [Header("RewardPanel")]
    [SerializeField] private Image _rewardImage;
    [SerializeField] private Text _rewardValueText;

    [Header("Rewards Popup")]
    [SerializeField] private GameObject _rewardPopUpPrefab;

    /// <summary>
    /// Stays null until Start runs; OnDestroy relies on that to skip unsubscribing.
    /// </summary>
    private UgReward _ugReward;

    #endregion Vars

    #region Methods

    void Awake()
    {
        // Paired with the removal in OnDestroy so a destroyed item stops receiving language
        // changes.
        LocalizationManager.instance.OnChangeLanguage += SetTexts;
    }

    void OnDestroy()
    {
        // Covers an item destroyed before its Start ran.
        if (_ugReward != null)
        {
            // Unsuscribe to trainings events
            _ugReward.OnUpdateChallenge -= Display;
        }

        LocalizationManager.instance.OnChangeLanguage -= SetTexts;
    }

    void Start()
    {
        // The entry must be a UgReward, or this cast throws.
        _ugReward = (UgReward)PlayerDB.ugRewards[id];
        // Suscribe to trainings events
        _ugReward.OnUpdateChallenge += Display;

        Reward reward = _ugReward.GetReward();

        _chestImage.sprite = _chestSprites.GetSprite((int)reward.type);
        // SetTexts runs before Display; both write the same locked or unlocked text for the
        // current progress.
        SetTexts();
        Display();
    }

    /// <summary>
    /// Display unique gift UI info
    /// </summary>
    public void Display()
    {
        Reward reward = _ugReward.GetReward();

        // Determine if it is claimed
        if (_ugReward.IsClaimedReward)
        {
            // Turns the Button component off so a claimed reward cannot be opened again.
            _button.enabled = false;

            _background.color = new Color(0.086f, 0.337f, 0.631f);

            // The reward image's parent is the reward panel, shown only once the reward is
            // claimed.
            _rewardImage.transform.parent.gameObject.SetActive(true);

            // Only the champion types fill the image and value text; other types leave whatever
            // those held before.
            switch (reward.type)
            {
                case RewardType.Champion:
                case RewardType.Champion_Selectable:
                    int championKey = (int)ChampionManager.GetChampionKey(reward.value);
                    _rewardImage.sprite = _championSpriteList.GetSprite(championKey);
                    // The localization key is built from the uppercased value, e.g. "CHAMPION."
                    // plus the champion name.
                    _rewardValueText.text = LocalizationManager.instance.GetLocalizedValue("CHAMPION." + reward.value.ToUpper()).ToUpper();
                    break;
            }
        }
        else
        {
            _rewardImage.transform.parent.gameObject.SetActive(false);

            // Mision complete
            if (_ugReward.Challenge.progress == 100)
            {
                // Only a progress of exactly 100 counts as complete; any other value falls to the
                // pending branch.
                _background.color = new Color(0.98f, 0.635f, 0);
                _button.enabled = true;
                _lockedText.text = LocalizationManager.instance.GetLocalizedValue("COMMON.UNLOCKED").ToUpper();
            }
            else // Mission pending
            {
                _background.color = new Color(0.086f, 0.337f, 0.631f);
                _button.enabled = false;
                _lockedText.text = LocalizationManager.instance.GetLocalizedValue("COMMON.LOCKED").ToUpper();
            }
        }
    }
    
    /// <summary>
    /// Open reward popup
    /// </summary>
    public void OnClick()
    {
        PopupsManager.instance.OpenPopUp(_rewardPopUpPrefab);
        (PopupsManager.instance.currentPopup as RewardPopup).SetChallengeClass(_ugReward);

    }
    
    /// <summary>
    /// Set textobjects texts
    /// </summary>
    private void SetTexts()
    {
        _requirementText.text = _ugReward.Challenge.GetDescription().ToUpper();

        if (_ugReward.Challenge.progress == 100)
        {
            _lockedText.text = LocalizationManager.instance.GetLocalizedValue("COMMON.UNLOCKED").ToUpper();
        }
        else
        {
            _lockedText.text = LocalizationManager.instance.GetLocalizedValue("COMMON.LOCKED").ToUpper();
        }

        Reward reward = _ugReward.GetReward();

        // With no value, the reward type name forms the key, e.g. type Champion gives
        // "REWARD.CHAMPION".
        if (string.IsNullOrEmpty(reward.value))
        {
            _rewardTypeText.text = LocalizationManager.instance.GetLocalizedValue(string.Format("REWARD.{0}", reward.type).ToUpper()).ToUpper();
        }
        else
        {
            _rewardTypeText.text = reward.value.ToUpper();

            switch (reward.type)
            {
                case RewardType.Champion:
                case RewardType.Champion_Selectable:
                        // Unlike Display, this champion text is not uppercased.
                        _rewardValueText.text = LocalizationManager.instance.GetLocalizedValue("CHAMPION." + reward.value.ToUpper());
                    break;
            }
        }
    }

    #endregion Methods
}
